/*
 * Forwards a command to one of several targets, picked by id, while the mux is on.
 */
using Fentenix;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Model.Data;
using Fentenix.Core;
using Assets.Scripts.Core;

public class CommandMuxController : MonoBehaviour, ICommand
{
    public bool IsActive;

    public Transform[] Targets;

    /// <summary>
    /// Holds only the targets that carry an ICommand, so a target without one shifts later ids
    /// down: id n reaches the nth command found, not Targets[n-1].
    /// </summary>
    private IList<ICommand> commands;

    void Awake()
    {
        commands = new List<ICommand>();
        foreach(Transform target in Targets) {
            var command = target.GetComponents<MonoBehaviour>().OfType<ICommand>().FirstOrDefault(c => c != null);
            if(command != null) {
                commands.Add(command);
            }
        }
    }

    public void Execute(object param) {
        var config = param as IDictionary<string, object>;
        if(config != null) {
            int id = (int)config.GetIfContains("id", -1);
            bool state = (bool)config.GetIfContains("state", true);
            // Id 0 switches the mux on or off; another id picks the target the command goes on to.
            if(id == 0) {
                IsActive = state;
            } else if(IsActive && id > 0 && id <= commands.Count) {
                // The whole dictionary, id and state included, is passed on unchanged.
                commands[id - 1].Execute(param);
            }
        }
    }
}
