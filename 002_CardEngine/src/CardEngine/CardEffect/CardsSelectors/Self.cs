/*
 * Selects only the card that owns the effect, and completes at once.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using CardEngine.CardEffect;

namespace CardEngine.CardEffect.CardsSelectors
{
    [Serializable]
    public class Self : CardsSelector
    {
        override public UniTask SelectCards(CardEffectContext effectContext, Predicate<CardInstance> filter,
            List<CardInstance> selectedCards = null, 
            List<CardInstance> unselectedCards = null, 
            System.Threading.CancellationToken cancellationToken = default)
        {
            // A null filter accepts the card. When selectedCards is null the match is not
            // recorded, and unselectedCards is never filled, even when the card is rejected.
            if (filter is null || filter(effectContext.CardInstance))
            {
                selectedCards?.Add(effectContext.CardInstance);    
            }
            
            return UniTask.CompletedTask;
        }
    }
}
