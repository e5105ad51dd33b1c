/*
 * The two coarse states the animation controller reports: idle or acting.
 */
namespace AnimationFsm
{
    public enum MacroState
    {
        Idle,
        Action,
    }
}
