using System.Collections.Generic;
using CardEngine;
using EVROLIN.Save;
using GameplayAttributes;
using EVROLIN.GameUI;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// A character of the player's group: it plays the cards of its own deck with its weapons.
    /// </summary>
    public class Hero : Character, ISaveInterface<RunSaveData.HeroData>
    {
        public enum HeroType
        {
            Main,
            Teammate,
            CastAway,
            Wandering,
            DeadHero,
        }

        [SerializeField] private HeroWeapon leftHandWeapon;
        [SerializeField] private HeroWeapon rightHandWeapon;
        [SerializeField] private PreviewCharacter mentalRepresentation;
        [SerializeField] private HeroType heroType;
        [SerializeField] private List<CardDescriptor> signatureCards = new List<CardDescriptor>();

        public DeckID DeckID { get; set; }

        public IWeapon LeftHandWeapon => leftHandWeapon;

        public IWeapon RightHandWeapon => rightHandWeapon;

        /// <summary>
        /// The preview copy that stands for the hero when card texts are computed.
        /// </summary>
        public PreviewCharacter MentalRepresentation => mentalRepresentation;

        private void Awake()
        {
            if (mentalRepresentation != null)
            {
                mentalRepresentation.Original = this;
            }
        }

        /// <summary>
        /// The heroes of the group join the characters manager as soon as they are in play.
        /// </summary>
        private void OnEnable()
        {
            if (IsPartOfTheGroup())
            {
                GameManagers.TryGetManager<CharactersManager>()?.RegisterCharacter(this);
            }
        }

        public HeroType GetHeroType() => heroType;

        public void SetHeroType(HeroType type)
        {
            heroType = type;
        }

        public void GenerateDeckID()
        {
            DeckID = DeckID.Generate();
        }

        /// <summary>
        /// Adds the hero's own cards to its deck.
        /// </summary>
        public void GenerateSignatureCards(CardInstanceType cardInstanceType)
        {
            var decksManager = GameManagers.GetManager<DecksManager>();
            foreach (var card in signatureCards)
            {
                decksManager.AddCardToDeck(DeckID, card, cardInstanceType);
            }
        }

        /// <summary>
        /// Whether the hero holds a weapon made from that prefab.
        /// </summary>
        public bool IsEquippedWithWeapon(HeroWeapon weaponPrefab)
        {
            string prefabId = weaponPrefab.GetPrefabId();
            return (leftHandWeapon != null && leftHandWeapon.GetPrefabId() == prefabId)
                   || (rightHandWeapon != null && rightHandWeapon.GetPrefabId() == prefabId);
        }

        public void WriteToSaveData(RunSaveData.HeroData saveData)
        {
            saveData.heroType = heroType;
            saveData.position = transform.position;
            saveData.rotation = transform.rotation;
            saveData.deckId = DeckID;
            saveData.deck.Clear();
            foreach (var card in GameManagers.GetManager<DecksManager>().EnumerateCards(DeckID))
            {
                saveData.deck.Add(new RunSaveData.CardData { cardDescriptor = card.CardDescriptor.name, cardInstanceType = card.CardInstanceType, upgradeLevel = card.GetUpgradeLevel() });
            }
            GetComponent<AttributesComponent>().WriteToSaveData(saveData.attributesSaveData, false);
            saveData.leftHandWeapon = WriteWeapon(leftHandWeapon);
            saveData.rightHandWeapon = WriteWeapon(rightHandWeapon);
        }

        /// <summary>
        /// Brings back a saved hero: its place, type, deck, attributes and weapons.
        /// </summary>
        public void InitializeFromSaveData(RunSaveData.HeroData saveData)
        {
            saveData.heroObject = gameObject;
            heroType = saveData.heroType;
            transform.SetPositionAndRotation(saveData.position, saveData.rotation);
            DeckID = saveData.deckId;
            var decksManager = GameManagers.GetManager<DecksManager>();
            foreach (var card in saveData.deck)
            {
                var cardInstance = decksManager.AddCardToDeck(DeckID, Resources.Load<CardDescriptor>("Cards/" + card.cardDescriptor), card.cardInstanceType);
                if (card.upgradeLevel > 0)
                {
                    cardInstance.UpgradeCard(card.upgradeLevel, LifeSpan.Permanent, 0);
                }
            }
            GetComponent<AttributesComponent>().InitializeFromSaveData(saveData.attributesSaveData);
            leftHandWeapon = ReadWeapon(leftHandWeapon, saveData.leftHandWeapon);
            rightHandWeapon = ReadWeapon(rightHandWeapon, saveData.rightHandWeapon);
        }

        private static HeroWeapon.SaveData WriteWeapon(HeroWeapon weapon)
        {
            if (weapon == null)
            {
                return null;
            }
            var saveData = new HeroWeapon.SaveData();
            weapon.WriteToSaveData(saveData);
            return saveData;
        }

        /// <summary>
        /// The weapon for a hand: the one of the hero's prefab when it is the saved one, else one
        /// made from the saved prefab; none when the hand was saved empty.
        /// </summary>
        private HeroWeapon ReadWeapon(HeroWeapon weapon, HeroWeapon.SaveData saveData)
        {
            if (weapon != null && (saveData == null || weapon.GetPrefabId() != saveData.prefabId))
            {
                Destroy(weapon.gameObject);
                weapon = null;
            }
            if (saveData == null)
            {
                return null;
            }
            if (weapon == null)
            {
                weapon = Instantiate(SaveManager.Instance.FindPrefab(saveData.prefabId), transform).GetComponent<HeroWeapon>();
            }
            weapon.InitializeFromSaveData(saveData);
            return weapon;
        }

        public override bool MatchFilter(CharacterFilter filter) => (filter & CharacterFilter.Hero) != 0;

        /// <summary>
        /// The right hand attacks first, the left hand defends first.
        /// </summary>
        public override IWeapon GetAttackWeapon(HeroWeapon.CategoryFlags filter) => FirstMatching(filter, rightHandWeapon, leftHandWeapon);

        public override IWeapon GetDefendWeapon(HeroWeapon.CategoryFlags filter) => FirstMatching(filter, leftHandWeapon, rightHandWeapon);

        private static IWeapon FirstMatching(HeroWeapon.CategoryFlags filter, HeroWeapon first, HeroWeapon second)
        {
            if (first != null && first.MatchFilter(filter))
            {
                return first;
            }
            if (second != null && second.MatchFilter(filter))
            {
                return second;
            }
            return null;
        }

        /// <summary>
        /// The main hero and its teammates make the player's group.
        /// </summary>
        public bool IsPartOfTheGroup() => heroType == HeroType.Main || heroType == HeroType.Teammate;

        /// <summary>
        /// Puts the weapon in the asked hand, or in the first free hand (the right first) for Any;
        /// a hero who held it lets it go.
        /// </summary>
        public void EquipWeapon(HeroWeapon weapon, HeroWeapon.Hand hand)
        {
            Hero holder = weapon.GetComponentInParent<Hero>();
            if (holder != null)
            {
                holder.leftHandWeapon = holder.leftHandWeapon == weapon ? null : holder.leftHandWeapon;
                holder.rightHandWeapon = holder.rightHandWeapon == weapon ? null : holder.rightHandWeapon;
            }
            if (hand == HeroWeapon.Hand.Right || (hand == HeroWeapon.Hand.Any && rightHandWeapon == null))
            {
                rightHandWeapon = weapon;
            }
            else
            {
                leftHandWeapon = weapon;
            }
            weapon.transform.SetParent(transform, false);
        }

        /// <summary>
        /// The help topics of the hero's weapons.
        /// </summary>
        public void CollectHelpData(HelpDataCollection helpDatas)
        {
            leftHandWeapon?.CollectHelpData(helpDatas);
            rightHandWeapon?.CollectHelpData(helpDatas);
        }
    }
}
