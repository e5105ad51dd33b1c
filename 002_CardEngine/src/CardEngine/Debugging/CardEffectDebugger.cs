/*
 * Owns the card-effect debug contexts and draws them in a debug GUI panel. It registers with
 * GameManagers while alive. Contexts are recorded only while the cardEffectDebugger cheat in the
 * active GameSettings save is on; otherwise creating a root returns null. Callers pair
 * CreateDebugContext with ReleaseDebugContext. The first call opens a root, and later calls made
 * before that root is released open nested sub-contexts. These are stacked in activeContextState,
 * and the top of the stack is ActiveContext. Finished roots stay in contextHistory for browsing,
 * up to 25 of them; older ones are recycled through a pool.
 */
using System;
using System.Collections.Generic;
using CardEngine.Debugging;
using EVROLIN;
using DebugGUI;
using EVROLIN.Save;
using UnityEngine;
using UnityEngine.Serialization;

namespace CardEngine.Debugging
{
	public class CardEffectDebugger : MonoBehaviour, IDrawDebugGUI
	{
		/// <summary>
		/// When a 26th root is added, the oldest root is dropped from the history and queued in the
		/// pool for reuse.
		/// </summary>
		private const int MAX_HISTORY_SIZE = 25;
		
		private readonly List<CardEffectDebugContext> contextHistory = new List<CardEffectDebugContext>();
		private readonly Queue<CardEffectDebugContext> releasedContextsPool = new Queue<CardEffectDebugContext>();
		private readonly List<CardEffectDebugContext> activeContextState = new List<CardEffectDebugContext>();
		public CardEffectDebugContext ActiveContext => activeContextState.Count > 0 ? activeContextState[^1] : null;
		/// <summary>
		/// Counts back from the newest root: 0 is the most recent. With three roots, index 0 shows
		/// contextHistory[2].
		/// </summary>
		private int selectedContextIndex = 0;
		private Vector2 scrollPosition;
		private CardEffectDebugContext currentRootContext;

		public void DrawDebugGUI()
		{
			SaveDataSingleton<GameSettings>.ActiveSave.cheats.cardEffectDebugger
				= GUILayout.Toggle(SaveDataSingleton<GameSettings>.ActiveSave.cheats.cardEffectDebugger, "Active");
			
			if (contextHistory.Count > 0)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label($"Debug Context {selectedContextIndex+1}/{contextHistory.Count}");

				// "<<" jumps to the newest root and "<" steps toward it, while ">" steps toward
				// older roots. GUI.enabled greys out whichever buttons would move past either end.
				GUI.enabled = selectedContextIndex > 0;
				if (GUILayout.Button("<<", GUILayout.Width(30)) && contextHistory.Count > 1)
				{
					selectedContextIndex = 0;
				}

				if (GUILayout.Button("<", GUILayout.Width(30)) && contextHistory.Count > 1)
				{
					selectedContextIndex--;
				}

				GUI.enabled = selectedContextIndex < contextHistory.Count - 1;
				if (GUILayout.Button(">", GUILayout.Width(30)) && contextHistory.Count > 1)
				{
					selectedContextIndex++;
				}

				GUI.enabled = true;
                
				GUILayout.EndHorizontal();

				if(selectedContextIndex >= 0 && selectedContextIndex < contextHistory.Count)
				{
					// Reverse indexing, so the display label 1/N corresponds to the newest root.
					var context = contextHistory[contextHistory.Count - 1 - selectedContextIndex];
					scrollPosition = GUILayout.BeginScrollView(
						scrollPosition,
						GUILayout.Height(400),
						GUILayout.Width(800)
					);
					context.DebugDrawGui();
					GUILayout.EndScrollView();
				}
			}
		}

		/// <summary>
		/// The choice depends only on whether a root is currently open.
		/// </summary>
		public CardEffectDebugContext CreateDebugContext()
		{
			if (currentRootContext == null)
			{
				// New root context if we aren't currently in a context
				return CreateRootDebugContext();
			}

			// Else, create a sub-context of the current one
			return CreateSubDebugContext();
		}

		/// <summary>
		/// The argument is compared by reference with the open root; anything else is released as a
		/// sub-context.
		/// </summary>
		public void ReleaseDebugContext(CardEffectDebugContext context)
		{
			if (context == currentRootContext)
			{
				ReleaseRootDebugContext(context);
			}
			else
			{
				ReleaseSubDebugContext(context);
			}
		}
		
		public CardEffectDebugContext CreateRootDebugContext()
		{
			if (SaveDataSingleton<GameSettings>.ActiveSave.cheats.cardEffectDebugger)
			{
				CardEffectDebugContext newContext;
				if (releasedContextsPool.Count > 0)
				{
					newContext = releasedContextsPool.Dequeue();
					// Clearing removes the entries and header info left from the context's
					// previous use.
					newContext.Clear();
				}
				else
				{
					newContext = new CardEffectDebugContext();
				}

				// Add new element
				contextHistory.Add(newContext);

				// Remove the oldest element if the history is too full
				if (contextHistory.Count > MAX_HISTORY_SIZE)
				{
					// Only roots evicted from the history enter the pool, so a pooled context is
					// no longer shown.
					CardEffectDebugContext oldestContext = contextHistory[0];
					contextHistory.RemoveAt(0);

					if (oldestContext == currentRootContext)
						Debug.LogError("Releasing the currentRootContext. This should not happen.");
					
					releasedContextsPool.Enqueue(oldestContext);
				}

				// These checks only log. The new root still replaces currentRootContext and is
				// pushed onto the stack.
				if (currentRootContext != null) {
					Debug.LogError("currentRootContext is not null. Nested root contexts are supported through GetSubContext.");
				}

				if (activeContextState.Count > 0)
				{
					Debug.LogError("activeContext is not null. Nested root contexts are supported through GetSubContext.");
				}

				currentRootContext = newContext;
				
				// Add the new context to the active context state
				activeContextState.Add(newContext);
				
				return newContext;
			}

			return null;
		}

		/// <summary>
		/// Clears the whole stack whatever the argument is, so any sub-contexts still open are
		/// dropped as well. The root itself stays in contextHistory for display.
		/// </summary>
		public void ReleaseRootDebugContext(CardEffectDebugContext context)
		{
			currentRootContext = null;
			activeContextState.Clear();
		}

		public CardEffectDebugContext CreateSubDebugContext()
		{
			if(activeContextState.Count == 0)
			{
				Debug.LogError("No active context to create a sub-context from.");
				return null;
			}
			
			// The new sub-context is recorded as an entry of the current top and then becomes the
			// top itself, so logging through ActiveContext goes into it.
			var subContext = activeContextState[^1].AddSubContextEntry();
			activeContextState.Add(subContext);
			return subContext;
		}

		/// <summary>
		/// Release follows stack order: only the current top may be popped, and never the root.
		/// Each violation logs an error and leaves the stack unchanged.
		/// </summary>
		public void ReleaseSubDebugContext(CardEffectDebugContext context)
		{
			if(activeContextState.Count == 0)
			{
				Debug.LogError("No active context to release a sub-context from.");
				return;
			}
			
			if (activeContextState[^1] == currentRootContext)
			{
				Debug.LogError("Active context is the root context. Cannot release sub-context.");
				return;
			}
			
			if (activeContextState[^1] != context)
			{
				Debug.LogError("The context to release is not the active context.");
				return;
			}
			
			activeContextState.RemoveAt(activeContextState.Count - 1);
		}

		public string GetDebugGUIName()
		{
			return "Card Effect Debugger";
		}

		private void Awake()
		{
			// Paired with UnregisterManager in OnDestroy.
			GameManagers.RegisterManager(this);
		}

		private void OnDestroy()
		{
			GameManagers.UnregisterManager(this);
		}
	}
}
