/*
 * Character weight classes as bit flags, so several can be combined.
 */
using System;

namespace Assets.Scripts.Model
{
    [Flags]
    public enum Weights
    {
        None = 0,
        Mini = 1,
        Ini = 2,
        Mo = 4,
        FatMo = 8,
    }
}
