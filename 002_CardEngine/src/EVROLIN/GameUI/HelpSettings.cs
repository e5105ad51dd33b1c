using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// The help topics the game's texts refer to.
	/// </summary>
	public class HelpSettings : ScriptableObject
	{
		[Serializable]
		private class DamageTypeHelp
		{
			public DamageType damageType;
			public HelpData helpData;
		}

		public HelpData weaponDamage;
		public HelpData weaponMagicDamage;
		public HelpData ephemeral;
		public HelpData heroesDeck;
		public HelpData exhaust;

		[SerializeField] private List<DamageTypeHelp> damageTypeHelps = new List<DamageTypeHelp>();

		/// <summary>
		/// Adds the topic of each damage type of damageType.
		/// </summary>
		public void CollectHelpData(DamageType damageType, HelpDataCollection helpDatas)
		{
			foreach (DamageTypeHelp damageTypeHelp in damageTypeHelps)
			{
				if ((damageType & damageTypeHelp.damageType) != 0)
				{
					helpDatas.Add(damageTypeHelp.helpData);
				}
			}
		}
	}
}
