/*
 * Keeps a serialized list of card illustrations, each a sprite with prompt, model and quality text
 * and a category, exposed read-only through Entries. Two static helpers support it. One turns a
 * category enum name into spaced display text. The other classifies a card descriptor into a
 * category: it uses the card's category, and for hero cards it also uses the weapon filter of the
 * card's user.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EVROLIN;
using UnityEngine;

namespace CardEngine
{
	public class CardIllustrationArchive : ScriptableObject
	{
		public enum CardIllustrationType
		{
			Unknown,
			CommandCard,
			Mantra,
			GenericHeroCard,
			BowCard,
			MagicWandCard,
			SwordCard,
			ShieldCard,
			HammerCard,
			AxeCard,
		}

		[System.Serializable]
		public class Entry
		{
			public Sprite       image;
			public string       prompt;
			public string       imageModel;
			public string       imageQuality;
			public CardIllustrationType illustrationType;
		};

		public IReadOnlyList<Entry> Entries => entries;
		
		public static string GetCardIllustrationTypeName(CardIllustrationType type)
		{
			// Inserts a space before every uppercase letter except the first character, for
			// example MagicWandCard becomes "Magic Wand Card".
			return Regex.Replace(type.ToString(), "(?<!^)([A-Z])", " $1");
		}
		
		public static CardIllustrationType GetCardIllustrationType(CardDescriptor descriptor)
		{
			switch (descriptor.CardCategory)
			{
				case CardCategory.CommandCard:
					return CardIllustrationType.CommandCard;
				case CardCategory.MantraCard:
					return CardIllustrationType.Mantra;
				case CardCategory.HeroCard:
					// The filter is compared with ==, so only a filter equal to exactly one weapon
					// flag gets a weapon-specific type. A combined filter such as Sword together
					// with Bow falls through to GenericHeroCard.
					var weaponCategory = descriptor.CardUser.GetWeaponFilter();
					if (weaponCategory == HeroWeapon.CategoryFlags.Sword)
					{
						return CardIllustrationType.SwordCard;
					}

					if (weaponCategory == HeroWeapon.CategoryFlags.Bow)
					{
						return CardIllustrationType.BowCard;
					}

					if (weaponCategory == HeroWeapon.CategoryFlags.MagicWand)
					{
						return CardIllustrationType.MagicWandCard;
					}

					if (weaponCategory == HeroWeapon.CategoryFlags.Shield)
					{
						return CardIllustrationType.ShieldCard;
					}

					if (weaponCategory == HeroWeapon.CategoryFlags.Hammer)
					{
						return CardIllustrationType.HammerCard;
					}

					if (weaponCategory == HeroWeapon.CategoryFlags.Axe)
					{
						return CardIllustrationType.AxeCard;
					}

					return CardIllustrationType.GenericHeroCard;
				// Any card category other than command, mantra or hero maps to Unknown.
				default:
					return CardIllustrationType.Unknown;
			}
		}

		[SerializeField] private List<Entry> entries = new List<Entry>();
	}
}
