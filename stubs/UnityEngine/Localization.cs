// Stand-in for UnityEngine.Localization (LocalizedString): only the members this project calls.
namespace UnityEngine.Localization
{
	/// <summary>
	/// A reference to a text of the string tables.
	/// </summary>
	[System.Serializable]
	public class LocalizedString
	{
	}
}
