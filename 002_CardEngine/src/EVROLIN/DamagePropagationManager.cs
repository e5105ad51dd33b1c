/*
 * Adds timing and visuals to the fire and electricity spreading of the base class. Fire that
 * reaches a flammable with a positive propagation time, and electricity that jumps by line of
 * sight while a delay or duration is set, are queued with their times and resolved in Update.
 * Lightning bolts and per-hit electricity effects are taken from the prefab pool and destroyed
 * when their time runs out. IsPropagatingDamage reports whether fire or electrocution entries
 * remain, so callers can wait for a chain to finish; the effects list is not counted.
 */
using System.Collections.Generic;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;
using UnityEngine.Pool;
using EVROLIN.Navigation;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    public class DamagePropagationManager : DamagePropagationManagerBase
    {
        /// <summary>
        /// Range in cells for every line-of-sight jump, handed to the base class through
        /// ElectricityPropagationDistance.
        /// </summary>
        [SerializeField]
        int electricityPropagationDistance = 3;

        /// <summary>
        /// Seconds between a bolt appearing and its target taking damage; for example, a jump
        /// queued at Time.time 10 deals damage on the first frame after 11.
        /// </summary>
        [SerializeField]
        float electricityPropagationDelay = 1.0f;

        /// <summary>
        /// Seconds a bolt and each hit effect stay before being destroyed; with the default 2, a
        /// jump queued at Time.time 10 is removed on the first frame after 12. When this and the
        /// delay are both zero, jumps hit at once and no bolt is spawned.
        /// </summary>
        [SerializeField]
        float electricityDuration = 2.0f;

        [SerializeField]
        LightningBoltPrefabScript lightningPrefab;

        [SerializeField]
        GameObject elelectricityFxPrefab;

        /// <summary>
        /// A cell whose fire damage and further spread wait until startTime; characterDamaged is
        /// the caller's collection, carried so delayed hits are still recorded there.
        /// </summary>
        private class PendingFire
        {
            public NavigationNode navigationNode;
            public int fireDamage;
            public float startTime;
            public ICollection<ICharacter> characterDamaged;
        }

        private readonly List<PendingFire> pendingFires = new();

        /// <summary>
        /// One queued line-of-sight jump; hasDoneDamage makes sure the target is hit exactly once,
        /// whether at startTime or at destroyTime.
        /// </summary>
        private class PendingElectrocution
        {
            public ICharacter target;
            public int damage;
            public bool hasDoneDamage;
            public float startTime;
            public float destroyTime;
            public CharacterFilter damageFilter;
            public LightningBoltPrefabScript lightningInstance;
            public ICollection<ICharacter> characterDamaged;
        }

        private readonly List<PendingElectrocution> pendingElectrocutions = new();

        private PrefabPools prefabPools;

        /// <summary>
        /// A spawned hit effect waiting for destroyTime; the instance may already be gone, so it is
        /// null-checked before destruction.
        /// </summary>
        private class PendingElectricityEffects
        {
            public float destroyTime;
            public GameObject electricityFxInstance;
        }

        private readonly List<PendingElectricityEffects> pendingElectricityEffects = new();

        public override int ElectricityPropagationDistance => electricityPropagationDistance;

        /// <summary>
        /// base.Awake must run first so the collision and battle managers are set before any
        /// candidates are collected.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            prefabPools = GameManagers.GetManager<PrefabPools>();
        }

        /// <summary>
        /// Hit effects are left out, so a waiting caller resumes once all damage is dealt even
        /// while effects are still showing.
        /// </summary>
        public override bool IsPropagatingDamage()
        {
            return pendingFires.Count > 0
                || pendingElectrocutions.Count > 0;
        }

        protected override void PropagateFire(FlammableComponentBase flammableComponent, NavigationNode navigationNode, int fireDamage, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            // StartFire succeeds only for an idle flammable, so each flammable queues or spreads
            // at most once. The queued branch keeps no preview context, so spreads run later from
            // Update add nothing to a preview.
            if (flammableComponent.StartFire())
            {
                if (flammableComponent.FirePropagationTime > 0.0f)
                {
                    pendingFires.Add(new()
                    {
                        navigationNode = navigationNode,
                        fireDamage = fireDamage,
                        startTime = Time.time + flammableComponent.FirePropagationTime,
                        characterDamaged = characterDamaged
                    });
                }
                else
                {
                    DoPropagateFire(navigationNode, fireDamage, characterDamaged, previewContext);
                }
            }
        }

        protected override void PropagateElectricDamage(NavigationNode navigationNode, Vector3 origin, int electricDamage, int electricityPropagationRange, CharacterFilter damageFilter, ICollection<ICharacter> characterDamaged, CardEngine.CardEffect.PreviewContext previewContext)
        {
            using (ListPool<ICharacter>.Get(out var candidates))
            {
                // Water contact comes first: characters joined to this cell through shallow water
                // are collected with CharacterFilter.All and all are hit at once, with no delay
                // and no bolt. Only when none are found does the chain fall back to line-of-sight
                // jumps within range.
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
                        CollectElectrocutionCandidates(navigationNode, electricityPropagationRange, damageFilter, lineOfSightCandidates);
                        foreach (var character in lineOfSightCandidates)
                        {
                            if (electricityPropagationDelay > 0.0f
                                || electricityDuration > 0.0f)
                            {
                                // The bolt runs from the chain's current origin to the target's
                                // half height and is shown before the damage lands.
                                var lightning = prefabPools.GetFromPool<LightningBoltPrefabScript>(lightningPrefab, true);
                                lightning.Source.transform.position = origin;
                                lightning.Destination.transform.position = GetElectricityOrigin(character);
                                lightning.gameObject.SetActive(true);

                                pendingElectrocutions.Add(new()
                                {
                                    target = character,
                                    damage = electricDamage,
                                    startTime = Time.time + electricityPropagationDelay,
                                    destroyTime = Time.time + electricityDuration,
                                    lightningInstance = lightning,
                                    damageFilter = damageFilter,
                                    characterDamaged = characterDamaged,
                                });
                            }
                            else
                            {
                                DoPropagateElectricDamage(character, electricDamage, damageFilter, characterDamaged, previewContext);
                            }
                        }
                    }
                }
            }
        }

        protected override Vector3 GetElectricityOrigin(ICharacter character)
        {
            CharacterBounds characterBounds;
            // Characters with CharacterBounds are aimed at half their height; for example, a
            // height of 2 puts the origin 1 unit above the feet. Characters without it use their
            // transform position.
            if (character.TryGetComponent(out characterBounds))
            {
                 return character.transform.position + 0.5f * characterBounds.GetCharacterHeight() * Vector3.up;
            }
            else
            {
                return character.transform.position;
            }
        }

        /// <summary>
        /// Each list is walked from the end so RemoveAt keeps the remaining indices valid. Each
        /// loop stops after its first removal, so at most one entry per list leaves per frame, and
        /// entries at lower indices are checked again on later frames.
        /// </summary>
        void Update()
        {
            if (pendingFires.Count > 0)
            {
                for (var i = pendingFires.Count - 1; i >= 0; --i)
                {
                    var pendingFire = pendingFires[i];
                    if (Time.time > pendingFire.startTime)
                    {
                        // The preview context is null because this runs after the original call
                        // has returned.
                        DoPropagateFire(pendingFire.navigationNode, pendingFire.fireDamage, pendingFire.characterDamaged, null);
                        pendingFires.RemoveAt(i);
                        break;
                    }
                }
            }

            if (pendingElectrocutions.Count > 0)
            {
                for (var i = pendingElectrocutions.Count - 1; i >= 0; --i)
                {
                    var pendingElectrocution = pendingElectrocutions[i];
                    if (Time.time > pendingElectrocution.startTime
                        && !pendingElectrocution.hasDoneDamage)
                    {
                        DoPropagateElectricDamage(pendingElectrocution.target, pendingElectrocution.damage, pendingElectrocution.damageFilter, pendingElectrocution.characterDamaged, null);
                        pendingElectrocution.hasDoneDamage = true;
                    }

                    // When the duration is shorter than the delay, destroyTime comes first and the
                    // damage is dealt here, so no queued target escapes its hit.
                    if (Time.time > pendingElectrocution.destroyTime)
                    {
                        if (!pendingElectrocution.hasDoneDamage)
                        {
                            DoPropagateElectricDamage(pendingElectrocution.target, pendingElectrocution.damage, pendingElectrocution.damageFilter, pendingElectrocution.characterDamaged, null);
                        }

                        GaoHelpers.DestroyGao(pendingElectrocution.lightningInstance);
                        pendingElectrocutions.RemoveAt(i);
                        break;
                    }
                }
            }
            
            if (pendingElectricityEffects.Count > 0)
            {
                for (var i = pendingElectricityEffects.Count - 1; i >= 0; --i)
                {
                    var pendingEffect = pendingElectricityEffects[i];
                    if (Time.time > pendingEffect.destroyTime)
                    {
                        if (pendingEffect.electricityFxInstance != null)
                        {
                            GaoHelpers.DestroyGao(pendingEffect.electricityFxInstance);
                        }

                        pendingElectricityEffects.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Every electric hit spawns its own effect at the character's half height, including both
        /// hits on a character standing in water.
        /// </summary>
        protected override void ApplyElectricDamage(ICharacter character, int electricDamage)
        {
            base.ApplyElectricDamage(character, electricDamage);
            var electricityFx = prefabPools.GetFromPool(elelectricityFxPrefab);
            electricityFx.transform.position = GetElectricityOrigin(character);
            pendingElectricityEffects.Add(new()
            {
                destroyTime = Time.time + electricityDuration,
                electricityFxInstance = electricityFx,
            });
        }
    }
}
