/*
 * Shows a popup describing one hero weapon: a rendered preview image, a localized name and
 * description with smart-string arguments, a list of help labels, and optional equip buttons.
 * Awake caches the preview manager and scroll rect, and Open fills everything from the parameters.
 * OnDestroy removes the string subscriptions and releases the preview. Help labels set a flag when
 * their text changes, and Update handles that flag as a single layout rebuild. An equip button
 * gives the weapon to its hero and closes the popup.
 */
using System.Collections.Generic;
using Battle;
using GameplayAttributes;
using EVROLIN;
using EVROLIN.GameUI;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace GameUI
{
  public class WeaponDetailsPopup : PopupWithParameters<WeaponDetailsPopupParameters>, IAttributesProvider
  {
    [SerializeField]
    private GameObject buttonRow;
    [SerializeField]
    private GameObject helpPanel;
    [SerializeField]
    private GameObject helpPanelContent;    
    [SerializeField]
    private RawImage weaponImage;
    [SerializeField]
    private LocalizeStringEvent weaponName;
    [SerializeField]
    private LocalizeStringEvent weaponDescription;     
    [SerializeField]
    private GameObject helpItemTemplate;
    [SerializeField]
    private GameObject equipButtonTemplate;    
    
    /// <summary>
    /// Returns null until Open has set heroWeapon, so callers must handle a missing component.
    /// </summary>
    public IAttributesComponent AttributesComponent
    {
      get
      {
        if (heroWeapon == null)
          return null;
        return heroWeapon.AttributesComponent;
      }
    }

    /// <summary>
    /// Holds each help label string subscribed in Open, so OnDestroy can unsubscribe every one.
    /// </summary>
    private readonly List<LocalizedString> localizedStrings = new List<LocalizedString>();
    /// <summary>
    /// This one dictionary is the description's smart-string argument, and the weapon fills it in
    /// PrepareSmartStringArgs.
    /// </summary>
    private readonly Dictionary<string, string> descriptionArgs = new Dictionary<string, string>();
    private ScrollRect scrollRect;
    /// <summary>
    /// Several string changes in one frame only set this flag, so Update rebuilds the layout once.
    /// </summary>
    private bool recomputeLayout;
    private HeroWeapon heroWeapon;
    private PrefabPreviewManager prefabPreviewManager;
    private PrefabPreviewManager.PreviewId previewId;

    /// <summary>
    /// Open depends on prefabPreviewManager, and Update depends on scrollRect, both cached here.
    /// </summary>
    private void Awake()
    {
      prefabPreviewManager = GameManagers.GetManager<PrefabPreviewManager>();
      scrollRect = helpPanel.GetComponentInChildren<ScrollRect>();
    }

    private void OnDestroy()
    {
      foreach (LocalizedString localizedString in localizedStrings)
      {
        localizedString.StringChanged -= OnLocalizedStringChanged;
      }

      // A popup destroyed before Open has no preview id, so nothing is released.
      if (previewId.IsSet())
      {
        prefabPreviewManager.ReleasePreview(previewId);
      }
    }
    
    private void OnLocalizedStringChanged(string newLocalizedString)
    {
      recomputeLayout = true;
    }

    private void Update()
    {
      if (recomputeLayout)
      {
        scrollRect.enabled = false;
        LayoutRebuilder.MarkLayoutForRebuild(helpPanelContent.transform as RectTransform);
        scrollRect.enabled = true;
        recomputeLayout = false;
      }
    }

    public override void Open(GameObject parent, WeaponDetailsPopupParameters popupParameters)
    {
      var battleManager = GameManagers.GetManager<BattleManager>();
      heroWeapon = popupParameters.weaponDisplay.HeroWeapon;
      previewId = prefabPreviewManager.RequestPreview(PoolablePrefab.GetOriginalPrefab(heroWeapon.gameObject), enableShadows: true, fieldOfView : 50f, resolution : 512);
      weaponImage.texture = prefabPreviewManager.GetPreviewTexture(previewId);
      weaponName.StringReference = heroWeapon.weaponName;
      weaponDescription.StringReference = heroWeapon.weaponDescription;
      // The dictionary must be attached before it is filled and before RefreshString, so the
      // refreshed text sees the weapon's arguments.
      weaponDescription.StringReference.Arguments = new object[] {descriptionArgs};
      heroWeapon.PrepareSmartStringArgs(weaponDescription.StringReference, descriptionArgs);
      weaponDescription.StringReference.RefreshString();

      var helpDataCollection = new HelpDataCollection();
      heroWeapon.CollectHelpData(helpDataCollection);
      if (helpDataCollection.Count > 0)
      {
        foreach (var helpData in helpDataCollection)
        {
          // Each help entry gets its own copy of the template, but it is only subscribed when that
          // copy contains a LocalizeStringEvent.
          var helpLabelInstance =
            Instantiate(helpItemTemplate, helpPanelContent.transform).GetComponentInChildren<LocalizeStringEvent>();
          if (helpLabelInstance != null)
          {
            helpLabelInstance.StringReference = helpData.description;
            localizedStrings.Add(helpLabelInstance.StringReference);
            helpLabelInstance.StringReference.StringChanged += OnLocalizedStringChanged;
          }
        }

        helpPanel.SetActive(true);
      }
      else
      {
        helpPanel.SetActive(false);
      }

      bool showedEquipButton = false;
      // Equip buttons appear only when the parameters ask for them and no battle is running.
      if (popupParameters.showEquipButton && !battleManager.IsInBattle())
      { 
        var charactersManager = GameManagers.GetManager<CharactersManager>();
        
        // Show an Equip button for every hero in the group
        foreach (var hero in charactersManager.Heroes)
        {
          if (! hero.IsPartOfTheGroup())
            continue;
          
          // We may not be able to equip to a hero
          if (! heroWeapon.CanEquipToHero(hero, HeroWeapon.Hand.Any))
            continue;
          
          var equipButtonInstance =
            Instantiate(equipButtonTemplate, buttonRow.transform).GetComponentInChildren<Button>();
          // The lambda captures this iteration's hero, so each button equips its own hero.
          equipButtonInstance.onClick.AddListener(() =>
          {
            EquipToHero(popupParameters.weaponDisplay, hero);
          });

          var labelEvent = equipButtonInstance.GetComponentInChildren<LocalizeStringEvent>();
          // Supplies the heroName smart-string variable that the button label can show.
          labelEvent.StringReference.Add("heroName", hero.GetCharacterName());
          showedEquipButton = true;
        }
      }

      // The row stays hidden when no hero qualified, for example when every hero is outside the
      // group or cannot take the weapon.
      buttonRow.SetActive(showedEquipButton);
    }

    /// <summary>
    /// Equips through the WeaponDisplay from the parameters and then closes the popup, so the popup
    /// is never shown after an equip.
    /// </summary>
    private void EquipToHero(WeaponDisplay weaponDisplay, Hero hero)
    {
      weaponDisplay.EquipToHero(hero);
      Close();
    }
  }
}
