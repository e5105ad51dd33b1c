// Stand-in for the renderer's parts that the shader warm-up and the prefab crawler call: QualitySettings, Unity.Jobs'
// JobHandle and UnityEngine.Experimental.Rendering's GraphicsStateCollection. Nothing is rendered: a collection reads
// its counts from its file, a JSON object { "variantCount": n, "totalGraphicsStateCount": n }, and warming up a batch
// counts its states down.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int level;

		public static string[] names { get; } = { "Low", "Medium", "High" };

		public static int GetQualityLevel() => level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
	}
}

namespace Unity.Jobs
{
	/// <summary>A finished job: the warm-up runs at once.</summary>
	public struct JobHandle
	{
	}
}

namespace UnityEngine.Experimental.Rendering
{
	public class GraphicsStateCollection
	{
		public int variantCount;
		public int totalGraphicsStateCount;

		/// <summary>The states warmed up by all collections since the boot (not a Unity API).</summary>
		public static int statesWarmedUp;

		private int warmed;

		/// <summary>Reads the collection at that path; a missing file holds no state.</summary>
		public GraphicsStateCollection(string filePath)
		{
			if (File.Exists(filePath))
			{
				JObject json = JObject.Parse(File.ReadAllText(filePath));
				variantCount = (int)json["variantCount"];
				totalGraphicsStateCount = (int)json["totalGraphicsStateCount"];
			}
		}

		/// <summary>Warms up the next batch of at most count states, after the dependency.</summary>
		public Unity.Jobs.JobHandle WarmUpProgressively(int count, Unity.Jobs.JobHandle dependency = default)
		{
			int batch = System.Math.Min(count, totalGraphicsStateCount - warmed);
			warmed += batch;
			statesWarmedUp += batch;
			return default;
		}
	}
}
