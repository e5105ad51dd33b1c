/*
 * Draws a given number of copies of one card descriptor, optionally only from the playing hero's
 * deck. The count is published to the preview text first. A preview then draws only when the
 * context's manager is a PreviewCardsManager, so the real battle is untouched. Without
 * drawOnlyFromCardUserDeck, or when the user is not a Hero, a default DeckID is passed.
 */
using System;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using EVROLIN;
using Random = UnityEngine.Random;
using EVROLIN.GameUI;
using UnityEngine;
using System.Threading;


namespace CardEngine.CardEffect
{
    [Serializable]
    public class DrawSpecificCard : CardEffectBase, IActiveDiscardEffect, IMonsterEffect
    {
        [SerializeField] CardDescriptor cardToDraw;
        [SerializeField] bool drawFromDiscard = true;
        /// <summary>
        /// Starts from the expression type's parameterless constructor, unlike Draw, which seeds
        /// its expression with 1.
        /// </summary>
        [SerializeField] IntExpression<CardEffectExpressionContext> numberOfCardsToDraw = new IntExpression<CardEffectExpressionContext>();
        [SerializeField] string drawCountToken;
        [SerializeField] private bool drawOnlyFromCardUserDeck = false;
        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {

            try
            {
                // A missing blackboard value thrown from here is caught below and ends the effect
                // without drawing.
                int drawCount = numberOfCardsToDraw.Evaluate(() => new CardEffectExpressionContext(effectContext));
                previewContext?.SetSmartStringArg(drawCountToken, drawCount);
                // A preview draws only in the preview battle, whose cards manager records the
                // moves; a text prepared on the real battle draws nothing.
                if (previewContext != null && !(effectContext.CardsManager is PreviewCardsManager))
                {
                    return;
                }
                DeckID deckOrigin = new DeckID();
                if (drawOnlyFromCardUserDeck)
                {
                    Hero heroUser = effectContext.CardUser.OriginalCharacter as Hero;
                    if (heroUser != null)
                    {
                        deckOrigin = heroUser.DeckID;
                    }
                    else
                    {
                        Debug.LogWarning("drawOnlyFromCardUserDeck work only if played from a Hero");
                    }
                }
                // The fourth argument is the inverse of drawFromDiscard; the callback is null, so
                // drawn cards get no extra changes.
                await effectContext.CardsManager.DrawCards(drawCount, deckOrigin, cardToDraw, !drawFromDiscard, null, cancellationToken);
            }
            catch (CardEffectContext.BlackBoardValueNotFoundException)
            {
                return;
            }
            
        }
        protected override void OnCollectHelpData(HelpDataCollection helpDatas)
        {
            // Only the hero-deck option adds a help entry.
            if (drawOnlyFromCardUserDeck)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.heroesDeck);
            }
        }
    }
}
