/*
 * Component with an integer State that is saved when a checkpoint is set and restored when one is
 * loaded, through handlers registered on the CheckpointManager in Awake.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using UnityEngine;

public class TrackableBehaviour : MiniIniMoBehaviour, ITrackable
{
    private int _state;
    private int _cpState;

    public event StateChangedHandler StateChanged;
    public event StateChangedHandler StateLoaded;

    protected void OnStateChanged()
    {
        if (StateChanged != null)
            StateChanged(this, State);
    }

    protected void OnStateLoaded()
    {
        if (StateLoaded != null)
            StateLoaded(this, State);
    }

    public int State
    {
        get { return _state; }
        // Assigning the same value is ignored, so StateChanged fires only on a real change.
        protected set
        {
            if (_state == value)
            {
                return;
            }
            _state = value;
            OnStateChanged();
        }
    }

    /// <summary>
    /// Subclasses overriding Awake must call base, or the object never saves or restores at
    /// checkpoints.
    /// </summary>
    protected virtual void Awake()
    {
        CheckpointManager manager = Managers.Get<CheckpointManager>();
        manager.CheckpointSet += SaveState;
        manager.CheckpointLoaded += LoadState;
    }

    protected virtual void SaveState()
    {
        _cpState = _state;
    }

    protected virtual void LoadState()
    {
        // Writes the field rather than the property, so StateChanged does not fire. StateLoaded
        // fires instead, even when the value is unchanged.
        this._state = _cpState;
        OnStateLoaded();
    }
}
