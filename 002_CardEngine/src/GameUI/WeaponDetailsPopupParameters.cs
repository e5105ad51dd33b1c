namespace GameUI
{
    /// <summary>
    /// Input for WeaponDetailsPopup: the weapon shown, and whether heroes may be offered to equip it.
    /// </summary>
    [System.Serializable]
    public class WeaponDetailsPopupParameters : PopupParameters
    {
        public WeaponDisplay weaponDisplay;
        public bool showEquipButton;
    }
}
