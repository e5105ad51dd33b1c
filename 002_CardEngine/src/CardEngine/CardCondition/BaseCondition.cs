/*
 * Empty serializable base for conditions; each check comes from separate interfaces.
 */
using System;
namespace CardEngine.CardCondition
{
    [Serializable]
    public abstract class BaseCondition
    {
    }
}
