/*
 * On execution, runs the first ICommand behaviour found on TargetCommand with a null argument, and
 * does nothing if the target or the command is absent.
 */
using System.Linq;
using UnityEngine;
using Assets.Scripts.Core;

public class CommandTriggerController : TriggerControllerBase {

	public Transform TargetCommand;

	protected override void Execute ()
	{
		if (TargetCommand == null)
			return;

		var command = TargetCommand.GetComponents<MonoBehaviour>()
			.FirstOrDefault(b => b is ICommand) as ICommand;
		
		if (command == null)
			return;
		
		command.Execute(null);
	}
}
