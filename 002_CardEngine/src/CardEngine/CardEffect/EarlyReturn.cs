/*
 * Sets the EarlyReturn flag on the shared effect context and finishes at once; Loop reads that
 * flag before each pass and stops.
 */
using System;
using ExpressionEngine;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class EarlyReturn : CardEffectBase, IMonsterEffect
    {
        [SerializeField]
        private bool ignoreInPreview;
        
        /// <summary>
        /// Preview support is the inverse of the serialized ignoreInPreview switch.
        /// </summary>
        public override bool SupportPreview => !ignoreInPreview;

        protected override Cysharp.Threading.Tasks.UniTask OnApplyEffect(CardEffectContext effectContext,
            PreviewContext previewContext = null, System.Threading.CancellationToken cancellationToken = default)
        {
            effectContext.EarlyReturn = true;
            return Cysharp.Threading.Tasks.UniTask.CompletedTask;
        }
    }
}
