using System;
using System.Collections.Generic;
using Battle;
using CardEngine.CardEffect.Triggers;
using CardEngine.Debugging;
using EVROLIN;
using ExpressionEngine;
using UnityEngine.Pool;

namespace CardEngine.CardEffect
{
    /// <summary>
    /// What the effects of one card, or of one triggered reaction, share while they run in order:
    /// the targets, a blackboard of named values and the damage dealt so far. Contexts are pooled:
    /// each one made by a Create method goes back with ReleaseContext.
    /// </summary>
    public class CardEffectContext : CardEffectContextBase
    {
        public class BlackBoardValueNotFoundException : Exception
        {
            public BlackBoardValueNotFoundException(string valueName) : base($"No value named '{valueName}' on the blackboard")
            {
            }
        }

        private static readonly ObjectPool<CardEffectContext> pool = new ObjectPool<CardEffectContext>(
            () => new CardEffectContext(), actionOnRelease: context => context.Reset());

        private readonly Dictionary<string, float> blackBoard = new Dictionary<string, float>();
        private readonly Dictionary<Target, Dictionary<string, float>> targetBlackBoards = new Dictionary<Target, Dictionary<string, float>>();
        private readonly Dictionary<ICharacter, int> targetDamage = new Dictionary<ICharacter, int>();

        public TargetList targets;

        public CardLogic cardLogic;

        /// <summary>
        /// Set by an EarlyReturn effect: the effects after it do not run. A context cloned for one
        /// target passes the flag to the context it was cloned from.
        /// </summary>
        public bool EarlyReturn
        {
            get => earlyReturn;
            set
            {
                earlyReturn = value;
                if (parent != null)
                {
                    parent.EarlyReturn = value;
                }
            }
        }

        private bool earlyReturn;
        private CardEffectContext parent;

        /// <summary>
        /// Immediate contexts run their effects at once, for previews and card texts: nothing is
        /// waited for.
        /// </summary>
        public bool immediate;

        public readonly HashSet<ICharacter> characterDamaged = new HashSet<ICharacter>();

        public int extraWeaponDamage;

        public readonly Dictionary<ICharacter, int> targetExtraWeaponDamage = new Dictionary<ICharacter, int>();

        /// <summary>
        /// When false, the effects of this context fire no triggered effects.
        /// </summary>
        public bool QueueEffects { get; private set; }

        public CardEffectDebugContext DebugContext { get; set; }

        public DamagePropagationManagerBase DamagePropagationManager => BattleManager != null ? BattleManager.DamagePropagationManager : null;

        /// <summary>
        /// The damage the effects computed before looking at their targets.
        /// </summary>
        public int BaseDamage { get; private set; }

        public IReadOnlyDictionary<ICharacter, int> TargetDamage => targetDamage;

        private CardEffectContext()
        {
        }

        /// <summary>
        /// The context of a card played by cardUser on targets.
        /// </summary>
        public static CardEffectContext CreateCardEffectContext(CardLogic cardLogic, ICharacter cardUser, TargetList targets, BattleManagerBase battleManager, bool immediate = false)
        {
            CardEffectContext context = pool.Get();
            context.Setup(cardUser, cardLogic, battleManager);
            context.cardLogic = cardLogic;
            context.targets = targets;
            context.immediate = immediate;
            context.QueueEffects = true;
            context.OpenDebugContext(null);
            return context;
        }

        /// <summary>
        /// The context of the effects a character holds, fired by a trigger record: their formulas
        /// read the character as Self and the record as Trigger.
        /// </summary>
        public static CardEffectContext CreateCharacterTriggeredEffectContext(ICharacter character, CardEffectTriggerBase triggerData,
            BattleManagerBase battleManager, bool immediate = false, bool queueEffects = true)
        {
            CardEffectContext context = pool.Get();
            context.Setup(character, null, battleManager);
            context.immediate = immediate;
            context.QueueEffects = queueEffects;
            context.AdditionalVariables[TriggeredEffects.TriggerVariableName] = triggerData;
            context.AdditionalVariables["Self"] = new AdditionalVariablesHolder(typeof(ICharacter), character);
            context.OpenDebugContext(triggerData);
            return context;
        }

        /// <summary>
        /// The context of the effects a weapon holds, fired by a trigger record: their formulas read
        /// the weapon as Self, its holder as Owner and the record as Trigger.
        /// </summary>
        public static CardEffectContext CreateWeaponTriggeredEffectContext(IWeapon weapon, ICharacter owner, CardEffectTriggerBase triggerData,
            BattleManagerBase battleManager, bool immediate = false, bool queueEffects = true)
        {
            CardEffectContext context = pool.Get();
            context.Setup(owner, null, battleManager);
            context.Weapon = weapon;
            context.immediate = immediate;
            context.QueueEffects = queueEffects;
            context.AdditionalVariables[TriggeredEffects.TriggerVariableName] = triggerData;
            context.AdditionalVariables["Self"] = new AdditionalVariablesHolder(typeof(IWeapon), weapon);
            context.AdditionalVariables["Owner"] = new AdditionalVariablesHolder(typeof(ICharacter), owner);
            context.OpenDebugContext(triggerData);
            return context;
        }

        /// <summary>
        /// The context of the effects an actively discarded card fires on the heroes; a preview
        /// context runs them at once.
        /// </summary>
        public static CardEffectContext CreateActiveDiscardContext(BattleManagerBase battleManager, TargetList heroes, bool preview)
        {
            return CreateActiveDiscardContext(battleManager, null, heroes, preview);
        }

        public static CardEffectContext CreateActiveDiscardContext(BattleManagerBase battleManager, CardLogic cardLogic, TargetList heroes, bool preview)
        {
            return CreateCardEffectContext(cardLogic, null, heroes, battleManager, preview);
        }

        /// <summary>
        /// A copy of this context, values included, whose only target is target (none when null).
        /// </summary>
        public CardEffectContext CloneWithSingleTarget(Target target)
        {
            CardEffectContext context = pool.Get();
            context.CopyFrom(this);
            context.cardLogic = cardLogic;
            context.targets = target != null ? new TargetList(target) : new TargetList();
            context.immediate = immediate;
            context.QueueEffects = QueueEffects;
            context.DebugContext = DebugContext;
            context.parent = this;
            context.earlyReturn = earlyReturn;
            context.extraWeaponDamage = extraWeaponDamage;
            context.BaseDamage = BaseDamage;
            foreach (KeyValuePair<string, float> value in blackBoard)
            {
                context.blackBoard[value.Key] = value.Value;
            }
            foreach (KeyValuePair<ICharacter, int> damage in targetExtraWeaponDamage)
            {
                context.targetExtraWeaponDamage[damage.Key] = damage.Value;
            }
            return context;
        }

        public void AddAdditionalExpressionVariables(string name, ICharacter character)
        {
            AdditionalVariables[name] = new AdditionalVariablesHolder(typeof(ICharacter), character);
        }

        public void RemoveAdditionalExpressionVariables(string name)
        {
            AdditionalVariables.Remove(name);
        }

        public void AddExtraDamage(ICharacter character, int damage)
        {
            targetExtraWeaponDamage.TryGetValue(character, out int total);
            targetExtraWeaponDamage[character] = total + damage;
        }

        public static void ReleaseContext(CardEffectContext context)
        {
            if (context.DebugContext != null)
            {
                GameManagers.TryGetManager<CardEffectDebugger>()?.ReleaseDebugContext(context.DebugContext);
            }
            pool.Release(context);
        }

        public bool HasTargets()
        {
            return targets != null && targets.targets.Count > 0;
        }

        /// <summary>
        /// Each target with a character takes the cell the character stands on now.
        /// </summary>
        public void UpdateTargetCells()
        {
            if (targets != null)
            {
                foreach (Target target in targets.targets)
                {
                    if (target.character != null)
                    {
                        target.cell = target.character.NavigationAnchor.CurrentCell;
                    }
                }
            }
        }

        /// <summary>
        /// A value of the blackboard of one target.
        /// </summary>
        public void AddValueToTargetBlackBoard(Target target, string valueName, float value)
        {
            if (!targetBlackBoards.TryGetValue(target, out Dictionary<string, float> targetBlackBoard))
            {
                targetBlackBoard = new Dictionary<string, float>();
                targetBlackBoards.Add(target, targetBlackBoard);
            }
            targetBlackBoard[valueName] = value;
        }

        public void AddValueToBlackBoard(string valueName, float value)
        {
            blackBoard[valueName] = value;
        }

        public float GetValueFromBlackBoard(string valueName)
        {
            if (blackBoard.TryGetValue(valueName, out float value))
            {
                return value;
            }
            throw new BlackBoardValueNotFoundException(valueName);
        }

        public void AddBaseDamage(int damage)
        {
            BaseDamage += damage;
        }

        public void AddTargetDamage(ICharacter character, int damage)
        {
            targetDamage.TryGetValue(character, out int total);
            targetDamage[character] = total + damage;
        }

        /// <summary>
        /// Records the effects of a context that is not immediate in the scene's card-effect debugger,
        /// when it records: the context of a card played is a root, what it fires nests under it.
        /// </summary>
        private void OpenDebugContext(CardEffectTriggerBase triggerData)
        {
            CardEffectDebugger debugger = immediate ? null : GameManagers.TryGetManager<CardEffectDebugger>();
            DebugContext = debugger != null ? debugger.CreateDebugContext() : null;
            if (DebugContext != null)
            {
                DebugContext.SetCardUser(CardUser);
                DebugContext.SetCardDescriptor(CardDescriptor);
                if (triggerData != null)
                {
                    DebugContext.LogTriggerData(triggerData);
                }
            }
        }

        protected override void Reset()
        {
            base.Reset();
            targetBlackBoards.Clear();
            targets = null;
            cardLogic = null;
            earlyReturn = false;
            parent = null;
            immediate = false;
            QueueEffects = false;
            DebugContext = null;
            characterDamaged.Clear();
            extraWeaponDamage = 0;
            targetExtraWeaponDamage.Clear();
            blackBoard.Clear();
            BaseDamage = 0;
            targetDamage.Clear();
        }
    }
}
