// Stand-in for TMPro's TextMeshProUGUI: a UI text that holds the string it would show. Only the members this project calls.
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		public string text = "";
	}
}
