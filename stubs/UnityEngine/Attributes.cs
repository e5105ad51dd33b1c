// Stand-in for UnityEngine's serialization and editor attributes: the serializer in Resources.cs reads
// SerializeField and SerializeReference; the others mark nothing here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeReference : Attribute { }
	public class PropertyAttribute : Attribute { }
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	/// <summary>
	/// The bounds are dropped in this stub; Unity's RangeAttribute keeps them in its min and max
	/// fields.
	/// </summary>
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; }
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { } }
	public enum RuntimeInitializeLoadType { BeforeSceneLoad }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
