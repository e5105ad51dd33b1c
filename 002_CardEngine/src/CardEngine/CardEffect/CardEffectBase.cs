using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CardEngine.CardCondition;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.GameUI;
using UnityEngine;

namespace CardEngine.CardEffect
{
    /// <summary>
    /// One thing a card does. An effect runs only when its effect conditions hold; for a preview
    /// it runs only if it supports previews, and then only writes its numbers and records what it
    /// would touch. A subclass does its work in one of OnApplyEffect (awaited),
    /// OnApplyEffectImmediate (at once) or OnApplyEffectCoroutine (a coroutine).
    /// </summary>
    [Serializable]
    public abstract class CardEffectBase
    {
        [SerializeReference]
        protected List<IEffectCondition> effectConditions = new List<IEffectCondition>();

        /// <summary>
        /// Read, target by target, by the effects that support target conditions.
        /// </summary>
        [SerializeReference]
        protected List<ITargetCondition> targetConditions = new List<ITargetCondition>();

        public virtual bool SupportPreview => false;

        /// <summary>
        /// An effect that reads its effect conditions itself runs whatever they say.
        /// </summary>
        public virtual bool IgnoreEffectConditions => false;

        /// <summary>
        /// When false, the effect does nothing once its card user is dead.
        /// </summary>
        public virtual bool PlayWithDeadCardUser => true;

        public virtual bool SupportTargetCondition => false;

        protected virtual bool DetectUsage()
        {
            return false;
        }

        public virtual bool IsAttackEffect()
        {
            return false;
        }

        /// <summary>
        /// Adds the weapons the effect attacks or defends with, so their use can be announced
        /// before the card's effects run and after.
        /// </summary>
        public virtual void CollectWeaponsUsed(HashSet<IWeapon> attackWeapons, HashSet<IWeapon> defendWeapons, CardEffectContext effectContext)
        {
        }

        /// <summary>
        /// Writes the effect's numbers into the preview; effectApplied tells whether the effect ran
        /// before.
        /// </summary>
        public virtual void OnPrepareSmartString(CardEffectContext effectContext, PreviewContext previewContext, bool effectApplied)
        {
        }

        public void CollectHelpData(HelpDataCollection helpDatas)
        {
            OnCollectHelpData(helpDatas);
        }

        protected virtual void OnCollectHelpData(HelpDataCollection helpDatas)
        {
        }

        public async UniTask ApplyEffect(CardEffectContext effectContext, CancellationToken cancellationToken = default, PreviewContext previewContext = null)
        {
            if (effectContext.EarlyReturn || (!PlayWithDeadCardUser && effectContext.CardUser != null && effectContext.CardUser.LifeComponent.IsDead()))
            {
                return;
            }
            effectContext.DebugContext?.LogEffectBegin(this);
            bool effectApplied = false;
            if (previewContext == null || SupportPreview)
            {
                IEffectCondition failedCondition = IgnoreEffectConditions ? null : effectConditions.Find(condition => !condition.IsFullfill(effectContext));
                if (failedCondition == null)
                {
                    await OnApplyEffect(effectContext, previewContext, cancellationToken);
                    effectApplied = true;
                }
                else
                {
                    effectContext.DebugContext?.LogEffectConditionFailed(this, failedCondition.GetType().Name);
                }
            }
            if (previewContext != null)
            {
                OnPrepareSmartString(effectContext, previewContext, effectApplied);
            }
            effectContext.DebugContext?.LogEffectEnd(this);
        }

        /// <summary>
        /// Runs the effect at once, for a preview or a card text: the context should be immediate,
        /// so that nothing is waited for.
        /// </summary>
        public void ApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            ApplyEffect(effectContext, default, previewContext).Forget();
        }

        protected virtual async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            // A coroutine runs outside immediate contexts in place of the immediate form.
            IEnumerator coroutine = effectContext.immediate ? null : OnApplyEffectCoroutine(effectContext);
            if (coroutine == null)
            {
                OnApplyEffectImmediate(effectContext, previewContext);
            }
            else
            {
                UniTaskCompletionSource completion = new UniTaskCompletionSource();
                effectContext.BattleManager.StartCoroutine(RunToEnd(coroutine, completion));
                await completion.Task;
            }
        }

        protected virtual void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
        }

        protected virtual IEnumerator OnApplyEffectCoroutine(CardEffectContext effectContext)
        {
            return null;
        }

        protected bool FullFillTargetCondition(CardEffectContext effectContext, Target target)
        {
            CardTarget.CardTargetContext targetContext = CardTarget.CardTargetContext.CreateFromCardEffectContext(effectContext);
            bool fullfilled = targetConditions.TrueForAll(condition => condition.IsFullfillForTarget(targetContext, target));
            CardTarget.CardTargetContext.ReleaseContext(targetContext);
            return fullfilled;
        }

        /// <summary>
        /// Plays what the effect shows on a standalone object (a card's preview model); null when
        /// it shows nothing.
        /// </summary>
        public virtual IEnumerator PreviewRealisationOnGameobject(GameObject gao)
        {
            return null;
        }

        private static IEnumerator RunToEnd(IEnumerator coroutine, UniTaskCompletionSource completion)
        {
            yield return coroutine;
            completion.TrySetResult();
        }
    }
}
