using System;
using System.Collections.Generic;
using EVROLIN.GPE;
using EVROLIN.WorldMap;
using SL.Inventory;
using UnityEngine;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// The start of a run: the player picks the main hero's starting weapons among the ones in the
	/// inventory, and the pier to land on among the charted starting positions, then confirms.
	/// </summary>
	public class NewRunPopup : global::GameUI.PopupWithParameters<NewRunPopup.Parameters>
	{
		[Serializable]
		public class Parameters : global::GameUI.PopupParameters
		{
			public Hero hero;
			public int numberOfChartedStartingPositions;
			public PoiContentReference defaultSelection;
			public Action<NewRunPopup, PoiContentReference> onPierSelected;
		}

		private Parameters parameters;
		private readonly List<PoiContentReference> piers = new List<PoiContentReference>();
		private PoiContentReference selectedPier;

		/// <summary>
		/// The default pier first, then the other starting positions in charted sectors.
		/// </summary>
		public IReadOnlyList<PoiContentReference> Piers => piers;

		public IReadOnlyList<HeroWeapon> Weapons => GameManagers.GetManager<InventoryManager>().Weapons;

		public override void Open(GameObject parent, Parameters popupParameters)
		{
			parameters = popupParameters;
			selectedPier = popupParameters.defaultSelection;
			piers.Clear();
			if (popupParameters.defaultSelection != null)
			{
				piers.Add(popupParameters.defaultSelection);
			}

			var worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
			foreach (var cell in worldMap.HeightMap.Landmarks())
			{
				var startingPosition = cell.landmark.prefab.GetComponentInChildren<StartingPosition>(true);
				if (startingPosition != null && worldMap.GetSector(cell.coordinates).IsCharted()
				    && (popupParameters.defaultSelection == null || popupParameters.defaultSelection.Coordinates != cell.coordinates))
				{
					piers.Add(worldMap.BuildPoiContentReference(cell, startingPosition));
				}
			}
		}

		public void SelectPier(PoiContentReference pier)
		{
			selectedPier = pier;
		}

		/// <summary>
		/// The hero takes the weapon from the inventory in a free hand, the right one first; with both
		/// hands full it replaces the left hand's weapon, which goes to the inventory.
		/// </summary>
		public void EquipWeapon(HeroWeapon weapon)
		{
			var inventoryManager = GameManagers.GetManager<InventoryManager>();
			var replaced = parameters.hero.RightHandWeapon != null ? parameters.hero.LeftHandWeapon as HeroWeapon : null;
			inventoryManager.RemoveWeapon(weapon);
			parameters.hero.EquipWeapon(weapon, HeroWeapon.Hand.Any);
			if (replaced != null)
			{
				inventoryManager.AddWeapon(replaced);
			}
		}

		public void Confirm()
		{
			parameters.onPierSelected(this, selectedPier);
		}
	}
}
