// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle) used by the debug panels: draws nothing, no button is ever pressed.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public bool richText;
		public bool wordWrap;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			richText = other.richText;
			wordWrap = other.wordWrap;
		}
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static bool enabled = true;
		public static GUISkin skin { get; } = new GUISkin();
	}

	public static class GUILayout
	{
		private static readonly GUILayoutOption option = new GUILayoutOption();

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) => false;
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static GUILayoutOption Width(float width) => option;
		public static GUILayoutOption Height(float height) => option;
		public static GUILayoutOption ExpandWidth(bool expand) => option;
	}
}
