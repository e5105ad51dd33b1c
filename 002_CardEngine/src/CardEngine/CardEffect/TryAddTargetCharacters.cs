/*
 * Adds targets to an effect context from one of three sources: a character expression, a
 * navigation-node expression, or every character in the battle. When cardTarget is set, its
 * potential targets act as a whitelist, and a candidate is added only if its cell is among them.
 * Accepted targets are appended to effectContext.targets, which is created if missing, so earlier
 * targets are kept and duplicates are not filtered. Outcomes are noted on the debug context when
 * one is attached.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using Sirenix.OdinInspector;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class TryAddTargetCharacters : CardEffectBase
    {
        /// <summary>
        /// Picks which source OnApplyEffect reads; AllCharacters is the default.
        /// </summary>
        [SerializeField] 
        private TargetCandidatesCollector targetCandidatesCollector = TargetCandidatesCollector.AllCharacters;
        [SerializeField] 
        private ICharacterExpression<CardEffect.CardEffectExpressionContext> targetCandidate = new();
        [SerializeField]
        private NavigationNodeExpression<CardEffect.CardEffectExpressionContext> targetNodeCandidate = new();
        /// <summary>
        /// Optional; when null, every candidate that exists is accepted without a cell check.
        /// </summary>
        [SerializeReference]
        private CardTarget.CardTargetBase cardTarget;
        
        public override bool SupportPreview => true;

        enum TargetCandidatesCollector
        {
            CharacterExpression,
            NavigationNodeExpression,
            AllCharacters,
        }

        /// <summary>
        /// Lists the types derived from CardTargetBase.
        /// </summary>
        private static IEnumerable<Type> GetCardTargetClasses()
        {
            return Helpers.Class.GetDerivedClass<CardTarget.CardTargetBase>();
        }

        protected override UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext,
            System.Threading.CancellationToken cancellationToken = default)
        {
            TargetCandidates potentialTargets = null;
            if (cardTarget is not null)
            {
                // The target context lives only long enough to compute potentialTargets and is
                // released right after.
                var cardTargetContext = CardTarget.CardTargetContext.CreateFromCardEffectContext(effectContext);
                potentialTargets = cardTarget.GetPotentialTargets(cardTargetContext);
                CardTarget.CardTargetContext.ReleaseContext(cardTargetContext);
            }

            if (targetCandidatesCollector == TargetCandidatesCollector.CharacterExpression)
            {
                // The factory lets Evaluate build an expression context from effectContext.
                var candidate = targetCandidate.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new(effectContext)));
                
                effectContext.DebugContext?.AmendLastEffectBeginMessage(candidate is not null ? candidate.name : "null");
                
                // A null result, or a character standing outside potentialTargets, counts as
                // invalid and is reported on the debug context.
                bool invalidTarget = !TryAddTarget(effectContext, candidate, potentialTargets);
                if (invalidTarget)
                {
                    effectContext.DebugContext?.AmendLastEffectBeginMessage($"{(candidate is not null ? candidate.name : "null")}: Not a valid target");
                }
            }
            else if (targetCandidatesCollector == TargetCandidatesCollector.NavigationNodeExpression)
            {
                var candidate = targetNodeCandidate.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new(effectContext)));
                
                effectContext.DebugContext?.AmendLastEffectBeginMessage($"{candidate}");
                
                bool invalidTarget = !TryAddTarget(effectContext, candidate, potentialTargets);
                
                if (invalidTarget)
                {
                    effectContext.DebugContext?.AmendLastEffectBeginMessage($"{candidate}: Not a valid target");
                }
            }
            else
            {
                // Invalid characters are skipped without a report here, since the return value is
                // ignored; the debug note is amended once per character.
                foreach (var character in effectContext.BattleManager.BattleCharacters)
                {
                    effectContext.DebugContext?.AmendLastEffectBeginMessage($"All Characters");
                    TryAddTarget(effectContext, character, potentialTargets);
                }
            }

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Returns true only when the candidate was added. Example: with potentialTargets holding
        /// cells A and B, a character on cell C makes FindNavigationNode return below zero and is
        /// rejected, while one on A is appended.
        /// </summary>
        private bool TryAddTarget(CardEffectContext effectContext, ICharacter candidate, TargetCandidates potentialTargets)
        {
            bool invalidTarget = false;
            if (potentialTargets is not null && candidate is not null)
            {
                if (potentialTargets.FindNavigationNode(candidate.NavigationAnchor.CurrentCell) < 0)
                {
                    invalidTarget = true;
                }
            }

            if (!invalidTarget && candidate is not null)
            {
                // The list is created only when a target is accepted, so a run that rejects every
                // candidate leaves targets as it was.
                effectContext.targets ??= new TargetList();
                effectContext.targets.targets.Add(new Target(candidate));
            }

            return !invalidTarget && candidate is not null;
        }

        /// <summary>
        /// Follows the same rule as the character overload, with NavigationNode.invalid in the role
        /// of null.
        /// </summary>
        private bool TryAddTarget(CardEffectContext effectContext, NavigationNode candidate, TargetCandidates potentialTargets)
        {
            bool invalidTarget = false;
            if (potentialTargets is not null && candidate != NavigationNode.invalid)
            {
                if (potentialTargets.FindNavigationNode(candidate) < 0)
                {
                    invalidTarget = true;
                }
            }

            if (!invalidTarget && candidate != NavigationNode.invalid)
            {
                effectContext.targets ??= new TargetList();
                effectContext.targets.targets.Add(new Target(candidate));
            }

            return !invalidTarget && candidate != NavigationNode.invalid;
        }
    }
}
