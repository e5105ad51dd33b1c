// Stand-in for the SingleEnumFlagSelect inspector attribute (a flags enum field drawn as a choice of one flag): marks only.
using UnityEngine;

public class SingleEnumFlagSelectAttribute : PropertyAttribute
{
	public string excludeFlags;
}
