/*
 * Asks the battle manager to end the heroes' turn as soon as the effect is applied.
 */
using UnityEngine;
using EVROLIN;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class EndTurn : CardEffectBase
    {
        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            effectContext.BattleManager.RequestEndHeroesTurn();
        }
    }
}
