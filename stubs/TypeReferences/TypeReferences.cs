// Stand-in for TypeReferences (ClassTypeReference add-on): a serialized reference to a class, by its full name. Only the
// members this project calls.
using System;

namespace TypeReferences
{
	public enum ClassGrouping
	{
		ByAddComponentMenu,
	}

	public class ClassExtendsAttribute : Attribute
	{
		public ClassGrouping Grouping { get; set; }

		public ClassExtendsAttribute(Type baseType) { }
	}

	[Serializable]
	public class ClassTypeReference
	{
		[UnityEngine.SerializeField] private string typeName = "";

		/// <summary>The class named, searched in the loaded assemblies; null when none has that name.</summary>
		public Type Type
		{
			get
			{
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					var type = assembly.GetType(typeName);
					if (type != null)
					{
						return type;
					}
				}
				return null;
			}
		}
	}
}
