// Stand-in for UnityEngine.UI (Button, Image, RawImage, ScrollRect, LayoutElement, LayoutRebuilder): plain data holders; a click is onClick.Invoke().
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Graphic : MonoBehaviour
	{
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class ScrollRect : MonoBehaviour { }

	public class LayoutElement : MonoBehaviour
	{
		public bool ignoreLayout;
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
