/*
 * Scales this object with the current value of one attribute. It listens for changes from Awake to
 * OnDestroy, but only when the provider's AttributesComponent is a concrete AttributesComponent.
 * The scale snaps on enable and tweens over one second on each change.
 */
using UnityEngine;
using GameplayAttributes;
using DG.Tweening;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    public class GameplayAttributesScaler : MonoBehaviour
    {
        [SerializeField]
        [AttributesProviderPicker(typeof(IAttributesProvider))]
        MonoBehaviour attributesProvider;

        [SerializeField]
        AttributeDescriptor attributes;

        [SerializeField]
        float minValue;

        [SerializeField]
        float minScale = 1.0f;

        [SerializeField]
        float maxScale = 2.0f;

        [SerializeField]
        float maxValue = 100f;

        Tween tween;

        void Awake()
        {
            if (attributesProvider is IAttributesProvider provider)
            {
                if (provider.AttributesComponent is AttributesComponent attributesComponent)
                {
                    // Int and float attributes are read in GetAttributeValue; any other type logs
                    // an error and reads as 0.
                    attributesComponent.AddCurrentValueChangedListener(attributes, OnAttributeChange);
                }
            }
        }

        void OnDestroy()
        {
            if (attributesProvider is IAttributesProvider provider && provider.AttributesComponent is AttributesComponent attributesComponent)
            {
                attributesComponent.RemoveCurrentValueChangedListener(attributes, OnAttributeChange);
            }
        }

        void OnEnable()
        {
            transform.localScale = Vector3.one * ComputeScale();
        }

        void OnAttributeChange(AttributeDescriptor attributeDescriptor)
        {
            // Killing the running tween keeps two tweens from fighting over the scale when values
            // change quickly.
            tween?.Kill();
            tween = transform.DOScale(Vector3.one * ComputeScale(), 1.0f).OnComplete(() => tween = null);
        }

        float ComputeScale()
        {
            var value = GetAttributeValue();
            // InverseLerp clamps, so values outside the range give the end scales. With the
            // defaults, a value of 50 gives 0.5 and a scale of 1.5, and a value of 150 gives 2.
            return Mathf.Lerp(minScale, maxScale, Mathf.InverseLerp(minValue, maxValue, value));
        }

        float GetAttributeValue()
        {
            if (attributesProvider is IAttributesProvider provider)
            {
                if (attributes is IntAttribute intAttribute)
                {
                    return provider.AttributesComponent.GetCurrentValue(intAttribute);
                }
                else if (attributes is FloatAttribute floatAttribute)
                {
                    return provider.AttributesComponent.GetCurrentValue(floatAttribute);
                }
                else
                {
                    Debug.LogError($"Unsupported attribute type: {attributes.GetType()}");
                }
            }

            // With no usable provider this returns 0, which maps to minScale while minValue is 0.
            return 0f;
        }
    }
}
