using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace GameUI
{
    /// <summary>
    /// The map opened by investigating at a campfire: the area where lost heroes are tracked.
    /// </summary>
    public class CampFireMapPopup : PopupWithParameters<CampFireMapPopup.Parameters>
    {
        public class Parameters : PopupParameters
        {
            public int trackingRadius;
        }

        [SerializeField]
        private LocalizeStringEvent trackingText;

        public override void Open(GameObject parent, Parameters popupParameters)
        {
            trackingText.StringReference.Add("radius", new IntVariable() { Value = popupParameters.trackingRadius });
            trackingText.StringReference.RefreshString();
        }
    }
}
