/*
 * Spreads fire and electric damage from a target cell across the navigation grid. PropagateDamage
 * is the entry point: fire lights flammables anchored on the cell, and each lit flammable damages
 * its cell and tries its neighbours. Electricity first handles characters on the target cell, then
 * chains, with each struck character becoming a new source. The electrifiedCharacters set is
 * shared by every step of a chain, so each character joins a chain once and the recursion ends;
 * PropagateDamage and ElectrocuteFromCell clear it. Subclasses override PropagateFire,
 * PropagateElectricDamage and ApplyElectricDamage to add delays and effects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using EVROLIN.Navigation;
using UnityEngine.Pool;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    public abstract class DamagePropagationManagerBase : MonoBehaviour
    {
        /// <summary>
        /// The collision manager comes from GameManagers and is used for line-of-sight checks. The
        /// battle manager must sit on the same GameObject and supplies the navigation grid. Both
        /// are set in Awake and are needed before any candidates are collected.
        /// </summary>
        private CollisionManager collisionManager;
        private Battle.BattleManagerBase battleManager;

        /// <summary>
        /// Cell flags a subclass may treat as burning or blocking fire; nothing reads them yet.
        /// </summary>
        protected virtual CellFlags FlammableCellFlags => CellFlags.Vegetation;

        protected virtual CellFlags NonFlammableCellFlags => CellFlags.ShallowWater;

        /// <summary>
        /// Range in cells, measured by Manhattan distance, for jumps made from each struck
        /// character.
        /// </summary>
        public abstract int ElectricityPropagationDistance { get; }

        protected virtual void Awake()
        {
            collisionManager = GameManagers.GetManager<CollisionManager>();
            battleManager = GetComponent<Battle.BattleManagerBase>();
        }

        /// <summary>
        /// damageType is a flag set, so one call can do both fire and electricity, in that order.
        /// characterDamaged and previewContext may be null.
        /// </summary>
        public void PropagateDamage(CardEngine.Target target, DamageContext damageContext, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext = null)
        {
            if (damageContext.damageType.HasFlag(DamageType.Fire))
            {
                TryStartFire(target.cell, damageContext.damageValue, characterDamaged, previewContext);
            }

            if (damageContext.damageType.HasFlag(DamageType.Electric))
            {
                // Clearing starts a new chain; without it, characters struck by an earlier call
                // would be skipped for good.
                electrifiedCharacters.Clear();

                bool propagateElectricity = target.cell.HasFlag(CellFlags.ShallowWater);

                using (ListPool<ICharacter>.Get(out var charactersInCell))
                {
                    target.cell.FindAnchorsWithComponent(charactersInCell);

                    bool isWaterCell = target.cell.HasFlag(CellFlags.ShallowWater);

                    // Any character on the target cell starts a chain, even on dry ground, and is
                    // marked as electrified so later jumps skip it. Only on a water cell does it
                    // take damage here, once and directly, without the double hit of
                    // DoPropagateElectricDamage.
                    foreach (var character in charactersInCell)
                    {
                        propagateElectricity = true;
                        electrifiedCharacters.Add(character);
                        if (isWaterCell)
                        {
                            characterDamaged?.Add(character);
                            ApplyElectricDamage(character, damageContext.damageValue);
                            previewContext?.AddElectrocutionPreview(character.NavigationAnchor.CurrentCell, damageContext.damageValue);
                        }
                    }
                }

                if (propagateElectricity)                
                {
                    // This filter limits later jumps to the dealer's opposite side: a hero dealer
                    // hits only monsters, and a monster dealer hits only heroes. With no dealer,
                    // or one matching neither side, it allows all. Water contact ignores this
                    // filter.
                    var characterFilter = CharacterFilter.All;
                    if (damageContext.damageDealer != null)
                    {
                        if (damageContext.damageDealer.MatchFilter(CharacterFilter.Hero))
                        {
                            characterFilter = CharacterFilter.Monster;
                        }
                        else if (damageContext.damageDealer.MatchFilter(CharacterFilter.Monster))
                        {
                            characterFilter = CharacterFilter.Hero;
                        }
                    }

                    PropagateElectricDamage(target.cell, GetElectricityOrigin(target), damageContext.damageValue, ElectricityPropagationDistance, characterFilter, characterDamaged, previewContext);
                }
            }
        }

        /// <summary>
        /// A target with a character aims at that character; otherwise it aims at its cell.
        /// </summary>
        public Vector3 GetElectricityOrigin(CardEngine.Target target)
        {
            if (target.character != null)
            {
                return GetElectricityOrigin(target.character);
            }
            else
            {
                return GetElectricityOrigin(target.cell);
            }
        }

        protected virtual Vector3 GetElectricityOrigin(NavigationNode navigationNode)
        {
            // Half a unit above the node's position; for example, a node at y = 0 gives an origin
            // at y = 0.5.
            return navigationNode.GetPosition() + 0.5f * Vector3.up;
        }

        protected virtual Vector3 GetElectricityOrigin(ICharacter character)
        {
            return character.transform.position;
        }

        /// <summary>
        /// Invalid nodes are ignored. A node can cover several underlying cells, and every valid
        /// one has its flammables tried.
        /// </summary>
        void TryStartFire(NavigationNode navigationNode, int fireDamage, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            if (navigationNode.IsValid())
            {
                using (ListPool<NavigationNode>.Get(out var cells))
                {
                    navigationNode.GetUnderlyingCells(cells);
                    foreach (var cell in cells)
                    {
                        if (cell.IsValid())
                        {
                            var flammables = cell.FindAnchorsWithComponent<FlammableComponentBase>();

                            foreach (var flammable in flammables)
                            {
                                if (flammable != null)
                                {
                                    PropagateFire(flammable, cell, fireDamage, characterDamaged, previewContext);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the cells within Manhattan range and skips any that are empty or outside line of
        /// sight from the source node. For example, range 3 reaches the cell 2 east and 1 north,
        /// but not the cell 2 east and 2 north. Accepted characters must match the filter, be alive
        /// and be new to the chain. Marking them at collection time keeps a later cell in the same
        /// pass from adding them twice.
        /// </summary>
        protected void CollectElectrocutionCandidates(NavigationNode navigationNode, int electricityPropagationRange, CharacterFilter damageFilter, List<ICharacter> candidates)
        {
            using (ListPool<NavigationNode>.Get(out var cellsInRange))
            {
                navigationNode.GetAdjancentCells(electricityPropagationRange, cellsInRange, DistanceAlgorithm.ManhatanDistance);

                foreach (var cell in cellsInRange)
                {
                    using (ListPool<ICharacter>.Get(out var charactersInCell))
                    {
                        cell.FindAnchorsWithComponent(charactersInCell);

                        if (charactersInCell.Count > 0
                            && collisionManager.CheckLos(battleManager.NavigationGridComponent, navigationNode, cell))
                        {
                            foreach (var character in charactersInCell)
                            {
                                if (character.MatchFilter(damageFilter)
                                    && !electrifiedCharacters.Contains(character)
                                    && !character.LifeComponent.IsDead())
                                {
                                    candidates.Add(character);
                                    electrifiedCharacters.Add(character);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One static predicate is shared by every instance; Prepare rebinds it to the current grid
        /// right before each flood fill.
        /// </summary>
        static readonly CanCrossPredicate canCrossPredicate = new();

        class CanCrossPredicate : Navigation.AStar.ICanCrossPredicate
        {
            NavigationGridComponentBase navigationGridComponent;

            public void Prepare(NavigationGridComponentBase navigationGridComponent)
            {
                this.navigationGridComponent = navigationGridComponent;
            }

            /// <summary>
            /// The origin is ignored: a step is allowed whenever the destination cell is shallow
            /// water.
            /// </summary>
            public bool Invoke(GridNodeID origin, GridNodeID destination)
            {
                var navigationNode = navigationGridComponent.GetNavigationNode(destination);
                return navigationNode.HasFlag(CellFlags.ShallowWater);
            }
        }

        /// <summary>
        /// Works only when the start cell is shallow water; the flood fill reaches connected water
        /// cells. Characters on them are accepted under the same filter, alive and new-to-chain
        /// rules used for line of sight; a null result collects nothing.
        /// </summary>
        protected void CollectWaterElectrocutionCandidates(NavigationNode navigationNode, CharacterFilter damageFilter, List<ICharacter> candidates)
        {
            if (navigationNode.HasFlag(CellFlags.ShallowWater))
            {
                canCrossPredicate.Prepare(battleManager.NavigationGridComponent);

                var waterPath = battleManager.NavigationGridComponent.FloodFill(navigationNode, canCrossPredicate,
                                    CellFlags.ShallowWater | CellFlags.Hero | CellFlags.Monster,
                                    doNotGoOutOfBounds: true);
            
                if (waterPath != null)
                {
                    using (ListPool<ICharacter>.Get(out var charactersInCell))
                    {
                        foreach (var pathNode in waterPath)
                        {
                            pathNode.FindAnchorsWithComponent(charactersInCell);
                            foreach (var character in charactersInCell)
                            {
                                if (character.MatchFilter(damageFilter)
                                    && !electrifiedCharacters.Contains(character)
                                    && !character.LifeComponent.IsDead())
                                {
                                    candidates.Add(character);
                                    electrifiedCharacters.Add(character);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base class has no queued work, so this is always false here; subclasses that delay
        /// damage override it for the async ElectrocuteFromCell.
        /// </summary>
        public virtual bool IsPropagatingDamage()
        {
            return false;
        }

        /// <summary>
        /// The spread happens at once; it needs StartFire to succeed, so each flammable spreads
        /// only once.
        /// </summary>
        protected virtual void PropagateFire(FlammableComponentBase flammableComponent, NavigationNode navigationNode, int fireDamage, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            if (flammableComponent.StartFire())
            {
                DoPropagateFire(navigationNode, fireDamage, characterDamaged, previewContext);
            }
        }

        /// <summary>
        /// Water contact first, and line of sight only when no water candidate exists. Each hit
        /// recurses through DoPropagateElectricDamage, and the shared electrified set ends the
        /// chain.
        /// </summary>
        protected virtual void PropagateElectricDamage(NavigationNode navigationNode, Vector3 origin, int electricDamage, int electricityPropagationDistance, CharacterFilter damageFilter, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            using (ListPool<ICharacter>.Get(out var candidates))
            {
                CollectWaterElectrocutionCandidates(navigationNode, CharacterFilter.All, candidates);

                if (candidates.Count > 0)
                {
                    foreach (var candidate in candidates)
                    {
                        DoPropagateElectricDamage(candidate, electricDamage, damageFilter, characterDamaged, previewContext);
                    }
                }
                else
                {
                    using (ListPool<ICharacter>.Get(out var lineOfSightCandidates))
                    {
                        CollectElectrocutionCandidates(navigationNode, electricityPropagationDistance, damageFilter, lineOfSightCandidates);
                        foreach (var character in lineOfSightCandidates)
                        {
                            DoPropagateElectricDamage(character, electricDamage, damageFilter, characterDamaged, previewContext);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a fresh chain from a cell but skips the target-cell step of PropagateDamage.
        /// initialRange applies only to the first jump; later jumps use
        /// ElectricityPropagationDistance.
        /// </summary>
        public void ElectrocuteFromCell(NavigationNode navigationNode, Vector3 origin, int electricDamage, int initialRange, CharacterFilter damageFilter, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            electrifiedCharacters.Clear();
            PropagateElectricDamage(navigationNode, origin, electricDamage, initialRange, damageFilter, characterDamaged, previewContext);
        }

        /// <summary>
        /// ElectrocuteFromCell for an effect: outside immediate contexts it waits until the chain
        /// has dealt all its damage.
        /// </summary>
        public async UniTask ElectrocuteFromCell(NavigationNode navigationNode, Vector3 origin, int electricDamage, int initialRange, CharacterFilter damageFilter, ICollection<ICharacter> characterDamaged,
            CardEngine.CardEffect.CardEffectContext effectContext, CardEngine.CardEffect.PreviewContext previewContext, CancellationToken cancellationToken)
        {
            ElectrocuteFromCell(navigationNode, origin, electricDamage, initialRange, damageFilter, characterDamaged, previewContext);
            if (!effectContext.immediate)
            {
                // Polls IsPropagatingDamage each frame; cancelling the token ends the wait early.
                await UniTask.WaitWhile(IsPropagatingDamage, cancellationToken: cancellationToken);
            }
        }

        /// <summary>
        /// The electricity range from a character: no character changes it in this version, so the
        /// range comes back as it is.
        /// </summary>
        public static int ApplyConductorModifier(ICharacter character, int range)
        {
            return range;
        }

        /// <summary>
        /// A character standing in shallow water is hit twice and its preview shows the sum; for
        /// example, damage 3 gives two hits of 3 and a preview of 6. The chain then continues from
        /// the character's cell and height with the full single damage, not the doubled value.
        /// </summary>
        protected void DoPropagateElectricDamage(ICharacter character, int electricDamage, CharacterFilter damageFilter, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            var presentedDamage = electricDamage;

            // Has damaged
            characterDamaged?.Add(character);

            ApplyElectricDamage(character, electricDamage);

            if (character.NavigationAnchor.CurrentCell.HasFlag(CellFlags.ShallowWater))
            {
                // If we are in water, we need to apply a second electric damage
                presentedDamage += electricDamage;
                ApplyElectricDamage(character, electricDamage);
            }
            
            previewContext?.AddElectrocutionPreview(character.NavigationAnchor.CurrentCell, presentedDamage);

            PropagateElectricDamage(character.NavigationAnchor.CurrentCell, GetElectricityOrigin(character), electricDamage, ElectricityPropagationDistance, damageFilter, characterDamaged, previewContext);
        }

        protected void DoPropagateFire(NavigationNode navigationNode, int fireDamage, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            // The preview is recorded before damage so it covers the cell even when nothing on it
            // is alive.
            previewContext?.AddFirePreview(navigationNode, fireDamage);
            
            using (ListPool<BaseLifeComponent>.Get(out var lifeComponents))
            {
                navigationNode.FindAnchorsWithComponent(lifeComponents);
                foreach (var lifeComponent in lifeComponents)
                {
                    if (lifeComponent != null)
                    {
                        if (lifeComponent.TryGetComponent<ICharacter>(out var character)
                            && characterDamaged != null)
                        {
                            characterDamaged.Add(character);
                        }

                        // Fire damage carries no dealer, and every life component on the cell
                        // takes it, whether or not it belongs to a character.
                        lifeComponent.ApplyDamage(new DamageContext(fireDamage, null, null, DamageType.Fire));
                    }
                }
            }

            // Fire spreads to a neighbour only if that cell holds an idle flammable; burned or
            // burning ones refuse StartFire, so the spread stops.
            for (var i = 0; i < navigationNode.GetNeighboorsCount(); ++i)
            {
                var neighboor = navigationNode.GetNeighboor(i);
                if (neighboor.IsValid())
                {
                    TryStartFire(neighboor, fireDamage, characterDamaged, previewContext);
                }
            }
        }

        /// <summary>
        /// Null characters are ignored. Every electric hit in a chain goes through here, which lets
        /// subclasses attach effects to it.
        /// </summary>
        protected virtual void ApplyElectricDamage(ICharacter character, int electricDamage)
        {
            if (character != null)
            {
                // The preview battle strikes its copies without telling it.
                if (!(battleManager is Battle.PreviewBattleManager))
                {
                    Debug.Log($"Electricity strikes {character.name} on {character.NavigationAnchor.CurrentCell} for {electricDamage}");
                }
                character.LifeComponent.ApplyDamage(new DamageContext(electricDamage, null, null, DamageType.Electric));
            }
        }

        /// <summary>
        /// Characters already part of the current chain, shared by both collectors, so no one is
        /// struck twice in one chain.
        /// </summary>
        readonly private List<ICharacter> electrifiedCharacters = new();
    }
}
