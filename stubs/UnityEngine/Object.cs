// Stand-in for UnityEngine.Object: a name, and Unity's "== null" for objects that were destroyed.
namespace UnityEngine
{
	public partial class Object
	{
		private static int nextInstanceId = 1;
		private readonly int instanceId = nextInstanceId++;
		internal bool isDestroyed;

		public virtual string name { get; set; } = "";

		public int GetInstanceID() => instanceId;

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
	}
}
