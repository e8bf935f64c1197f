/*
 * Axes as bit flags; X and Z combined give the value 5.
 */
using System;

namespace Assets.Scripts.Effects
{
    [Flags]
    public enum Axis
    {
        X = 1,
        Y = 2,
        Z = 4,
    }
}
