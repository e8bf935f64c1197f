/*
 * Lets a character interact with a level object. Given the character's position, the object
 * reports the interaction direction and the transform to interact at, and Interact takes an
 * optional argument.
 */
using Assets.Scripts.Model;
using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Object interface
    /// </summary>
    public interface IInteract
    {
        #region Properties

        /// <summary>
        /// This is a flags value, so one object can report several interaction classes.
        /// </summary>
        InteractionClasses Class { get; }

        #endregion

        #region Methods

        float GetInteractionDirection(Vector3 characterPosition);
        /// <summary>
        /// Point relatively from character to interact with this thing
        /// </summary>
        /// <param name="characterPosition">Character position</param>
        /// <returns>Position on this object where character should interact with it</returns>
        Transform GetInteractionTransform(Vector3 characterPosition);

        /// <summary>
        /// Interact with character
        /// </summary>
        /// <returns>True if successfull</returns>
        bool Interact(object param = null);

        #endregion
    }
}
