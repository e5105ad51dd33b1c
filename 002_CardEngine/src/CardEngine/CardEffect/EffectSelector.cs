/*
 * Runs one of two nested effect lists: the first when every inherited effect condition holds, the
 * second otherwise. The branch is chosen by IsConditionFullfill from the effectConditions list.
 * Attack status, weapons, help data and smart strings are gathered from both lists, whichever
 * branch would run.
 */
using System;
using System.Collections.Generic;
using EVROLIN;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class EffectSelector : CardEffectBase, IMonsterEffect
    {
        [SerializeReference]
        private List<CardEffectBase> effectsIfConditionTrue = new();
        [SerializeReference]
        private List<CardEffectBase> effectsElse = new();


        public static IEnumerable<Type> GetCardEffectClasses()
        {
            return Helpers.Class.GetDerivedClass<CardEffectBase>();
        }

        public override bool SupportPreview => true;

        /// <summary>
        /// Returns true; this class reads effectConditions itself in IsConditionFullfill to pick a
        /// branch.
        /// </summary>
        public override bool IgnoreEffectConditions => true;
        
        /// <summary>
        /// True if any effect in either list is an attack, even one in the branch a given context
        /// would not take.
        /// </summary>
        public override bool IsAttackEffect()
        {
            foreach (var effect in effectsIfConditionTrue)
            {
                if ( effect.IsAttackEffect())
                {
                    return true;
                }
            }            
            foreach (var effect in effectsElse)
            {
                if ( effect.IsAttackEffect())
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Weapons from both branches are collected, on top of the ones the base class adds.
        /// </summary>
        public override void CollectWeaponsUsed(HashSet<IWeapon> attackWeapons, HashSet<IWeapon> defendWeapons, CardEffectContext effectContext)
        {
            base.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);
            foreach (var cardEffect in effectsIfConditionTrue)
            {
                cardEffect.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);
            }
            foreach (var cardEffect in effectsElse)
            {
                cardEffect.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);
            }
        }
        
        protected override void OnCollectHelpData(EVROLIN.GameUI.HelpDataCollection helpDatas)
        {
            foreach (var cardEffect in effectsIfConditionTrue)
            {
                cardEffect.CollectHelpData(helpDatas);
            }
            foreach (var cardEffect in effectsElse)
            {
                cardEffect.CollectHelpData(helpDatas);
            }
        }

        protected async override Cysharp.Threading.Tasks.UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // The choice is made once, before any nested effect runs, so effects in the chosen
            // list that change the context do not switch branches midway.
            if (IsConditionFullfill(effectContext))
            {
                // When a debug context exists, the last begin message is tagged with the branch
                // taken.
                effectContext.DebugContext?.AmendLastEffectBeginMessage("Condition True");
                foreach (var cardEffect in effectsIfConditionTrue)
                {
                    await cardEffect.ApplyEffect(effectContext, cancellationToken, previewContext);
                }
            }
            else
            {
                effectContext.DebugContext?.AmendLastEffectBeginMessage("Condition False");
                foreach (var cardEffect in effectsElse)
                {
                    await cardEffect.ApplyEffect(effectContext, cancellationToken, previewContext);
                }
            }
        }

        /// <summary>
        /// Every condition must hold; the first that fails returns false without checking the rest.
        /// With no conditions this returns true, so the first list runs.
        /// </summary>
        bool IsConditionFullfill(CardEffectContext effectContext)
        {
            foreach (var effectCondition in effectConditions)
            {
                if (!effectCondition.IsFullfill(effectContext))
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Before application both lists prepare their smart strings; after application nothing is
        /// forwarded.
        /// </summary>
        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext, bool effectApplied)
        {
            if (!effectApplied)
            {
                foreach (var effect in effectsIfConditionTrue)
                {
                    effect.OnPrepareSmartString(context, previewContext, effectApplied);
                }
                foreach (var effect in effectsElse)
                {
                    effect.OnPrepareSmartString(context, previewContext, effectApplied);
                }
            }
        }
    }
}
