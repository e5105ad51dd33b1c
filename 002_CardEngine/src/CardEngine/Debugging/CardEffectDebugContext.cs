/*
 * Records a trace of card effect execution and draws it in a debug GUI. Each context keeps an
 * ordered list of entries: effect begin and end, failed conditions, messages, trigger dumps and
 * nested sub-contexts. Every entry is stamped with the frame count and the local time of day.
 * DebugDrawGui renders the entries with IMGUI, indents them by begin/end nesting, merges a begin
 * that is directly followed by its own end in the same frame, and recurses into sub-contexts. The
 * card user and descriptor set only the header, and Clear resets everything so a context can be
 * reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CardEngine.CardEffect;
using CardEngine.CardEffect.Triggers;
using EVROLIN;
using UnityEngine;

namespace CardEngine.Debugging
{
	public class CardEffectDebugContext
	{
		enum DebugEntryType
		{
			EffectBegin,
			EffectEnd,
			ConditionFailed,
			Message,
			SubContext
		}
		
		class DebugEntry
		{
			public string message;
			public CardEffectBase cardEffect;
			public CardEffectDebugContext subContext;
			public float time;
			public int frameCount;
			public DebugEntryType type;
		}

		private readonly List<DebugEntry> debugEntries = new List<DebugEntry>();
		private string cardUserName;
		private ScriptableObject cardDescriptor;
		/// <summary>
		/// Created on the first draw from GUI.skin, then shared by every context.
		/// </summary>
		private static GUIStyle s_CenteredHeaderLabel = null;

		private static void EnsureStyles()
		{
			if (s_CenteredHeaderLabel == null)
			{
				s_CenteredHeaderLabel = new GUIStyle(GUI.skin.label)
				{
					alignment = TextAnchor.MiddleCenter,
					richText = true,
					wordWrap = false
				};
			}
		}

		// Format a single value nicely for display
		private static string FormatValue(object value)
		{
			// Strings are quoted, Unity objects show their name and type, and dictionaries and
			// sequences are formatted recursively item by item.
			if (value == null) return "null";

			// Nice inline for common scalars/collections
			if (value is string s) return $"\"{s}\"";
			if (value is UnityEngine.Object uo) return $"{uo.name} ({uo.GetType().Name})";
			if (value is IDictionary dict)
			{
				var sb = new StringBuilder();
				sb.Append("{");
				int i = 0;
				foreach (var k in dict.Keys)
				{
					if (i++ > 0) sb.Append(", ");
					sb.Append(FormatValue(k)).Append(": ").Append(FormatValue(dict[k]));
					// After the tenth pair it appends ", ..." and stops, which keeps dumps of
					// large collections short.
					if (i >= 10) { sb.Append(", ..."); break; }
				}
				sb.Append("}");
				return sb.ToString();
			}
			if (value is IEnumerable seq && !(value is string))
			{
				var sb = new StringBuilder();
				sb.Append("[");
				int i = 0;
				foreach (var item in seq)
				{
					if (i++ > 0) sb.Append(", ");
					sb.Append(FormatValue(item));
					// Same ten-item cap as for dictionaries: a list of 12 ints prints its first
					// ten followed by ", ...".
					if (i >= 10) { sb.Append(", ..."); break; }
				}
				sb.Append("]");
				return sb.ToString();
			}

			// Fallback to ToString (works on Unity types thanks to overrides)
			return value.ToString();
		}

		// Build a single string with type + all member values
		private static string BuildObjectFieldsString(object obj)
		{
			// Prints the type name, then one indented line per instance field of any visibility,
			// then one per public readable property. A member whose getter throws is shown as
			// "<unreadable>" rather than aborting the dump.
			if (obj == null) return "null";

			var t = obj.GetType();
			var sb = new StringBuilder();
			sb.Append(t.Name).Append("\n   ");

			var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

			// Fields
			var fields = t.GetFields(flags);
			bool first = true;
			foreach (var f in fields)
			{
				if (f.IsStatic) continue;
				if (f.Name.StartsWith("<") && f.Name.Contains(">")) continue; // skip auto-props backing fields

				object val;
				try { val = f.GetValue(obj); }
				catch { val = "<unreadable>"; }

				if (!first) sb.Append("\n   ");
				first = false;
				sb.Append(' ').Append(f.Name).Append(": ").Append(FormatValue(val));
			}

			// Properties (get with no index)
			var props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
						 .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead);
			foreach (var p in props)
			{
				object val;
				try { val = p.GetValue(obj, null); }
				catch { val = "<unreadable>"; }

				if (!first) sb.Append("\n   ");
				first = false;
				sb.Append(' ').Append(p.Name).Append(": ").Append(FormatValue(val));
			}

			if (!first) sb.Append(' ');
			return sb.ToString();
		}

		/// <summary>
		/// The new context is stored as an entry at the current position, so when drawn it appears
		/// inline, in order, between the entries logged before and after it. Its user and
		/// descriptor are never set, so its header shows the "No Card User" and "Unknown" defaults.
		/// </summary>
		public CardEffectDebugContext AddSubContextEntry()
		{
			var entry = new DebugEntry
			{
				message = null,
				cardEffect = null,
				subContext = new CardEffectDebugContext(),
				frameCount = Time.frameCount,
				time = (float)DateTime.Now.TimeOfDay.TotalSeconds,
				type = DebugEntryType.SubContext
			};
			debugEntries.Add(entry);
			return entry.subContext;
		}

		public void LogEffectConditionFailed(CardEffectBase cardEffect, string message)
		{
			var entry = new DebugEntry
			{
				message = message,
				cardEffect = cardEffect,
				frameCount = Time.frameCount,
				time = (float)DateTime.Now.TimeOfDay.TotalSeconds,
				type = DebugEntryType.ConditionFailed
			};
			debugEntries.Add(entry);
		}

		/// <summary>
		/// The message is a reflection dump of every field and readable public property of the
		/// trigger, built by BuildObjectFieldsString.
		/// </summary>
		public void LogTriggerData(CardEffectTriggerBase triggerData)
		{
			DebugEntry entry = new DebugEntry()
			{
				message = $"Trigger: {BuildObjectFieldsString(triggerData)}",
				cardEffect = null,
				frameCount = Time.frameCount,
				time = (float)DateTime.Now.TimeOfDay.TotalSeconds,
				type = DebugEntryType.Message
			};
			debugEntries.Add(entry);
		}

		public void LogMessage(string message, CardEffectBase cardEffect = null)
		{
			var entry = new DebugEntry
			{
				message = message,
				cardEffect = cardEffect,
				frameCount = Time.frameCount,
				time = (float)DateTime.Now.TimeOfDay.TotalSeconds,
				type = DebugEntryType.Message
			};
			debugEntries.Add(entry);
		}

		public void LogEffectBegin(CardEffectBase cardEffect)
		{
			var entry = new DebugEntry
			{
				cardEffect = cardEffect,
				frameCount = Time.frameCount,
				time = (float)DateTime.Now.TimeOfDay.TotalSeconds,
				type = DebugEntryType.EffectBegin
			};
			debugEntries.Add(entry);
		}

		/// <summary>
		/// Only the most recent EffectBegin is changed, and nothing happens when there is none. The
		/// text is drawn in brackets after "Begin Effect".
		/// </summary>
		public void AmendLastEffectBeginMessage(string message)
		{
			// Find the last EffectBegin entry and amend its message
			for (int i = debugEntries.Count - 1; i >= 0; i--)
			{
				if (debugEntries[i].type == DebugEntryType.EffectBegin)
				{
					debugEntries[i].message = message;
					return;
				}
			}
		}

		public void LogEffectEnd(CardEffectBase cardEffect)
		{
			var entry = new DebugEntry
			{
				cardEffect = cardEffect,
				frameCount = Time.frameCount,
				time = (float)DateTime.Now.TimeOfDay.TotalSeconds,
				type = DebugEntryType.EffectEnd
			};
			debugEntries.Add(entry);
		}

		public void DebugDrawGui()
		{
			// Besides matching types and effect, both entries must share a frame count. The last
			// entry never merges because it has no successor.
			bool CanFusionWithNextEntry(int iEntry)
			{
				// Can fusion with next entry if it's an EffectEnd with the same context and card effect
				if (iEntry >= debugEntries.Count - 1)
					return false;

				DebugEntry currentEntry = debugEntries[iEntry];
				DebugEntry nextEntry = debugEntries[iEntry + 1];

				if (currentEntry.type != DebugEntryType.EffectBegin || nextEntry.type != DebugEntryType.EffectEnd)
					return false;

				if (currentEntry.cardEffect != nextEntry.cardEffect)
					return false;

				if (currentEntry.frameCount != nextEntry.frameCount)
					return false;

				return true;
			}

			const int indentWidth = 15; // Width to represent one indent level
			const int timeWidth = 60;   // Fixed width for the time column

			int indent = 0;
			int iEntry = 0;
			// Drives the indentation: each drawn Begin raises it and each End lowers it.
			int effectStackSize = 0; // Track effect nesting around the debug entry.

			// Root group
			GUILayout.BeginVertical("box");
			// Draw a center-aligned "header" label with the card name
			// at the beginning of a new debug context
			GUILayout.BeginVertical("box");
			string cardUserName = string.IsNullOrEmpty(this.cardUserName) ? "No Card User" : this.cardUserName;
			string cardDescriptorName = cardDescriptor != null ? cardDescriptor.name : "Unknown";
			EnsureStyles();
			GUILayout.Label($"-- {cardDescriptorName}: {cardUserName} --", s_CenteredHeaderLabel, GUILayout.ExpandWidth(true));
			GUILayout.EndVertical();

			// Display each debug entry
			while (iEntry < debugEntries.Count)
			{
				DebugEntry entry = debugEntries[iEntry];
				// A sub-context draws its own header box and starts its indentation at zero; it
				// does not inherit this context's nesting depth.
				if (entry.type == DebugEntryType.SubContext)
				{
					// Draw sub-context's debug entries
					entry.subContext.DebugDrawGui();
				}
				else
				{
					// DebugEntryType.EffectEnd reduces the effect indentation before measuring the line indent.
					if (entry.type == DebugEntryType.EffectEnd)
					{
						effectStackSize--;
					}
					string entryMessage;
					bool isFusionWithNext = false;
					if (entry.type == DebugEntryType.EffectBegin)
					{
						// Trace: Begin(A, frame 5) then End(A, frame 5) draws as one "Begin/End
						// Effect" line. The end entry is skipped, and the depth is neither raised
						// nor lowered. With a message between them, Begin is drawn at depth 0 and
						// the message at depth 1, then End lowers the depth back to 0 before it is
						// drawn.
						if (CanFusionWithNextEntry(iEntry))
						{
							entryMessage = "Begin/End Effect";
							// Skip the next entry in the loop
							iEntry++;
							isFusionWithNext = true;
						}
						else
						{
							entryMessage = "Begin Effect";
						}
						if (entry.message != null)
						{
							entryMessage += $" [{entry.message}]";
						}
					}
					else if (entry.type == DebugEntryType.EffectEnd)
					{
						entryMessage = "End Effect";
					}
					else
					{
						entryMessage = entry.message;
					}

					string classNamePrefix =
						entry.cardEffect == null ? "" : $"[{entry.cardEffect.GetType().Name}] ";
					string content = $"{classNamePrefix}{entryMessage}";

					GUILayout.BeginHorizontal();
					// The time column has a fixed width, so indentation starts at the same
					// position on every row.
					GUILayout.Label(
						$"{TimeSpan.FromSeconds(entry.time):hh\\:mm\\:ss}",
						GUILayout.Width(timeWidth)
					);
					GUILayout.Space(indentWidth * effectStackSize);
					GUILayout.Label(content);
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();

					if (entry.type == DebugEntryType.EffectBegin && !isFusionWithNext)
					{
						effectStackSize++;
					}
				}

				iEntry++;
			}

			GUILayout.EndVertical();
		}

		public void Clear()
		{
			debugEntries.Clear();
			// Resetting the user and descriptor keeps a pooled context from showing the previous
			// header.
			this.SetCardUser(null);
			this.SetCardDescriptor(null);
		}

		public void SetCardUser(ICharacter cardUser)
		{
			this.cardUserName = cardUser != null ? cardUser.name : null;
		}

		public void SetCardDescriptor(ScriptableObject cardDescriptor)
		{
			this.cardDescriptor = cardDescriptor;
		}
	}
}
