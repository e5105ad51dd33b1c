// Stand-in for DigitalRuby.ThunderAndLightning (lightning bolt effects): only the members this project calls. Nothing is drawn.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
	/// <summary>
	/// A bolt drawn from Source to Destination while its GameObject is active.
	/// </summary>
	public class LightningBoltPrefabScript : MonoBehaviour
	{
		public GameObject Source;
		public GameObject Destination;
	}
}
