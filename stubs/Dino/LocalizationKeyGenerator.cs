// Stand-in for Dino.LocalizationKeyGenerator (editor attributes that name the keys of localized strings): only the members this project calls.
using System;

namespace Dino.LocalizationKeyGenerator
{
	[AttributeUsage(AttributeTargets.Field)]
	public class AutoKeyAttribute : Attribute
	{
		public AutoKeyAttribute(string format, bool shared = false) { }

		public AutoKeyAttribute(string format, string[] tags) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class LocalizedStringOptionalAttribute : Attribute
	{
	}
}
