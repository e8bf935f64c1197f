/*
 * Tags a field with option labels from params; OptionValues and UseSelectAllUnityPattern stay
 * unset unless given as named arguments.
 */
using UnityEngine;

public class OptionsAttribute : PropertyAttribute
{
    public bool UseSelectAllUnityPattern;
    public string[] DisplayedOptions;
    public int[] OptionValues;

    public OptionsAttribute(params string[] displayedOptions)
    {
        this.DisplayedOptions = displayedOptions;
    }
}
