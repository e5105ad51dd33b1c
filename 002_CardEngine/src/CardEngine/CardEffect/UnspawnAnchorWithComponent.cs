/*
 * Returns to their pools every GameObject carrying a chosen MonoBehaviour type on the cells of the
 * context's targets, and counts how many went back. When a blackboard name is set, each target's
 * count is written to that target's blackboard and the total to the effect's blackboard.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using EVROLIN;
using EVROLIN.Navigation;
using TypeReferences;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class UnspawnAnchorWithComponent : CardEffectBase
    {
        /// <summary>
        /// Component type to search for; the inspector only offers MonoBehaviour subclasses.
        /// </summary>
        [SerializeField] 
        [TypeReferences.ClassExtends(typeof(UnityEngine.MonoBehaviour), Grouping = TypeReferences.ClassGrouping.ByAddComponentMenu)] 
        private TypeReferences.ClassTypeReference component;

        [SerializeField] 
        private string blackBoardValueTotalGaoUnspawned;
        public override bool SupportTargetCondition => true;
        public override bool SupportPreview => false;
        protected override void OnApplyEffectImmediate(CardEffectContext cardEffectContext, PreviewContext preview)
        {
            int totalGaoUnspawned = 0;
            // targets must be set, since it is read here without a null check.
            foreach (var target in cardEffectContext.targets.targets)
            {
                int numGaoUnspawned = 0;
                if (FullFillTargetCondition(cardEffectContext, target))
                {
                    // A new list for each target, filled by FindGameObjectWithComponent with the
                    // matches on that cell.
                    List<GameObject> gaos = new List<GameObject>();
                    target.cell.FindGameObjectWithComponent(gaos, component.Type);
                    foreach (var gao in gaos)
                    {

                        // Only PoolablePrefab objects are returned and counted; any other match
                        // logs an error and stays in place.
                        if (gao.TryGetComponent(out PoolablePrefab poolablePrefab))
                        {
                            poolablePrefab.ReturnToPool();
                            numGaoUnspawned++;
                            totalGaoUnspawned++;
                        }
                        else
                        {
                            Debug.LogError("Trying to unspawn a gao with not poolable prefab");
                        }
                    }
                }
                // Written even when the target condition fails, so such a target gets 0. Example:
                // targets with 3 and 0 matches write 3 and 0, then a total of 3.
                if (blackBoardValueTotalGaoUnspawned is not null 
                    && blackBoardValueTotalGaoUnspawned != "")
                {
                    cardEffectContext.AddValueToTargetBlackBoard(target, 
                        blackBoardValueTotalGaoUnspawned,
                        numGaoUnspawned);    
                }
            }
            if (blackBoardValueTotalGaoUnspawned is not null 
                && blackBoardValueTotalGaoUnspawned != "")
            {
                cardEffectContext.AddValueToBlackBoard(blackBoardValueTotalGaoUnspawned,
                    totalGaoUnspawned);    
            }
        }
    }
}
