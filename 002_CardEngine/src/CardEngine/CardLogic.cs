using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Battle;
using CardEngine.CardEffect;
using CardEngine.CardEffect.Triggers;
using CardEngine.CardTarget;
using Cysharp.Threading.Tasks;
using EVROLIN;

namespace CardEngine
{
    /// <summary>
    /// A card being played: a card of the hand, or a monster's action (a descriptor without
    /// instance). The user must be allowed by the card's user kind, the targets must be among the
    /// candidates of its targeting steps; then its effects run in order, and a card of the hand
    /// goes to the discard pile, or to the exhaust pile.
    /// </summary>
    public class CardLogic
    {
        public CardLogic(CardInstance cardInstance) : this(cardInstance.CardDescriptor, cardInstance)
        {
        }

        public CardLogic(CardDescriptor cardDescriptor, CardInstance cardInstance = null)
        {
            CardDescriptor = cardDescriptor;
            CardInstance = cardInstance;
        }

        /// <summary>
        /// How the preview battle is synchronised before card texts are computed.
        /// </summary>
        public static GameplayAttributes.PreviewConfig PreviewConfig { get; } = new GameplayAttributes.PreviewConfig();

        public CardDescriptor CardDescriptor { get; }

        public CardInstance CardInstance { get; }

        public bool CanBeUsedBy(ICharacter cardUser, BattleManagerBase battleManager)
        {
            return cardUser.CanPlayCards() && CardDescriptor.CardUser.CanUseCard(cardUser, battleManager);
        }

        /// <summary>
        /// The candidates of one targeting step of the card, when played by cardUser.
        /// </summary>
        public TargetCandidates GetPotentialTargets(ICharacter cardUser, BattleManagerBase battleManager, int stepIndex = 0)
        {
            CardTargetContext targetContext = CardTargetContext.Create(this, cardUser, battleManager);
            TargetCandidates candidates = CardDescriptor.CardTarget.GetTargetingStep(stepIndex).cardTarget.GetPotentialTargets(targetContext);
            CardTargetContext.ReleaseContext(targetContext);
            return candidates;
        }

        /// <summary>
        /// Whether cardUser may play the card now: it is allowed to, and every targeting step has
        /// enough candidates.
        /// </summary>
        public bool CanBePlayedBy(ICharacter cardUser, BattleManagerBase battleManager)
        {
            if (!CanBeUsedBy(cardUser, battleManager))
            {
                return false;
            }
            CardTargetContext targetContext = CardTargetContext.Create(this, cardUser, battleManager);
            bool hasEnoughTargets = CardDescriptor.CardTarget.HasEnoughPotentialTargets(targetContext);
            CardTargetContext.ReleaseContext(targetContext);
            return hasEnoughTargets;
        }

        /// <summary>
        /// Plays the card by cardUser on targets, picked in the order of the targeting steps (null
        /// or empty for a card without target). Returns false, and does nothing, when the user may
        /// not play it or a target is not among the candidates of its step.
        /// </summary>
        public async UniTask<bool> Play(ICharacter cardUser, TargetList targets, BattleManagerBase battleManager, CancellationToken cancellationToken = default)
        {
            if (!CanBeUsedBy(cardUser, battleManager) || !AreValidTargets(cardUser, targets, battleManager))
            {
                return false;
            }

            CardsManagerBase cardsManager = battleManager.CardsManagerBase;
            if (CardInstance != null)
            {
                (cardsManager as CardsManager)?.SetCardInstanceBeingPlayed(CardInstance);
            }

            CardEffectContext effectContext = CardEffectContext.CreateCardEffectContext(this, cardUser, targets, battleManager);
            HashSet<IWeapon> attackWeapons = new HashSet<IWeapon>();
            HashSet<IWeapon> defendWeapons = new HashSet<IWeapon>();
            foreach (CardEffectBase effect in CardDescriptor.CardEffects)
            {
                effect.CollectWeaponsUsed(attackWeapons, defendWeapons, effectContext);
            }
            HashSet<IWeapon> weaponsUsed = new HashSet<IWeapon>(attackWeapons);
            weaponsUsed.UnionWith(defendWeapons);

            foreach (IWeapon weapon in weaponsUsed)
            {
                OnBeforeWeaponUsed trigger = TriggerPool.Acquire<OnBeforeWeaponUsed>().Init(weapon, cardUser, attackWeapons.Contains(weapon), defendWeapons.Contains(weapon));
                await battleManager.ApplyTriggeredEffects(trigger, null, cancellationToken);
                TriggerPool.Release(trigger);
            }
            foreach (CardEffectBase effect in CardDescriptor.CardEffects)
            {
                await effect.ApplyEffect(effectContext, cancellationToken);
            }
            foreach (IWeapon weapon in weaponsUsed)
            {
                OnAfterWeaponUsed trigger = TriggerPool.Acquire<OnAfterWeaponUsed>().Init(weapon, cardUser, attackWeapons.Contains(weapon), defendWeapons.Contains(weapon));
                await battleManager.ApplyTriggeredEffects(trigger, null, cancellationToken);
                TriggerPool.Release(trigger);
            }
            CardEffectContext.ReleaseContext(effectContext);

            if (CardInstance != null)
            {
                if (CardInstance.Exhaust)
                {
                    await cardsManager.ExhaustCard(CardInstance, false, cancellationToken);
                }
                else if (!(cardsManager is CardsManager manager && manager.EnumerateCardInExhaust().Contains(CardInstance)))
                {
                    // A card its own effects exhausted stays exhausted.
                    await cardsManager.DiscardCard(CardInstance, DiscardType.Normal, cancellationToken);
                }
                (cardsManager as CardsManager)?.SetCardInstanceBeingPlayed(null);
            }
            return true;
        }

        /// <summary>
        /// Every target must be among the candidates of the targeting steps, and there must be at
        /// least as many as the steps ask for.
        /// </summary>
        private bool AreValidTargets(ICharacter cardUser, TargetList targets, BattleManagerBase battleManager)
        {
            List<Target> picked = targets != null ? targets.targets : new List<Target>();
            List<Target> candidates = new List<Target>();
            int minNumberOfTargets = 0;
            for (int stepIndex = 0; stepIndex < CardDescriptor.CardTarget.TargetingStepCount; stepIndex++)
            {
                TargetCandidates stepCandidates = GetPotentialTargets(cardUser, battleManager, stepIndex);
                candidates.AddRange(stepCandidates.targets);
                minNumberOfTargets += stepCandidates.minNumberOfTargetToPick;
            }
            return picked.Count >= minNumberOfTargets && picked.TrueForAll(target => candidates.Exists(candidate => IsSameTarget(candidate, target)));
        }

        private static bool IsSameTarget(Target candidate, Target target)
        {
            return candidate.character != null ? candidate.character == target.character : target.character == null && candidate.cell == target.cell;
        }
    }
}
