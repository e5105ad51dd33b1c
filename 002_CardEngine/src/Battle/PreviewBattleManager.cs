using System.Collections.Generic;
using CardEngine;
using CardEngine.CardEffect;
using EVROLIN;
using EVROLIN.Navigation;
using GameplayAttributes;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// The preview battle: a copy of the battle, on a grid of its own, that card texts and previews
    /// run in. The heroes stand in it as their MentalRepresentation and the monsters as
    /// PreviewCharacter copies; its PreviewCardsManager (on the same GameObject) only simulates the
    /// moves of the cards. Sync puts the copies back as the battle stands before each preview.
    /// </summary>
    public class PreviewBattleManager : BattleManagerBase
    {
        private readonly Dictionary<ICharacter, PreviewCharacter> copies = new Dictionary<ICharacter, PreviewCharacter>();
        private readonly List<GameObject> props = new List<GameObject>();

        public override CardsManagerBase CardsManagerBase => GetComponent<PreviewCardsManager>();

        public override void RequestEndHeroesTurn()
        {
        }

        /// <summary>
        /// The copy that stands for a character of the battle, once a Sync has made it; otherwise
        /// the character itself.
        /// </summary>
        public ICharacter GetPreviewCharacter(ICharacter character)
        {
            return character != null && copies.TryGetValue(character.OriginalCharacter, out PreviewCharacter copy) ? copy : character;
        }

        /// <summary>
        /// Gives each copy the attributes and the cell of the character it stands for, this battle
        /// the attributes of the real one, and its grid copies of the real one's props.
        /// </summary>
        public void Sync()
        {
            BattleManager battle = GameManagers.GetManager<BattleManager>();
            battleHeroes.Clear();
            battleMonsters.Clear();
            foreach (ICharacter hero in battle.BattleHeroes)
            {
                battleHeroes.Add(SyncCopy(hero, ((Hero)hero).MentalRepresentation));
            }
            foreach (ICharacter monster in battle.BattleMonsters)
            {
                battleMonsters.Add(SyncCopy(monster, copies.TryGetValue(monster, out PreviewCharacter copy) ? copy : CreateCopy(monster)));
            }
            GetComponent<AttributesComponent>().CopyFrom(battle.GetComponent<AttributesComponent>());
            SyncProps(battle.NavigationGridComponent);
        }

        /// <summary>
        /// Makes again the preview copies (IPreviewComponentFactory) of the props standing on the
        /// battle's grid, each on its cell, such as flammable props as they stand (idle or burned).
        /// </summary>
        private void SyncProps(NavigationGridComponentBase battleGrid)
        {
            foreach (GameObject prop in props)
            {
                prop.GetComponent<NavigationAnchorComponentBase>().SetCurrentCell(NavigationNode.invalid);
                Destroy(prop);
            }
            props.Clear();
            foreach (MonoBehaviour component in FindObjectsOfType<MonoBehaviour>())
            {
                if (component is IPreviewComponentFactory factory && component.TryGetComponent(out NavigationAnchorComponentBase anchor)
                    && anchor.CurrentCell.IsValid() && anchor.CurrentCell.NavigationGridComponent == battleGrid)
                {
                    GameObject prop = new GameObject(component.name);
                    prop.transform.SetParent(transform);
                    NavigationAnchorComponentBase propAnchor = prop.AddComponent<NavigationAnchorComponentBase>();
                    propAnchor.CopyFrom(anchor);
                    propAnchor.SetCurrentCell(ToPreviewCell(anchor.CurrentCell));
                    factory.CreatePreviewComponent(prop);
                    props.Add(prop);
                }
            }
        }

        private PreviewCharacter CreateCopy(ICharacter character)
        {
            GameObject copy = new GameObject(character.name);
            copy.transform.SetParent(transform);
            copy.AddComponent<AttributesComponent>();
            copy.AddComponent<LifeComponent>();
            copy.AddComponent<NavigationAnchorComponentBase>();
            return copy.AddComponent<PreviewCharacter>();
        }

        private PreviewCharacter SyncCopy(ICharacter character, PreviewCharacter copy)
        {
            copy.Original = character;
            copies[character] = copy;
            copy.GetComponent<AttributesComponent>().CopyFrom(character.GetComponent<AttributesComponent>());
            copy.NavigationAnchor.SetCurrentCell(ToPreviewCell(character.NavigationAnchor.CurrentCell));
            return copy;
        }

        private NavigationNode ToPreviewCell(NavigationNode cell)
        {
            return cell.IsValid() ? NavigationGridComponent.FindNodeFromPosition(cell.GetPosition()) : NavigationNode.invalid;
        }

        /// <summary>
        /// What the card would do, played by cardUser on targets of the battle: its effects run on
        /// the copies after a Sync, and the preview records the life each character of the battle
        /// would lose or gain, the deaths and the cells in range. args, when given, gets the numbers
        /// of the card's text.
        /// </summary>
        public PreviewContext PreviewCard(CardLogic cardLogic, ICharacter cardUser, TargetList targets, Dictionary<string, string> args = null)
        {
            GetComponent<PreviewCardsManager>().Sync(CardLogic.PreviewConfig);
            TargetList previewTargets = new TargetList();
            foreach (Target target in targets != null ? targets.targets : new List<Target>())
            {
                previewTargets.targets.Add(target.character != null ? new Target(GetPreviewCharacter(target.character)) : new Target(ToPreviewCell(target.cell)));
            }
            PreviewContext previewContext = new PreviewContext(true, false, null, args ?? new Dictionary<string, string>());
            CardEffectContext effectContext = CardEffectContext.CreateCardEffectContext(cardLogic, GetPreviewCharacter(cardUser), previewTargets, this, true);
            foreach (CardEffectBase effect in cardLogic.CardDescriptor.CardEffects)
            {
                effect.ApplyEffectImmediate(effectContext, previewContext);
            }
            CardEffectContext.ReleaseContext(effectContext);
            foreach (KeyValuePair<ICharacter, PreviewCharacter> copy in copies)
            {
                previewContext.AddLifeChange(copy.Key, copy.Key.LifeComponent.Life, copy.Value.LifeComponent.Life);
            }
            return previewContext;
        }
    }
}
