/*
 * Camera state that moves the controller's camera toward a target transform each frame and stops
 * the controller once the remaining gap is under Epslon.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.Camera.CameraStates
{
    public class CameraFollowingTarget : CameraSate
    {
        public readonly float Epslon = 0.1f;

        public float SmoothFactor = 8.0f;

        private Transform target;

        public CameraFollowingTarget(CameraController controller, Transform target = null)
            : base (controller)
        {
            this.target = target ?? controller.CameraTarget;
        }

        public override void Update ()
        {
            var diff = this.target.position - controller.CameraPosition;
            if (diff.magnitude < Epslon)
            {
                controller.Stop();
                return;
            }

            // Covers a share of the remaining gap, e.g. 8 × 0.016 s ≈ 13% per frame.
            controller.CameraPosition += diff * this.SmoothFactor * Time.deltaTime;
            controller.Invalidate();
        }
    }
}
