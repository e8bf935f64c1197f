/*
 * The game camera (child MainCamera) and the HUD camera (child HudCamera). The camera follows its
 * target through a CameraSate and is kept inside the unlocked sections' boundaries.
 */
using Assets.Scripts.Controllers.Camera.CameraStates;
using Assets.Scripts.Managers;
using UnityEngine;

/// <summary>
/// The MainCamera child's position is the actual camera position. CameraTarget is only a marker
/// that the camera states read. MoveTo and MoveTarget clamp the marker to the sections' bounds, and
/// Invalidate clamps the camera itself.
/// </summary>
public class CameraController : MonoBehaviour
{
	private Camera mainCamera;
	private Camera hudCamera;
	private Transform cameraTarget;
	private CameraSate state;

	public Camera Camera
	{
		get { return mainCamera ?? (mainCamera = transform.FindChild("MainCamera").GetComponent<Camera>()); }
	}

	public Camera HudCamera
	{
		get { return hudCamera ?? (hudCamera = transform.FindChild("HudCamera").GetComponent<Camera>()); }
	}

	public Transform CameraTarget
	{
		get
		{
			if (cameraTarget == null)
			{
				// The target is created on first use as a child of this object, placed where the
				// camera is, so the first following step has no jump.
				cameraTarget = new GameObject("CameraTarget").transform;
				cameraTarget.parent = transform;
				cameraTarget.position = CameraPosition;
			}
			return cameraTarget;
		}
	}

	public Vector3 CameraPosition
	{
		get { return Camera.transform.position; }
		set { Camera.transform.position = value; }
	}

	private void Start()
	{
		Invalidate();
	}

	private void Update()
	{
		if (state != null)
			state.Update();
	}

	public void Stop()
	{
		state = null;
	}

	public void FollowTarget()
	{
		state = new CameraFollowingTarget(this);
	}

	public void ResetTargetPosition()
	{
		CameraTarget.position = CameraPosition;
	}

	public void MoveTarget(Vector3 delta)
	{
		// Dragging moves only the marker, and it can never leave the area the camera may show.
		CameraTarget.position = KeepInside(CameraTarget.position + delta);
	}

	// Moves to the section's horizontal centre, at height (0 bottom, 1 top) of it; smooth moves at speed units a second.
	public void MoveTo(int sectionId, float speed, float height, bool smooth)
	{
		Rect area = Managers.Get<ControllerManager>().Sections.GetSection(sectionId).Boundaries;
		// With a section from (0,0) sized 20 by 10 and height 0.25, the point is (10, 2.5) before
		// clamping, and it keeps the camera's current z.
		Vector3 destination = KeepInside(new Vector3(area.center.x, area.yMin + area.height * height, CameraPosition.z));
		CameraTarget.position = destination;

		if (smooth)
		{
			state = new CameraMovingTo(this, destination, speed);
			return;
		}
		// Without smoothing the camera jumps at once, and Stop drops any following or moving state
		// so nothing pulls it back.
		CameraPosition = destination;
		Stop();
	}

	public void Invalidate()
	{
		CameraPosition = KeepInside(CameraPosition);
	}

	private Vector3 KeepInside(Vector3 position)
	{
		Rect bounds = Managers.Get<ControllerManager>().Sections.Boundaries;
		Rect view = GetCamBoundaries();
		// The centre must stay half a view inside the bounds. With bounds 0 to 30 and a view 10
		// wide, x is held to 5 to 25.
		position.x = Limit(position.x, bounds.xMin + view.width * 0.5f, bounds.xMax - view.width * 0.5f);
		position.y = Limit(position.y, bounds.yMin + view.height * 0.5f, bounds.yMax - view.height * 0.5f);
		return position;
	}

	// A view wider than the bounds is centred on them.
	private static float Limit(float value, float min, float max)
	{
		// With bounds 0 to 30 and a view 40 wide, min is 20 and max is 10, so the result is 15.
		return min > max ? (min + max) * 0.5f : Mathf.Clamp(value, min, max);
	}

	public Rect GetCamBoundaries()
	{
		return GetBoundaries(Camera);
	}

	public Rect GetHudCamBoundaries()
	{
		return GetBoundaries(HudCamera);
	}

	private static Rect GetBoundaries(Camera cam)
	{
		Vector3 min = cam.ScreenToWorldPoint(Vector3.zero);
		Vector3 max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		// This is the world rectangle between the screen's lower-left and upper-right corners as
		// seen by that camera. KeepInside uses only its width and height.
		return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}
}
