/*
 * Tags a field for a mask drawer with labels passed as params; UseSelectAllUnityPattern is set
 * only by named argument.
 */
using UnityEngine;

public class MaskAttribute : PropertyAttribute
{
    public bool UseSelectAllUnityPattern;
    public string[] DisplayedOptions;

    public MaskAttribute(params string[] displayedOptions)
    {
        DisplayedOptions = displayedOptions;
    }
}
