/*
 * Drives a conveyor belt. Each frame the speed eases toward a target set by direction, Invert and
 * IsActive; the tiled track sprite scrolls and a screw rotates, and a light shows green once an
 * inactive belt has nearly stopped. Execute accepts a parameter dictionary whose "Action" switches
 * direction or active state, with an optional callback fired once the speed settles. Every speed
 * change raises ForceChanged, and SaveState/LoadState checkpoint the active flag, direction and
 * speed. Setup, run at the end of Awake, mirrors child objects and colliders to the side chosen by
 * Invert.
 */
using System;
using System.Collections.Generic;
using Fentenix;
using Fentenix.Core;
using UnityEngine;
using Assets.Scripts.Core;
using Mathf = UnityEngine.Mathf;
using Time = UnityEngine.Time;

[ExecuteInEditMode()]
public class BaggageCarouselController : TrackableBehaviour, ICommand, IForceApplier {
    
    public enum CarouselDirection {
        Left = -1,
        Right = 1
    }

    public bool IsActive = true;
    public float Speed = 50;
    public float Acceleration = 0.05f;
    
    public CarouselDirection InitialDirection = CarouselDirection.Left;
    public bool Invert;
    
    public string MovingSound = "Esteira";
    public string StoppingSound = "EsteiraFadeOut";
	
	private tk2dSlicedSprite trackBaseSprite;
	private tk2dTiledSprite trackSprite;
	private tk2dSprite lightSprite;
	private Transform screw;

    private Transform fstRampCollider;
    private Transform sndRampCollider;

	private float trackSpriteWidth;
	private float trackWidth;
	private float trackHeight;
	private float trackOffset;

	private float direction;
	private float currentSpeed;
	
	private bool cpActive;
	private float cpDirection;
	private float cpCurrSpeed;
	private bool cpIgnore; 
    
    private int greenLightSpriteId;
    private int redLightSpriteId;
    
    private System.Action<object> actionCallback;
    private bool needCallback;
	
    private PoolableReference<AudioObject> movingAO;
	private PoolableReference<AudioObject> stoppingAO;

    public event Action<float> ForceChanged;

    private Transform box;
    
    /// <summary>
    /// The setter notifies ForceChanged only when the value actually changes, negating it when
    /// Invert is set.
    /// </summary>
    private float CurrentSpeed {
        get {
            return this.currentSpeed;
        }
        set {
            if (currentSpeed == value) {
                return;
            }
            currentSpeed = value;
            
            float force = currentSpeed * (this.Invert ? -1 : 1);
            if (ForceChanged != null) {
                ForceChanged(force);
            }
        }
    }

    public Vector3 TrackPosition {
        get {
            return trackBaseSprite.transform.localPosition;
        }
    }

    public float TrackWidth {
        get {
            return this.trackBaseSprite.dimensions.x;
        }
        set {
            Vector2 size = trackBaseSprite.dimensions;
            // Negative widths are clamped to zero.
            size.x = Mathf.Max(0, value);
            trackBaseSprite.dimensions = size;
        }
    }

    /// <summary>
    /// Children are found by fixed names; Setup depends on all of these references, so it must stay
    /// last.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        this.movingAO = new PoolableReference<AudioObject>();
        this.stoppingAO = new PoolableReference<AudioObject>();

        Transform trackS = this.transform.FindChild("Setas");
        this.trackSprite = trackS.GetComponent<tk2dTiledSprite>();
        // The width of one tile is the period at which the scroll offset wraps.
        this.trackSpriteWidth = this.trackSprite.CurrentSprite.untrimmedBoundsData[1].x;
        
        Transform trackB = this.transform.FindChild("Base");
        this.trackBaseSprite = trackB.GetComponent<tk2dSlicedSprite>();
        this.trackWidth = this.trackBaseSprite.dimensions.x;
        this.trackHeight = this.trackSprite.dimensions.y;
        
        this.box = this.transform.FindChild("Aparelho");
        Transform light = this.box.FindChild("Luz");
        this.lightSprite = light.GetComponent<tk2dSprite>();
        this.redLightSpriteId = lightSprite.GetSpriteIdByName("luzVermelha");
        this.greenLightSpriteId = lightSprite.GetSpriteIdByName("luzVerde");
        
        this.screw = this.transform.FindChild("Parafuso");
        this.fstRampCollider = this.transform.FindChild("ColliderSobe");
        this.sndRampCollider = this.transform.FindChild("ColliderDesce");
        Setup();
    }
    
	private void Update() {
        // An inactive belt under 3 units of speed counts as stopped: any pending callback fires
        // once, speed snaps to 0 and State becomes 0, skipping the scroll update.
        bool canStop = !IsActive && Mathf.Abs(CurrentSpeed) < 3f;
        lightSprite.SetSprite(canStop ? greenLightSpriteId : redLightSpriteId);
        if (canStop) {
            if (needCallback) {
                if (actionCallback != null) {
                    actionCallback(null);
                }
                needCallback = false;
            }
            CurrentSpeed = 0;
	        State = 0;
            return;
        }
        
		// Target velocity sign: direction (±1), flipped by Invert, or 0 when inactive.
		float dir = IsActive ? direction * (Invert ? -1 : 1) : 0;
		float error = ((dir * Speed) - CurrentSpeed);

		// Within 3 units of the target the transition counts as finished, so the pending callback
		// fires once and State takes the rounded direction (-1, 0 or 1).
		if (Mathf.Abs(error) < 3f) {
            if (needCallback) {
                if (actionCallback != null) {
                    actionCallback(null);
                }
                needCallback = false;
            }
			State = Mathf.RoundToInt(dir);
		}

		// Each frame covers the fraction Acceleration of the remaining gap, e.g. from 0 toward 50
		// with 0.05: 2.5, then 4.875; the step is per frame, not per second.
		CurrentSpeed += error * this.Acceleration;
		
		// The offset wraps modulo one tile width; C# % keeps the sign, so a negative speed yields
		// an offset between minus one tile and zero.
		trackOffset = (trackOffset + (CurrentSpeed * Time.deltaTime)) % trackSpriteWidth;
		
        screw.Rotate(0, 0, CurrentSpeed * -0.15f);
        
        // The tiled sprite's width changes with the wrapped offset, staying within one tile of the
        // track width.
        trackSprite.dimensions = new Vector2(trackWidth + trackOffset - trackSpriteWidth, this.trackHeight);
	}
    
    protected override void SaveState() {
        base.SaveState();
        this.cpActive = IsActive;
        // When the last Execute asked to ignore checkpoints, the initial direction is stored, so
        // reloading discards that switch.
        this.cpDirection = cpIgnore ? (float)this.InitialDirection : this.direction;
        this.cpCurrSpeed = CurrentSpeed;
    }

    protected override void LoadState() {
        base.LoadState();
        this.IsActive = cpActive;
        this.direction = cpDirection;
        // Assigned through the property so ForceChanged listeners learn of the restored speed.
        this.CurrentSpeed = this.cpCurrSpeed;
    }
    
    /// <summary>
    /// The box collider spans the track width minus 15.8 and is centred at half that width on the
    /// side given by Invert.
    /// </summary>
    private void Setup() {
        this.direction = (float)InitialDirection;

        int invertDir = Invert ? -1 : 1;
        screw.localPosition = PointTo(screw.localPosition, invertDir);
        trackSprite.scale = PointTo(trackSprite.scale, -invertDir);
        trackSprite.transform.localPosition = PointTo(trackSprite.transform.localPosition, invertDir);
        
        trackBaseSprite.scale = PointTo(trackBaseSprite.scale, invertDir);
        float width = trackBaseSprite.dimensions.x;
        trackSprite.dimensions = new Vector2(width, trackSprite.dimensions.y);

        BoxCollider collider = base.collider as BoxCollider;
        collider.size = new Vector3(trackBaseSprite.dimensions.x - 15.8f, collider.size.y, 600);
        collider.center = new Vector3((trackBaseSprite.dimensions.x * 0.5f - 0.2f) * invertDir, -2, 0);

        fstRampCollider.localEulerAngles = PointZTo(fstRampCollider.localEulerAngles, invertDir);
        // The second ramp takes the first ramp's already set tilt with the opposite sign, so the
        // two slope in opposite directions.
        sndRampCollider.localEulerAngles = PointZTo(fstRampCollider.localEulerAngles, -invertDir);

        fstRampCollider.localPosition = PointTo(fstRampCollider.localPosition, -invertDir);
        // Mirrors the first ramp across the track, e.g. width 400, invertDir 1, first ramp at x
        // -10 puts the second at x 410.
        float v2Dist =  trackBaseSprite.dimensions.x * invertDir - fstRampCollider.localPosition.x;
        sndRampCollider.localPosition = new Vector3(v2Dist, fstRampCollider.localPosition.y);

        box.localPosition = PointTo(box.localPosition, invertDir);
        box.localScale = PointTo(box.localScale, invertDir);
    }
    
    protected Vector3 PointTo(Vector3 v, float dir) {
        // Keeps the magnitude of x and forces its sign to dir, e.g. (-3, 1, 0) with dir 1 becomes
        // (3, 1, 0).
        return new Vector3(dir * Mathf.Abs(v.x), v.y, v.z);
    }
    
    protected Vector3 PointZTo(Vector3 v, float dir) {
        // The angle is first brought into [-180, 180], so 350 becomes -10 and ends as ±10 rather
        // than ±350.
        if (v.z > 180) {
            v.z -= 360;
        }
        
        if (v.z < -180) {
            v.z += 360;
        }
        
        return new Vector3(v.x, v.y, dir * Mathf.Abs(v.z));
    }

    /// <summary>
    /// With instant, the speed is set at once and onComplete runs immediately; otherwise the
    /// callback is stored for Update to fire when the speed settles, replacing any still pending.
    /// </summary>
    private void SetActive(bool active, bool instant = false, System.Action<object> onComplete = null) {
        IsActive = active;
        if (instant) {
            this.CurrentSpeed = IsActive ? Speed * direction : 0;
            if (onComplete != null) {
                onComplete(null);
            }
        } else {
            needCallback = true;
            actionCallback = onComplete;
        }
    }
    
    private void SetDirection(float dir, bool instant = false, System.Action<object> onComplete = null) {
        direction = dir;
        if (instant) {
            this.CurrentSpeed = Speed * direction;
            if (onComplete != null) {
                onComplete(null);
            }
        } else {
            needCallback = true;
            actionCallback = onComplete;
        }
    }
    
    /// <summary>
    /// Only an IDictionary&lt;string, object&gt; is handled; any other state, including null, does
    /// nothing.
    /// </summary>
    public void Execute(object state) {
        var parameters = state as IDictionary<string, object>;
        
        if (parameters == null) {
            return;
        }
        
        this.cpIgnore = Convert.ToBoolean(parameters.GetIfContains("@ignoreCheckpoint", false));
        var onCompleteCallback = parameters.GetIfContains("@onComplete", null) as System.Action<object>;
        // A missing "Action" falls back to a string that matches no case, so the call ends in the
        // empty Default.
        var action = parameters.GetIfContains("Action", "WTF Bro?") as string;
        ExecuteAction(action, onCompleteCallback);
    }
    
    private void ExecuteAction(string action, System.Action<object> onCompleteCallback) {
        switch (action) {
        case "SwitchDirection":
            this.SwitchDirection(onCompleteCallback);
            break;
        case "SwitchActive":
            this.SwitchActive(onCompleteCallback);
            break;
        default:
            this.Default(onCompleteCallback);
            break;
        }
    }
    
    private void SwitchDirection(System.Action<object> onComplete) {
        SetDirection(direction * -1, false, onComplete);
        AudioObject audio = movingAO.Get();
	    Play(movingAO, MovingSound);
    }
    
    private void SwitchActive(System.Action<object> onComplete) {
        SetActive(!IsActive, false, onComplete);
        AudioObject audio = movingAO.Get();
	}
    
    private void Default(System.Action<object> onComplete) {
    }

    /// <summary>
    /// Reports zero while inactive, even as the belt is still slowing, whereas ForceChanged reports
    /// every speed change.
    /// </summary>
    public float Force {
        get {
            return IsActive ? this.CurrentSpeed * (this.Invert ? -1 : 1) : 0;
        }
    }
}
