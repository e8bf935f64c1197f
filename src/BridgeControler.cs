/*
 * Drives a drawbridge of one or two ramps whose tiled sprites, edge transforms and edge colliders
 * are tweened together between closed and opened. Start finds the child transforms by name,
 * collapses the right ramp for a one-sided bridge, and snaps to StartingState. Execute toggles to
 * the other state with sounds. SaveState and LoadState keep the state across checkpoints, and
 * loading restores it instantly after stopping the moving sound and all tweens.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Fentenix.Core;


public class BridgeControler : TrackableBehaviour, ICommand
{
    public enum BridgeStates
    {
        Closed,
        Opened
    }
	
	protected static readonly Fentenix.Easing.Ease easeOut = Fentenix.Easing.Quad.easeOut;
	protected static readonly Fentenix.Easing.Ease easeInOut = Fentenix.Easing.Quad.easeInOut;
	
    [Range(0,5)]public float Duration = 2;
    public BridgeStates StartingState;
    public bool IsOneSided;
	public string MovingSound = "PortaPedra", StopSound = "Batida";

    protected PoolableReference<AudioObject> movingAO, stopAO;
	protected Transform leftBoard, leftBoardEdge, leftBoardContactPoint, leftBoardTiled;
	protected Transform rightBoard, rightBoardEdge, rightBoardContactPoint, rightBoardTiled;
	protected tk2dTiledSprite leftBoardTiledSprite, rightBoardTiledSprite ;
	protected BridgeStates currentState;
    protected bool isTweening;

    protected BridgeStates cpState;
    protected bool cpIgnore;


    void Start()
    {
        movingAO = new PoolableReference<AudioObject>();
        stopAO = new PoolableReference<AudioObject>();
		leftBoard = transform.Find("RampaEsquerda");
		leftBoardEdge = leftBoard.Find("PontePonta");
		leftBoardContactPoint = leftBoardEdge.Find("ContactPoint");
		leftBoardTiled = leftBoard.Find("PonteTiled");    
        leftBoardTiledSprite = leftBoardTiled.GetComponent<tk2dTiledSprite>();

		rightBoard = transform.Find("RampaDireita");
		rightBoardEdge = rightBoard.Find("PontePonta");
		rightBoardContactPoint = rightBoardEdge.Find("ContactPoint");
		rightBoardTiled = rightBoard.Find("PonteTiled");    
        rightBoardTiledSprite = rightBoardTiled.GetComponent<tk2dTiledSprite>();


        // A one-sided bridge hides the right ramp by zeroing its tiled width and edge offset; GoTo
        // then moves only the left ramp, which spans the whole gap.
        if(IsOneSided)
        {
            var rightBoardSprite = rightBoardEdge.Find("PonteSprite");

            rightBoardTiledSprite.dimensions = new Vector2(0, rightBoardTiledSprite.dimensions.y);
            rightBoardEdge.transform.localPosition = Vector3.zero;
            rightBoardSprite.gameObject.SetActive(false);
        }

        GoTo(StartingState, true);
    }

    protected override void SaveState()
    {
        base.SaveState();
        // When Execute asked to ignore checkpoints, StartingState is saved instead, so a reload
        // returns the bridge to it.
        cpState = cpIgnore ? StartingState : currentState;
    }
    
    protected override void LoadState()
    {
        base.LoadState();
        Stop(movingAO, -1);    
        KillAllTweens();
        GoTo(cpState, true);
    }

    protected void GoTo(BridgeStates stop, bool instant = false)
    {

        // Instant moves still go through the tweens, with zero duration.
        var duration = instant ? 0 : Duration;

		float distanceToTravel = 0;

        // Example: ramps at x 0 and 100 with both contact points at 10 give half 50, so each ramp
        // extends 40. Opened leaves the distance at 0, retracting the ramps.
        if (stop == BridgeStates.Closed)
        { 
			float distance = Mathf.Abs(rightBoard.transform.localPosition.x - leftBoard.transform.localPosition.x);
            float halfDistance = IsOneSided ? distance : distance / 2f;
			float unaffectedDistance = leftBoardContactPoint.localPosition.x;
            if (!IsOneSided)
                unaffectedDistance = (unaffectedDistance + rightBoardContactPoint.localPosition.x) / 2f;
			distanceToTravel = halfDistance - unaffectedDistance;
        }

		var ease = easeOut;
		// Reversing mid-move kills the running tweens and switches to ease-in-out for the new
		// tween.
		if(isTweening)
		{
			ease = easeInOut;
			KillAllTweens();
		}
		isTweening = true;

        if(!instant)
            Play(movingAO, MovingSound);

        var tiledSprites = new List<object>() { leftBoardTiledSprite };
        if (!IsOneSided)
            tiledSprites.Add(rightBoardTiledSprite);
        // Only this tween's onComplete sets State, swaps the sounds and clears isTweening; the
        // edge and collider tweens share its duration.
        To(tiledSprites, duration, new { dimensions = new Vector2(distanceToTravel, 30), ease = ease, onComplete = new Action<object>(p => {
            State = (int)stop;
            
            if (!instant)
            {
                Stop(movingAO, -1);
                Play(stopAO, StopSound);
            }
            isTweening = false;
        })});


        var edges = new List<object>() { leftBoardEdge };
        if (!IsOneSided)
            edges.Add(rightBoardEdge);
        To(edges, duration, new { localPosition = new Vector3(distanceToTravel, 0, 0),
            ease = ease
        });


        var colliders = new List<object>() { leftBoardEdge.collider };
        if (!IsOneSided)
            colliders.Add(rightBoardEdge.collider);
        // Centering at minus half the width makes the box reach back from the moving edge to the
        // ramp's origin.
        To(colliders, duration, new { size = new Vector3 (distanceToTravel, 19, 500),
            center = new Vector3(-distanceToTravel / 2f, -7.28f, 0),
            ease = ease
        }); 

        currentState = stop;
    }

    protected void GoToNext(bool instant = false)
    {

        // Alternates Closed (0) and Opened (1).
        var nextState = (BridgeStates)(((int)currentState + 1) % 2);
        GoTo(nextState, instant);
    }

    public void Execute(object data)
    {
        var config = data as IDictionary<string, object>;
        if (config != null)
        {
            // A missing key leaves cpIgnore false.
            cpIgnore = Convert.ToBoolean(config.GetIfContains("@ignoreCheckpoint", false));
            Debug.Log("ignore " + cpIgnore);
        }

        GoToNext();
    }
}
