/*
 * Keeps one UnityEngine ObjectPool per trigger type, so trigger payloads are reused rather than
 * allocated for every event. Acquire takes an instance, and Release resets it through ResetCore
 * and puts it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Pool;

namespace CardEngine.CardEffect.Triggers
{
    public static class TriggerPool
    {
        private static readonly Dictionary<Type, object> _pools = new();

        public static T Acquire<T>() where T : CardEffectTriggerBase
        {
            return GetPool<T>().Get();
        }

        public static void Release<T>(T trigger) where T : CardEffectTriggerBase
        {
            GetPool<T>().Release(trigger);
        }

        private static ObjectPool<T> GetPool<T>() where T : CardEffectTriggerBase
        {
            var type = typeof(T);
            // Each type's pool is created on its first use. Instances are built with Activator, so
            // every trigger type needs a public parameterless constructor.
            if (!_pools.TryGetValue(type, out var pool))
            {
                // With collectionCheck off, releasing the same instance twice is not detected.
                var newPool = new ObjectPool<T>(
                    createFunc: () => (T)Activator.CreateInstance(type),
                    actionOnRelease: (t ) => t.ResetCore(),
                    collectionCheck: false,
                    defaultCapacity: 128);
                _pools[type] = newPool;
                return newPool;
            }
            return (ObjectPool<T>)pool;
        }
    }
}
