/*
 * Help list whose item texts are localized and whose height follows another rect. Setup creates
 * one item per HelpData, binds its localized string and subscribes to that string's changes. A
 * change only sets a flag, and Update turns the flag into a single layout rebuild. LateUpdate
 * copies the tracked height whenever it changes, and OnDestroy unsubscribes from every string it
 * recorded.
 */
namespace EVROLIN.GameUI {
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Localization;
    using UnityEngine.Localization.Components;
    using UnityEngine.UI;

    public class HelpPanel : MonoBehaviour {
        [SerializeField]
        RectTransform synchroniseHeightWith = null;

        [SerializeField]
        GameObject helpPanelContent = null;

        [SerializeField]
        GameObject helpItemTemplate = null;

        ScrollRect scrollRect;
        RectTransform rectTransform;

        void Awake() {
            scrollRect = GetComponentInChildren<ScrollRect>();
            this.rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Keeps every string subscribed in Setup so OnDestroy can remove the handlers.
        /// </summary>
        readonly List<LocalizedString> localizedStrings = new();

        public void Setup(HelpDataCollection helpDatas) {
            foreach (HelpData helpData in helpDatas) {
                GameObject helpTextObject = GameObject.Instantiate(this.helpItemTemplate, helpPanelContent.transform);
                LocalizeStringEvent helpText = helpTextObject.GetComponentInChildren<LocalizeStringEvent>();
                // Items from a template without a LocalizeStringEvent get no text and are not
                // tracked.
                if (helpText != null) {
                    helpText.StringReference = helpData.description;
                    this.localizedStrings.Add(helpText.StringReference);
                    helpText.StringReference.StringChanged += OnLocalizedStringChanged;
                }
            }
        }
        /// <summary>
        /// Several strings may change in one frame; the flag merges them into one rebuild in the
        /// next Update.
        /// </summary>
        void OnLocalizedStringChanged(string newLocalizedString) {
            this.recomputeLayout = true;
        }
        bool recomputeLayout = false;
        void Update() {
            if (this.recomputeLayout) {
                this.scrollRect.enabled = false;
                LayoutRebuilder.MarkLayoutForRebuild(helpPanelContent.transform as RectTransform);
                this.scrollRect.enabled = true;
                this.recomputeLayout = false;
            }
        }
        /// <summary>
        /// Starts at a value that no ordinary height matches, so the first LateUpdate with a target
        /// applies its height.
        /// </summary>
        float lastTrackedHeight = -1f;

        void LateUpdate()
        {
            if (synchroniseHeightWith != null)
            {
                float currentHeight = synchroniseHeightWith.rect.height;

                // Only update & rebuild if height actually changed
                if (!Mathf.Approximately(lastTrackedHeight, currentHeight))
                {
                    lastTrackedHeight = currentHeight;

                    // Only the y of sizeDelta is replaced; x is kept.
                    Vector2 size = rectTransform.sizeDelta;
                    size.y = currentHeight;
                    rectTransform.sizeDelta = size;

                    LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
                    // Forces the canvases to update in the same frame so the new height is laid
                    // out right away.
                    Canvas.ForceUpdateCanvases();
                }
            }
        }

        void OnDestroy() {
            foreach (var ls in this.localizedStrings) { ls.StringChanged -= this.OnLocalizedStringChanged; }
        }
    }
}
