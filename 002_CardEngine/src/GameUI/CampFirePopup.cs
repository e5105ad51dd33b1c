/*
 * Runs the camp fire screen: it lists the heroes waiting at the fire and the heroes in the party,
 * and offers rest, deck management, the backpack, hero tracking and relighting. Awake caches
 * managers and binds one shared hours counter into the clock and rest button strings. Open then
 * receives the fire and the waiting heroes, builds a card per hero and wires the buttons, so Open
 * must run before Update or any button handler touches campFire. Update polls the fire's remaining
 * hours each frame. Each action that changes the fire's state calls UpdateButtonsDisplay to work
 * out again which buttons and which prompt are shown.
 */
using EVROLIN;
using EVROLIN.GPE;
using SL.Inventory;
using EVROLIN.Progression;
using EVROLIN.WorldMap;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using DG.Tweening;

namespace GameUI
{
    public class CampFirePopup : PopupWithParameters<CampFirePopupPopupParameters>
    {
        [SerializeField]
        private Button restButton;
        [SerializeField]
        private Button manageDecksButton;
        [SerializeField]
        private Button investigateButton;
        [SerializeField]
        private Button relightFireButton;
        [SerializeField]
        private Button openBackpackButton;
        [SerializeField]
        private GameObject characterInformationLayout;
        [SerializeField]
        private GameObject campingHeroesLayout;
        [SerializeField]
        private CharacterInformation characterInformationPrefab;
        [SerializeField]
        private RecruitHeroPopup recruitHeroPopup;
        [SerializeField, PrefabWithComponentPicker]
        private CampFireMapPopup mapPopup;
        [SerializeField, PrefabWithComponentPicker]
        private CampFireDecksPopup decksPopup;
        [SerializeField, PrefabWithComponentPicker]
        private CampFireBackpackPopup backpackPopup;
        [SerializeField]
        private GameObject clock;
        [SerializeField]
        LocalizeStringEvent campText;
        [SerializeField]
        LocalizedString defaultCampTextString;
        [SerializeField]
        LocalizedString trackHeroCampText;
        [SerializeField]
        LocalizedString relightFireCampText;
        [SerializeField]
        private ItemDescriptor firewoodItem;
        [SerializeField]
        private CanvasGroup textPopupCanvasGroup;

        /// <summary>
        /// A single instance is added under "hoursLeft" to both the clock and rest button strings,
        /// so setting its Value once feeds both after they refresh.
        /// </summary>
        private IntVariable hoursLeft;
        private Tweener punchTweener;
        private LocalizeStringEvent clockText;
        private LocalizeStringEvent restButtonText;
        private CampFire campFire;
        private ProgressionManager progressionManager;
        private HeroTrackingManager heroTrackingManager;
        private InventoryManager inventoryManager;
        private WorldMapComponent worldMap;
        private List<Hero> heroesWaitingAtCampFire;
        /// <summary>
        /// Computed once in Awake from the inventory quantity of firewoodItem; it gates the relight
        /// button and the relight prompt.
        /// </summary>
        private bool hasFirewood = false;

        void Awake()
        {
            heroTrackingManager = GameManagers.TryGetManager<HeroTrackingManager>();
            progressionManager = GameManagers.GetManager<ProgressionManager>();
            inventoryManager = GameManagers.GetManager<InventoryManager>();
            worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
            restButtonText = restButton.GetComponentInChildren<LocalizeStringEvent>();
            hoursLeft = new IntVariable();
            hasFirewood = inventoryManager.GetItemQuantity(firewoodItem) > 0;
            clockText = clock.GetComponentInChildren<LocalizeStringEvent>();
            clockText.StringReference.Add("hoursLeft", hoursLeft);
            restButtonText.StringReference.Add("hoursLeft", hoursLeft);

            // The tracking manager is fetched with TryGetManager and may be absent, so the
            // investigate cost variable is only bound when both it and the button exist; the cost
            // is captured as a fixed value at this point.
            if (heroTrackingManager && investigateButton)
            {
                LocalizeStringEvent investigateText = investigateButton.GetComponentInChildren<LocalizeStringEvent>();
                if (investigateText)
                {
                    investigateText.StringReference.Add("hours", new IntVariable() { Value = heroTrackingManager.TrackingCost } );
                }
            }
        }

        public override void Open(GameObject parent, CampFirePopupPopupParameters popupParameters)
        {
            campFire = popupParameters.campFire;
            heroesWaitingAtCampFire = popupParameters.heroesWaitingAtCampFire;

            // Recruit callbacks are only offered while the group has room; passing null instead
            // leaves the card without a recruit action.
            foreach (Hero hero in heroesWaitingAtCampFire)
            {
                CharacterInformation ci = Instantiate(characterInformationPrefab, campingHeroesLayout.transform);
                ci.DisplayCharacterInformation(hero, true, true, true, false, false, progressionManager.IsGroupFull() ? null : () => OnRecruitHero(hero, ci), null);
            }

            // Party members get a dismiss callback, except the Main hero, who gets none and so
            // can't be dismissed from here.
            foreach (Hero hero in GameManagers.GetManager<CharactersManager>().Heroes)
            {
                if (hero.IsPartOfTheGroup())
                {
                    CharacterInformation ci = Instantiate(characterInformationPrefab, characterInformationLayout.transform);
                    ci.DisplayCharacterInformation(hero, true, true, true, false, false, null, hero.GetHeroType() == Hero.HeroType.Main ? null : () => OnDismissHero(hero, ci));
                }
            }

            // Rebuilds the party layout immediately so its size is correct in the same frame the
            // cards were added.
            LayoutRebuilder.ForceRebuildLayoutImmediate(characterInformationLayout.transform as RectTransform);

            relightFireButton.onClick.AddListener(OnRelight);
            restButton.onClick.AddListener(OnRest);
            manageDecksButton.onClick.AddListener(OnRemoveCardClicked);
            openBackpackButton.onClick.AddListener(OnOpenBackpackClicked);
            investigateButton.onClick.AddListener(OnInvestigate);

            UpdateButtonsDisplay();
        }

        /// <summary>
        /// A lit fire shows rest, decks, backpack and, when tracking is allowed, investigate; an
        /// unlit fire shows only relight, which stays disabled without firewood.
        /// </summary>
        private void UpdateButtonsDisplay()
        {
            bool isLit = campFire.IsLight();
            restButton.gameObject.SetActive(isLit);
            manageDecksButton.gameObject.SetActive(isLit);
            openBackpackButton.gameObject.SetActive(isLit);
            investigateButton.gameObject.SetActive(isLit && CanTrackHero());
            relightFireButton.gameObject.SetActive(!isLit);
            relightFireButton.interactable = hasFirewood;
            UpdateCampText();
        }

        /// <summary>
        /// Tracking needs a tracking manager, a fire that is not of the CampingHeroes type, and the
        /// manager's approval for the tile under the fire.
        /// </summary>
        private bool CanTrackHero()
        {
            return heroTrackingManager &&
                campFire.CampFireType != CampFireType.CampingHeroes &&
                heroTrackingManager.CanTrack(worldMap.ConvertToTileCoordinates(campFire.transform.position));
        }

        /// <summary>
        /// Picks the prompt in priority order: unlit fire, then tracking available, then the
        /// default text; the relight text also receives the firewood flag.
        /// </summary>
        private void UpdateCampText()
        {
            if (!campFire.IsLight())
            {
                campText.StringReference = relightFireCampText;
                campText.StringReference.Add("hasFirewood", new BoolVariable() { Value = hasFirewood });
                campText.StringReference.RefreshString();
            }
            else if (CanTrackHero())
            {
                campText.StringReference = trackHeroCampText;
            }
            else
            {
                campText.StringReference = defaultCampTextString;
            }
            campText.StringReference.RefreshString();
        }

        /// <summary>
        /// Spends one firewood before relighting, then refreshes so the lit-fire buttons replace
        /// the relight button.
        /// </summary>
        private void OnRelight()
        {
            inventoryManager.RemoveItem(firewoodItem, 1);
            campFire.Relight();
            UpdateButtonsDisplay();
        }

        private void OnInvestigate()
        {
            // The tracking area is only added, and the map opened with its radius, when the fire
            // could pay TrackingCost hours; the display is refreshed afterwards since spent hours
            // can change what is offered.
            if (heroTrackingManager && campFire.TryUseHours(heroTrackingManager.TrackingCost))
            {
                TypedCoordinates<TileCoordinates> coordinates = worldMap.ConvertToTileCoordinates(campFire.transform.position);
                HeroTrackingManager.TrackingArea area = heroTrackingManager.AddTrackingArea(coordinates);
                Popup.CreateAndOpen(mapPopup, new CampFireMapPopup.Parameters() { trackingRadius = area.radius });
                UpdateButtonsDisplay();
            }
        }

        private void OnRecruitHero(Hero hero, CharacterInformation characterInformation)
        {
            // With a confirmation popup assigned, recruiting waits for it to close without being
            // canceled; without one, the hero is recruited at once.
            if (recruitHeroPopup != null)
            {
                Popup.CreateAndOpen(recruitHeroPopup, new RecruitHeroPopupParameters() { wanderingHero = hero }).onCloseOrCancel.AddListener((bool canceled) =>
                {
                    if (!canceled)
                    {
                        Recruit();
                    }
                });
            }
            else
            {
                Recruit();
            }

            // On a successful recruit the card moves from the camping layout to the party layout
            // and swaps its recruit action for a dismiss action. The remaining camping cards are
            // then refreshed because the group may now be full.
            void Recruit()
            {
                if (campFire.RecruitHero(hero))
                {
                    characterInformation.transform.SetParent(characterInformationLayout.transform);
                    characterInformation.UpdateRecruitButtons(null, () => OnDismissHero(hero, characterInformation));
                    UpdateAllCampingHeroesCharacterInformation();
                }
            }
        }

        /// <summary>
        /// Sets the recruit buttons again for every card still under the camping layout; each gets
        /// a recruit callback only if the group is not full, and none gets a dismiss callback.
        /// </summary>
        private void UpdateAllCampingHeroesCharacterInformation()
        {
            bool isGroupFull = progressionManager.IsGroupFull();
            foreach (Transform childTr in campingHeroesLayout.transform)
            {
                if (childTr.TryGetComponent(out CharacterInformation characterInformation))
                {
                    characterInformation.UpdateRecruitButtons(isGroupFull ? null : () => OnRecruitHero(characterInformation.CurrentCharacter as Hero, characterInformation), null);
                }
            }
        }

        private void OnDismissHero(Hero hero, CharacterInformation characterInformation)
        {
            // The card moves back under the camping layout, so the following refresh gives it a
            // recruit button and clears its dismiss action.
            if (campFire.DismissHero(hero))
            {
                characterInformation.transform.SetParent(campingHeroesLayout.transform);
                UpdateAllCampingHeroesCharacterInformation();
            }
        }

        /// <summary>
        /// Stops any running clock punch and, if the fire still exists, tells it this popup has
        /// left.
        /// </summary>
        private void OnDestroy()
        {
            punchTweener?.Kill();
            if (campFire)
            {
                campFire.Leave();
            }
        }

        private void OnRemoveCardClicked()
        {
            // Costs are read from the exploration attributes at click time, so they reflect
            // current values each time the decks popup opens.
            CampFireDecksPopup.Parameters parameters =
                new CampFireDecksPopup.Parameters()
                {
                    campFire = campFire,
                    removeCost = progressionManager.ExplorationAttributes.GetCurrentValue<int>(GlobalSettings.GameplayAttributes.cardRemoveCost),
                    upgradeCost = progressionManager.ExplorationAttributes.GetCurrentValue<int>(GlobalSettings.GameplayAttributes.cardUpgradeCost),
                };

            Popup.CreateAndOpen(decksPopup, parameters);
        }

        private void OnOpenBackpackClicked()
        {
            CampFireBackpackPopup.Parameters parameters =
                new CampFireBackpackPopup.Parameters()
                {
                    campFire = campFire,
                };

            // The text panel fades out over 0.25 seconds while the backpack is open and fades back
            // in when it closes, whether or not it was canceled.
            CampFireBackpackPopup popup = Popup.CreateAndOpen(backpackPopup, parameters);
            textPopupCanvasGroup.DOFade(0f, 0.25f);
            popup.onCloseOrCancel.AddListener((bool canceled) =>
            {
                textPopupCanvasGroup.DOFade(1f, 0.25f);
            });
        }

        private void OnRest()
        {
            // Hours are read before Use is called, so the heal is based on the hours available
            // when resting began. Example: a base recovery of 2.0 plus a character recovery of 0.5
            // over 4 hours heals 2.5 × 4 = 10.
            int hoursLeft = campFire.HoursLeft;
            if (campFire.Use())
            {
                if (campFire.TryGetComponent(out InteractionComponent interaction))
                {
                    // Each character using the fire's interaction is healed if it has a
                    // LifeComponent; zero hours or a non-positive rate heals nothing.
                    foreach (IInteractionUser user in interaction.InteractionUsers)
                    {
                        if (user.Character.TryGetComponent(out LifeComponent life))
                        {
                            float healPerHour = progressionManager.ExplorationAttributes.GetCurrentValue<float>(GlobalSettings.GameplayAttributes.campBaseRecovery);
                            healPerHour += user.Character.AttributesComponent.GetCurrentValue<float>(GlobalSettings.GameplayAttributes.recovery);
                            if (healPerHour > 0f && hoursLeft > 0)
                            {
                                float totalHeal = hoursLeft * healPerHour;
                                life.Heal(Mathf.RoundToInt(totalHeal));
                            }
                        }
                    }
                }
            }
            // The popup closes whether or not Use succeeded.
            Close();
        }

        private void Update()
        {
            // Refreshes the bound strings only when the fire's hour count changes, instead of
            // every frame.
            if (hoursLeft.Value != campFire.HoursLeft)
            {
                hoursLeft.Value = campFire.HoursLeft;
                restButtonText.StringReference.RefreshString();
                clockText.StringReference.RefreshString();
            }
        }

        public void PunchClock()
        {
            // Any running punch is killed and the scale reset to one first, so repeated punches
            // don't start from a partly scaled clock; the reference is cleared when the tween
            // completes.
            punchTweener?.Kill();
            clock.transform.localScale = Vector3.one;
            punchTweener = clock.transform.DOPunchScale(Vector3.one * 0.2f, 3, 2, 0.2f).OnComplete(() =>
            {
                punchTweener = null;    
            });
        }
    }
}
