/*
 * Repeats a list of nested card effects either a fixed number of times or for as long as all
 * inherited effect conditions hold. The fixed count comes from an expression evaluated once at the
 * start. The private LoopContext struct holds the count and the pass index, and decides before
 * each pass whether another one runs. OnApplyEffect also stops once the shared context's
 * EarlyReturn flag is set, which is how EarlyReturn ends the loop.
 */
using System;
using System.Collections.Generic;
using EVROLIN;
using ExpressionEngine;
using UnityEngine;
using UnityEngine.UI;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class Loop : CardEffectBase, IMonsterEffect
    {
        enum LoopPolicy
        {
            FixedNumberOfTimes,
            WhileEffectConditionIsTrue
        }

        [SerializeField]
        IntExpression<CardEffectExpressionContext> loopCount = new ();
        [SerializeReference]
        List<CardEffectBase> effects = new ();
        [SerializeField]
        LoopPolicy loopPolicy;

        public static IEnumerable<Type> GetCardEffectClasses()
        {
            return Helpers.Class.GetDerivedClass<CardEffectBase>();
        }
        
        /// <summary>
        /// Mutable struct kept in a local variable, so the i++ in Evaluate updates that local;
        /// copying it would restart the count in the copy.
        /// </summary>
        struct LoopContext
        {
            readonly Loop loopEffect;
            readonly int loopCount;
            int i;

            public LoopContext(Loop loopEffect, CardEffectContext effectContext)
            {
                this.loopEffect = loopEffect;
                this.loopCount = 0;
                this.i = 0;
                if (loopEffect.loopPolicy == LoopPolicy.FixedNumberOfTimes)
                {
                    // The count is evaluated once here, so context changes during the loop do not
                    // change how many passes run.
                    this.loopCount = loopEffect.loopCount.Evaluate(() => new CardEffectExpressionContext(effectContext));
                }
            }

            public bool Evaluate(CardEffectContext effectContext)
            {
                if (loopEffect.loopPolicy == LoopPolicy.FixedNumberOfTimes)
                {
                    // Post-increment compares before counting: with loopCount 3 the checks see 0,
                    // 1, 2 and 3, giving three passes; zero or a negative count gives none.
                    return i++ < loopCount;
                }

                if (loopEffect.loopPolicy == LoopPolicy.WhileEffectConditionIsTrue)
                {
                    // Rechecked before every pass against the current context; with an empty
                    // condition list this stays true, so only EarlyReturn ends the loop.
                    foreach (var effectCondition in loopEffect.effectConditions)
                    {
                        if (!effectCondition.IsFullfill(effectContext))
                        {
                            return false;
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        public override bool SupportPreview => true;

        public override bool IsAttackEffect()
        {
            foreach (var effect in effects)
            {
                if ( effect.IsAttackEffect())
                {
                    return true;
                }
            }

            return false;
        }
        
        public override void CollectWeaponsUsed(HashSet<IWeapon> attackWeapons, HashSet<IWeapon> defendWeapons, CardEffectContext effectContext)
        {
            base.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);
            foreach (var cardEffect in effects)
            {
                cardEffect.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);
            }
        }
        
        protected async override Cysharp.Threading.Tasks.UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext = null, System.Threading.CancellationToken cancellationToken = default)
        {
            var loopContext = new LoopContext(this, effectContext);

            // EarlyReturn is tested first, including before the first pass, and this method does
            // not clear it, so it stays set after the loop ends.
            while (!effectContext.EarlyReturn && loopContext.Evaluate(effectContext))
            {
                foreach (var cardEffect in effects)
                {
                    await cardEffect.ApplyEffect(effectContext, cancellationToken, previewContext);
                }
            }
        }
        
        protected override void OnCollectHelpData(EVROLIN.GameUI.HelpDataCollection helpDatas)
        {
            foreach (var cardEffect in effects)
            {
                cardEffect.CollectHelpData(helpDatas);
            }
        }
        
        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext, bool effectApplied)
        {
            // not supported if effect is applied because we don't know how many times it will loop
            if (!effectApplied)
            {
                foreach (var cardEffect in effects)
                {
                    cardEffect.OnPrepareSmartString(context, previewContext, effectApplied);
                }
            }
        }
    }
}
