/*
 * Defines a three-way choice of update timing; Update is the default, since its value is zero.
 */
namespace FIMSpace.Basics
{
    public enum EFUpdateClock { Update, LateUpdate, FixedUpdate }
}
