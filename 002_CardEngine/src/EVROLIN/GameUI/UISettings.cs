using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// The art the screens share, e.g. the weapon icons of the cards.
	/// </summary>
	public class UISettings : ScriptableObject
	{
		[Serializable]
		private class WeaponIcon
		{
			public Sprite icon;
			public HeroWeapon.CategoryFlags filter;
		}

		[SerializeField] private List<WeaponIcon> weaponIcons = new List<WeaponIcon>();

		/// <summary>
		/// The icons of the weapons that match the filter, in the settings' order.
		/// </summary>
		public List<Sprite> GetIconsMatchingFilter(HeroWeapon.CategoryFlags filter)
		{
			List<Sprite> icons = new List<Sprite>();
			foreach (WeaponIcon weaponIcon in weaponIcons)
			{
				if ((weaponIcon.filter & filter) != 0)
				{
					icons.Add(weaponIcon.icon);
				}
			}
			return icons;
		}
	}
}
