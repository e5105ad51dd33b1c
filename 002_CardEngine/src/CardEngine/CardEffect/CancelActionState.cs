/*
 * Cancels the card user's current FSM action when an effect runs for real; immediate contexts,
 * such as UI previews, leave the action untouched.
 */
using System;
using AnimationFsm;
using EVROLIN;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class CancelActionState : CardEffectBase, IMonsterEffect
    {

        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            if (!effectContext.immediate)
            {
                effectContext.CardUser.FsmController.CancelAction();
            }
        }
    }
}
