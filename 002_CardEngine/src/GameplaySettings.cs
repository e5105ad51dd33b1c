using EVROLIN;
using ExpressionEngine;
using UnityEngine;

/// <summary>
/// Gameplay tuning: the challenge of a sector's battles.
/// </summary>
public class GameplaySettings : ScriptableObject
{
    public IntExpression<ChallengeExpressionContext> challengeExpression = new IntExpression<ChallengeExpressionContext>();
}
