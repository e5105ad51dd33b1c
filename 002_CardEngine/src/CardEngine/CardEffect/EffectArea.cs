/*
 * Applies a list of nested card effects to each living character or cell inside a range computed
 * around each current target, or around the card user when applyToSelf is set. OnApplyEffect first
 * gathers targets into a pooled list through ComputeEffectRange. It then runs ApplyAreaEffects
 * once per gathered target, on a single-target clone of the context. Outside immediate mode with
 * parallelizedEffect set, the targets all start together and are polled until done; otherwise they
 * run one after another. Attack, weapon, help and smart string queries are forwarded to the nested
 * effects.
 */
using UnityEngine;
using System;
using EVROLIN;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.Pool;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class EffectArea : CardEffectBase, IMonsterEffect
    {
        [SerializeField]
        CharacterFilter characterFilter = CharacterFilter.All;
        [SerializeField]
        bool applyToSelf;
        [SerializeField]
        bool parallelizedEffect;
        [SerializeReference]
        List<CardEffectBase> areaEffects = new ();
        [SerializeField]
        EffectRange effectRange;

        public static IEnumerable<Type> GetCardEffectClasses()
        {
            return Helpers.Class.GetDerivedClass<CardEffectBase>();
        }

        public override bool SupportPreview => true;

        /// <summary>
        /// True as soon as any nested effect is an attack; an empty list gives false.
        /// </summary>
        public override bool IsAttackEffect()
        {
            foreach (var effect in areaEffects)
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
            foreach (var cardEffect in areaEffects)
            {
                cardEffect.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);
            }
        }

        protected override void OnCollectHelpData(EVROLIN.GameUI.HelpDataCollection helpDatas)
        {
            foreach (var cardEffect in areaEffects)
            {
                cardEffect.CollectHelpData(helpDatas);
            }
        }

        protected async override UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken)
        {
            effectRange.PrepareSmartStringArgs(effectContext, previewContext);

            // The pooled list goes back to the pool when the method ends, which is after every
            // awaited effect has finished.
            using var cleanup = CollectionPool<List<Target>, Target>.Get(out var targetsInRange);
            ComputeEffectRange(targetsInRange, effectContext);

            // Each task starts running when ApplyAreaEffects is called, so all targets begin
            // together; with zero targets nothing runs here and the preview fallback below is not
            // reached.
            if (!effectContext.immediate && parallelizedEffect)
            {
                var tasks = new List<UniTask>();
                foreach (var target in targetsInRange)
                {
                    var singleTargetEffectContext = effectContext.CloneWithSingleTarget(target);
                    var task = ApplyAreaEffects(singleTargetEffectContext, previewContext, cancellationToken);
                    tasks.Add(task);
                }

                // Checks once per Update and keeps waiting while any task still reports Pending.
                await UniTask.WaitWhile(() =>
                {
                    foreach (var task in tasks)
                    {
                        if (task.Status == UniTaskStatus.Pending)
                        {
                            return true;
                        }
                    }

                    return false;
                }, PlayerLoopTiming.Update, cancellationToken);
            }
            else if (targetsInRange.Count > 0)
            {
                foreach (var target in targetsInRange)
                {
                    var singleTargetEffectContext = effectContext.CloneWithSingleTarget(target);
                    await ApplyAreaEffects(singleTargetEffectContext, previewContext, cancellationToken);
                }
            }
            else if (previewContext != null)
            {
                // this is for preview when we don't have any target.
                // it can be used in some situation, for instance when we use ForEach where target are known but there are 0 of them
                await ApplyAreaEffects(effectContext, previewContext, cancellationToken);
            }
        }
        
        /// <summary>
        /// Fills targetsInRange from the range around each centre target. For characters, one
        /// already in the list is skipped, so two centres whose ranges overlap on one hero add that
        /// hero once; cells are added as returned without that check. Nothing is added unless there
        /// are targets or applyToSelf holds with a card user.
        /// </summary>
        void ComputeEffectRange(List<Target> targetsInRange, CardEffectContext effectContext, PreviewContext previewContext = null)
        {
            if (effectContext.HasTargets() || (applyToSelf && effectContext.CardUser != null))
            {
                TargetList targetList = applyToSelf ? new TargetList(new Target(effectContext.CardUser)) : effectContext.targets;
                
                foreach (var target in targetList.targets)
                {
                    // The cell list is borrowed from a pool and released after use, so it must not
                    // be kept past this iteration.
                    var list = ListPools.navigationCellPool.Get();
                    effectRange.ComputeEffectRange(effectContext, target, list);
                    
                    foreach (var navigationCell in list)
                    {
                        if (characterFilter == CharacterFilter.Cell)
                        {
                            targetsInRange.Add(new Target(navigationCell));
                        }
                        else
                        {
                            using var executeCleanup = CollectionPool<List<ICharacter>, ICharacter>.Get(out var characters);
                            // Only characters whose LifeComponent reports them alive are collected
                            // from the cell.
                            navigationCell.FindAnchorsWithComponent(characters, character =>
                            {
                                return !character.LifeComponent.IsDead();
                            });
                            
                            // A character reached from several targets or cells is added only once,
                            // so it gets the effects once.
                            foreach (var character in characters)
                            {
                                if (character.MatchFilter(characterFilter) && !targetsInRange.Exists(inRange => inRange.character == character))
                                {
                                    targetsInRange.Add(new Target(character));
                                }
                            }
                        }
                    }
                    
                    previewContext?.AddRangePreview(list);
                    ListPools.navigationCellPool.Release(list);
                }
            }
        }
        
        /// <summary>
        /// Runs the nested effects one at a time on the given context, each awaited before the
        /// next.
        /// </summary>
        async UniTask ApplyAreaEffects(CardEffectContext cardEffectContext, PreviewContext previewContext, CancellationToken cancellationToken)
        {
            foreach (var cardEffect in areaEffects)
            {
                await cardEffect.ApplyEffect(cardEffectContext, cancellationToken, previewContext);
            }
        }
        
        /// <summary>
        /// Smart string preparation is forwarded to the nested effects only when the effect has not
        /// been applied yet.
        /// </summary>
        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext, bool effectApplied)
        {
            if (!effectApplied)
            {
                foreach (var cardEffect in areaEffects)
                {
                    cardEffect.OnPrepareSmartString(context, previewContext, effectApplied);
                }
            }
        }
    }
}
