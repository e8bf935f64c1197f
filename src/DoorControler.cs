/*
 * Moves a door between its Closed and Opened child positions, turning its gears and running dust
 * particles while it goes. Each Execute call toggles the door through GoToNext and can drive extra
 * gears and particles passed in the dictionary. GoTo sets currentState to the target at once. A
 * toggle issued mid-move therefore reverses toward the other end, after the running tweens are
 * killed. SaveState keeps the current state, or StartingState when the last command asked to
 * ignore checkpoints, and LoadState snaps the door there.
 */
using System;
using Fentenix;
using UnityEngine;
using Fentenix.Easing;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using Fentenix.Core;
using Assets.Scripts.Core;
using Assets.Scripts.Model.Data;

public class DoorControler : TrackableBehaviour, ICommand
{
    public enum DoorStates
    {
        Closed = 0,
        Opened = 1
    }

    public DoorStates StartingState;

    [RangeAttribute(0f, 5f)]
    public float Duration = 2f;
    public string MovingSound = "PortaPedra";
    public string StopSound = "Batida";

    protected PoolableReference<AudioObject> movingAO;
    protected PoolableReference<AudioObject> stopAO;
    protected Transform closed;
    protected Transform opened;
    protected Transform door;
    protected Transform[] gears;
    protected ParticleSystem[] movementParticles;
    
    protected static readonly Ease easeOut = Sine.easeIn;
    protected static readonly Ease easeInOut = Sine.easeIn;

    protected DoorStates currentState;

    protected DoorStates cpState;
    /// <summary>
    /// Set by the last Execute; while it is true, checkpoints record StartingState instead of the
    /// door's state.
    /// </summary>
    protected bool cpIgnore;
    protected bool isTweening;

    void Start()
    {
        movingAO = new PoolableReference<AudioObject>();
        stopAO = new PoolableReference<AudioObject>();

        opened = transform.FindChild("Opened");
        closed = transform.FindChild("Closed");
        door = transform.FindChild("PortaSprite");
        gears = transform.FindChildren(new System.Text.RegularExpressions.Regex(@"Engrenagem-?\d+"));
        movementParticles = transform.FindChildren(new System.Text.RegularExpressions.Regex(@"PoeiraPorta.*"))
                                     .Select(t => t.particleSystem)
                                     .ToArray();

        // currentState defaults to Closed, so a StartingState of Closed hits the early return in
        // GoTo and nothing is snapped.
        GoTo(StartingState, true);
    }

    protected override void SaveState()
    {
        base.SaveState();
        cpState = cpIgnore ? StartingState : currentState;
    }

    protected override void LoadState()
    {
        base.LoadState();
        
        this.Stop(movingAO);
        KillAllTweens();
        
        GoTo(cpState, true);
    }

    protected void GoTo(DoorStates stop, bool instant = false, Transform[] customGears = null, ParticleSystem[] customMovementParticles = null)
    {
        // A zero duration snaps the door; Start and LoadState use this.
        double duration = instant ? 0 : Duration;
        Vector3 target = stop == DoorStates.Closed ? closed.position : opened.position;
        // Asking for the current state is ignored only when no move is running; during a move the
        // same target is still restarted.
        if(stop == currentState && !isTweening)
        {
            return;
        }

        Ease ease = easeOut;

        if(isTweening)
        {
            ease = easeInOut;
            KillAllTweens();
        }

        isTweening = true;

        if(!instant)
        {
            Play(movingAO, MovingSound);
        }

        // The first lambda starts every dust particle system. The second sets State to the reached
        // state, clears isTweening, stops the particles and the moving sound, and plays the stop
        // sound.
        To(this, duration, new ef<Action<object>, Action<object>>(p =>
           {
               foreach(ParticleSystem movementParticle in movementParticles)
               {
                   movementParticle.Play();
                   movementParticle.enableEmission = true;
               }
               if(customMovementParticles != null)
               {
                   foreach(ParticleSystem movementParticle in customMovementParticles)
                   {
                       movementParticle.Play();
                       movementParticle.enableEmission = true;
                   }
               }
           },
           p =>
           {
               this.State = (int)stop;
               isTweening = false;
               foreach(ParticleSystem movementParticle in movementParticles)
               {
                   movementParticle.Stop();
                   movementParticle.enableEmission = false;
               }
               Play(stopAO, StopSound);
               Stop(movingAO);
               if(customMovementParticles != null)
               {
                   foreach(ParticleSystem movementParticle in customMovementParticles)
                   {
                       movementParticle.Stop();
                       movementParticle.enableEmission = false;
                   }
               }
           }), null);

        To(door, duration, new eg<Vector3, Ease>(target, ease), null);
        TweenUtils.StartGearTweens(gears, activeTweens, duration, ease);
        if(customGears != null)
        {
            TweenUtils.StartGearTweens(customGears, activeTweens, duration, ease);

        }
        currentState = stop;
    }

    protected void GoToNext(bool instant = false, Transform[] customGears = null, ParticleSystem[] customMovementParticles = null)
    {
        // Toggles between the two states: Closed (0) gives 1, and Opened (1) gives 0.
        int next = ((int)currentState + 1) % 2;
        GoTo((DoorStates)next, instant, customGears, customMovementParticles);
    }

    public void Execute(object data)
    {
        var config = data as IDictionary<string, object>;
        Transform[] gears = null;
        ParticleSystem[] particles = null;
        if(data != null)
        {
            // The flag stays as set until the next Execute, so it governs every later SaveState.
            cpIgnore = Convert.ToBoolean(config.GetIfContains("@ignoreCheckpoint", false));
            gears = config.GetIfContains("Gears", null) as Transform[];
            particles = config.GetIfContains("Particles", null) as ParticleSystem[];
        }
        // No "stop" or "state" entry, such as the hub's, is read here; every call toggles.
        GoToNext(false, gears, particles);
    }
}
