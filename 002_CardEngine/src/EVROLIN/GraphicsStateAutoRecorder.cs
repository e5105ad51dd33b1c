/*
 * Before the first scene loads, loads a recorded graphics-state collection from StreamingAssets.
 * If it holds any states, hooks onBeforeRender to warm them up PSOsPerFrame at a time, chaining
 * each batch on the previous job handle, and unhooks once the count is used up. IsWarmingUp
 * reports whether batches remain.
 */
namespace EVROLIN {
    using System.IO;
    using Unity.Jobs;
    using UnityEngine;
    using UnityEngine.Experimental.Rendering;

    public static class GraphicsStateAutoRecorder {
        // Progressive warmup: a new JobHandle builds up to PSOsPerFrame PSO variants.
        
        const string FileName = "ShaderStates.graphicsstate";
        const int PSOsPerFrame = 10;

        static GraphicsStateCollection collection;
        /// <summary>
        /// Decreases by PSOsPerFrame per frame and can go below zero. Example: 25 states go 25, 15,
        /// 5, -5, so three batches run and the handler removes itself on the following frame.
        /// </summary>
        static int remaining;
        /// <summary>
        /// Passed as the dependency of the next batch so each batch waits for the previous one.
        /// </summary>
        static JobHandle lastJob;

        static string CollectionPath =>
            Path.Combine(Application.streamingAssetsPath, FileName);

        public static bool IsWarmingUp => remaining > 0;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnBoot() {
            collection = new GraphicsStateCollection(CollectionPath);
            remaining = collection.totalGraphicsStateCount;

            if (remaining > 0) {
                Debug.Log($"[GraphicsStateAutoRecorder] Starting progressive warmup: " +
                          $"{collection.variantCount} variants ({remaining} states), " +
                          $"{PSOsPerFrame}/frame");
                Application.onBeforeRender += ProgressiveWarmUp;
            } else {
                Debug.LogWarning($"[GraphicsStateAutoRecorder] No shader states found at {CollectionPath}");
            }
        }

        static void ProgressiveWarmUp() {
            // Reached on the first frame after the final batch has been scheduled.
            if (remaining <= 0) {
                Application.onBeforeRender -= ProgressiveWarmUp;
                Debug.Log("[GraphicsStateAutoRecorder] Progressive warmup complete.");
                return;
            }

            lastJob = collection.WarmUpProgressively(PSOsPerFrame, lastJob);
            remaining -= PSOsPerFrame;
        }
    }
}
