using EVROLIN;
using UnityEngine;

namespace GameplayAttributes
{
    public class ArrowDescriptor : ScriptableObject
    {
        public bool allowEmptyCellTargeting;
        [SerializeField] private DamageType additionalDamageType;

        /// <summary>
        /// Added to the damage type of plain weapon damage dealt with a bow carrying this arrow.
        /// </summary>
        public DamageType AdditionalDamageType => additionalDamageType;
    }
}
