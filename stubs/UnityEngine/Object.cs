// Stand-in for UnityEngine.Object: a name, Unity's "== null" for objects that were destroyed, and the search of live objects.
using System.Linq;

namespace UnityEngine
{
	public partial class Object
	{
		private static int nextInstanceId = 1;
		private readonly int instanceId = nextInstanceId++;
		internal bool isDestroyed;

		public virtual string name { get; set; } = "";

		public override string ToString() => name + " (" + GetType().Name + ")";

		public override bool Equals(object other) => other is Object o ? this == o : other == null && isDestroyed;

		public override int GetHashCode() => instanceId;

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.isDestroyed;
			bool yNull = ReferenceEquals(y, null) || y.isDestroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => exists != null;

		/// <summary>The live components of that type on active objects, enabled ones for behaviours, in creation order.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			FrameLoop.live.Where(c => !c.isDestroyed && (c is Behaviour b ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy)).OfType<T>().ToArray();
	
		/// <summary>The first of FindObjectsOfType, or null.</summary>
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
	}
}
