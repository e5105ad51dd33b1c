/*
 * Deals damage from a card or monster effect to its targets and to every living character inside
 * each target's effect range, and writes the resulting numbers into preview text. OnApplyEffect
 * runs DoApplyEffect. DoApplyEffect builds a base damage from a flat value, optional weapon or
 * magic damage and the base modifiers. It then works out each target's damage with extra damage,
 * target modifiers, a doubling multiplier and post-target modifiers. Each hit character goes
 * through a prepare-attack trigger, an optional dodge, its life component and follow-up triggers
 * before damage is propagated from the cell. The three modifier lists get their condition types
 * set after deserialization.
 */
using Cysharp.Threading.Tasks;
using GameplayAttributes;
using EVROLIN;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Pool;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class ApplyDamage : CardEffectBase, IMonsterEffect, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Chooses whether the card user's weapon adds to the damage, and which of its stats is
        /// added.
        /// </summary>
        private enum WeaponDamageType
        {
            /// <summary>
            /// Only the flat damage and the modifiers count; a card user is not required.
            /// </summary>
            None,

            /// <summary>
            /// Adds the user's weapon damage, flags the hit as Weapon and lets a bow's loaded arrow
            /// add its damage type.
            /// </summary>
            WeaponDamage,

            /// <summary>
            /// Adds the user's weapon magic damage and flags the hit as Magic.
            /// </summary>
            MagicDamage
        }

        /// <summary>
        /// Decides whether hit characters get a dodge attempt.
        /// </summary>
        private enum Dodgeable
        {
            /// <summary>
            /// Dodge depends on the attacker: never with a bow, only for weapon damage when the
            /// user is a hero, otherwise always.
            /// </summary>
            Auto,
            
            Yes,
            
            No
        }
        
        /// <summary>
        /// Damage type flags OR-ed into whatever type the weapon supplies, and also used to pick
        /// help entries.
        /// </summary>
        [SerializeField] private EVROLIN.DamageType additionalDamageType;
        
        /// <summary>
        /// When set, the card user becomes the only target and the context's targets are ignored.
        /// </summary>
        [SerializeField] private bool applyToSelf;

        [SerializeField] private WeaponDamageType applyWeaponDamage;
        
        /// <summary>
        /// Flat damage that the weapon or magic damage is added to before any modifier runs.
        /// </summary>
        [SerializeField] private int damage;

        [SerializeField] private Dodgeable dodgeable;
        
        /// <summary>
        /// When set, each character in a target's range gets damage recomputed with itself as
        /// target, instead of sharing the damage computed for the target.
        /// </summary>
        [SerializeField] private bool recomputeDamagePerTarget;
        
        /// <summary>
        /// Makes OnApplyEffect wait for the propagation manager to finish, unless the context is
        /// immediate.
        /// </summary>
        [SerializeField] private bool waitForDamagePropagation = true;

        /// <summary>
        /// Turns each target into the cells whose living characters are hit, and fills smart-string
        /// arguments for its own text.
        /// </summary>
        [SerializeField] private EffectRange effectRange;
            
        /// <summary>
        /// Applied once to the base damage with no target; their conditions are set to effect
        /// conditions after deserialization.
        /// </summary>
        [SerializeReference] private List<DamageModifier.DamageModifierBase> damageModifiers = new();

        /// <summary>
        /// Applied per target and skipped when there is no target; their conditions are set to
        /// target conditions.
        /// </summary>
        [SerializeReference] private List<DamageModifier.DamageModifierBase> targetDamageModifiers = new();

        /// <summary>
        /// Applied last, both to the value added as the context's base damage and at the end of
        /// every target damage computation.
        /// </summary>
        [SerializeReference] private List<DamageModifier.DamageModifierBase> postTargetDamageModifiers = new();
        
        [SerializeField] private string descriptionToken = "damage";
        
        /// <summary>
        /// Blackboard key that receives the summed target damage, or damage plus additional damage
        /// when there is no target; nothing is written when it is null.
        /// </summary>
        [SerializeField] private string blackBoardValueTotalDamageApplied;
        
        [SerializeField] private string weaponDamageToken = "weapon_damage";
        
        /// <summary>
        /// Applied to characters found in range only when effectRange is not set.
        /// </summary>
        [SerializeField] private CharacterFilter characterFilter = CharacterFilter.All;

        /// <summary>
        /// Returns the types that implement the base damage modifier interface, found through the
        /// helper's derived-class lookup.
        /// </summary>
        private IEnumerable<Type> GetDamageModifierClasses()
        {
            return Helpers.Class.GetDerivedClass<DamageModifier.IBaseDamageModifier>();
        }
        
        /// <summary>
        /// Returns the types that implement the target damage modifier interface.
        /// </summary>
        private IEnumerable<Type> GetTargetDamageModifierClasses()
        {
            return Helpers.Class.GetDerivedClass<DamageModifier.ITargetDamageModifier>();
        }

        /// <summary>
        /// Base modifiers use effect conditions because they run without a target.
        /// </summary>
        private void UpdateDamageModifiersCondition()
        {
            foreach (DamageModifier.DamageModifierBase damageModifier in this.damageModifiers)
            {
                damageModifier.SetConditionType<CardCondition.IEffectCondition>();
            }
        }
        
        private void UpdatePostTargetDamageModifiersCondition()
        {
            foreach (DamageModifier.DamageModifierBase damageModifier in this.postTargetDamageModifiers)
            {
                damageModifier.SetConditionType<CardCondition.IEffectCondition>();
            }
        }
        
        /// <summary>
        /// Target modifiers receive a target in Apply, so their conditions are switched to target
        /// conditions.
        /// </summary>
        private void UpdateTargetDamageModifiersCondition()
        {
            foreach (DamageModifier.DamageModifierBase damageModifier in this.targetDamageModifiers)
            {
                damageModifier.SetConditionType<CardCondition.ITargetCondition>();
            }
        }

        /// <summary>
        /// Allows DoApplyEffect to run with a preview context and write its damage numbers into
        /// card text.
        /// </summary>
        public override bool SupportPreview => true;

        public override bool IsAttackEffect()
        {
            return true;
        }

        /// <summary>
        /// Left empty; the callback interface needs it, and only deserialization has work to do.
        /// </summary>
        public void OnBeforeSerialize()
        {
            
        }

        /// <summary>
        /// Runs each time the asset is deserialized, so newly added modifiers get their condition
        /// type without manual setup.
        /// </summary>
        public void OnAfterDeserialize()
        {
            UpdateDamageModifiersCondition();
            UpdateTargetDamageModifiersCondition();
            UpdatePostTargetDamageModifiersCondition();
        }

        /// <summary>
        /// Returns the context weapon only when a card user exists and weapon or magic damage is
        /// chosen; otherwise null, so the DamageContext carries no weapon and CollectWeaponsUsed
        /// adds none.
        /// </summary>
        private IWeapon GetAttackWeapon(CardEffectContext effectContext)
        {
            if (effectContext.CardUser != null)
            {
                if (this.applyWeaponDamage == WeaponDamageType.WeaponDamage ||
                    this.applyWeaponDamage == WeaponDamageType.MagicDamage)
                {
                    return effectContext.Weapon;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the attack weapon from GetAttackWeapon to the attack set, so effects that deal only
        /// flat damage add no weapon.
        /// </summary>
        public override void CollectWeaponsUsed(HashSet<IWeapon> attackWeapons, HashSet<IWeapon> defendWeapons,
            CardEffectContext effectContext)
        {
            base.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);

            IWeapon weapon = this.GetAttackWeapon(effectContext);
            if (weapon != null)
            {
                attackWeapons.Add(weapon);
            }
        }

        /// <summary>
        /// The wait runs after all hits and triggers, so the effect only completes once propagated
        /// damage has also settled.
        /// </summary>
        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            await this.DoApplyEffect(effectContext, previewContext, cancellationToken);

            if (!effectContext.immediate && this.waitForDamagePropagation)
            {
                // Wait for all damage have been propagated
                await UniTask.WaitWhile(() => effectContext.DamagePropagationManager.IsPropagatingDamage(),
                    cancellationToken: cancellationToken);
            }
        }

        /// <summary>
        /// Reads the weapon's damage type attribute when weapon or magic damage is chosen and the
        /// weapon has an attributes component; otherwise returns None so only the additional type
        /// and later flags remain.
        /// </summary>
        private DamageType GetWeaponDamageType(CardEffectContext effectContext)
        {
            if (effectContext.Weapon != null && effectContext.Weapon.AttributesComponent != null)
            {
                if (this.applyWeaponDamage == WeaponDamageType.WeaponDamage ||
                    this.applyWeaponDamage == WeaponDamageType.MagicDamage)
                {
                    return effectContext.Weapon.AttributesComponent.GetCurrentValue(
                        GlobalSettings.GameplayAttributes.weaponDamageType
                    );
                }
            }

            return DamageType.None;
        }

        /// <summary>
        /// Writes preview strings first so the weapon token and range arguments show even if this
        /// method later returns early.
        /// </summary>
        private async UniTask DoApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            if (effectContext.CardUser != null)
            {
                if (this.applyWeaponDamage == WeaponDamageType.WeaponDamage)
                {
                    // Shows the raw weapon damage, before modifiers, under the weapon token.
                    previewContext?.SetSmartStringArg(this.weaponDamageToken, $"<color=red>{effectContext.CardUser.GetWeaponDamage(effectContext.WeaponFilter)}</color>");
                }
                else if (this.applyWeaponDamage == WeaponDamageType.MagicDamage)
                {
                    previewContext?.SetSmartStringArg(this.weaponDamageToken, $"<color=red>{effectContext.CardUser.GetWeaponMagicDamage(effectContext.WeaponFilter)}</color>");
                }
            }

            this.effectRange.PrepareSmartStringArgs(effectContext, previewContext);

            // ComputeBaseDamage reads CardUser whenever weapon or magic damage is chosen, so
            // without a user nothing more is done.
            if (this.applyWeaponDamage != WeaponDamageType.None && effectContext.CardUser == null)
            {
                return;
            }

            int damage = this.ComputeBaseDamage(effectContext, previewContext);
            // The context's base damage gets post-target modifiers applied to the base, while the
            // unmodified base feeds ComputeTargetDamage, which applies them again at its end.
            effectContext.AddBaseDamage(ApplyPostTargetDamageModifiers(damage, effectContext, previewContext));

            // Flags combine bitwise: for example, a weapon of type Fire with additional type
            // Poison, using weapon damage, gives Fire | Poison | Weapon.
            DamageType damageType = this.GetWeaponDamageType(effectContext) | this.additionalDamageType;

            // The bow check also controls the arrow type below and turns off the Auto dodge check.
            bool isBowUsed = effectContext.Weapon as HeroWeapon != null &&
                             effectContext.Weapon.MatchFilter(HeroWeapon.CategoryFlags.Bow);

            if (this.applyWeaponDamage == WeaponDamageType.WeaponDamage)
            {
                damageType |= DamageType.Weapon;

                if (isBowUsed)
                {
                    ArrowDescriptor loadedArrow = effectContext.Weapon.AttributesComponent.GetCurrentValue(
                        GlobalSettings.GameplayAttributes.loadedArrow);

                    // A bow with no arrow loaded adds no extra type.
                    if (loadedArrow != null)
                    {
                        damageType |= loadedArrow.AdditionalDamageType;
                    }
                }
            }

            if (this.applyWeaponDamage == WeaponDamageType.MagicDamage)
            {
                damageType |= DamageType.Magic;
            }

            // Compute target damage and apply
            if (effectContext.HasTargets() || (this.applyToSelf && effectContext.CardUser != null))
            {
            // With applyToSelf the user is the only target, so the user's own range is what gets
            // hit.
            TargetList targetList;
            if (this.applyToSelf)
            {
                targetList = new TargetList(new Target(effectContext.CardUser));
            }
            else
            {
                targetList = effectContext.targets;
            }
            
            // Start at the extreme int values so the first target sets both; with targets 5 and 9
            // the preview later shows 5-9.
            int minTargetDamage = Int32.MaxValue;
            int maxTargetDamage = Int32.MinValue;
            // Sum of each target's computed damage, before dodges and life component changes,
            // written to the blackboard at the end.
            int totalTargetDamage = 0;
            // Holds the additional damage from the most recent prepare-attack trigger, not a sum
            // over characters.
            int totalAdditionalDamage = 0;
            int targetDamage = 0;

            foreach (Target target in targetList.targets)
            {
                // Computed once per target and reused for every character in its range unless
                // recomputeDamagePerTarget is set.
                targetDamage = this.ComputeTargetDamage(damage, effectContext, previewContext, target);
                
                if (targetDamage < minTargetDamage)
                {
                    minTargetDamage = targetDamage;
                }
                if (targetDamage > maxTargetDamage)
                {
                    maxTargetDamage = targetDamage;
                }
                
                totalTargetDamage += targetDamage;
                
                // Taken from a shared pool and released after the range preview is recorded, so it
                // must not be kept past this iteration.
                List<EVROLIN.Navigation.NavigationNode> rangeCells = ListPools.navigationCellPool.Get();

                this.effectRange.ComputeEffectRange(effectContext, target, rangeCells);

                foreach (var rangeCell in rangeCells)
                {
                    using(ListPools.characterPool.Get(out List<ICharacter> charactersInRange))
                    {
                        // Only characters that are not dead are collected, so a character killed
                        // earlier in this loop is not hit again from a later cell.
                        rangeCell.FindAnchorsWithComponent(charactersInRange, character => !character.LifeComponent.IsDead());
                        
                        foreach (ICharacter character in charactersInRange)
                        {
                            // Note: For AOE, the characterFilter is also applied if effectRange is set so no need to check filter here (only in case effectRange is not set)
                            if (this.effectRange.IsSet() || character.MatchFilter(this.characterFilter))
                            {
                                if (this.recomputeDamagePerTarget)
                                {
                                    // This overwrites targetDamage, so the propagation call for
                                    // this cell uses the value of the last character hit.
                                    targetDamage = this.ComputeTargetDamage(damage, effectContext, previewContext, new Target(character));
                                }
                                
                                DamageContext damageContext = new DamageContext(targetDamage,
                                    effectContext.CardUser,
                                    this.GetAttackWeapon(effectContext), damageType);

                                // compute undodgeable
                                bool performAutoDodgeCheck = this.dodgeable == Dodgeable.Yes;

                                if (this.dodgeable == Dodgeable.Auto)
                                {
                                    if (isBowUsed)
                                    {
                                        performAutoDodgeCheck = false;
                                    }
                                    else if (effectContext.CardUser != null && effectContext.CardUser.MatchFilter(CharacterFilter.Hero))
                                    {
                                        // A hero's magic damage cannot be dodged, while weapon
                                        // damage can.
                                        performAutoDodgeCheck = this.applyWeaponDamage == WeaponDamageType.WeaponDamage;
                                    }
                                    else
                                    {
                                        performAutoDodgeCheck = true;
                                    }

                                }

                                if (!performAutoDodgeCheck)
                                {
                                    // Flags the preview text as undodgeable when any hit character
                                    // gets no dodge check.
                                    previewContext?.SetSmartStringArg("undodgeable", "true");
                                }

                                PreviewContext previewContextToApply = null;
                                // Triggered effects only get a preview context when the preview
                                // asks for effects, so in other previews they run without one.
                                if (previewContext is {PreviewEffect: true})
                                {
                                    previewContextToApply = previewContext;
                                }

                                if (effectContext.BattleManager != null)
                                {
                                    // Lets other effects react to the attack before dodging; any
                                    // additional damage sources they add are merged into
                                    // damageContext.
                                    CardEffect.Triggers.OnCharacterPrepareAttack onCharacterPrepareAttack =
                                        CardEffect.Triggers.TriggerPool
                                            .Acquire<CardEffect.Triggers.OnCharacterPrepareAttack>()
                                            .Init(effectContext.CardUser, character, damageContext);
                                
                                    await effectContext.BattleManager.ApplyTriggeredEffects(onCharacterPrepareAttack, effectContext, cancellationToken, 
                                        previewContextToApply);
                                
                                    onCharacterPrepareAttack.MergeAdditionalDamageSources(ref damageContext);

                                    totalAdditionalDamage = onCharacterPrepareAttack.GetTotalAdditionalDamage();
                                
                                    // Each trigger is released to the pool only after its awaited
                                    // effects have finished with it.
                                    CardEffect.Triggers.TriggerPool.Release(onCharacterPrepareAttack);
                                }
                                
                                // The target can dodge the attack->  0 damage
                                int initDamage = damageContext.damageValue;
                                if (performAutoDodgeCheck &&
                                    character.TryGetComponent(out IDodgeComponent dodgeComponent))
                                {
                                    // Marked dodged before the roll; the dodge component returns
                                    // the damage that gets through, and 0 sends the hit to the
                                    // fully dodged branch.
                                    damageContext.dodged = true;
                                    damageContext.damageValue = dodgeComponent.TryDodgeDamage(damageContext);
                                }

                                // Any damage left after dodging counts as a hit, and the character
                                // is recorded in characterDamaged, which is also passed to damage
                                // propagation.
                                if (damageContext.damageValue > 0)
                                {
                                    // apply damage
                                    effectContext.characterDamaged.Add(character);
                                    // The life component returns the damage actually taken, which
                                    // replaces the value in damageContext for the triggers below.
                                    damageContext.damageValue = character.LifeComponent.ApplyDamage(damageContext);

                                    if (effectContext.BattleManager != null)
                                    {
                                        CardEffect.Triggers.OnCharacterAttacked onCharacterAttacked =
                                            CardEffect.Triggers.TriggerPool
                                                .Acquire<CardEffect.Triggers.OnCharacterAttacked>()
                                                .Init(character, damageContext, initDamage);
                                
                                        await effectContext.BattleManager.ApplyTriggeredEffects(onCharacterAttacked, effectContext, cancellationToken, 
                                            previewContextToApply);
                                
                                        CardEffect.Triggers.TriggerPool.Release(onCharacterAttacked);
                                    }

                                    // Take-damage and death triggers only fire when the life
                                    // component reported damage above zero.
                                    if (damageContext.damageValue > 0)
                                    {
                                        if (effectContext.BattleManager != null)
                                        {
                                            // The third Init argument tells listeners whether this
                                            // hit killed the character.
                                            CardEffect.Triggers.OnCharacterTakeDamage onCharacterTakeDamage =
                                                CardEffect.Triggers.TriggerPool
                                                    .Acquire<CardEffect.Triggers.OnCharacterTakeDamage>().
                                                    Init(character, damageContext, character.LifeComponent.IsDead());

                                            await effectContext.BattleManager.ApplyTriggeredEffects(onCharacterTakeDamage, effectContext, cancellationToken,
                                                previewContextToApply);
                                                
                                            CardEffect.Triggers.TriggerPool.Release(onCharacterTakeDamage);
                                        }

                                        if (character.LifeComponent.IsDead())
                                        {
                                            if (effectContext.BattleManager != null)
                                            {
                                                CardEffect.Triggers.OnCharacterDie onCharacterDie =
                                                    CardEffect.Triggers.TriggerPool
                                                        .Acquire<CardEffect.Triggers.OnCharacterDie>()
                                                        .Init(character, damageContext);
                                        
                                                await effectContext.BattleManager.ApplyTriggeredEffects(onCharacterDie, effectContext, cancellationToken, 
                                                    previewContextToApply);
                                        
                                                CardEffect.Triggers.TriggerPool.Release(onCharacterDie);
                                            }
                                        }                                        
                                    }
                                    
                                    // Records the damage actually taken, after dodge and life
                                    // component, per character.
                                    effectContext.AddTargetDamage(character, damageContext.damageValue);
                                }
                                else
                                {
                                    // Totally dodged -> Still apply 0 hit damage to do all special damage things
                                    damageContext.damageValue = character.LifeComponent.ApplyDamage(damageContext);

                                    if (effectContext.BattleManager != null)
                                    {
                                        CardEffect.Triggers.OnCharacterAttacked onCharacterAttacked =
                                            CardEffect.Triggers.TriggerPool
                                                .Acquire<CardEffect.Triggers.OnCharacterAttacked>()
                                                .Init(character, damageContext, initDamage);
                                
                                        await effectContext.BattleManager.ApplyTriggeredEffects(onCharacterAttacked, effectContext, cancellationToken, 
                                            previewContextToApply);
                                
                                        CardEffect.Triggers.TriggerPool.Release(onCharacterAttacked);
                                    }
                                }
                            }
                        }   
                        
                        // Propagation runs once per range cell with targetDamage and no weapon,
                        // after that cell's characters have been handled.
                        DamagePropagationManagerBase damagePropagationManager =
                            effectContext.DamagePropagationManager;
                        
                        if (damagePropagationManager is not null)
                        {
                            Target rangeTarget = new Target(rangeCell);
                            damagePropagationManager.PropagateDamage(rangeTarget,
                                new DamageContext(targetDamage, effectContext.CardUser, null, damageType),
                                effectContext.characterDamaged, previewContext);
                        }
                    }
                }
                
                // Range cells are added to the preview before the pooled list is returned.
                previewContext?.AddRangePreview(rangeCells);

                ListPools.navigationCellPool.Release(rangeCells);
            }
            
            // Equal min and max shows a single number, e.g. 7, or 7+2 with 2 additional damage;
            // differing values show a range such as 5-9 and leave out the additional damage.
            if (minTargetDamage == maxTargetDamage)
            {
                if (totalAdditionalDamage == 0)
                {
                    previewContext?.SetSmartStringArg(this.descriptionToken, $"<color=red>{minTargetDamage}</color>");
                }
                else
                {
                    previewContext?.SetSmartStringArg(this.descriptionToken, $"<color=red>{minTargetDamage}+{totalAdditionalDamage}</color>");
                }
            }
            else
            {
                previewContext?.SetSmartStringArg(this.descriptionToken, $"<color=red>{minTargetDamage}-{maxTargetDamage}</color>");
            }
            
            if (this.blackBoardValueTotalDamageApplied != null)
            {
                effectContext.AddValueToBlackBoard(this.blackBoardValueTotalDamageApplied, totalTargetDamage); 
            }
            
        } // End has target or applyToSelf
            else if (previewContext != null)
            {
                // Only a preview without targets reaches here, to show the damage the card would
                // deal.
                try
                {
                    int totalAdditionalDamage = 0;

                    // No preview target -> Just write the damage
                    damage = this.ComputeTargetDamage(damage, effectContext, previewContext, null);

                    if (effectContext.BattleManager != null)
                    {
                        PreviewContext previewContextToApply = previewContext.PreviewEffect ? previewContext : null;
                        DamageContext damageContext = new DamageContext(damage, effectContext.CardUser,
                            this.GetAttackWeapon(effectContext), damageType);

                        // The prepare-attack trigger runs with no defender, so previews can
                        // include additional damage other effects would add.
                        CardEffect.Triggers.OnCharacterPrepareAttack onCharacterPrepareAttack =
                            CardEffect.Triggers.TriggerPool.Acquire<CardEffect.Triggers.OnCharacterPrepareAttack>()
                                .Init(effectContext.CardUser, null, damageContext);
                            
                        await effectContext.BattleManager.ApplyTriggeredEffects(onCharacterPrepareAttack, effectContext, cancellationToken, 
                            previewContextToApply);

                        onCharacterPrepareAttack.MergeAdditionalDamageSources(ref damageContext);

                        totalAdditionalDamage = onCharacterPrepareAttack.GetTotalAdditionalDamage();
                            
                        CardEffect.Triggers.TriggerPool.Release(onCharacterPrepareAttack);
                    }
                    
                    if (totalAdditionalDamage == 0)
                    {
                        previewContext.SetSmartStringArg(this.descriptionToken, $"<color=red>{damage}</color>");
                    }
                    else
                    {
                        previewContext.SetSmartStringArg(this.descriptionToken, $"<color=red>{damage}+{totalAdditionalDamage}</color>");
                    }
                    
                    if (this.blackBoardValueTotalDamageApplied != null)
                    {
                        // Stores the previewed total, e.g. 7 damage plus 2 additional gives 9.
                        effectContext.AddValueToBlackBoard(this.blackBoardValueTotalDamageApplied, damage + totalAdditionalDamage); 
                    }
                }
                catch (CardEffectContext.BlackBoardValueNotFoundException)
                {
                    
                }
            }
        }

        /// <summary>
        /// Precondition: CardUser is non-null when weapon or magic damage is chosen, which
        /// DoApplyEffect ensures before calling.
        /// </summary>
        private int ComputeBaseDamage(CardEffectContext effectContext, PreviewContext previewContext)
        {
            int damage = this.damage;
                
                if (this.applyWeaponDamage == WeaponDamageType.WeaponDamage)
                {
                    // For example, flat damage 3 with weapon damage 4 gives 7 before the base
                    // modifiers run.
                    damage += effectContext.CardUser.GetWeaponDamage(effectContext.WeaponFilter);
                }

                if (this.applyWeaponDamage == WeaponDamageType.MagicDamage)
                {
                    damage += effectContext.CardUser.GetWeaponMagicDamage(effectContext.WeaponFilter);
                }

            if (this.damageModifiers != null)
            {
                foreach (DamageModifier.DamageModifierBase damageModifier in this.damageModifiers)
                {
                    try
                    {
                        // Modifiers run in list order, each receiving the previous result and
                        // truncated to int.
                        damage = (int) damageModifier.Apply(damage, effectContext, previewContext, null);
                    }
                    catch (CardEffectContext.BlackBoardValueNotFoundException e)
                    {
                        // In a preview a modifier whose blackboard value is missing is skipped and
                        // damage stays unchanged; outside a preview the exception propagates.
                        if (previewContext == null)
                        {
                            throw e;
                        }
                    }
                }
            }

            return damage;
        }
        
        private int ComputeTargetDamage(int damage, CardEffectContext effectContext, PreviewContext previewContext,
            Target target)
        {
            // Extra weapon damage from the context applies to every target; a per-character bonus
            // is added only when the target has a character with an entry.
            damage += effectContext.extraWeaponDamage;
            if (target != null && target.character != null &&
                effectContext.targetExtraWeaponDamage.ContainsKey(target.character))
            {
                damage += effectContext.targetExtraWeaponDamage[target.character];
            }

            // Target modifiers only run for a real target, so the no-target preview skips them.
            if (this.targetDamageModifiers != null && target != null)
            {
                foreach (DamageModifier.DamageModifierBase damageModifier in this.targetDamageModifiers)
                {
                    damage = (int) damageModifier.Apply(damage, effectContext, previewContext, target);
                }
            }

            if (effectContext.CardUser != null)
            {
                // The multiplier counts doublings, not a factor: 5 damage with a value of 2
                // becomes 5, 10, 20; zero or negative leaves it unchanged.
                int damageMultiplier = effectContext.CardUser.AttributesComponent.GetCurrentValue<int>(GlobalSettings.GameplayAttributes.temporaryDamageMultiplier);
                for (int i = 0; i < damageMultiplier; i++)
                {
                    damage *= 2;
                }
            }

            return ApplyPostTargetDamageModifiers(damage, effectContext, previewContext);
        }

        /// <summary>
        /// Runs each post-target modifier in order with no target, truncating each result to int.
        /// </summary>
        private int ApplyPostTargetDamageModifiers(int damage, CardEffectContext effectContext, PreviewContext previewContext)
        {
            if(this.postTargetDamageModifiers != null)
            {
                foreach (DamageModifier.DamageModifierBase damageModifier in this.postTargetDamageModifiers)
                {
                    damage = (int) damageModifier.Apply(damage, effectContext, previewContext, null);
                }
            }

            return damage;
        }

        /// <summary>
        /// Gives every modifier in all three lists the chance to fill its own smart-string
        /// arguments.
        /// </summary>
        public override void OnPrepareSmartString(CardEffectContext effectContext, PreviewContext previewContext, bool effectApplied)
        {
            foreach (DamageModifier.DamageModifierBase damageModifier in this.damageModifiers)
            {
                damageModifier.OnPrepareSmartString(effectContext, previewContext); 
            }
            foreach (DamageModifier.DamageModifierBase damageModifier in this.targetDamageModifiers)
            {
                damageModifier.OnPrepareSmartString(effectContext, previewContext); 
            }
            foreach (DamageModifier.DamageModifierBase damageModifier in this.postTargetDamageModifiers)
            {
                damageModifier.OnPrepareSmartString(effectContext, previewContext); 
            }
        }

        /// <summary>
        /// Adds help entries for the additional damage types, and for weapon or magic damage when
        /// that option is chosen.
        /// </summary>
        protected override void OnCollectHelpData(EVROLIN.GameUI.HelpDataCollection helpDatas)
        {
            GlobalSettings.HelpSettings.CollectHelpData(this.additionalDamageType, helpDatas);
            if (this.applyWeaponDamage == WeaponDamageType.WeaponDamage)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.weaponDamage);
            }

            if (this.applyWeaponDamage == WeaponDamageType.MagicDamage)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.weaponMagicDamage);
            }
        }
    }
}
