/*
 * Moves the camera to a destination at a constant speed (units a second), then stops.
 */
using UnityEngine;

namespace Assets.Scripts.Controllers.Camera.CameraStates
{
    /// <summary>
    /// A camera state that, on each Update, moves the controller's camera position toward a fixed
    /// destination by speed times frame time and invalidates the controller. When the remaining
    /// distance fits within one step, it lands on the destination and calls Stop.
    /// </summary>
    public class CameraMovingTo : CameraSate
    {
        private readonly Vector3 destination;
        private readonly float speed;

        public CameraMovingTo(CameraController controller, Vector3 destination, float speed)
            : base(controller)
        {
            this.destination = destination;
            this.speed = speed;
        }

        public override void Update()
        {
            var diff = this.destination - controller.CameraPosition;
            var step = this.speed * Time.deltaTime;
            // Landing exactly when the gap is no larger than one step avoids overshooting. For
            // example, speed 10 at 0.1 s per frame gives a step of 1, so a 0.8 gap ends here.
            if (diff.magnitude <= step)
            {
                controller.CameraPosition = this.destination;
                controller.Invalidate();
                controller.Stop();
                return;
            }

            controller.CameraPosition += diff.normalized * step;
            controller.Invalidate();
        }
    }
}
