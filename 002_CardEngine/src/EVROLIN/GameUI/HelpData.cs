using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// A topic of the help panel; the topics it links to are shown with it.
	/// </summary>
	public class HelpData : ScriptableObject
	{
		public LocalizedString description;
		public List<HelpData> linkedHelp = new List<HelpData>();
	}
}
