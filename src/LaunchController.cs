/*
 * Two child edge triggers mark a launch. When a FatMo enters one edge, its LaunchDistance becomes
 * the signed horizontal gap to the opposite edge. Leaving either edge sets it back to zero.
 */
using UnityEngine;
using Assets.Scripts.Core;

/// <summary>
/// Launch controller.
/// Gives horizontal impulse to player
/// </summary>
public class LaunchController : MonoBehaviour
{

	private Transform leftEdge;
	private Transform rightEdge;
	private TriggerActivator leftEdgeLaunchActivator;
	private TriggerActivator rightEdgeLaunchActivator;
	private GameObject leftIndicator;
	private GameObject rightIndicator;

	private void Start()
	{
		leftEdge = transform.FindChild("LeftEdge");
		rightEdge = transform.FindChild("RightEdge");
		
		leftEdgeLaunchActivator = leftEdge.GetComponent<TriggerActivator>();
		rightEdgeLaunchActivator = rightEdge.GetComponent<TriggerActivator>();

		leftEdgeLaunchActivator.TriggerEnter += ActivateLaunchLeft;
		rightEdgeLaunchActivator.TriggerEnter += ActivateLaunchRight;
	    
		// Both edges share one exit handler, since leaving either edge cancels the launch.
		leftEdgeLaunchActivator.TriggerExit += DeactivateLaunch;
		rightEdgeLaunchActivator.TriggerExit += DeactivateLaunch;
	}
	
	public void ActivateLaunchLeft(TriggerActivator trigger, Character character)
	{
		ActivateLaunch(character, leftEdge, rightEdge);
	}

	public void ActivateLaunchRight(TriggerActivator trigger, Character character)
	{
		ActivateLaunch(character, rightEdge, leftEdge);
	}
	
	public void ActivateLaunch(Character character, Transform from, Transform to)
	{
		var fatMo = character as FatMo;
		
		if(fatMo != null)
		{
			// Signed gap: with the left edge at x = 10 and the right at x = 60, entering left
			// gives 50 and entering right gives -50.
			fatMo.LaunchDistance = to.position.x - from.position.x;
		}
	}
	
	public void DeactivateLaunch(TriggerActivator trigger, Character character)
	{
		var fatMo = character as FatMo;
		
		if(fatMo != null)
		{
			fatMo.LaunchDistance = 0.0f;
		}
	}
}
