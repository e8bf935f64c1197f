/*
 * Interaction kinds as bit flags, so one value can hold several kinds.
 */
using System;

namespace Assets.Scripts.Model
{
    [Flags]
    public enum InteractionClasses
    {
        HandSwitch = 1,
        Ladder = 2,
        Crate = 4,
        Switch = 8,
    }
}
