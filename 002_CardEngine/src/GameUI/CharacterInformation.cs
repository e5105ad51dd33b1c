/*
 * Shows one selected character in a UI panel: portrait, name, description, life bar, armor and
 * aggro, and for monsters a list of action and passive-effect entries. DisplayCharacterInformation
 * is the entry point. When the character changes, it first tears down the previous one (headshot
 * camera, attribute listeners, spawned entries) and then builds the panel for the new one. It also
 * subscribes OnValueChanged so life, armor and aggro text refresh whenever those attributes
 * change. The recruit and dismiss buttons are rewired on every call, and OnDestroy passes null so
 * that nothing stays subscribed after the panel is gone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using TMPro;
using GameplayAttributes;
using EVROLIN;

namespace GameUI
{
    /// <summary>
    /// Also acts as an IAttributesProvider by forwarding to the displayed character's attributes.
    /// </summary>
    public class CharacterInformation : MonoBehaviour, IAttributesProvider
    {
        [SerializeField]
        private GameObject characterHeadShotLayoutElement;
        [SerializeField]
        private GameObject characterStatsPanel;
        [SerializeField]
        private Button characterStatsExpandButton;
        [SerializeField]
        private GameObject characterArmorAndAggro;
        [SerializeField]
        private GameObject characterLifeBar;
        [SerializeField]
        private RawImage characterImage;
        [SerializeField]
        private LocalizeStringEvent characterName;
        [SerializeField]
        private LocalizeStringEvent characterDescription;
        [SerializeField]
        private GameObject characterAggro;
        [SerializeField]
        private TextMeshProUGUI characterLife;
        [SerializeField]
        private Image lifeBar;
        [SerializeField]
        private TextMeshProUGUI characterArmor;
        [SerializeField]
        private MonsterActionDisplay actionDisplayTemplate;
        [SerializeField] 
        private GameObject separatorTemplate;
        [SerializeField]
        private GameObject descriptionSeparator;
        [SerializeField]
        private Button recruitButton;
        [SerializeField]
        private Button dismissButton;

        /// <summary>
        /// Set only by DisplayCharacterInformation; it is null while no character is shown.
        /// </summary>
        private Character currentCharacter;
        public Character CurrentCharacter 
        {
            get {return currentCharacter;} 
        }

        /// <summary>
        /// Texture returned by StartHeadShotCamera; it is kept so the same texture can be handed
        /// back to StopHeadShotCamera when the character changes.
        /// </summary>
        private RenderTexture headShotTexture;

        /// <summary>
        /// Text child of characterAggro, cached once in Awake.
        /// </summary>
        private TextMeshProUGUI characterAggroTxt;

        /// <summary>
        /// Separators and action displays instantiated for a monster; they are destroyed and the
        /// list is cleared on the next character change.
        /// </summary>
        private readonly List<GameObject> monsterActionDisplaysAndSeparators = new List<GameObject>();

        /// <summary>
        /// The component the value-changed listeners were added to; it is kept so exactly those
        /// listeners can be removed later.
        /// </summary>
        private AttributesComponent attributesComponent; 
        private GameplayAttributesSettings gameplayAttributesSettings;
        public IAttributesComponent AttributesComponent => currentCharacter.AttributesComponent;

        /// <summary>
        /// The expand button is optional; without it, the stats panel is only shown or hidden
        /// through DisplayCharacterInformation.
        /// </summary>
        private void Awake()
        {
            characterAggroTxt = characterAggro.GetComponentInChildren<TextMeshProUGUI>();
            gameplayAttributesSettings = GlobalSettings.GameplayAttributes;
            if (characterStatsExpandButton)
            {
                characterStatsExpandButton.onClick.AddListener(OnClickExpandButton);
            }
        }

        /// <summary>
        /// Passing null runs the teardown branch only, which stops the headshot camera, removes
        /// attribute listeners, destroys spawned entries and hides both buttons.
        /// </summary>
        private void OnDestroy()
        {
            DisplayCharacterInformation(null);
        }

        private void OnClickExpandButton()
        {
            if (characterStatsPanel)
            {
                characterStatsPanel.SetActive(!characterStatsPanel.activeSelf);
            }
        }

        /// <summary>
        /// Ignores which attribute fired and redraws all values, since life, armor and aggro are
        /// cheap to read together.
        /// </summary>
        private void OnValueChanged(AttributeDescriptor attributeDescriptor)
        {
            UpdateCharacterInformation();
        }

        /// <summary>
        /// Max life comes from the base value and current life from the current value. For example,
        /// base 40 and current 30 give a fill of 0.75 and the text "30/40". The float cast makes
        /// the division fractional instead of integer.
        /// </summary>
        private void UpdateCharacterInformation()
        {
            int maxLife = attributesComponent.GetBaseValue(gameplayAttributesSettings.life);
            int currentLife = attributesComponent.GetCurrentValue(gameplayAttributesSettings.life);
            lifeBar.fillAmount = (float) currentLife / maxLife;
            characterLife.text = string.Format("{0}/{1}", currentLife, maxLife);
            characterArmor.text = attributesComponent.GetCurrentValue(gameplayAttributesSettings.armor).ToString();
            // Aggro is only shown for heroes; for any other character it is hidden.
            if (currentCharacter is Hero)
            {
                characterAggroTxt.text = attributesComponent.GetCurrentValue(gameplayAttributesSettings.aggro).ToString();
                characterAggro.SetActive(true);
            }
            else
                characterAggro.SetActive(false);
        }

        public bool CharacterStatsPanelActive
        {
            get
            {
                // Reports false when no stats panel is assigned.
                if (!characterStatsPanel)
                    return false;
                return characterStatsPanel.activeSelf;
            }
        }

        public void UpdateRecruitButtons(Action onRecruit = null, Action onDismiss = null)
        {
            // Clearing listeners first keeps repeated calls from stacking callbacks. A null action
            // hides that button instead of leaving a stale handler.
            recruitButton.onClick.RemoveAllListeners();
            if (onRecruit != null)
            {
                recruitButton.onClick.AddListener(() => {onRecruit(); });
                recruitButton.gameObject.SetActive(true);
            }
            else
                recruitButton.gameObject.SetActive(false);
            
            dismissButton.onClick.RemoveAllListeners();
            if (onDismiss != null)
            {
                dismissButton.onClick.AddListener(() => {onDismiss(); });
                dismissButton.gameObject.SetActive(true);
            }
            else
                dismissButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The buttons are updated on every call, but everything else runs only when a different
        /// character is passed. A repeat call with the same character therefore keeps the portrait,
        /// life and stats-panel flags from the earlier call. The layout is rebuilt in both cases.
        /// </summary>
        public void DisplayCharacterInformation(Character character, bool showPortrait = true, bool showArmorAndAggro = true, bool showLife = true, bool showStatsPanel = false, bool toggleStatsPanelButton = false, Action onRecruit = null, Action onDismiss = null)
        {
            UpdateRecruitButtons(onRecruit, onDismiss);
            if (currentCharacter != character)
            {
                if (characterStatsExpandButton)
                {
                    characterStatsExpandButton.enabled = toggleStatsPanelButton;
                }
                // The stats panel visibility is reset to showStatsPanel each time the character
                // changes, discarding any toggle made with the expand button.
                characterStatsPanel.SetActive(showStatsPanel);
                foreach (var objectToDestroy in monsterActionDisplaysAndSeparators)
                {                    
                    Destroy(objectToDestroy);
                }
                monsterActionDisplaysAndSeparators.Clear();
                // Teardown of the previous character mirrors the setup below. It removes the same
                // four listeners that were added and clears the texture, so the old headshot is no
                // longer displayed.
                if (currentCharacter != null)
                {
                    if (headShotTexture != null)
                    currentCharacter.StopHeadShotCamera(headShotTexture);
                    if (attributesComponent != null)
                    {
                        attributesComponent.RemoveBaseValueChangedListener(gameplayAttributesSettings.life, OnValueChanged);
                        attributesComponent.RemoveCurrentValueChangedListener(gameplayAttributesSettings.life, OnValueChanged);
                        attributesComponent.RemoveCurrentValueChangedListener(gameplayAttributesSettings.armor, OnValueChanged);
                        attributesComponent.RemoveCurrentValueChangedListener(gameplayAttributesSettings.aggro, OnValueChanged);
                        attributesComponent = null;
                    }
                    characterImage.texture = null;
                    headShotTexture = null;
                    currentCharacter = null;
                }
                if (character != null)
                {
                    currentCharacter = character;
                    characterArmorAndAggro.SetActive(showArmorAndAggro);
                    characterLifeBar.SetActive(showLife);
                    // With showPortrait false, no headshot camera is started, so headShotTexture
                    // stays null and teardown skips StopHeadShotCamera.
                    if (showPortrait == false)
                        characterHeadShotLayoutElement.SetActive(false);
                    else
                    {
                        headShotTexture = character.StartHeadShotCamera();
                        characterImage.texture = headShotTexture;
                        characterHeadShotLayoutElement.SetActive(true);
                    }
                    characterName.StringReference = character.GetCharacterName();
                    // The description is only used when its localized reference is non-empty. Its
                    // "name" variable is bound to the name reference so the text can include the
                    // character's name, and RefreshString updates it with that variable in place.
                    bool isDescriptionUsed = !character.GetCharacterDescription().IsEmpty;
                    if (isDescriptionUsed)
                    {
                        characterDescription.StringReference = character.GetCharacterDescription();
                        characterDescription.StringReference.Add("name", characterName.StringReference);
                        characterDescription.StringReference.RefreshString();
                    }
                    // The separator is optional and follows the description's visibility.
                    characterDescription.gameObject.SetActive(isDescriptionUsed);
                    if (descriptionSeparator)
                    {
                        descriptionSeparator.SetActive(isDescriptionUsed);
                    }
                    // Each entry is appended to the stats panel as a separator, if a template
                    // exists, followed by a display, so separators and entries alternate. Action
                    // entries come before passive ones. Every instantiated object is recorded for
                    // destruction on the next change.
                    if (character is Monster monster)
                    {
                        MonsterActionDisplay AddMonsterActionDisplay()
                        {
                            MonsterActionDisplay newMonsterActionDisplay;
                            if (separatorTemplate)
                            {
                                var separator = Instantiate(separatorTemplate, characterStatsPanel.transform);
                                monsterActionDisplaysAndSeparators.Add(separator);
                            }
                            newMonsterActionDisplay = Instantiate(actionDisplayTemplate, characterStatsPanel.transform);
                            monsterActionDisplaysAndSeparators.Add(newMonsterActionDisplay.gameObject);
                            return newMonsterActionDisplay;
                        }
                        
                        foreach (var monsterAction in monster.GetActionList())
                        {
                            MonsterActionDisplay newMonsterActionDisplay = AddMonsterActionDisplay();
                            newMonsterActionDisplay.Setup(monster, monsterAction);
                        }
                        
                        foreach (var passiveSkill in monster.GetTriggeredEffectToShowInCharacterStats())
                        {
                            MonsterActionDisplay newMonsterActionDisplay = AddMonsterActionDisplay();
                            newMonsterActionDisplay.Setup(monster, passiveSkill);
                        }
                    }
                    // TryGetComponent writes straight into the field, so the field is null when
                    // the component is missing and the next teardown skips listener removal.
                    // UpdateCharacterInformation runs before subscribing so initial values appear
                    // without waiting for a change. Life also listens to base-value changes
                    // because max life is read from the base value.
                    if (character.TryGetComponent<AttributesComponent>(out attributesComponent))
                    {
                        UpdateCharacterInformation();
                        attributesComponent.AddBaseValueChangedListener(gameplayAttributesSettings.life, OnValueChanged);
                        attributesComponent.AddCurrentValueChangedListener(gameplayAttributesSettings.life, OnValueChanged);
                        attributesComponent.AddCurrentValueChangedListener(gameplayAttributesSettings.armor, OnValueChanged);
                        attributesComponent.AddCurrentValueChangedListener(gameplayAttributesSettings.aggro, OnValueChanged);
                        // Passing true includes inactive children, so displays inside a hidden
                        // stats panel are registered too.
                        foreach (var attributeDisplay in characterStatsPanel.GetComponentsInChildren<GameplayAttributeDisplay>(true))
                        {
                            attributeDisplay.RegisterToAttributesComponent();
                        }
                    }
                    else
                        Debug.LogError("Selected character doesn't have an attribute component");
                }
            }
            // Forces an immediate layout pass so the elements just shown, hidden or instantiated
            // are positioned this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }
    }
}
