namespace GameUI
{
    using CardEngine;
    using GameplayAttributes;
    using UnityEngine;

    /// <summary>
    /// Shows a card as it is and as one more upgrade level would make it.
    /// </summary>
    public class UpgradeCardPreviewPopup : PopupWithParameters<UpgradeCardPreviewPopup.Parameters>
    {
        [System.Serializable]
        public class Parameters : PopupParameters
        {
            public CardDescriptor cardDescriptor;
        }

        [SerializeField]
        private CardDisplay currentCard;
        [SerializeField]
        private CardDisplay upgradedCard;

        public override void Open(GameObject parent, Parameters popupParameters)
        {
            currentCard.Setup(new CardInstance(default, CardInstanceId.Generate(), popupParameters.cardDescriptor, CardInstanceType.PreviewCard));
            var upgraded = new CardInstance(default, CardInstanceId.Generate(), popupParameters.cardDescriptor, CardInstanceType.PreviewCard);
            upgraded.UpgradeCard(1, LifeSpan.Permanent, 0);
            upgradedCard.Setup(upgraded);
        }
    }
}
