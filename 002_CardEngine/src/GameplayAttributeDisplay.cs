/*
 * Shows one attribute's base and/or current value through the LocalizeStringEvent on this object.
 * Start resolves an AttributesComponent from the inspector-assigned provider and subscribes to its
 * change events. It then draws the value once. Each later notification runs UpdateAttribute, which
 * first decides whether the object stays active and then writes a formatted value into the
 * localized string's variables. UpdateAttribute reads the attributesComponent and
 * localizeStringEvent fields, so it needs a successful registration first.
 * RegisterToAttributesComponent is public and can be called again to re-bind after the provider
 * changes.
 */
using GameplayAttributes;
using EVROLIN;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

// Displays a value for a specific attribute, it can also display the attribute's current value in parentheses.
// e.g. 100 (5), where 100 is the attribute's base value, and 5 is the current attribute value.
// Reads the localized value from the reference LocalizedString used on the Localize String Event component.
internal class GameplayAttributeDisplay : MonoBehaviour
{
    [SerializeField] private bool showBaseValue = true;
    [SerializeField] private bool showCurrentValue = true;
    [SerializeField] private bool hideWhenEqualToZero;
    [SerializeField] private bool hideWhenEqualToOne;
    [SerializeField] private bool hideWhenAttributeDoesntExist;
    [SerializeField] private AttributeDescriptor attribute;

    /// <summary>
    /// Stored as a MonoBehaviour so Unity can serialize it; the interface is checked only at
    /// registration.
    /// </summary>
    [SerializeField, AttributesProviderPicker(typeof(IAttributesProvider))]
    private MonoBehaviour attributesProvider;

    [SerializeField] private Unit unit;
    /// <summary>
    /// These names must match the placeholders used in the localized string.
    /// </summary>
    [SerializeField] private string valueVariableName = "value";
    [SerializeField] private string attributeNameVariableName = "attributeName";

    private LocalizeStringEvent localizeStringEvent;
    private AttributesComponent attributesComponent;

    private void OnAttributeDescriptorChanged()
    {
        // Declares a local that shadows the field, so this method leaves the localizeStringEvent
        // field unset. Clearing the attribute removes its name variable from the string.
        if (TryGetComponent(out LocalizeStringEvent localizeStringEvent))
        {
            if (attribute)
            {
                localizeStringEvent.StringReference[attributeNameVariableName] = attribute.attributeName;
            }
            else
            {
                localizeStringEvent.StringReference.Remove(attributeNameVariableName);
            }
        }
        if (TryGetComponent(out TMPro.TextMeshProUGUI textMeshProUGUI))
        {
            textMeshProUGUI.text = attribute ? attribute.name : "no attribute set";
        }
    }

    public void RegisterToAttributesComponent()
    {
        // Detaching from the previous component first keeps repeated calls from stacking duplicate
        // listeners.
        if (attributesComponent)
        {
            attributesComponent.RemoveBaseValueChangedListener(OnAttributeChanged);
            attributesComponent.RemoveCurrentValueChangedListener(OnAttributeChanged);
        }

        // A provider that is not an IAttributesProvider keeps the earlier component; the as cast
        // yields null if the provider's component is another type.
        if (attributesProvider is IAttributesProvider provider)
        {
            attributesComponent = provider.AttributesComponent as AttributesComponent;
        }    

        if (attribute != null && attributesComponent != null)
        {
            // Returning here leaves no listeners attached and no text set.
            if (hideWhenAttributeDoesntExist && attributesComponent.HasAttribute(attribute) == false)
            {
                gameObject.SetActive(false);
                return;
            }

            // A LocalizeStringEvent must be on this object, or the next line throws.
            localizeStringEvent = GetComponent<LocalizeStringEvent>();
            // Variables are set on the LocalizedString so the localized text can refer to them
            // by name; a second registration replaces them.
            localizeStringEvent.StringReference[attributeNameVariableName] = attribute.attributeName;

            if (showBaseValue)
            {
                attributesComponent.AddBaseValueChangedListener(OnAttributeChanged);
            }

            if (showCurrentValue)
            {
                attributesComponent.AddCurrentValueChangedListener(OnAttributeChanged);
            }

            UpdateAttribute();
        }
    }

    private void Start()
    {
        RegisterToAttributesComponent();
    }

    private void OnDestroy()
    {
        if (attributesComponent)
        {
            attributesComponent.RemoveBaseValueChangedListener(OnAttributeChanged);
            attributesComponent.RemoveCurrentValueChangedListener(OnAttributeChanged);
        }
    }

    /// <summary>
    /// The descriptor is not checked, so every notification these listeners receive triggers a full
    /// refresh.
    /// </summary>
    private void OnAttributeChanged(AttributeDescriptor attributeDescriptor)
    {
        UpdateAttribute();
    }

    private void UpdateAttribute()
    {
        // Percentage only appends a sign, e.g. "5" becomes "5%".
        string ApplyUnit(string value)
        {
            switch (unit)
            {
                case Unit.Percentage:
                    return value + "%";
                default:
                    return value;
            }
        }

        var baseValue = attributesComponent.GetBaseValue(attribute);
        var currentValue = attributesComponent.GetCurrentValue(attribute);

        bool activeSelfShouldBeSet;

        // The first matching branch wins. Differing base and current values, when both are shown,
        // keep the display visible despite the hide flags; e.g. base 0, current 2 shows "0 (2)"
        // even with hideWhenEqualToZero. Base checks run before current ones.
        if (showCurrentValue && showBaseValue && currentValue != baseValue)
        {
            activeSelfShouldBeSet = true;
        }
        else if (showBaseValue && hideWhenEqualToZero && baseValue.GetValueAsFloat() == 0)
        {
            activeSelfShouldBeSet = false;
        }
        else if (showBaseValue && hideWhenEqualToOne && baseValue.GetValueAsFloat() == 1)
        {
            activeSelfShouldBeSet = false;
        }
        else if (showCurrentValue && hideWhenEqualToZero && currentValue.GetValueAsFloat() == 0)
        {
            activeSelfShouldBeSet = false;
        }
        else if (showCurrentValue && hideWhenEqualToOne && currentValue.GetValueAsFloat() == 1)
        {
            activeSelfShouldBeSet = false;
        }
        else
        {
            activeSelfShouldBeSet = true;
        }

        if (activeSelfShouldBeSet)
        {
            string value = null;

            // With neither value shown, value stays null and the variable receives null.
            if (showCurrentValue && showBaseValue && currentValue != baseValue)
            {
                // Only reached when the values differ, so red means the current value is below
                // base; base 100, current 5 gives "100 (<color=red>5</color>)".
                var frontColor = currentValue > baseValue ? "green" : "red";
                var baseValueString = ApplyUnit(attribute.GetLocalizedValue(baseValue));
                var currentValueString = ApplyUnit(attribute.GetLocalizedValue(currentValue));
                value = $"{baseValueString} (<color={frontColor}>{currentValueString}</color>)";
            }
            else if (showCurrentValue)
            {
                value = ApplyUnit(attribute.GetLocalizedValue(currentValue));
            }
            else if (showBaseValue)
            {
                value = ApplyUnit(attribute.GetLocalizedValue(baseValue));
            }

            // Setting replaces the variable under the same name, and RefreshString forces the
            // text to update at once.
            localizeStringEvent.StringReference[valueVariableName] = new StringVariable { Value = value };
            localizeStringEvent.StringReference.RefreshString();
        }

        // Listeners stay attached while inactive, so a later change can switch the object back on.
        gameObject.SetActive(activeSelfShouldBeSet);
    }

    private enum Unit
    {
        None,
        Percentage
    }
}
