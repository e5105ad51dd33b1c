namespace EVROLIN
{
    /// <summary>
    /// One hit: how much, from whom, with which weapon and of which types.
    /// </summary>
    public struct DamageContext
    {
        public int damageValue;
        public ICharacter damageDealer;
        public IWeapon damageWeapon;
        public DamageType damageType;
        public bool dodged;

        public DamageContext(int damageValue, ICharacter damageDealer, IWeapon weapon, DamageType damageType)
        {
            this.damageValue = damageValue;
            this.damageDealer = damageDealer;
            damageWeapon = weapon;
            this.damageType = damageType;
            dodged = false;
        }
    }
}
