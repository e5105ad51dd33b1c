/*
 * Base class for rules that decide who may use a card. CanUseCard first checks each serialized
 * user condition in list order and returns false at the first one that is not met. Only then does
 * it defer to the subclass's OnCanUseCard. By default the weapon filter is None and the weapon
 * used is null; weapon-based users override both.
 */
using System;
using System.Collections.Generic;
using Battle;
using CardEngine.CardCondition;
using CardEngine.CardEffect;
using EVROLIN;
using Helpers;
using UnityEngine;

namespace CardEngine.CardUser
{
	public abstract class CardUserBase
	{
		[SerializeReference]
		private List<IUserCondition> userConditions = new List<IUserCondition>();
		
		public abstract bool OnCanUseCard(EVROLIN.ICharacter character);
		public bool CanUseCard(EVROLIN.ICharacter character, BattleManagerBase battleManager)
		{
			// A null list counts as having no conditions.
			if (userConditions != null)
			{
				foreach (IUserCondition condition in userConditions)
				{
					if (!condition.IsFullfillForCardUser(character, battleManager))
						return false;
				}
			}
			return OnCanUseCard(character);
		}

		public virtual HeroWeapon.CategoryFlags GetWeaponFilter() => HeroWeapon.CategoryFlags.None;
		public virtual IWeapon GetWeaponUsed(EVROLIN.ICharacter character) => null;
		
		/// <summary>
		/// Returns every type implementing IUserCondition, as listed by Class.GetDerivedClass.
		/// </summary>
		protected virtual IEnumerable<Type> GetUserConditionClasses() => Class.GetDerivedClass<IUserCondition>();
	}
}
