using CardEngine;
using EVROLIN.GameUI;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// A character of the player's group: it plays the cards of its own deck with its weapons.
    /// </summary>
    public class Hero : Character
    {
        [SerializeField] private HeroWeapon leftHandWeapon;
        [SerializeField] private HeroWeapon rightHandWeapon;
        [SerializeField] private PreviewCharacter mentalRepresentation;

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

        [SerializeField] private bool partOfTheGroup = true;

        public bool IsPartOfTheGroup() => partOfTheGroup;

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
