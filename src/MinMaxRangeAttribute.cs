/*
 * Tags a field with limits for a min-max range drawer, defaulting to 0 through 1.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute
{
    public float MinLimit, MaxLimit;

    public MinMaxRangeAttribute(float minLimit = 0, float maxLimit = 1)
    {
        MinLimit = minLimit;
        MaxLimit = maxLimit;
    }
}
