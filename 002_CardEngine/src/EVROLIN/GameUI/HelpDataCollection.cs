/*
 * Keeps HelpData entries without duplicates in a HashSet, and adding an entry also adds every
 * entry reachable through its linkedHelp lists. The other members pass straight to the set, so
 * Remove drops only the given entry and leaves its linked entries in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.GameUI
{
	public class HelpDataCollection : ICollection<HelpData>
	{
		private readonly HashSet<HelpData> hashSet;

		public HelpDataCollection()
		{
			hashSet = new HashSet<HelpData>();
		}

		public HelpDataCollection(IEnumerable<HelpData> collection)
		{
			hashSet = new HashSet<HelpData>(collection);
		}

		public HelpDataCollection(IEqualityComparer<HelpData> comparer)
		{
			hashSet = new HashSet<HelpData>(comparer);
		}

		public HelpDataCollection(IEnumerable<HelpData> collection, IEqualityComparer<HelpData> comparer)
		{
			hashSet = new HashSet<HelpData>(collection, comparer);
		}

		public int Count => hashSet.Count;

		public bool IsReadOnly => ((ICollection<HelpData>)hashSet).IsReadOnly;

		public void Add(HelpData helpData)
		{
			// Links are followed only when the entry is new, so a cycle such as A linking B and B
			// linking A ends once both are in the set.
			if (hashSet.Add(helpData))
			{
				foreach (HelpData linkedHelpData in helpData.linkedHelp)
				{
					Add(linkedHelpData);
				}
			}
		}

		/// <summary>
		/// Each entry goes through the single-item Add, so its links are collected too.
		/// </summary>
		public void Add(List<HelpData> helpDatas)
		{
			foreach (HelpData helpData in helpDatas)
			{
				Add(helpData);
			}
		}

		public void Clear()
		{
			hashSet.Clear();
		}

		public bool Contains(HelpData item)
		{
			return hashSet.Contains(item);
		}

		public void CopyTo(HelpData[] array, int arrayIndex)
		{
			hashSet.CopyTo(array, arrayIndex);
		}

		public bool Remove(HelpData item)
		{
			return hashSet.Remove(item);
		}

		public IEnumerator<HelpData> GetEnumerator()
		{
			return hashSet.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
