// Stand-in for UltimateHealthbarKit (Healthbar, HealthbarManager): a pooled bar placed under its target that holds the health, armor
// and level it shows and writes the health to the console when it changes; nothing is drawn. Only the members this project calls.
using System.Collections.Generic;
using UnityEngine;

namespace UltimateHealthbarKit
{
	public class Healthbar : MonoBehaviour
	{
		public Transform Target { get; internal set; }
		public int CustomIndex { get; private set; }
		public int Health { get; internal set; } = -1;
		public int MaxHealth { get; private set; }
		public int Armor { get; private set; }
		public int Level { get; private set; }

		public void SetCustomIndex(int index) => CustomIndex = index;

		public void SetHealth(int health, int maxHealth)
		{
			if (health != Health || maxHealth != MaxHealth)
			{
				Health = health;
				MaxHealth = maxHealth;
				Debug.Log($"Health bar of {Target.name}: {health}/{maxHealth}");
			}
		}

		public void SetArmor(int armor, int maxHealth) => Armor = armor;

		public void SetLevel(int level) => Level = level;
	}

	public static class HealthbarManager
	{
		private static readonly Stack<Healthbar> free = new Stack<Healthbar>();

		public static Healthbar GetHealthbar(Transform target)
		{
			Healthbar healthbar = null;
			while (healthbar == null && free.Count > 0)
			{
				healthbar = free.Pop();
			}
			if (healthbar == null)
			{
				healthbar = new GameObject("Healthbar").AddComponent<Healthbar>();
			}
			if (healthbar.Target != target)
			{
				healthbar.Target = target;
				healthbar.Health = -1;
			}
			healthbar.transform.SetParent(target, false);
			healthbar.gameObject.SetActive(true);
			return healthbar;
		}

		public static void ReturnHealthbar(Healthbar healthbar)
		{
			healthbar.gameObject.SetActive(false);
			free.Push(healthbar);
		}
	}
}
