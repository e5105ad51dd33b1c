// Stand-in for UnityEngine.Localization (LocalizedString, LocalizeStringEvent, table references, persistent variables):
// a string table is a JSON object of entries under Resources/Localization/<table>.json (English only); a text's smart
// arguments {name} are filled from the variables added to it, then from the dictionaries in its Arguments. Only the
// members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
	/// <summary>
	/// A reference to a text of the string tables, with the local variables its smart string reads.
	/// </summary>
	[Serializable]
	public class LocalizedString : Dictionary<string, IVariable>, IVariable
	{
		private static readonly Dictionary<string, JObject> tables = new Dictionary<string, JObject>();

		[SerializeField] private string table = "";
		[SerializeField] private string entry = "";
		private Action<string> stringChanged;

		public LocalizedString() { }

		public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
		{
			table = tableReference.TableCollectionName;
			entry = entryReference.Key;
		}

		public TableReference TableReference => new TableReference { TableCollectionName = table };

		public TableEntryReference TableEntryReference => new TableEntryReference { Key = entry };

		public bool IsEmpty => string.IsNullOrEmpty(table) || string.IsNullOrEmpty(entry);

		/// <summary>The sources, after the local variables, of the smart arguments: dictionaries of names to values.</summary>
		public IList<object> Arguments { get; set; }

		/// <summary>Raised with the text by RefreshString, and at once for a handler added to a text that has an entry.</summary>
		public event Action<string> StringChanged
		{
			add
			{
				stringChanged += value;
				if (!IsEmpty)
				{
					value(GetLocalizedString());
				}
			}
			remove => stringChanged -= value;
		}

		public void RefreshString()
		{
			if (!IsEmpty)
			{
				stringChanged?.Invoke(GetLocalizedString());
			}
		}

		/// <summary>The table entry with its smart arguments filled; an argument no source has stays as written.</summary>
		public string GetLocalizedString()
		{
			string text = Lookup(table, entry);
			if (text == null)
			{
				Debug.LogWarning($"No entry '{entry}' in string table '{table}'");
				return entry ?? "";
			}
			return Regex.Replace(text, @"\{([A-Za-z0-9_]+)\}", m => Argument(m.Groups[1].Value) ?? m.Value);
		}

		object IVariable.GetSourceValue() => GetLocalizedString();

		private string Argument(string name)
		{
			if (TryGetValue(name, out IVariable variable))
			{
				return Convert.ToString(variable?.GetSourceValue(), System.Globalization.CultureInfo.InvariantCulture);
			}
			foreach (object source in Arguments ?? Array.Empty<object>())
			{
				if (source is IDictionary dictionary && dictionary.Contains(name))
				{
					return Convert.ToString(dictionary[name], System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return null;
		}

		private static string Lookup(string table, string entry)
		{
			if (!tables.TryGetValue(table, out JObject entries))
			{
				string file = Path.Combine(Resources.Root, "Localization", table + ".json");
				entries = tables[table] = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
			}
			return (string)entries[entry];
		}

		/// <summary>Adds the variable, or replaces the one already under that name; the text is refreshed.</summary>
		public new void Add(string name, IVariable variable)
		{
			this[name] = variable;
			RefreshString();
		}
	}
}

namespace UnityEngine.Localization.Tables
{
	public struct TableReference
	{
		public enum Type { Empty, Name }

		public string TableCollectionName;

		public Type ReferenceType => string.IsNullOrEmpty(TableCollectionName) ? Type.Empty : Type.Name;
	}

	public struct TableEntryReference
	{
		public enum Type { Empty, Name }

		public string Key;

		public Type ReferenceType => string.IsNullOrEmpty(Key) ? Type.Empty : Type.Name;
	}
}

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
	/// <summary>A value a smart string reads by name.</summary>
	public interface IVariable
	{
		object GetSourceValue();
	}

	public class Variable<T> : IVariable
	{
		public T Value { get; set; }

		public object GetSourceValue() => Value;
	}

	public class StringVariable : Variable<string> { }
}

namespace UnityEngine.Localization.Components
{
	/// <summary>
	/// Writes its text into the TextMeshProUGUI of its GameObject whenever the text changes.
	/// </summary>
	public class LocalizeStringEvent : MonoBehaviour
	{
		[SerializeField] private LocalizedString stringReference = new LocalizedString();

		public LocalizedString StringReference
		{
			get => stringReference;
			set
			{
				stringReference.StringChanged -= UpdateText;
				stringReference = value ?? new LocalizedString();
				stringReference.StringChanged += UpdateText;
			}
		}

		private void Awake()
		{
			StringReference = stringReference;
		}

		private void UpdateText(string text)
		{
			TMPro.TextMeshProUGUI label = GetComponent<TMPro.TextMeshProUGUI>();
			if (label != null)
			{
				label.text = text;
			}
		}
	}
}
