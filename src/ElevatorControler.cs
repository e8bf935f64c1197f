/*
 * Moves an elevator platform between an ordered list of stops, stretching its chain sprites and
 * animating its pulleys while it travels. Start builds the list with the Min child first, the
 * custom stops in between and the Max child last, then snaps to the starting stop. Execute goes to
 * a given stop index, or to the last or first stop for a true or false state, or else to the next
 * stop in a cycle. A new move during a running one kills the old tweens, plays the interrupt sound
 * and switches ease. SaveState and LoadState keep and restore the stop index.
 */
using System;
using Fentenix;
using UnityEngine;
using Fentenix.Easing;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Fentenix.Core;
using Assets.Scripts.Utils;
using Assets.Scripts.Core;
using Assets.Scripts.Model.Data;

public class ElevatorControler : TrackableBehaviour, ICommand
{
    protected class ElevatorStop
    {
        public int order;
        public Vector3 position;
    }

    public enum ElevatorStops
    {
        Upper = 0,
        Lower,
        Custom
    };

    public ElevatorStops StartingStop;
    public Transform[] CustomStops;
    public int CustomStartingStop;

    [RangeAttribute(0f, 5f)]
    public float Duration = 2f;
    public string MovingSound = "Corrente";
    public string StopSound = "Batida";
    public string InterruptSound = "Batida";

    protected static readonly Ease easeOut = new CustomBounceOut(0.7, 0.85, 1d, 0.1, 0.026, 0d);
    protected static readonly Ease easeInOut = new CustomBounceInOut(0d, 0.15, 0.3, 0d, 0.026, 0.1);

    protected PoolableReference<AudioObject> movingAO;
    protected PoolableReference<AudioObject> stopAO;

    protected Transform elevatorBase;
    protected Transform upperStop;
    protected Transform lowerStop;
    protected tk2dTiledSprite[] chainSprites;
    protected tk2dSpriteAnimator[] roldanaAnimators;

    protected int CurrentStopIndex;
    protected Transform[] stops;

    protected bool isTweening;

    protected int cpStopIndex;
    protected bool cpIgnore;
    protected int startingStopIndex;
    
    void Start()
    {
        elevatorBase = transform.FindChild("Base");
        upperStop = transform.FindChild("Min");
        lowerStop = transform.FindChild("Max");
        var chainTransforms = transform.FindChildren(new Regex(@"Corrente.*"));
        var roldanaTransforms = transform.FindChildren(new Regex(@"^Roldana$"));
        chainSprites = chainTransforms.Select(chain => chain.gameObject.GetComponent<tk2dTiledSprite>()).ToArray();
        roldanaAnimators = roldanaTransforms.Select(roldana => roldana.gameObject.GetComponent<tk2dSpriteAnimator>()).ToArray();
        // With two custom stops the array holds 4 entries: Min at 0, the custom stops at 1 and 2,
        // and Max at 3.
        stops = new Transform[CustomStops.Length + 2];
        this.movingAO = new PoolableReference<AudioObject>();
        this.stopAO = new PoolableReference<AudioObject>();
        stops[0] = upperStop;
        stops[stops.Length - 1] = lowerStop;

        for(int i = 0, l = CustomStops.Length; i < l; ++i)
        {
            stops[i+1] = CustomStops[i];
        }
        if(StartingStop == ElevatorStops.Upper) {
            this.startingStopIndex = 0;
        } else if(StartingStop == ElevatorStops.Lower) {
            this.startingStopIndex = stops.Length - 1;
        } else {
            // Custom stops start after index 0, so CustomStartingStop 1 gives index 2; it must
            // stay below CustomStops.Length.
            this.startingStopIndex = CustomStartingStop + 1;
        }
        // instant lets this run even though CurrentStopIndex already defaults to 0, so an upper
        // start also snaps.
        GoTo(startingStopIndex, true);
    }

    protected override void LoadState()
    {
        base.LoadState();
        
        this.Stop(movingAO);
        KillAllTweens();
        // Cleared here because only the chain-sprite callbacks clear it, and the tweens they
        // belong to were just killed.
        isTweening = false;
        GoTo(cpStopIndex, true);
    }

    protected override void SaveState()
    {
        base.SaveState();
        cpStopIndex = cpIgnore ? this.startingStopIndex : this.CurrentStopIndex;
    }
    
    protected void GoTo(int stopIndex, bool instant = false, Transform[] customGears = null, ParticleSystem[] customMovementParticles = null)
    {
        // Instant calls always proceed, so Start and LoadState snap even to the current stop.
        if(!instant && stopIndex == CurrentStopIndex)
        {
            return;
        }
        double duration = instant ? 0 : Duration;
        Vector3 stopPosition = stops[stopIndex].position;
        Vector2[] targetDisplacements = chainSprites.Select(sprite =>
        {
            // Each chain's length is its height above the target stop: a chain at y 5 with a stop
            // at y 2 gets 3, keeping its width.
            float displacement = sprite.transform.position.y - stopPosition.y;
            return new Vector2(sprite.dimensions.x, Mathf.Clamp(displacement, 0f, displacement));
        }).ToArray();

        Ease ease = easeOut;

        if(isTweening)
        {
            Play(movingAO, InterruptSound, elevatorBase);
            ease = easeInOut;
            KillAllTweens();
        }

        isTweening = true;

        To(elevatorBase, duration, new eg<Vector3, Ease>(stopPosition, ease), null);
        if(!instant)
        {
            // Lower indices lie toward Min, so a move from index 2 to 0 plays "Sobe" and any move
            // to a higher index plays "Desce".
            string animationName = stopIndex < this.CurrentStopIndex ? "Sobe" : "Desce";
            foreach(tk2dSpriteAnimator roldana in roldanaAnimators)
            {
                roldana.Play(animationName);
            }
            Play(movingAO, MovingSound);
            // DelayedCall gets 0.7 × duration, which is 1.4 for the default Duration of 2. Its
            // callback stops the chain sound and plays the stop sound at the base.
            DelayedCall(0.7 * duration, p =>
            {
                        this.Stop(movingAO);
                        Play(stopAO, StopSound, elevatorBase);
            });
        }

        To(this, duration, new ef<Action<object>, Action<object>>(p =>
        {
            if(customMovementParticles != null)
            {
                foreach(ParticleSystem movementParticle in customMovementParticles)
                {
                    movementParticle.Play();
                    movementParticle.enableEmission = true;
                }
            }
        }, p =>
        {
            // The second lambda sets State to the reached index, stops the pulleys and stops the
            // extra particles.
            this.State = stopIndex;
            foreach(tk2dSpriteAnimator roldana in roldanaAnimators)
            {
                roldana.Stop();
            }
            if(customMovementParticles != null)
            {
                foreach(ParticleSystem movementParticle in customMovementParticles)
                {
                    movementParticle.Stop();
                    movementParticle.enableEmission = false;
                }
            }
        }), null);
        for(int i = 0, l = targetDisplacements.Length; i < l; ++i)
        {
            cx<Vector2, Ease, Action<object>> symbols = new cx<Vector2, Ease, Action<object>>(targetDisplacements[i], ease, p =>
            {
                // This is the only place isTweening is cleared after a move; with several chains,
                // each callback clears it.
                this.isTweening = false;
            });
            To(chainSprites[i], duration, symbols, null);   
        }
        if(customGears != null)
        {
            TweenUtils.StartGearTweens(customGears, activeTweens, duration, ease);
        }
        // Set before the move finishes, so GoToNext and the early return already count from the
        // target.
        this.CurrentStopIndex = stopIndex;
    }
    
    protected void GoToNext(bool instant = false, Transform[] customGears = null, ParticleSystem[] customMovementParticles = null)
    {
        // Wraps after the last stop: with 4 stops, index 3 goes back to 0.
        int next = (this.CurrentStopIndex + 1) % stops.Length;
        GoTo(next, instant, customGears, customMovementParticles);
    }

    public void Execute(object data)
    {
        var config = data as IDictionary<string, object>;
        Transform[] gears = null;
        ParticleSystem[] particles = null;
        int stop = -1;
        bool? state = null;
        if(data != null)
        {
            cpIgnore = Convert.ToBoolean(config.GetIfContains("@ignoreCheckpoint", false));
            gears = config.GetIfContains("Gears", null) as Transform[];
            particles = config.GetIfContains("Particles", null) as ParticleSystem[];
            // This is the key CommandHubController fills from its table, so a hub row entry acts
            // as a stop index here.
            stop = (int)config.GetIfContains("stop", -1);
            if(config.ContainsKey("state"))
            {
                state = (bool)config["state"];
            }
        }
        if(stop == -1 && state == null)
        {
            this.GoToNext(false, gears, particles);
        } else {
            // An explicit stop wins over state; state true picks the last stop (Max) and false
            // picks the first (Min).
            int stopIndex = stop == -1 ? (state.Value ? (stops.Length - 1) : 0) : stop;
            this.GoTo(stopIndex, false, gears, particles);
        }
    }
}
