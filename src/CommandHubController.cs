/*
 * Drives a row of target commands from a bitmask of activator inputs. Execute reads an id and a
 * state: id 0 switches the hub on or off, and ids 1 to NumberOfActivators set or clear one bit of
 * currentState. ExecuteCommands then takes the CommandValuesTable row indexed by that mask, or
 * DefaultCommandValues while the hub is off. It sends column i of that row as "stop" to the first
 * ICommand on Targets[i], skipping empty targets and targets without one. Checkpoints snapshot the
 * active flag and the mask.
 */
using UnityEngine;
using System.Linq;
using Fentenix.Core;
using System.Collections.Generic;
using System;
using Fentenix.Easing;
using Fentenix;
using SmoothMoves;
using Assets.Scripts.Utils;
using Assets.Scripts.Core;

public class CommandHubController : TrackableBehaviour, ICommand
{
    public bool IsActive;

    public Transform[] Targets;

    public int NumberOfActivators;

    [System.Serializable]
    public class Row
    {
        /// <summary>
        /// One value per target, matched to Targets by index.
        /// </summary>
        public int[] Columns;
    }

    [HideInInspector]
    public bool[] DefaultActivatorStates;

    [HideInInspector]
    public Row[] CommandValuesTable;

    [HideInInspector]
    public Row DefaultCommandValues;

    [HideInInspector]
    protected int currentState = 0;

    protected bool cpIsActive;
    protected int cpState;

    void Start()
    {
        for (int i = 0; i < NumberOfActivators; i++)
        {
            // Ids start at 1, so entry i sets bit i; Start only seeds the mask and sends no
            // commands.
            UpdateState(i + 1, DefaultActivatorStates[i]);
        }
    }
    void Update()
    {
    }

    protected override void SaveState()
    {
        base.SaveState();
        cpIsActive = IsActive;
        cpState = currentState;
    }

    protected override void LoadState()
    {
        base.LoadState();
        IsActive = cpIsActive;
        currentState = cpState;
    }
    protected void ExecuteHub(int id, bool state, bool instant = false)
    {
        UpdateState(id, state);
        ExecuteCommands(instant);
    }

    protected void UpdateState(int id, bool state)
    {
        if (id == 0)
        {
            IsActive = state;
        }
        else if (id > 0 && id <= NumberOfActivators)
        {
            if (state)
            {
                // Id n maps to bit n-1: with activators 1 and 3 on, currentState is 0b101 = 5.
                currentState |= (1 << (id - 1));
            }
            else
            {
                currentState &= ~(1 << (id - 1));
            }
        }
        this.State = currentState;
    }

    protected void ExecuteCommands(bool instant = false)
    {
        Row commands;
        if (!IsActive)
        {
            commands = DefaultCommandValues;
        }
        else
        {
            // The table is indexed by the raw mask, so it needs a row for every mask that can
            // occur.
            commands = CommandValuesTable[currentState];
        }

        for (int i = 0; i < Targets.Length; i++)
        {
            Transform target = Targets[i];
            if (target == null)
            {
                continue;
            }
            
            ICommand command = target.GetComponents<MonoBehaviour>().FirstOrDefault(b => b is ICommand) as ICommand;
            if (command == null) continue;
            command.Execute(new Dictionary<string, object>
                        {
                            {"stop", commands.Columns[i]},
                            {"instant", instant},
                            {"hub", true}
                        });
        }
    }

	public void Execute (object param) {
        IDictionary<string, object> config = param as IDictionary<string, object>;
        if (config != null)
        {
            // A missing id gives -1, which changes no bit, yet the current row is still sent
            // again.
            int id = (int)config.GetIfContains("id", -1);
            bool state = (bool)config.GetIfContains("state", true);
            ExecuteHub(id, state);
        }
	}
}
