using System.Collections.Generic;
using System.Threading;
using CardEngine;
using CardEngine.CardEffect;
using CardEngine.CardEffect.Triggers;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.Navigation;
using GameplayAttributes;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// A battle: its heroes and monsters on the grid, its cards, its attributes (on the same
    /// GameObject) and the reactions of the characters and their weapons to what happens.
    /// </summary>
    public abstract class BattleManagerBase : MonoBehaviour
    {
        protected readonly List<ICharacter> battleHeroes = new List<ICharacter>();
        protected readonly List<ICharacter> battleMonsters = new List<ICharacter>();

        public IReadOnlyList<ICharacter> BattleHeroes => battleHeroes;

        public IReadOnlyList<ICharacter> BattleMonsters => battleMonsters;

        public int BattleHeroesCount => battleHeroes.Count;

        /// <summary>
        /// The heroes, then the monsters.
        /// </summary>
        public IEnumerable<ICharacter> BattleCharacters
        {
            get
            {
                foreach (ICharacter hero in battleHeroes)
                {
                    yield return hero;
                }
                foreach (ICharacter monster in battleMonsters)
                {
                    yield return monster;
                }
            }
        }

        /// <summary>
        /// The cells the heroes may still walk this battle, spent by moves that consume them.
        /// </summary>
        public int MovementPoints { get; private set; }

        public abstract CardsManagerBase CardsManagerBase { get; }

        public IAttributesComponent AttributesComponent => GetComponent<AttributesComponent>();

        /// <summary>
        /// The grid the battle manager stands on.
        /// </summary>
        public NavigationGridComponentBase NavigationGridComponent => GetComponentInParent<NavigationGridComponentBase>();

        public DamagePropagationManagerBase DamagePropagationManager => GetComponent<DamagePropagationManagerBase>();

        public abstract void RequestEndHeroesTurn();

        public void AddMovementPoints(int points)
        {
            MovementPoints += points;
        }

        /// <summary>
        /// Hands the trigger record to the triggered effects of the monsters of the battle and of
        /// the weapons the heroes hold, in battle order (a preview copy fires those of the character it
        /// stands for, as their owner), and waits for the effects it fires. A context
        /// that queues no effect fires none.
        /// </summary>
        public async UniTask ApplyTriggeredEffects(CardEffectTriggerBase trigger, CardEffectContext effectContext = null,
            CancellationToken cancellationToken = default, PreviewContext previewContext = null)
        {
            if (effectContext != null && !effectContext.QueueEffects)
            {
                return;
            }
            bool immediate = effectContext != null && effectContext.immediate;

            List<ICharacter> characters = new List<ICharacter>(battleHeroes);
            characters.AddRange(battleMonsters);
            foreach (ICharacter character in characters)
            {
                if (character.OriginalCharacter is Monster monster)
                {
                    foreach (CharacterTriggeredEffects triggeredEffects in monster.TriggeredEffects)
                    {
                        if (triggeredEffects.IsTriggeredBy(trigger))
                        {
                            CardEffectContext context = CardEffectContext.CreateCharacterTriggeredEffectContext(character, trigger, this, immediate);
                            await triggeredEffects.ApplyEffects(context, cancellationToken, previewContext);
                            CardEffectContext.ReleaseContext(context);
                        }
                    }
                }
                else if (character.OriginalCharacter is Hero hero)
                {
                    await ApplyWeaponTriggeredEffects(hero.RightHandWeapon as HeroWeapon, character, trigger, immediate, cancellationToken, previewContext);
                    await ApplyWeaponTriggeredEffects(hero.LeftHandWeapon as HeroWeapon, character, trigger, immediate, cancellationToken, previewContext);
                }
            }
        }

        private async UniTask ApplyWeaponTriggeredEffects(HeroWeapon weapon, ICharacter owner, CardEffectTriggerBase trigger, bool immediate,
            CancellationToken cancellationToken, PreviewContext previewContext)
        {
            if (weapon == null)
            {
                return;
            }
            foreach (WeaponTriggeredEffectsSO triggeredEffectsAsset in weapon.TriggeredEffects)
            {
                if (triggeredEffectsAsset.triggeredEffects.IsTriggeredBy(trigger))
                {
                    CardEffectContext context = CardEffectContext.CreateWeaponTriggeredEffectContext(weapon, owner, trigger, this, immediate);
                    await triggeredEffectsAsset.triggeredEffects.ApplyEffects(context, cancellationToken, previewContext);
                    CardEffectContext.ReleaseContext(context);
                }
            }
        }
    }
}
