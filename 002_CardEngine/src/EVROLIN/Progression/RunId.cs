/*
 * Wraps a serializable 128-bit id as a run identifier whose equality, hash and text all come from
 * that id; Generate builds a fresh one through the interface's generic helper.
 */
using UnityEngine;

namespace EVROLIN.Progression
{
	[System.Serializable]
	public struct RunId : ICustomUniqueId
	{
		[SerializeField]
		private UniqueId128 id;

		public UniqueId128 Id { readonly get => id; set => id = value; }
		static public RunId Generate() => ICustomUniqueId.Generate<RunId>();

		public static bool operator ==(RunId lhs, RunId rhs) => lhs.id == rhs.id;
		public static bool operator !=(RunId lhs, RunId rhs) => !(lhs == rhs);
		public override readonly bool Equals(object obj)
		{
			// A bare UniqueId128 with the same value is not equal here; only a boxed RunId can
			// match.
			if( obj is RunId r )
				return this == r;
			return false;
		}
		public override readonly int GetHashCode() => id.GetHashCode();
		public override readonly string ToString() => id.ToString();
	}
}
