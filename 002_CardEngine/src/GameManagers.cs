using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's managers: each registers itself when it wakes and leaves when it is destroyed.
/// </summary>
public static class GameManagers
{
    private static readonly List<Object> managers = new List<Object>();

    /// <summary>
    /// The canvas the scene's screens are shown on.
    /// </summary>
    public static Canvas SceneCanvas => Object.FindObjectOfType<Canvas>();

    public static void RegisterManager(Object manager)
    {
        if (!managers.Contains(manager))
        {
            managers.Add(manager);
        }
    }

    public static void UnregisterManager(Object manager)
    {
        managers.Remove(manager);
    }

    /// <summary>
    /// The registered manager of that type, or null when the scene has none.
    /// </summary>
    public static T TryGetManager<T>() where T : class
    {
        foreach (Object manager in managers)
        {
            if (manager != null && manager is T found)
            {
                return found;
            }
        }
        return null;
    }

    public static T GetManager<T>() where T : class
    {
        T manager = TryGetManager<T>();
        if (manager == null)
        {
            Debug.LogError("GameManagers: no " + typeof(T).Name + " in the scene");
        }
        return manager;
    }

    /// <summary>
    /// The world map's object, or null when the scene has none.
    /// </summary>
    public static GameObject WorldMap => TryGetManager<EVROLIN.WorldMap.WorldMapComponent>()?.gameObject;
}
