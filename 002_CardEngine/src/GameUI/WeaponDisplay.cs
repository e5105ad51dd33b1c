namespace GameUI
{
    using EVROLIN;
    using UnityEngine;

    /// <summary>
    /// A weapon shown in the interface, which can be given to a hero.
    /// </summary>
    public class WeaponDisplay : MonoBehaviour
    {
        [SerializeField]
        private HeroWeapon heroWeapon;

        public HeroWeapon HeroWeapon
        {
            get => heroWeapon;
            set => heroWeapon = value;
        }

        public void EquipToHero(Hero hero)
        {
            hero.EquipWeapon(heroWeapon, HeroWeapon.Hand.Any);
        }
    }
}
