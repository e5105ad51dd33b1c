using EVROLIN.WorldMap;
using UnityEngine;

/// <summary>
/// Prefabs the game spawns from anywhere.
/// </summary>
public class GeneralSettings : ScriptableObject
{
    public LocusPreloader locusPreloaderPrefab;
    public GameObject activationCrystalsLightBeamPrefab;
}
