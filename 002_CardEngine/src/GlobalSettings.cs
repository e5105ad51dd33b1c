/*
 * Gives static access to the game's settings assets. Each one is loaded from Resources on the
 * first read of its property and then cached in a private field.
 */
using CardEngine;
using EVROLIN.GameUI;
using GameplayAttributes;
using UnityEngine;

/// <summary>
/// The game's settings assets, loaded from Resources on first use.
/// </summary>
public static class GlobalSettings
{
    private static GameplayAttributesSettings gameplayAttributes;
    private static HelpSettings helpSettings;
    private static CardEngineSettings cardEngine;
    private static UISettings uiSettings;
    private static GeneralSettings settings;
    private static GameplaySettings gameplaySettings;

    /// <summary>
    /// The ??= loads only while the field is null. If no asset exists at the path, Load returns
    /// null, the field stays null, and every later read tries to load again.
    /// </summary>
    public static GameplayAttributesSettings GameplayAttributes => gameplayAttributes ??= Resources.Load<GameplayAttributesSettings>("Settings/GameplayAttributes");

    public static HelpSettings HelpSettings => helpSettings ??= Resources.Load<HelpSettings>("Settings/HelpSettings");

    public static CardEngineSettings CardEngine => cardEngine ??= Resources.Load<CardEngineSettings>("Settings/CardEngine");

    public static UISettings UISettings => uiSettings ??= Resources.Load<UISettings>("Settings/UISettings");
    /// <summary>
    /// Note that this asset's path is Settings/General, while its property and type are named
    /// Settings and GeneralSettings.
    /// </summary>
    public static GeneralSettings Settings => settings ??= Resources.Load<GeneralSettings>("Settings/General");

    public static GameplaySettings GameplaySettings => gameplaySettings ??= Resources.Load<GameplaySettings>("Settings/Gameplay");
}
