// Stand-in for UnityEngine.Localization (LocalizedString): only the members this project calls.
namespace UnityEngine.Localization
{
	/// <summary>
	/// A reference to a text of the string tables.
	/// </summary>
	[System.Serializable]
	public class LocalizedString
	{
		/// <summary>
		/// Raised with the text when the string tables give it; no table is shipped, so it is not raised here.
		/// </summary>
		public event System.Action<string> StringChanged;
	}
}
