/*
 * Oscillates local position, rotation and scale around the values captured at Start. Each channel
 * has its own wave shape, per-axis speed in cycles per second and per-axis amplitude. A channel
 * runs only if both its amplitude and its speed vectors were non-zero at Start. All channels and
 * axes share one random phase Seed. offsetTime subtracts the time spent deactivated, so a resumed
 * pulse continues where it stopped.
 */
using System;
using UnityEngine;

public class TransformPulser : EffectBehaviour
{
    const float TwoPI = 2 * Mathf.PI;

    public bool SymmetricPosition;
    public Functions PositionFunction;
    [Compact]
    public Vector3 PositionSpeed;
    [Compact]
    public Vector3 PulsePosition;
    public Functions RotationFunction;
    [Compact]
    public Vector3 RotationSpeed;
    [Compact]
    public Vector3 PulseRotation;
    public bool SymmetricRotation = true;
    public bool SymmetricScale;
    public Functions ScaleFunction;
    [Compact]
    public Vector3 ScaleSpeed;
    [Compact]
    public Vector3 PulseScale;
    public bool UseRandomSeed = true;

    protected Vector3 BasePosition;
    protected Vector3 BaseRotation;
    protected Vector3 BaseScale;
    protected Vector3 PositionTick;
    protected Vector3 RotationTick;
    protected Vector3 ScaleTick;
    protected bool UsePosition;
    protected bool UseRotation;
    protected bool UseScale;
    protected float Seed;
    protected float deactivatedTime;
    protected float offsetTime;

    void Start()
    {
        BasePosition = transform.localPosition;
        BaseRotation = transform.localEulerAngles;
        BaseScale = transform.localScale;

        if (UseRandomSeed) {
            Seed = UnityEngine.Random.value * TwoPI;
        }

        // Checked once, so changing an amplitude or speed away from zero at runtime does not
        // enable a channel.
        if (PulsePosition != Vector3.zero && PositionSpeed != Vector3.zero) {
            UsePosition = true;
        }
        if (PulseRotation != Vector3.zero && RotationSpeed != Vector3.zero) {
            UseRotation = true;
        }
        if (PulseScale != Vector3.zero && ScaleSpeed != Vector3.zero) {
            UseScale = true;
        }
    }

    /// <summary>
    /// Adds the length of the pause. Deactivated at 10 s and activated at 14 s, offsetTime grows by
    /// 4 and t resumes from 10 s. Since deactivatedTime starts at 0, an activation with no prior
    /// deactivation adds the full Time.time.
    /// </summary>
    protected override void OnActivateEffect()
    {
        offsetTime += Time.time - deactivatedTime;
    }

    protected override void OnDeactivateEffect()
    {
        this.deactivatedTime = Time.time;
    }

    void Update()
    {
        if (!IsActive) {
            return;
        }
        // t is in radians, so a speed of 1 on an axis gives one full cycle per second.
        float t = (Time.time - offsetTime) * TwoPI;
        if (UsePosition) {
            // Symmetric keeps the wave's own range, -1 to 1 for Sin. Otherwise w*0.5+0.5 maps Sin
            // into 0 to 1 and NegSin into 0 to 0.5, keeping the offset on one side of the base.
            float scale = SymmetricPosition ? 1 : .5f;
            float offset = SymmetricPosition ? 0 : .5f;
            PositionTick.x = Func(t * PositionSpeed.x + Seed, PositionFunction) * scale + offset;
            PositionTick.y = Func(t * PositionSpeed.y + Seed, PositionFunction) * scale + offset;
            PositionTick.z = Func(t * PositionSpeed.z + Seed, PositionFunction) * scale + offset;
            // Vector3.Scale multiplies per axis. A PulsePosition.y of 2 with an asymmetric Sin
            // moves y between the base and base+2.
            transform.localPosition = BasePosition + Vector3.Scale(PulsePosition, PositionTick);
        }
        if (UseRotation) {
            float scale = SymmetricRotation ? 1 : .5f;
            float offset = SymmetricRotation ? 0 : .5f;
            RotationTick.x = Func(t * RotationSpeed.x + Seed, RotationFunction) * scale + offset;
            RotationTick.y = Func(t * RotationSpeed.y + Seed, RotationFunction) * scale + offset;
            RotationTick.z = Func(t * RotationSpeed.z + Seed, RotationFunction) * scale + offset;
            transform.localEulerAngles = BaseRotation + Vector3.Scale(PulseRotation, RotationTick);
        }
        if (UseScale) {
            float scale = SymmetricScale ? 1 : .5f;
            float offset = SymmetricScale ? 0 : .5f;
            ScaleTick.x = Func(t * ScaleSpeed.x + Seed, ScaleFunction) * scale + offset;
            ScaleTick.y = Func(t * ScaleSpeed.y + Seed, ScaleFunction) * scale + offset;
            ScaleTick.z = Func(t * ScaleSpeed.z + Seed, ScaleFunction) * scale + offset;
            // A symmetric wave can subtract up to PulseScale from the base scale, so amplitudes
            // above the base can flip or collapse the scale.
            transform.localScale = BaseScale + Vector3.Scale(PulseScale, ScaleTick);
        }
    }

    private float Func(float val, Functions func)
    {
        switch (func) {
        case Functions.Sin:
            return Mathf.Sin(val);
        case Functions.PosSin:
            return Mathf.Abs(Mathf.Sin(val));
        case Functions.NegSin:
            return -Mathf.Abs(Mathf.Sin(val));
        case Functions.Pulse:
            // Returns -sin when cos is positive and sin otherwise. The result falls from 1 to -1
            // over each half cycle, then jumps back: just below π/2 it is near -1, and just above
            // it near 1.
            return -Mathf.Sin(val) * Mathf.Sign(Mathf.Cos(val));
        default:
            // Any other enum value gives 0, leaving that channel at its base.
            return 0;
        }
    }

    public enum Functions
    {
        Sin,
        PosSin,
        NegSin,
        Pulse,
    }
}
