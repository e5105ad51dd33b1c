/*
 * Builds two preview card instances from the same descriptor and raises the second by one upgrade
 * level with a permanent lifespan. Each card's object is then parented under its slot, where its
 * CardDisplay is set up from that card.
 */
namespace GameUI
{
    using CardEngine;
    using GameplayAttributes;
    using UnityEngine;

    /// <summary>
    /// Shows a card as it is and as one more upgrade level would make it, each as its own card view.
    /// </summary>
    public class UpgradeCardPreviewPopup : PopupWithParameters<UpgradeCardPreviewPopup.Parameters>
    {
        [System.Serializable]
        public class Parameters : PopupParameters
        {
            public CardDescriptor cardDescriptor;
        }

        [SerializeField]
        private Transform currentCardSlot;
        [SerializeField]
        private Transform upgradedCardSlot;

        public override void Open(GameObject parent, Parameters popupParameters)
        {
            var current = new CardInstance(default, CardInstanceId.Generate(), popupParameters.cardDescriptor, CardInstanceType.PreviewCard);
            var upgraded = new CardInstance(default, CardInstanceId.Generate(), popupParameters.cardDescriptor, CardInstanceType.PreviewCard);
            // Only the second copy is upgraded, so the two slots differ by exactly this one level.
            upgraded.UpgradeCard(1, LifeSpan.Permanent, 0);
            Show(current, currentCardSlot);
            Show(upgraded, upgradedCardSlot);
        }

        private static void Show(CardInstance card, Transform slot)
        {
            // Passing false keeps the card's local placement, so it sits relative to the slot.
            card.gameObject.transform.SetParent(slot, false);
            card.gameObject.GetComponent<CardDisplay>().Setup(card);
        }
    }
}
