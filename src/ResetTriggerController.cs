/*
 * On execution, logs a message and reloads either the last checkpoint or the whole level, as
 * ResetTo chooses.
 */
using Assets.Scripts.Managers;
using UnityEngine;

public class ResetTriggerController : TriggerControllerBase
{
	public enum Options
	{
		Checkpoint, 
		Level
	}

	public Options ResetTo;

	protected override void Execute ()
	{
		Debug.Log ("reset trigger");
		switch (ResetTo)
		{
		case Options.Checkpoint:
			Managers.Get<CheckpointManager> ().LoadCheckpoint ();
			break;
		
		case Options.Level:
			Managers.Get<LevelManager> ().ReloadLevel ();
			break;
		}
	}
}
