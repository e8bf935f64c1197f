/*
 * Routes left-mouse input on every frame. A press is classified by raycasting first against the
 * TOPHUD layer through the main camera, then against the HUD layer through the HUD camera. Holding
 * the button more than DragEpslon from the landing point becomes a drag: it either feeds the hit
 * HUD handler or pans the camera. On release, the HUD handler is told the press ended; a non-HUD
 * press that never dragged goes to the characters controller as a click. LastClick and isDragging
 * carry state across frames, and OnMouseDown resets it at the start of each press.
 */
using System;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;

public class InputController : MonoBehaviour 
{
	/// <summary>
	/// Per-press record. Reset clears only the three flags; OnMouseDown overwrites both positions
	/// itself.
	/// </summary>
	public class ClickProperties
	{
		public bool IsTopHudClick { get; set; }

		public bool IsHudClick { get; set; }

		public bool IsDragged { get; set; }

		public Vector3 MouseLandPosition { get; set; }

		public Vector3 LastMousePosition { get; set; }

		public void Reset()
		{
			IsTopHudClick = false;
			IsHudClick = false;
			IsDragged = false;
		}
	}

	private CharactersController charController;
	private CameraController camController;

	/// <summary>
	/// Handler found on the HUD object hit at press time, reused for the drag and release of that
	/// press.
	/// </summary>
	private IInputHandler uiHandler = null;
	
	/// <summary>
	/// Set once the drag threshold is first passed and kept for the rest of the press, so the
	/// threshold is tested only once; cleared on release.
	/// </summary>
	private bool isDragging;

	/// <summary>
	/// Screen-pixel distance from the landing point, compared with a strict greater-than: an offset
	/// of (3, 4) has length 5, which is not above 5, so no drag starts.
	/// </summary>
	public float DragEpslon = 5.0f;

	public readonly ClickProperties LastClick = new ClickProperties();

	private void Awake()
	{
		charController = Managers.Get<ControllerManager>().Characters;
		camController = Managers.Get<ControllerManager>().Camera;
	}

	private void Update()
	{
		// The else keeps the down frame from also counting as a hold frame. Release is tested on
		// its own, so a press and release in the same frame both run.
		if (Input.GetMouseButtonDown(0)) OnMouseDown();
		else if (Input.GetMouseButton(0)) OnMouseStay();
		
		if (Input.GetMouseButtonUp(0)) OnMouseUp();
	}

	private void OnMouseDown()
	{
		// Both positions start at the landing point, so the first frame delta and the drag
		// distance are measured from there.
		LastClick.LastMousePosition = LastClick.MouseLandPosition = Input.mousePosition;
		
		camController.ResetTargetPosition();

		LastClick.Reset();

		RaycastHit hit;

		Ray ray = camController.Camera.ScreenPointToRay(LastClick.MouseLandPosition);
		// Mask holding only the TOPHUD layer bit.
		int layers = 1 << LayerMask.NameToLayer("TOPHUD");
		// A top-HUD hit returns before the HUD test, so that press is ignored by every later step.
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layers)) 
		{
			LastClick.IsTopHudClick = true;
			return;
		}
		
		ray = camController.HudCamera.ScreenPointToRay(LastClick.MouseLandPosition);
		layers = 1 << LayerMask.NameToLayer("HUD");
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layers)) 
		{
			LastClick.IsHudClick = true;
			// First component implementing IInputHandler, or null. With null the press still
			// counts as a HUD click, so the camera will not pan.
			uiHandler = hit.transform.GetComponents<MonoBehaviour>().OfType<IInputHandler>().FirstOrDefault();
			if(uiHandler != null)
				uiHandler.HandleMouseDown(LastClick.MouseLandPosition);
		}
	}
	
	private void OnMouseStay()
	{
		// Se clicou na hud do topo, não faz nada.
		if (LastClick.IsTopHudClick) return;

		Vector3 currentMousePosition = Input.mousePosition;
		// Per-frame delta, updated even before a drag starts, so the first drag frame only moves
		// by that frame's motion.
		Vector3 pointerDelta = currentMousePosition - LastClick.LastMousePosition;
		LastClick.LastMousePosition = currentMousePosition;

		// Threshold uses the total distance from the landing point, not the per-frame delta.
		if (!isDragging && !ValidateDragDistance()) return;

		if (LastClick.IsHudClick)
		{
			if(uiHandler != null)
				uiHandler.HandleMouseDrag(pointerDelta);
		}
		else
		{
			// Senao, desloca a camera.
			camController.MoveTarget(-pointerDelta);
			camController.FollowTarget();
		}

		// IsDragged stays readable until the next press; isDragging is cleared on release.
		LastClick.IsDragged = isDragging = true;
	}

	private void OnMouseUp()
	{
		// Se clicou na hud do topo, termina de fazer o drag e não faz nada.
		if (LastClick.IsTopHudClick)
		{
			isDragging = false;
			return;
		}

		if (LastClick.IsHudClick)
		{
			// A HUD press ends at the handler with the last pointer position, never reaching the
			// characters controller.
			if(uiHandler != null)
				uiHandler.HandleMouseUp(LastClick.LastMousePosition);
		}
		else if (!isDragging)
		{
			// Delegate to characters controller
			charController.HandleClick(LastClick.MouseLandPosition);
		}

		isDragging = false;
	}

	private bool ValidateDragDistance()
	{
		// Euclidean length of the offset between the current position and the landing position.
		return (LastClick.LastMousePosition - LastClick.MouseLandPosition).magnitude > DragEpslon;
	}
}
