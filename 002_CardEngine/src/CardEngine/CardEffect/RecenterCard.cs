/*
 * Asks the cards manager to recenter the played card. Unless application is immediate or waiting
 * is turned off, it then waits until the manager stops tweening.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class RecenterCard : CardEffectBase
    {
        [SerializeField] bool waitForCardTweening = true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            effectContext.CardsManager.RequestRecenterCard(effectContext.CardInstance);
            
            if(!effectContext.immediate && waitForCardTweening)
            {
                // The wait needs the concrete CardsManager for IsTweening; any other manager
                // implementation returns at once.
                if(effectContext.CardsManager is CardsManager cardsManager)
                {
                    await UniTask.WaitUntil(() => !cardsManager.IsTweening(), cancellationToken: cancellationToken);
                }
            }
        }
    }
}
