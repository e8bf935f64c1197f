/*
 * Exposes a current force value and an event that carries a float when the force changes.
 */
using System;
using Assets.Scripts.Core;

namespace Assets.Scripts.Core
{
    public interface IForceApplier
    {
        /// <summary>
        /// Force is changed event
        /// </summary>
        event Action<float> ForceChanged;

        /// <summary>
        /// Current force value
        /// </summary>
        float Force { get; }
    }
}
