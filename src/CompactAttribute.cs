/*
 * Marker attribute with no data; it only tags a field for a drawer.
 */
using UnityEngine;

public class CompactAttribute : PropertyAttribute
{

}
