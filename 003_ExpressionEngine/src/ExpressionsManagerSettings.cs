/*
 * Maps names to ScriptableObject assets from a serialized list, building the lookup dictionary
 * lazily on the first read of KnownScriptableObjectsDictionnary. Each key is the asset's name,
 * prefixed with Prefix and a slash when Prefix is non-empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExpressionEngine
{
    public class ExpressionsManagerSettings : ScriptableObject
    {
        [Serializable]
        internal class SOWithPrefix
        {
            public string Prefix;
            public ScriptableObject ScriptableObject;
            /// <summary>
            /// Example: Prefix "Items" with an asset named "Sword" gives "Items/Sword", and an
            /// empty or null Prefix gives "Sword". It reads ScriptableObject.name, so the asset
            /// must be assigned.
            /// </summary>
            public string SOName
            {
                get
                {
                    if (!string.IsNullOrEmpty(Prefix))
                    {
                        return Prefix + "/" + ScriptableObject.name;
                    }
                    return ScriptableObject.name;
                }
            }
        }
        
        [SerializeField]
        private List<SOWithPrefix> knownScriptableObjects = new List<SOWithPrefix>();
        
        /// <summary>
        /// Not serialized. The getter fills it from knownScriptableObjects instead of it being
        /// saved with the asset.
        /// </summary>
        private Dictionary<string, ScriptableObject> knownScriptableObjectsDictionnary = new Dictionary<string, ScriptableObject>();

        public Dictionary<string,ScriptableObject> KnownScriptableObjectsDictionnary
        {
            get
            {
                // Builds only while the dictionary is empty, so edits to the list after it holds
                // an entry are not picked up.
                if (knownScriptableObjectsDictionnary.Count == 0 && knownScriptableObjects.Count > 0)
                {
                    foreach (SOWithPrefix soWithPrefix in knownScriptableObjects)
                    {
                        // An entry whose asset was left unassigned names nothing.
                        if (soWithPrefix.ScriptableObject == null)
                        {
                            continue;
                        }
                        if (!knownScriptableObjectsDictionnary.ContainsKey(soWithPrefix.SOName))
                        {
                            knownScriptableObjectsDictionnary.Add(soWithPrefix.SOName, soWithPrefix.ScriptableObject);
                        }
                        else
                        {
                            Debug.LogError($"ExpressionsManagerSettings: Duplicate ScriptableObject name detected: {soWithPrefix.SOName}. Only the first one will be accessible in expression");
                        }
                    }
                }
                return knownScriptableObjectsDictionnary;
            }
        }
    }

}
