/*
 * Base for selectors where the player chooses cards. A subclass supplies the candidates; this
 * class filters them and asks the cards manager for a selection within evaluated min and max
 * counts. It then waits until the selection callback fills the selected and unselected lists and,
 * if configured, stores the chosen count on the blackboard. PrepareSmartStringArgs exposes the min
 * and max counts to card text through optional tokens.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Pool;
namespace CardEngine.CardEffect.CardsSelectors
{
    public abstract class CardsSelectorWithUserSelection : CardsSelector
    {
        /// <summary>
        /// Both restore flags are forwarded unchanged to RequestCardsSelection; their effect on
        /// card stacks is decided there.
        /// </summary>
        [SerializeField] private bool restoreSelectedCardsStack = true;
        [SerializeField] private bool restoreUnselectedCardsStack = true;

        /// <summary>
        /// Min and max both default to the constant 1, so the player picks exactly one card unless
        /// configured otherwise.
        /// </summary>
        [SerializeField]
        private IntExpression<CardEffectExpressionContext> minSelectedCardCount = new IntExpression<CardEffectExpressionContext>(1);

        [SerializeField]
        private IntExpression<CardEffectExpressionContext> maxSelectedCardCount = new IntExpression<CardEffectExpressionContext>(1);

        // Selection text
        [SerializeField]
        [Dino.LocalizationKeyGenerator.AutoKey("{rootName}_CardSelectionText",
            new string[] {"CardDescription"})]
        private LocalizedString selectionText;

        [SerializeField] private string minSelectedCardCountToken;
        [SerializeField] private string maxSelectedCardCountToken;

        /// <summary>
        /// Blackboard key that receives the number of cards chosen; a null or empty key skips
        /// storing it.
        /// </summary>
        [SerializeField] private string selectedCardCountBlackboardValue;

        /// <summary>
        /// Candidates are enumerated once per SelectCards call, and the filter is applied to them
        /// afterwards.
        /// </summary>
        protected abstract IEnumerable<CardInstance> EnumerateCards(CardEffectContext effectContext);

        public override async UniTask SelectCards(CardEffectContext effectContext, Predicate<CardInstance> filter, List<CardInstance> selectedCards = null,
            List<CardInstance> unselectedCards = null, CancellationToken cancellationToken = default)
        {
            using (ListPool<CardInstance>.Get(out List<CardInstance> cardPool))
            {
                foreach (CardInstance cardInstance in EnumerateCards(effectContext))
                {
                    if (filter == null || filter(cardInstance))
                    {
                        cardPool.Add(cardInstance);
                    }
                }

                // selectedCards, when given, is cleared before the player is prompted.
                selectedCards?.Clear();

                // With no candidates the player is never prompted and the method returns at once.
                // unselectedCards is left untouched.
                if (cardPool.Count > 0)
                {
                    bool done = false;
                    Dictionary<string, string> arguments = new Dictionary<string, string>();
                    // A fresh LocalizedString built from the configured table and entry gets the
                    // Arguments, so the serialized selectionText field is not modified.
                    LocalizedString localizedString = new LocalizedString(selectionText.TableReference, selectionText.TableEntryReference);
                    localizedString.Arguments = new object[] {arguments};
                    effectContext.CardInstance.PrepareSmartStringArgs(localizedString, arguments, effectContext.CardUser, effectContext.targets, effectContext.BattleManager);

                    // The counts are evaluated at request time, each with its own context
                    // allocator wrapping the effect context. The callback sets done, which
                    // releases the wait below.
                    effectContext.CardsManager.RequestCardsSelection(cardPool,
                        minSelectedCardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext))),
                        maxSelectedCardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext))),
                        localizedString,
                        (selected, unselected) =>
                        {
                            if (selectedCardCountBlackboardValue != null && selectedCardCountBlackboardValue.Length > 0)
                            {
                                effectContext.AddValueToBlackBoard(selectedCardCountBlackboardValue, selected.Count);
                            }

                            selectedCards?.AddRange(selected);
                            unselectedCards?.AddRange(unselected);
                            done = true;
                        }, restoreSelectedCardsStack, restoreUnselectedCardsStack);

                    // Polls on each Update until the callback runs. A cancelled token ends the
                    // wait with an exception, and the pooled cardPool returns to the pool when the
                    // using block exits.
                    await UniTask.WaitUntil(() => done, PlayerLoopTiming.Update, cancellationToken);
                }
            }
        }

        public override void PrepareSmartStringArgs(CardEffectContext effectContext, PreviewContext previewContext)
        {
            base.PrepareSmartStringArgs(effectContext, previewContext);

            // Token arguments are set only when a preview context asks for smart-string arguments;
            // a null or empty token skips that count.
            if (previewContext != null && previewContext.PrepareSmartStringArgs)
            {
                if (minSelectedCardCountToken != null && minSelectedCardCountToken.Length > 0)
                {
                    int count = minSelectedCardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
                    previewContext.SetSmartStringArg(minSelectedCardCountToken, count);
                }

                if (maxSelectedCardCountToken != null && maxSelectedCardCountToken.Length > 0)
                {
                    int count = maxSelectedCardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
                    previewContext.SetSmartStringArg(maxSelectedCardCountToken, count);
                }
            }
        }
    }
}
