/*
 * Renders one card instance in the UI: its name and summary from localized strings, keyword lines,
 * picture, rarity background, hero badges or weapon icons, and highlight, glow and UIEffect preset
 * animations. Setup must come first: if the component has already started it applies the
 * descriptor at once, otherwise the descriptor waits in pendingCardDescriptor until Start applies
 * it, and the ready callback runs after that. ChangeDescriptor subscribes to the localized
 * strings' StringChanged events, so text arrives through UpdateCardName and UpdateCardSummary
 * whenever a string is formatted, and UpdateCardSummaryArgs recomputes the summary values through
 * the CardInstance and re-formats. OnDestroy removes these subscriptions and stops running fades.
 */
using System.Collections.Generic;
using Battle;
using EVROLIN;
using UnityEngine;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using Coffee.UIEffects;
using CardEngine.CardEffect;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using LayoutRebuilder = UnityEngine.UI.LayoutRebuilder;

namespace CardEngine
{
    public class CardDisplay : MonoBehaviour
    {
        /// <summary>
        /// Glowing implies highlighted: SetHighlightState shows the highlight layer for any state
        /// but None, and the glow layer only for Glowing.
        /// </summary>
        public enum HighLightState
        {
            None,
            Highlighted,
            Glowing
        }

        public delegate void OnCardDisplayReady();
        
        private CardDescriptor cardDescriptor = null; //< Shown card
        private CardDescriptor pendingCardDescriptor = null; //< until Setup is called

        [System.Serializable]
        private class WeaponIcon
        {
            public Sprite icon;
            public HeroWeapon.CategoryFlags filter;
        }

        // UI elements
        [SerializeField] private TextMeshProUGUI cardName;
        [SerializeField] private TextMeshProUGUI cardSummary;
        [SerializeField] private Image cardPicture;
        [SerializeField] private GameObject badgesTemplate;
        [SerializeField] private GameObject weaponIconTemplate;
        [SerializeField] private GameObject commandCardText;
        [SerializeField] private GameObject mantraCardText;
        [SerializeField] private GameObject weaponIconsLayout;
        [SerializeField] private GameObject heroBadgesLayout;
        [SerializeField] private GameObject helpButton;
        [SerializeField] private GameObject pictureFrame;

        [SerializeField] private UIEffectTweener uiEffectTweener;
        [SerializeField] private UIEffect uiEffectRoot;

        [SerializeField] private UIEffectPreset exhaustEffectPreset;
        [SerializeField] private UIEffectPreset upgradeEffectPreset;
        
        [SerializeField] private CanvasGroup highlightEffect;
        [SerializeField] private CanvasGroup glowEffect;
        
        [SerializeField] private GameObject commonBackground;
        [SerializeField] private GameObject rareBackground;
        [SerializeField] private GameObject legendaryBackground;
        
        private CardInstance cardInstance; //< The Instance owning this display

        private Tween highlightTween;
        private Tween glowTween;
        
        private LocalizedString cardSummaryString;

        /// <summary>
        /// Falls back to the pending descriptor, so callers get the card's descriptor even before
        /// Start has applied it.
        /// </summary>
        public CardDescriptor CardDescriptor => cardDescriptor != null ? cardDescriptor : pendingCardDescriptor;
        public CardInstance CardInstance => cardInstance;

        // This event is fire whenever the one-shot UIEffectTweener animation is complete.
        // It is meant to be used by external system that need to synchronize animation with
        // the card animation.
        [System.NonSerialized]
        public UnityEvent onUiEffectComplete = new UnityEvent();

        /// <summary>
        /// A single dictionary reused for the card's whole life. It is passed as the only format
        /// argument of each summary string built in ChangeDescriptor, and
        /// CardInstance.PrepareSmartStringArgs refills it.
        /// </summary>
        private Dictionary<string, string> cardSummaryArgs = new Dictionary<string, string>();

        private void UpdateCardName(string s)
        {
            // Receives the formatted localized name, or the descriptor asset's name when no
            // localization entry is set.
            cardName.text = cardInstance.GenerateCardNameWithUpgrade(s);
        }
        private void UpdateCardSummary(string s)
        {
            var words = GenerateKeyWords();
            if (words != null)
            {
                // The keyword block follows a line break and a blank line shown at half height,
                // after which the line height goes back to normal.
                cardSummary.text = s + "<br><line-height=50%><br><line-height=100%>" + words;
            }
            else
            {
                cardSummary.text = s;
            }
        }

        private string GenerateKeyWords()
        {
            // Capitalizes only the first character of a keyword, appends a period and puts it on a
            // new line under any earlier keywords. With hasKeyword false the previous string comes
            // back unchanged, and it stays null while no keyword has been added.
            string AddKeyword(string prevString, bool hasKeyword, string keywordString)
            {
                if (hasKeyword)
                {
                    keywordString = $"{char.ToUpper(keywordString[0])}{keywordString.Substring(1,keywordString.Length-1)}";
                    if (prevString != null)
                    {
                        return $"{prevString}\n{keywordString}.";
                    }
                    else
                    {
                        return $"{keywordString}.";
                    }
                }
                else
                {
                    return prevString;
                }
            }

            string keywordString = null;

            // Keywords appear in this fixed order. A card with Exhaust and Fast, and keyword texts
            // "exhaust" and "fast", gives "Exhaust." and "Fast." on two lines, which are then
            // wrapped bold and centered below. With none set the method returns null and the
            // summary gets no keyword block.
            keywordString = AddKeyword(keywordString, cardInstance.Exhaust, GlobalSettings.CardEngine.keywords.exhaust);
            keywordString = AddKeyword(keywordString, cardInstance.Ephemeral, GlobalSettings.CardEngine.keywords.ephemeral);
            keywordString = AddKeyword(keywordString, cardInstance.Surplus, GlobalSettings.CardEngine.keywords.surplus);
            keywordString = AddKeyword(keywordString, cardInstance.Fast, GlobalSettings.CardEngine.keywords.fast);

            if (keywordString != null)
            {
                keywordString = $"<b><align=\"center\">{keywordString}</align></b>";
            }

            return keywordString;
        }

        public void Setup(CardInstance cardInstance, OnCardDisplayReady onReady = null)
        {
            // Only logs; setup goes on with the inactive instance.
            if (!cardInstance.gameObject.activeInHierarchy)
            {
                Debug.LogError("Setting up a CardDisplay with an inactive CardInstance");
            }
            
            // Stored so Start can call it when the descriptor is applied later.
            this.onReady = onReady;
            this.cardInstance = cardInstance;
            helpButton.SetActive(false);
            highlightEffect.gameObject.SetActive(false);
            glowEffect.gameObject.SetActive(false);
            
            // didStart tells whether Start has already run. If it has not, only the descriptor is
            // remembered, and Start applies it and calls onReady. Several calls before Start keep
            // only the last instance and its descriptor.
            if (didStart)
            {
                ChangeDescriptor(cardInstance.CardDescriptor);
                if (onReady != null)
                {
                    onReady();
                }
            } 
            else
            {
                pendingCardDescriptor = cardInstance.CardDescriptor;
            }
        }
        
        public void ShowHelpButton(bool show)
        {
            helpButton.SetActive(show);
        }

        private bool isHighlighted = false;
        private bool isGlowing = false;
        public void SetHighlightState(HighLightState state)
        {
            var shouldBeHighlighted = state != HighLightState.None;
            var shouldBeGlowing = state == HighLightState.Glowing;
            
            // Only changes of state act, so calling again with the same state leaves running fades
            // alone.
            if(shouldBeHighlighted && !isHighlighted)
            {
                isHighlighted = true;
                // Restarting from alpha 0 and killing a running fade-out both matter: a killed
                // DOTween tween does not fire OnComplete, so the old fade-out can no longer
                // deactivate the layer being shown.
                highlightEffect.gameObject.SetActive(true);
                highlightEffect.alpha = 0f;
                highlightTween?.Kill();
                highlightTween = highlightEffect.DOFade(1f, 0.5f).OnComplete(() => highlightTween = null);
            }
            else if(!shouldBeHighlighted && isHighlighted)
            {
                isHighlighted = false;
                highlightTween?.Kill();
                // The layer is deactivated only once it has fully faded, 0.5 seconds later.
                highlightTween = highlightEffect.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    highlightTween = null;
                    highlightEffect.gameObject.SetActive(false);
                });
            }

            // The glow layer follows the same fade-in and fade-out pattern as the highlight above.
            if(shouldBeGlowing && !isGlowing)
            {
                isGlowing = true;
                glowEffect.gameObject.SetActive(true);
                glowEffect.alpha = 0f;
                glowTween?.Kill();
                glowTween = glowEffect.DOFade(1f, 0.5f).OnComplete(() => glowTween = null);
            }
            else if(!shouldBeGlowing && isGlowing)
            {
                isGlowing = false;
                glowTween?.Kill();
                glowTween = glowEffect.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    glowTween = null;
                    glowEffect.gameObject.SetActive(false);
                });
            }
        }

        private void Start()
        {
            // Logs an error when Setup has not stored a descriptor; onReady below runs in either
            // case if one was given.
            if (pendingCardDescriptor != null)
            {
                ChangeDescriptor(pendingCardDescriptor);
                pendingCardDescriptor = null;
            }
            else
            {
                Debug.LogError("Call setup first");
            }

            if (onReady != null)
            {
                onReady();
            }
            // Permanent listener that forwards every completion of the tweener to
            // onUiEffectComplete.
            uiEffectTweener.onComplete.AddListener(OnUiEffectComplete);
        }

        private void OnUiEffectComplete()
        {
            onUiEffectComplete?.Invoke();
        }
        
        private UIEffectPreset activePreset;
        private OnCardDisplayReady onReady;
        
        private void SwitchUiEffectPreset(UIEffectPreset preset)
        {
            // Skips reloading when the requested preset is already loaded. A null preset only logs
            // an error and leaves the previous preset loaded.
            if (activePreset != null && activePreset == preset)
            {
                return;
            }
            
            if (preset != null)
            {
                uiEffectRoot.LoadPreset(preset);
                activePreset = preset;
            }
            else
            {
                Debug.LogError("UI Effect Preset is null");                
            }
        }

        public void PlayUpgradeEffect(System.Action onComplete = null)
        {
            SwitchUiEffectPreset(upgradeEffectPreset);
            
            uiEffectTweener.PlayForward(true);
            if (onComplete != null)
            {
                // CompleteOnce removes itself after running, so onComplete fires only for this
                // play and not for later effects played on the same tweener.
                uiEffectTweener.onComplete.AddListener(CompleteOnce);
                void CompleteOnce()
                {
                    onComplete?.Invoke();
                    uiEffectTweener.onComplete.RemoveListener(CompleteOnce);
                }
            }
        }

        public void PlayExhaustEffect(System.Action onComplete = null)
        {
            // Starts fading out the highlight and glow before the exhaust animation plays.
            SetHighlightState(HighLightState.None);
            SwitchUiEffectPreset(exhaustEffectPreset);
            
            uiEffectTweener.PlayForward(true);
            if (onComplete != null)
            {
                uiEffectTweener.onComplete.AddListener(CompleteOnce);
                void CompleteOnce()
                {
                    onComplete?.Invoke();
                    uiEffectTweener.onComplete.RemoveListener(CompleteOnce);
                }
            }
        }
        
        public void PlayAppearanceEffect(System.Action onComplete = null)
        {
            // Appearance reuses the exhaust preset played in reverse, so a card appears by running
            // its exhaust animation backwards.
            SwitchUiEffectPreset(exhaustEffectPreset);
            
            uiEffectTweener.PlayReverse(true);
            if (onComplete != null)
            {
                uiEffectTweener.onComplete.AddListener(CompleteOnce);
                void CompleteOnce()
                {
                    onComplete?.Invoke();
                    uiEffectTweener.onComplete.RemoveListener(CompleteOnce);
                }
            }
        }

        public bool IsPlayingEffect()
        {
            // Covers only the UIEffect tweener, not the highlight or glow fades.
            return uiEffectTweener.isTweening;
        }

        //Note that we need to update everything when the descriptor changes (or when it's initialized)
        private void ChangeDescriptor(CardDescriptor newDescriptor)
        {
            if (!cardInstance.gameObject.activeInHierarchy)
            {
                Debug.LogError("ChangeDescriptor of a CardDisplay with an inactive CardInstance");
            }

            if (newDescriptor != null)
            {
                // Exactly one background shows for Common, Rare or Legendary; any other rarity
                // shows none.
                commonBackground.SetActive(newDescriptor.Rarity == CardRarity.Common);
                rareBackground.SetActive(newDescriptor.Rarity == CardRarity.Rare);
                legendaryBackground.SetActive(newDescriptor.Rarity == CardRarity.Legendary);
                
                // Handlers come off the previous descriptor's name and the previous summary string
                // before these are replaced; otherwise those strings would keep writing into this
                // card's text.
                if (cardDescriptor != null)
                {
                    cardDescriptor.CardName.StringChanged -= UpdateCardName;
                    cardSummaryString.StringChanged -= UpdateCardSummary;
                }

                cardDescriptor = newDescriptor;
                
                cardPicture.sprite = cardDescriptor.CardPicture;

                // A name counts as localized only when both its table and its entry are set.
                // Subscribing lets the localization system load the string and pass it to
                // UpdateCardName, also after later refreshes. Otherwise the asset name goes
                // through the same upgrade naming.
                if (cardDescriptor.CardName.TableReference.ReferenceType != TableReference.Type.Empty && cardDescriptor.CardName.TableEntryReference.ReferenceType != TableEntryReference.Type.Empty)
                {
                    cardDescriptor.CardName.StringChanged += UpdateCardName;
                }
                else
                {
                    UpdateCardName(cardDescriptor.name);
                }

                // A fresh LocalizedString for each descriptor, pointing at the same table entry
                // but carrying this card's argument dictionary, so this card's values go into its
                // own copy rather than into the descriptor's string.
                cardSummaryString = new LocalizedString(cardDescriptor.CardSummary.TableReference, cardDescriptor.CardSummary.TableEntryReference)
                {
                    Arguments = new object[] { cardSummaryArgs }
                };

                // Copy parameters from CardDescriptor.
                foreach (var (key, variable) in cardDescriptor.CardSummary)
                {
                    // Local variables defined on the descriptor's summary are copied into the new
                    // string as references to the same variable objects.
                    cardSummaryString[key] = variable;
                }

                // Copy computed parameters from CardInstance runtime data.
                UpdateCardSummaryArgs();
                
                // Subscribed only after the arguments are filled, so the first text handed to
                // UpdateCardSummary already has the computed values.
                cardSummaryString.StringChanged += UpdateCardSummary;
                
                
                // Badge have the priority over weapon icon.
                if(cardInstance.HasUserRestriction())
                {
                    // One badge is made per allowed user, after the badges of an earlier call are
                    // removed (the template stays).
                    foreach (Transform child in heroBadgesLayout.transform)
                    {
                        // The template itself sits in the layout and is kept. Destroy takes effect
                        // at the end of the frame.
                        if (child.gameObject != badgesTemplate)
                        {
                            Destroy(child.gameObject);
                        }
                    }
                    var validUsers = cardInstance.GetValidUsers();
                    foreach (var character in validUsers)
                    {
                        var badge = Instantiate(badgesTemplate, heroBadgesLayout.transform);
                        // The true argument includes inactive children, so the text component is
                        // found even before the badge is activated.
                        badge.GetComponentInChildren<LocalizeStringEvent>(true).StringReference = character.GetCharacterName();
                        badge.SetActive(true);
                    }
                    heroBadgesLayout.SetActive(true);
                    weaponIconsLayout.SetActive(false);
                }
                else
                {
                    heroBadgesLayout.SetActive(false);
                    weaponIconsLayout.SetActive(true);
                    // At most one of the mantra and command labels is on, matching the card
                    // category.
                    mantraCardText.SetActive(cardInstance.CardCategory == CardCategory.MantraCard);
                    commandCardText.SetActive(cardInstance.CardCategory == CardCategory.CommandCard);
                    
                    // Because of the short-circuit, icons are rebuilt only for hero cards. A hero
                    // card with no matching icon hides the whole layout.
                    if(cardInstance.CardCategory == CardCategory.HeroCard && UpdateCardIcons() == 0)
                    {
                        weaponIconsLayout.SetActive(false);
                    }
                    
                    // Forces the layout group to position its children now instead of waiting for
                    // the next layout pass.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(weaponIconsLayout.transform as RectTransform);
                }

                if (pictureFrame != null)
                {
                    // The frame is optional and is skipped when no object is assigned; CardFrame
                    // decides whether it shows.
                    pictureFrame.SetActive(cardDescriptor.CardFrame);
                }
            }
            else
            {
                Debug.LogError("card descriptor shouldn't be null");                
            }
        }

        private void OnDestroy()
        {
            // Fades are killed so their completion callbacks do not touch this card after
            // destruction, and handlers are detached so the localized strings stop calling into
            // it.
            uiEffectTweener.onComplete.RemoveListener(OnUiEffectComplete);
            highlightTween?.Kill();
            glowTween?.Kill();
            if(cardSummaryString != null)
            {
                cardSummaryString.StringChanged -= UpdateCardSummary;
            }
            if(cardDescriptor != null)
            {
                cardDescriptor.CardName.StringChanged -= UpdateCardName;
            }
        }

        public void UpdateCardSummaryArgs(ICharacter cardUser = null, TargetList targets = null, BattleManagerBase battleManager = null)
        {
            // Does nothing until ChangeDescriptor has built the summary string. The optional user,
            // targets and battle manager go straight to CardInstance.PrepareSmartStringArgs, which
            // refills cardSummaryArgs. Both refreshes then re-format the strings, which reaches
            // UpdateCardSummary and UpdateCardName through any subscriptions.
            if(cardSummaryString != null)
            {
                cardInstance.PrepareSmartStringArgs( cardSummaryString, cardSummaryArgs, cardUser, targets, battleManager);
                cardSummaryString.RefreshString();
                cardDescriptor.CardName.RefreshString();
            }
        }

        private int UpdateCardIcons()
        {
            foreach (Transform child in weaponIconsLayout.transform)
            {
                // Every child is removed except the two category labels and any child whose
                // LayoutElement has ignoreLayout set.
                if (child.gameObject != commandCardText && child.gameObject != mantraCardText)
                {
                    if (!child.gameObject.TryGetComponent<LayoutElement>(out var layoutElement) || !layoutElement.ignoreLayout)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }
            
            // GetIconsMatchingFilter supplies the sprites for the card's weapon filter. Each copy
            // of the template gets one sprite on the Image of its first child.
            var filter = cardInstance.GetWeaponFilter();
            var icons = GlobalSettings.UISettings.GetIconsMatchingFilter(filter);
            foreach (var icon in icons)
            {
                var weaponIcon = Instantiate(weaponIconTemplate, weaponIconsLayout.transform);
                var iconImage = weaponIcon.transform.GetChild(0).GetComponent<Image>();
                
                iconImage.sprite = icon;
            }

            // ChangeDescriptor hides the layout when this count is zero.
            return icons.Count;
        }
    }
}
