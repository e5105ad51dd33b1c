// Stand-in for Sirenix.OdinInspector (inspector attributes): only the members this project calls; they mark nothing here.
using System;

namespace Sirenix.OdinInspector
{
	public class PreviewFieldAttribute : Attribute
	{
		public PreviewFieldAttribute(float height) { }
	}

	public class RequiredAttribute : Attribute
	{
	}

	public class FoldoutGroupAttribute : Attribute
	{
		public FoldoutGroupAttribute(string groupName) { }
	}

	public enum Units
	{
		Degree,
	}

	public class UnitAttribute : Attribute
	{
		public UnitAttribute(Units unit) { }
	}
}
