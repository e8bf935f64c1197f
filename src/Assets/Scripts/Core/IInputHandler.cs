/*
 * Receives pointer input as a press position, drag deltas and a release position.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    public interface IInputHandler
    {
        void HandleMouseDown(Vector3 position);
        void HandleMouseDrag(Vector3 delta);
        void HandleMouseUp(Vector3 position);
    }
}
