/*
 * Repeats a list of nested card effects once per character, exposing the current one to
 * expressions as the variable CurrentCharacter. The abstract ForEach holds the shared list,
 * forwards attack, weapon and help queries to it, and registers the variable's type for expression
 * tools. ForEachTarget walks the context's targets. ForEachCharacter walks heroes then monsters
 * from the battle manager. ForEachAllowedTarget walks battle characters that match the card's
 * allowed targets. Each subclass sets the variable on the shared context before running the
 * effects for a character and removes it once the loop is over.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Threading;
using UnityEngine.Pool;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using EVROLIN;

namespace CardEngine.CardEffect
{
    public abstract class ForEach : CardEffectBase, IMonsterEffect, IAdditionalVariablesCollector
    {
        /// <summary>
        /// Name under which the current character is set on, and removed from, the effect context.
        /// </summary>
        protected const string CurrentCharacterVariableName = "CurrentCharacter";
        
        [SerializeReference]
        protected List<CardEffectBase> effects = new ();
        
        public static IEnumerable<Type> GetCardEffectClasses()
        {
            return Helpers.Class.GetDerivedClass<CardEffectBase>();
        }

        public override bool SupportPreview => true;

        protected virtual string InfoBoxText => "The current character will be available in Expression as 'CurrentCharacter'.\n" +
                                                "In case of multiple effects, all the effects are applied for the first character, and then we move on the next one";

        /// <summary>
        /// True when any nested effect is an attack; false for an empty list.
        /// </summary>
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

        protected override void OnCollectHelpData(EVROLIN.GameUI.HelpDataCollection helpDatas)
        {
            foreach (var cardEffect in effects)
            {
                cardEffect.CollectHelpData(helpDatas);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the dictionary already holds CurrentCharacter.
        /// </summary>
        public virtual void CollectAdditionalVariables(Dictionary<string, IAdditionalVariableInfo> additionalVariables)
        {
            additionalVariables.Add(CurrentCharacterVariableName, new AdditionalVariablesHolder(typeof(EVROLIN.ICharacter), null));
        }
    }
    
    [Serializable]
    public class ForEachTarget : ForEach
    {
        protected override string InfoBoxText => "Apply a list of card effect for each target of the card.\n" +
                                                 base.InfoBoxText;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext = null, CancellationToken cancellationToken = default)
        {
            // With targets, each one gets a single-target clone of the context, so nested effects
            // see only that target.
            if (effectContext.HasTargets())
            {
                foreach (var target in effectContext.targets.targets)
                {
                    // Set on the shared context, not the clone, and overwritten on each pass; it
                    // is only removed after the last target.
                    effectContext.AddAdditionalExpressionVariables(CurrentCharacterVariableName, target.character);
                    
                    var singleTargetEffectContext = effectContext.CloneWithSingleTarget(target);

                    foreach (var cardEffect in effects)
                    {
                        await cardEffect.ApplyEffect(singleTargetEffectContext, cancellationToken, previewContext);
                    }
                }
                
                effectContext.RemoveAdditionalExpressionVariables(CurrentCharacterVariableName);
            }
            else if (previewContext != null)
            {
                // With no targets, a preview still runs the effects once, with CurrentCharacter
                // null and a clone holding a null target, so the preview can be built without a
                // character.
                effectContext.AddAdditionalExpressionVariables(CurrentCharacterVariableName, null);
                
                var singleTargetEffectContext = effectContext.CloneWithSingleTarget(null);

                foreach (var cardEffect in effects)
                {
                    await cardEffect.ApplyEffect(singleTargetEffectContext, cancellationToken, previewContext);
                }
                effectContext.RemoveAdditionalExpressionVariables(CurrentCharacterVariableName);
            }
        }
        
        /// <summary>
        /// Strings are prepared with CurrentCharacter null before application, and also after it
        /// when there were no targets; after application with targets, nothing is forwarded.
        /// </summary>
        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext, bool effectApplied)
        {
            // if effect is applied, treat it as a zero target situation.
            if (!effectApplied || !context.HasTargets())
            {
                context.AddAdditionalExpressionVariables(CurrentCharacterVariableName, null);
                
                foreach (var cardEffect in effects)
                {
                    cardEffect.OnPrepareSmartString(context, previewContext, effectApplied);
                }
                
                context.RemoveAdditionalExpressionVariables(CurrentCharacterVariableName);
            }
        }
    }
    
    [Serializable]
    public class ForEachCharacter : ForEach
    {
        [SerializeField]
        bool heroes = true;
        [SerializeField]
        bool monsters = true;
        
        protected override string InfoBoxText => "Apply a list of card effect for each character of the battle field.\n" +
                                                 base.InfoBoxText;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext = null, CancellationToken cancellationToken = default)
        {
            // Without a battle manager there are no characters to walk, so nothing runs.
            if (effectContext.BattleManager == null)
            {
                return;
            }

            // The characters are copied into a pooled list, so effects that change the battle's
            // hero or monster lists while awaited do not alter this walk.
            using var cleanup = CollectionPool<List<ICharacter>, ICharacter>.Get(out var characters);
            
            if (heroes)
            {
                // Heroes are visited before monsters; with both flags off the list stays empty and
                // no effect runs.
                characters.AddRange(effectContext.BattleManager.BattleHeroes);
            }
            if (monsters)
            {
                characters.AddRange(effectContext.BattleManager.BattleMonsters);
            }
                
            foreach (var character in characters)
            {
                effectContext.AddAdditionalExpressionVariables(CurrentCharacterVariableName, character);
                    
                foreach (var cardEffect in effects)
                {
                    // Unlike the other two subclasses, no single-target clone is made: every
                    // nested effect gets the full context with its original targets, and only
                    // CurrentCharacter changes.
                    await cardEffect.ApplyEffect(effectContext, cancellationToken, previewContext);
                }
            }
                
            effectContext.RemoveAdditionalExpressionVariables(CurrentCharacterVariableName);
        }
        
        /// <summary>
        /// Forwarded only before application, with CurrentCharacter null.
        /// </summary>
        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext, bool effectApplied)
        {
            if (!effectApplied)
            {
                context.AddAdditionalExpressionVariables(CurrentCharacterVariableName, null);
                
                foreach (var cardEffect in effects)
                {
                    cardEffect.OnPrepareSmartString(context, previewContext, effectApplied);
                }
                context.RemoveAdditionalExpressionVariables(CurrentCharacterVariableName);
            }
        }
    }
    
    [Serializable]
    public class ForEachAllowedTarget : ForEach
    {
        protected override string InfoBoxText => "Apply a list of card effect for each Allowed target of the card, whether they have been selected or not\n" +
                                                 base.InfoBoxText;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext = null, CancellationToken cancellationToken = default)
        {
            // Needs a card instance with an allowed target list and a battle manager; otherwise
            // nothing runs.
            if (effectContext.CardInstance == null || effectContext.CardInstance.AllowedTargets == null || effectContext.BattleManager == null)
            {
                return;
            }

            using var cleanup = CollectionPool<List<ICharacter>, ICharacter>.Get(out var characters);
            characters.AddRange(effectContext.BattleManager.BattleCharacters);
            
            foreach (var character in characters)
            {
                // A battle character counts when any allowed target shares its OriginalCharacter.
                // For example, with five battle characters and two allowed targets matching two of
                // them, the effects run twice, in battle order, selected or not.
                if (!effectContext.CardInstance.AllowedTargets.Any(target => target.OriginalCharacter == character.OriginalCharacter))
                {
                    continue;
                }

                effectContext.AddAdditionalExpressionVariables(CurrentCharacterVariableName, character);
                
                // Each match gets its own single-target context built from a new Target for that
                // character.
                var singleTargetEffectContext = effectContext.CloneWithSingleTarget(new Target(character));
                foreach (var cardEffect in effects)
                {
                    await cardEffect.ApplyEffect(singleTargetEffectContext, cancellationToken, previewContext);
                }
            }
                
            effectContext.RemoveAdditionalExpressionVariables(CurrentCharacterVariableName);
        }
        
        /// <summary>
        /// Same rule as ForEachTarget: strings are prepared with CurrentCharacter null unless the
        /// effect was applied and the context has targets.
        /// </summary>
        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext, bool effectApplied)
        {
            // if effect is applied, treat it as a zero target situation.
            if (!effectApplied || !context.HasTargets())
            {
                context.AddAdditionalExpressionVariables(CurrentCharacterVariableName, null);
                
                foreach (var cardEffect in effects)
                {
                    cardEffect.OnPrepareSmartString(context, previewContext, effectApplied);
                }
                
                context.RemoveAdditionalExpressionVariables(CurrentCharacterVariableName);
            }
        }
    }
}
