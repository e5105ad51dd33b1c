// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle) used by the debug panels: draws nothing, but
// records what each OnGUI pass draws. GUIRecord (not a Unity API) holds the labels, buttons ("[text]") and toggles
// ("[x] text" or "[ ] text") of the last pass in order, those of a horizontal group joined on one line, and takes the
// player's clicks by label.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUIRecord
	{
		private static readonly List<string> clicks = new List<string>();
		private static readonly List<string> row = new List<string>();
		private static int rowDepth;

		/// <summary>What the last OnGUI pass drew, in order.</summary>
		public static List<string> Drawn { get; } = new List<string>();

		/// <summary>The next enabled button or toggle drawn with this text is pressed, once.</summary>
		public static void Click(string text) => clicks.Add(text);

		internal static void BeginPass()
		{
			Drawn.Clear();
			row.Clear();
			rowDepth = 0;
		}

		internal static void Reset()
		{
			BeginPass();
			clicks.Clear();
		}

		internal static void Add(string text)
		{
			if (!string.IsNullOrEmpty(text)) (rowDepth > 0 ? row : Drawn).Add(text);
		}

		internal static bool Pressed(string text, string drawn)
		{
			Add(drawn);
			return GUI.enabled && clicks.Remove(text);
		}

		internal static void BeginRow() => rowDepth++;

		internal static void EndRow()
		{
			if (--rowDepth > 0 || row.Count == 0) return;
			Drawn.Add(string.Join(" ", row));
			row.Clear();
		}
	}

	public enum TextAnchor { MiddleCenter }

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

	/// <summary>The GUI's drawing transform: nothing is drawn, so it holds nothing.</summary>
	public struct Matrix4x4
	{
		public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) => default;
	}

	public static class GUI
	{
		public static bool enabled = true;
		public static GUISkin skin { get; } = new GUISkin();
		public static Matrix4x4 matrix;
		public static void Box(Rect position, string text) => GUIRecord.Add(text);
		public static void Label(Rect position, string text) => GUIRecord.Add(text);
		public static void Label(Rect position, string text, GUIStyle style) => GUIRecord.Add(text);
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		private static readonly GUILayoutOption option = new GUILayoutOption();

		public static void Label(string text, params GUILayoutOption[] options) => GUIRecord.Add(text);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecord.Add(text);
		public static bool Button(string text, params GUILayoutOption[] options) => GUIRecord.Pressed(text, "[" + text + "]");
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUIRecord.Pressed(text, (value ? "[x] " : "[ ] ") + text) != value;
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) => GUIRecord.BeginRow();
		public static void EndHorizontal() => GUIRecord.EndRow();
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static GUILayoutOption Width(float width) => option;
		public static GUILayoutOption Height(float height) => option;
		public static GUILayoutOption ExpandWidth(bool expand) => option;
	}
}
