// The start's debug part: the boot with the version title, the shader warm-up and the prefab crawler, the debug window and the card-effect
// debugger on the managers (the player's clicks given by label, as every other choice), the battle camera's framing,
// and the Knight's life gauge following his life.
using System;
using System.Linq;
using CardEngine.Debugging;
using DebugGUI;
using EVROLIN;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using Object = UnityEngine.Object;

public static partial class Program
{
	private static bool debugGUIShown;

	/// <summary>
	/// The version title from git, then the player's boot: the warm-up runs until every recorded state is warmed, while
	/// the prefab crawler goes through the quality levels (it is given no prefab).
	/// </summary>
	private static void Boot()
	{
		Console.WriteLine($"== Card battle, branch {GitUtils.GetBranchName()}, change {GitUtils.GetChangelistCount()} ==");
		FrameLoop.Boot();
		var crawler = new GameObject("PrefabCrawler").AddComponent<GraphicsStatePrefabCrawler>();
		FrameLoop.RunUntil(() => !GraphicsStateAutoRecorder.IsWarmingUp, 100);
		FrameLoop.RunFrame();
		Object.Destroy(crawler.gameObject);
		Console.WriteLine($"Warmed up {GraphicsStateCollection.statesWarmedUp} graphics states");
	}

	/// <summary>
	/// The debug window and the card-effect debugger join the managers; the player opens the debugger's panel and turns it
	/// on (the clicks are taken at the next frame). The battle camera framed the grid when the battle view was made.
	/// </summary>
	private static void AddDebugTools(GameObject scene)
	{
		scene.AddComponent<CardEffectDebugger>();
		scene.AddComponent<DebugGUIWindow>();
		GUIRecord.Click("Card Effect Debugger");
		GUIRecord.Click("Active");
		Transform camera = Camera.main.transform;
		Bounds grid = Object.FindObjectsOfType<Renderer>()[0].bounds;
		Console.WriteLine($"Battle camera frames the grid from {Vector3.Dot(grid.center - camera.position, camera.forward):F2} m");
	}

	/// <summary>
	/// Once, after the first card played while the Knight (the first Life panel) is wounded: the debug window's panels,
	/// the Knight's Life panel and a click on its Heal button, his life gauge following the heal, and the card-effect
	/// debugger's timeline of that card.
	/// </summary>
	private static void ShowDebugGUI()
	{
		LifeComponent life = Object.FindObjectsOfType<LifeComponent>()[0];
		if (debugGUIShown || life.Life == life.MaxLife)
		{
			return;
		}
		debugGUIShown = true;
		Console.WriteLine("Debug panels: " + string.Join(", ", DebugGUIWindow.Panels.Select(panel => panel.GetDebugGUIName())));
		GUIRecord.Click("LifeComponent");
		FrameLoop.RunFrames(60);
		PrintPanel("LifeComponent");
		Transform gauge = life.transform.Find("LifeGauge");
		float scaleBefore = gauge.localScale.x;
		GUIRecord.Click("Heal");
		FrameLoop.RunFrames(61);
		Console.WriteLine($"Clicked Heal: {life.name} {life.Life}/{life.MaxLife}, life gauge scale {scaleBefore:F2} -> {gauge.localScale.x:F2}");
		GUIRecord.Click("Card Effect Debugger");
		FrameLoop.RunFrame();
		PrintPanel("Card Effect Debugger");
	}

	private static void PrintPanel(string name)
	{
		foreach (string line in GUIRecord.Drawn.SkipWhile(line => line != $"-- {name} --"))
		{
			Console.WriteLine("  | " + line);
		}
	}
}
