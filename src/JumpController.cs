/*
 * Two child edge triggers, LeftEdge and RightEdge, start a jump: when an Ini enters one edge, its
 * HandleJump gets that edge's position and the opposite edge's position. Other characters are
 * ignored.
 */
using UnityEngine;
using Assets.Scripts.Core;

/// <summary>
/// Jump controller.
/// Hook node to player when in a node to node jump position
/// </summary>
public class JumpController : MonoBehaviour
{

	private Transform leftEdge;
	private Transform rightEdge;
	private TriggerActivator leftEdgeJumpActivator;
	private TriggerActivator rightEdgeJumpActivator;

	private void Start()
	{
		leftEdge = transform.FindChild("LeftEdge");
		rightEdge = transform.FindChild("RightEdge");
		
		leftEdgeJumpActivator = leftEdge.GetComponent<TriggerActivator>();
		rightEdgeJumpActivator = rightEdge.GetComponent<TriggerActivator>();

		// Each edge passes itself as the origin and the other edge as the destination.
		leftEdgeJumpActivator.TriggerEnter += TryJumpLeftEdge;
		rightEdgeJumpActivator.TriggerEnter += TryJumpRightEdge;
	}
	
	public void TryJumpLeftEdge(TriggerActivator trigger, Character character)
	{
		TryJump(character, leftEdge, rightEdge);
	}

	public void TryJumpRightEdge(TriggerActivator trigger, Character character)
	{
		TryJump(character, rightEdge, leftEdge);
	}
	
	public void TryJump(Character character, Transform from, Transform to)
	{
		// Characters that are not Ini cast to null and do nothing.
		var ini = character as Ini;
		
		if(ini != null)
		{
			ini.HandleJump(from.position, to.position);
		}
	}
}
