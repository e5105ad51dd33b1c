/*
 * Coroutine that loops over each quality level and, within it, each prefab in its list. It spawns
 * the prefab under this object with the camera aimed at it, keeps it rendered for a while, then
 * destroys it. Particle prefabs are stepped in 0.1-second simulations, one frame each, and other
 * prefabs stay for a frame plus displayDuration. The original quality level is restored at the
 * end. The coroutine writes currentStatus and progress, and OnGUI reads them each GUI pass to draw
 * a status box and progress bar.
 */
namespace EVROLIN {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class GraphicsStatePrefabCrawler : MonoBehaviour {
        [Tooltip("Seconds each prefab stays alive before being destroyed.")]
        [SerializeField] private float displayDuration = 0.1f;

        private string currentStatus = "";
        /// <summary>
        /// Fraction of steps done, from 0 to 1, which scales the width of the bar.
        /// </summary>
        private float progress;
        private Texture2D progressTexture;

        IEnumerator Start() {
            // Move camera to a place where all characters gpe can be viewed.
            UnityEngine.Camera cam = UnityEngine.Camera.main;
            if (cam != null) {
                // The camera is placed 10 units along this transform's forward and 3 units up,
                // then aimed at this transform, where instances spawn.
                cam.transform.position = transform.position + transform.forward * 10f + Vector3.up * 3f;
                cam.transform.LookAt(transform);
            }

            List<GameObject> prefabs = new();

            // Then iterate over all quality levels.
            int qualityCount = QualitySettings.names.Length;
            int originalQuality = QualitySettings.GetQualityLevel();

            // Each prefab counts once per quality level; for example, 4 prefabs and 3 levels give
            // 12 steps.
            int totalSteps = prefabs.Count * qualityCount;
            int currentStep = 0;

            Debug.Log($"[PrefabCrawler] Starting — {prefabs.Count} prefabs × {qualityCount} quality levels");

            for (int q = 0; q < qualityCount; ++q) {
                // The true argument also applies expensive quality changes, so each level takes
                // full effect before its prefabs render.
                QualitySettings.SetQualityLevel(q, true);
                string qualityName = QualitySettings.names[q];
                Debug.Log($"[PrefabCrawler] Quality level: {qualityName} ({q}/{qualityCount})");

                // For each prefab, instantiate it 
                for (int i = 0; i < prefabs.Count; ++i) {
                    GameObject prefab = prefabs[i];
                    // Null entries still count as a step so progress stays in line with
                    // totalSteps.
                    if (prefab == null) { ++currentStep; continue; }

                    // Shown 1-based: at step 0 of 12 the text reads (1/12) while progress is 0.
                    currentStatus = $"[{qualityName}] {prefab.name} ({currentStep + 1}/{totalSteps})";
                    progress = (float)currentStep / totalSteps;

                    GameObject instance;
                    try {
                        // Spawned as a child at this object's position; a failure is logged and
                        // the step is counted and skipped.
                        instance = Instantiate(prefab, transform.position, Quaternion.identity, transform);
                    } catch (Exception e) {
                        Debug.LogWarning($"[PrefabCrawler] Failed to instantiate {prefab.name}: {e.Message}");
                        ++currentStep;
                        continue;
                    }

                    // Inactive particle systems are excluded and are neither measured nor
                    // simulated.
                    ParticleSystem[] particles = instance.GetComponentsInChildren<ParticleSystem>(includeInactive: false);
                    if (particles.Length > 0) {
                        // Particle systems — simulate in discrete steps and render each one.

                        // Find the longest lifetime among all particle systems.
                        float maxDuration = 0f;
                        foreach (ParticleSystem ps in particles) {
                            var main = ps.main;
                            // The delay's upper bound plus the system's duration gives its longest
                            // run, and particle lifetimes are not added. Example: a delay of 0.5
                            // and a duration of 1 give 1.5, about 15 simulated frames.
                            float len = main.startDelay.constantMax + main.duration;
                            if (len > maxDuration) maxDuration = len;
                        }

                        // Simulate and render in increments.
                        float simulationStep = 0.1f;
                        // Each iteration takes one frame and advances a fixed 0.1 simulated
                        // seconds whatever the real frame time. If maxDuration is 0, no frame
                        // passes before the instance is destroyed.
                        for (float t = 0; t < maxDuration; t += simulationStep) {
                            foreach (ParticleSystem ps in particles) {
                                // Only the first step restarts; each later one moves on from the
                                // previous step.
                                ps.Simulate(simulationStep, withChildren: true, restart: t == 0);
                            }
                            yield return null;
                        }
                    } else {
                        // No particles — just wait a frame and stay for the configured duration
                        // so the renderer can fully record the frame.
                        yield return null;
                        if (displayDuration > 0f) {
                            yield return new WaitForSeconds(displayDuration);
                        }
                    }

                    // The null check covers an instance that was already destroyed while the
                    // coroutine was waiting.
                    if (instance != null) {
                        Destroy(instance);
                    }
                    ++currentStep;
                }
            }

            // Reached only after every quality level and prefab has been processed.
            currentStatus = "Done!";
            progress = 1f;

            // Restore original quality level.
            QualitySettings.SetQualityLevel(originalQuality, applyExpensiveChanges: true);

            Debug.Log("[PrefabCrawler] Done. Restored quality level to " + QualitySettings.names[originalQuality] + ". Exiting Play mode.");
        }

        private void OnGUI() {
            // All GUI coordinates are scaled by 3, so Screen.width / 3 below is the full screen
            // width in GUI units.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(3, 3, 1));

            float panelWidth = Screen.width / 3f;
            float barWidth = panelWidth * 0.8f;
            float panelHeight = 70f;
            // The bar is 80% of the scaled width and centred. Example: a width of 1920 gives a
            // panel of 640, a bar of 512 and a left edge at 64.
            Rect panelRect = new Rect((panelWidth - barWidth) / 2f, 10f, barWidth, panelHeight);

            // Background
            GUI.Box(panelRect, "");

            // Status label
            GUI.Label(new Rect(panelRect.x + 10, panelRect.y + 8f, panelRect.width - 20, 24f), currentStatus);

            // Progress bar
            Rect outerRect = new Rect(panelRect.x + 10, panelRect.y + 36f, panelRect.width - 20, 26f);
            GUI.Box(outerRect, "");

            // Inset 2 units inside the outer box, with width proportional to progress.
            Rect innerRect = new Rect(outerRect.x + 2, outerRect.y + 2, (outerRect.width - 4) * progress, outerRect.height - 4);
            // The 1x1 fill texture is created on first use and reused on later GUI passes.
            if (progressTexture == null) {
                progressTexture = new Texture2D(1, 1);
                progressTexture.SetPixel(0, 0, new Color(0.2f, 0.7f, 0.3f));
                progressTexture.Apply();
            }
            GUI.DrawTexture(innerRect, progressTexture);

            // Percentage text
            Rect labelRect = new Rect(outerRect.x, outerRect.y, outerRect.width, outerRect.height);
            GUIStyle style = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter };
            GUI.Label(labelRect, $"{Mathf.RoundToInt(progress * 100)}%", style);
        }

    }
}
