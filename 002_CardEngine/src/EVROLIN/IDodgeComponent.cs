namespace EVROLIN
{
    public interface IDodgeComponent
    {
        /// <summary>
        /// Returns the damage left to take after the dodge roll.
        /// </summary>
        int TryDodgeDamage(DamageContext damageContext);
    }
}
