/*
 * Tags a field for an enum mask drawer, storing one flag, UseUnityPattern.
 */
using UnityEngine;

public class EnumMaskAttribute : PropertyAttribute
{
    public bool UseUnityPattern;

    public EnumMaskAttribute(bool useUnityPattern = false)
    {
        UseUnityPattern = useUnityPattern;
    }
}
