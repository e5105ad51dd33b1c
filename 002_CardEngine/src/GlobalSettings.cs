using GameplayAttributes;
using UnityEngine;

/// <summary>
/// The game's settings assets, loaded from Resources on first use.
/// </summary>
public static class GlobalSettings
{
    private static GameplayAttributesSettings gameplayAttributes;

    public static GameplayAttributesSettings GameplayAttributes => gameplayAttributes ??= Resources.Load<GameplayAttributesSettings>("Settings/GameplayAttributes");
}
