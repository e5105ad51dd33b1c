// Stand-in for MPUIKIT's MPImageBasic: a UI image whose outline width is held; nothing is drawn. Only the members this project calls.
using UnityEngine.UI;

namespace MPUIKIT
{
	public class MPImageBasic : Image
	{
		[UnityEngine.SerializeField] private float m_StrokeWidth;

		public float StrokeWidth { get => m_StrokeWidth; set => m_StrokeWidth = value; }
	}
}
