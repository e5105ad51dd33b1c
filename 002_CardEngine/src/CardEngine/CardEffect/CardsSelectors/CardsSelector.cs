/*
 * Defines how an effect picks cards: each subclass adds the cards that pass the filter to
 * selectedCards, may await while doing so, and can supply preview text arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using CardEngine;
using CardEngine.CardEffect;

namespace CardEngine.CardEffect.CardsSelectors
{
    public abstract class CardsSelector
    {
        abstract public UniTask SelectCards(CardEffectContext effectContext, Predicate<CardInstance> filter,
            List<CardInstance> selectedCards = null, 
            List<CardInstance> unselectedCards = null, 
            System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Does nothing by default, so selectors without preview text need not override it.
        /// </summary>
        public virtual void PrepareSmartStringArgs(CardEffectContext effectContext, PreviewContext previewContext){}
    }
}
