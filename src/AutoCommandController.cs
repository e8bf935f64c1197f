/*
 * Fires a set of commands at randomized intervals. Awake collects the first ICommand component
 * found on Target and on each entry of Targets. Update then counts a timer down and, whenever it
 * expires, executes every collected command with a null state.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;

public class AutoCommandController : MonoBehaviour {

    public Transform Target;
    public Transform[] Targets;

    [Range(0, 5)]
    public float ExecutionInterval;
    [Range(0, 1)]
    public float PercentageVariation;

    protected float timeUntilNextExec;
    protected IList<ICommand> commands;

    private void Awake() {
        this.commands = new List<ICommand>();

        if (this.Target != null) {
            ICommand targetCommand = this.Target.GetComponents<Component>().OfType<ICommand>().FirstOrDefault();
            if (targetCommand != null) {
                this.commands.Add(targetCommand);
            }
        }

        foreach (Transform target in this.Targets) {
            ICommand command = target.GetComponents<Component>().OfType<ICommand>().FirstOrDefault();
            if (command != null) {
                this.commands.Add(command);
            }
        }

        // Starts the first countdown from the randomized interval before any Update runs.
        this.timeUntilNextExec += GetRandomTime();
    }

    private void Update() {
        this.timeUntilNextExec -= Time.deltaTime;
        if (this.timeUntilNextExec <= 0) {
            ExecuteCommands();
            // Adding rather than assigning carries any overshoot below zero into the next
            // interval, so slow frames do not push the schedule later.
            this.timeUntilNextExec += GetRandomTime();
        }
    }

    protected void ExecuteCommands() {
        foreach (ICommand command in this.commands) {
            command.Execute(null);
        }
    }

    protected float GetRandomTime() {
        // The interval is drawn from a band around ExecutionInterval, e.g. interval 2 with
        // variation 0.25 gives between 1.5 and 2.5 seconds.
        return Random.Range(this.ExecutionInterval * (1 - this.PercentageVariation), this.ExecutionInterval * (1 + this.PercentageVariation));
    }
}
