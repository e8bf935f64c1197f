/*
 * Tracks whether a checkpoint has been set and raises events when one is set or loaded. The
 * manager itself stores no position, only a flag and two events.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class CheckpointManager : IManager
    {
        private bool hasSetCheckpoint;

        public event Action CheckpointSet;
        public event Action CheckpointLoaded;

        public void Init()
        {

        }

        public void FixedUpdate()
        {

        }

        public void ApplicationPause()
        {

        }

        public void ApplicationQuit()
        {

        }

        public void SetCheckpoint()
        {
            // Listeners run before the flag is set, so a LoadCheckpoint call from inside a
            // CheckpointSet handler still returns false.
            if (CheckpointSet != null)
                CheckpointSet();

            hasSetCheckpoint = true;
        }

        public bool LoadCheckpoint()
        {
            // No member here clears the flag, so once set it stays set for the life of this
            // instance.
            if (!hasSetCheckpoint)
                return false;

            if (CheckpointLoaded != null)
                CheckpointLoaded();

            return true;
        }
    }
}
