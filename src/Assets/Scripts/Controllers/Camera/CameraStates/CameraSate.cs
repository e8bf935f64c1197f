/*
 * A camera state: CameraController runs the current one each frame.
 */
namespace Assets.Scripts.Controllers.Camera.CameraStates
{
    public abstract class CameraSate
    {
        protected readonly CameraController controller;

        protected CameraSate(CameraController controller)
        {
            this.controller = controller;
        }

        public abstract void Update();
    }
}
