/*
 * Shows the balloon on TargetBalloon when the trigger executes, after Start has fetched its
 * BalloonController once.
 */
using UnityEngine;

public class BalloonTriggerController : TriggerControllerBase 
{

	public Transform TargetBalloon;

	protected BalloonController balloonController;


	protected override void Start()
	{
		base.Start();

		
		balloonController = TargetBalloon.GetComponent<BalloonController>();
	}


	protected override void Execute ()
	{
		balloonController.ShowBalloon();
	}
}
