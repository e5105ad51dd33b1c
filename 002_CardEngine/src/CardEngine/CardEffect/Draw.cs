/*
 * Draws cards as a card effect, with the count coming from an expression evaluated against the
 * effect context. Outside preview and immediate mode it draws through the cards manager,
 * optionally only from the playing hero's deck, and can mark each drawn card ephemeral for one
 * battle. Otherwise it only publishes the count to the preview text. Help entries follow the same
 * two options.
 */
using System;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using GameplayAttributes;
using EVROLIN;
using EVROLIN.GameUI;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Threading;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class Draw : CardEffectBase, IActiveDiscardEffect, IMonsterEffect
    {
        [SerializeField] private IntExpression<CardEffectExpressionContext> cardsToDraw = new IntExpression<CardEffectExpressionContext>(1);
        [SerializeField] private string drawCountToken = "card";
        [SerializeField] private bool addEpehemeral;
        [SerializeField] private bool drawOnlyFromCardUserDeck = false;

        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken)
        {

            try
            {
                
                // Evaluated before the branch so that the real draw and the preview text use the
                // same number.
                int drawCount = cardsToDraw.Evaluate(() => new CardEffectExpressionContext(effectContext));

                if (previewContext == null && !effectContext.immediate)
                {
                    // A default DeckID is passed unless the hero-deck option is on and the user's
                    // original character is a Hero.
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
                    await effectContext.CardsManager.DrawCards(drawCount, deckOrigin, null, false, (card) =>
                    {
                        // Runs once per drawn card; the modifier sets the ephemeral attribute's
                        // current value to true for one battle.
                        if (addEpehemeral)
                        {
                            BoolModifier ephemeral = new BoolModifier(GlobalSettings.GameplayAttributes.ephemeral, true, GameplayAttributes.Modifier.Target.CurrentValue, GameplayAttributes.LifeSpan.NumberOfBattles, 1);
                            card.AttributesComponent.AddModifier(ephemeral);
                        }
                    }, cancellationToken: cancellationToken);
                }
                else
                {
                    // Also reached in immediate mode with no preview, where nothing happens.
                    previewContext?.SetSmartStringArg(drawCountToken, drawCount);
                }
            }
            catch (CardEffectContext.BlackBoardValueNotFoundException)
            {
                // A missing blackboard value ends the effect without drawing or setting preview
                // text.
                return;
            }

            
        }

        protected override void OnCollectHelpData(HelpDataCollection helpDatas)
        {
            if (addEpehemeral && GlobalSettings.HelpSettings.ephemeral != null)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.ephemeral);
            }

            if (drawOnlyFromCardUserDeck)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.heroesDeck);
            }
        }
    }
}
