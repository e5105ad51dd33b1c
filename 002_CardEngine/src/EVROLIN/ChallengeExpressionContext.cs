using EVROLIN.WorldMap;
using ExpressionEngine;
using GameplayAttributes;

namespace EVROLIN
{
    /// <summary>
    /// What the challenge formula reads: the battle's attributes and the sector it is fought in.
    /// </summary>
    public class ChallengeExpressionContext : ExpressionContextBase
    {
        public ChallengeExpressionContext(IAttributesComponent battleAttributes, Sector sector)
        {
            BattleAttributes = battleAttributes;
            Sector = sector;
        }

        public IAttributesComponent BattleAttributes { get; }

        public Sector Sector { get; }
    }
}
