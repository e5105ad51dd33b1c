/*
 * Unity property attribute that stores one interface type, read back through InterfaceType.
 */
using System;
using UnityEngine;

public class AttributesProviderPickerAttribute : PropertyAttribute
{
    public Type InterfaceType { get; }

    public AttributesProviderPickerAttribute(Type interfaceType)
    {
        InterfaceType = interfaceType;
    }
}
