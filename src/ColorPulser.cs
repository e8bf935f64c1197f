/*
 * Each frame blends the sprite between its starting color and PulseColor along a sine wave. The
 * wave runs Speed full cycles per second from a random or zero phase.
 */
using System;
using UnityEngine;

public class ColorPulser : EffectBehaviour
{
    const float TwoPI = 2 * Mathf.PI;
    public Color PulseColor = Color.white;
    [Range(0f, 5f)]
    public float Speed;
    public bool UseRandomSeed = true;
    protected tk2dBaseSprite Sprite;
    protected Color BaseColor;
    protected float Seed;

    void Start()
    {
        Sprite = GetComponent<tk2dBaseSprite>();
        BaseColor = Sprite.color;

        if (UseRandomSeed)
        {
            Seed = UnityEngine.Random.value * TwoPI;
        }
    }

    void Update()
    {
        if (!IsActive || Sprite == null)
        {
            return;
        }
        // t runs from 0 to 1. With Speed 1 and Seed 0 it is 1 (pure base color) at 0.25 s and 0
        // (pure PulseColor) at 0.75 s.
        float t = Mathf.Sin(Time.time * TwoPI * Speed + Seed) * 0.5f + 0.5f;
        Sprite.color = (t) * BaseColor + (1 - t) * PulseColor;
    }
}
