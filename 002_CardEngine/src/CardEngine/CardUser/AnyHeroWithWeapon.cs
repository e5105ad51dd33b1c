/*
 * Card user rule for heroes that carry a weapon from a chosen set of categories. A character
 * qualifies when it has any weapon matching weaponFilter. If additionalCondition is set, a bool
 * expression must also return true; it is evaluated on the character and on the weapon chosen by
 * weaponUsed. weaponUsed also decides whether GetWeaponUsed returns the attack weapon, the defend
 * weapon or nothing. GetWeaponFilter hands the filter to callers such as the illustration
 * classifier.
 */
using System;
using CardEngine.CardCondition;
using UnityEngine;
using Helpers;
using UnityEngine.Localization;
using EVROLIN;
using CardEngine;
using ExpressionEngine;

namespace CardEngine.CardUser
{
	[System.Serializable]
	public class AnyHeroWithWeapon : CardUserBase, IHeroCardUser, IMonsterCardUser
	{
		/// <summary>
		/// Values the bool expression can read: the character trying to use the card and the weapon
		/// picked by weaponUsed.
		/// </summary>
		public class MyExpressionContext : ContextWithAttributes
		{
			public EVROLIN.ICharacter CardUser { get; set; }
			public IWeapon Weapon { get; set; }
		}

		[SerializeField] private HeroWeapon.CategoryFlags weaponFilter;
		private enum WeaponSelection
		{
			NoWeapon,
			AttackWeapon,
			DefendWeapon
		}
		[SerializeField] private WeaponSelection weaponUsed = WeaponSelection.AttackWeapon;
		[SerializeField] private bool additionalCondition = false;
		[SerializeField] private ExpressionEngine.BoolExpression<MyExpressionContext> expression;

		public override IWeapon GetWeaponUsed(EVROLIN.ICharacter character)
		{
			switch (weaponUsed)
			{
			case WeaponSelection.AttackWeapon:
				// The null-conditional call returns null for a null character instead of throwing.
				return character?.GetAttackWeapon(weaponFilter);
			case WeaponSelection.DefendWeapon:
				return character?.GetDefendWeapon(weaponFilter);
			default:
				return null;
			}
		}

		/// <summary>
		/// Reports an empty filter as invalid with a message; any filter with at least one flag
		/// passes.
		/// </summary>
		private bool ValidateWeaponFilter(HeroWeapon.CategoryFlags weaponFilter, ref string errorMessage)
		{
			if (weaponFilter == HeroWeapon.CategoryFlags.None)
			{
				errorMessage = "You must select at least one weapon";
				return false;
			}
			return true;
		}

		public override HeroWeapon.CategoryFlags GetWeaponFilter()
		{
			return weaponFilter;
		}

		public override bool OnCanUseCard(EVROLIN.ICharacter character)
		{
			if (character.HasAnyWeaponOf(weaponFilter))
			{
				if (additionalCondition)
				{
					// The weapon is looked up before the context is built, so with NoWeapon
					// selected the expression sees a null Weapon.
					IWeapon weapon = GetWeaponUsed(character);
					return expression.Evaluate(new ContextAllocator<MyExpressionContext>(() => new MyExpressionContext()
					{
						CardUser = character,
						Weapon = weapon
					}));
				}
				return true;
			}
			return false;
		}
	}
}
