/*
 * Makes sprites flash at random intervals by cycling three states. Waiting holds the base colors
 * for a random time, Playing paints every sprite FlashColor for a short random time, and Fading
 * flickers each sprite between the two colors with falling odds before handing back to Waiting.
 * Each state decides in its own Update when to move on and calls SetState, which deactivates the
 * old state and activates the new one with the same Time.time. Update is skipped while the effect
 * is inactive, so any deadline already passed fires on the first active frame.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;

public class RandomFlash : EffectBehaviour
{
    const float TwoPI = 2 * Mathf.PI;
    public GameObject[] Targets;
    public float BaseFlashDuration = 0.2f;
    public float FlashDurationDeviation = 0.1f;
    public float BaseWaitDuration = 2f;
    public float WaitDurationDeviation = 1f;
    public float FadeDuration = 0.5f;
    public Color FlashColor = Color.white;

    protected IState Waiting;
    protected IState Fading;
    protected IState Playing;
    protected tk2dBaseSprite[] Sprites;
    protected Color[] BaseColors;
    protected IState CurrentState;

    void Start()
    {
        // With no Targets, the sprite on this object is used. Otherwise there is one slot per
        // target; a target without a sprite leaves a null slot, which every state skips, and a
        // default base color.
        int baseLen = Targets.Length;

        if (baseLen == 0) {
            Sprites = new[] {GetComponent<tk2dBaseSprite>()};
            BaseColors = new[] {Sprites[0].color};
        }
        else {
            Sprites = new tk2dBaseSprite[baseLen];
            BaseColors = new Color[baseLen];
            for (int i = 0; i < baseLen; ++i) {
                GameObject target = Targets[i];
                tk2dBaseSprite sprite = Sprites[i] = target.GetComponent<tk2dBaseSprite>();
                if (sprite != null) {
                    BaseColors[i] = sprite.color;
                }
            }
        }

        // States are built after Sprites and BaseColors because Waiting's Activate reads them at
        // once.
        Waiting = new WaitinigState(this);
        Fading = new FadingState(this);
        Playing = new PlayingState(this);

        SetState(Waiting);
    }

    void Update()
    {
        if (!IsActive) {
            return;
        }
        CurrentState.Update(Time.time);
    }

    /// <summary>
    /// The time is passed boxed, and the states cast it back with (float), so any other boxed type
    /// would fail to unbox.
    /// </summary>
    public void SetState(IState state) {
        float time = Time.time;
        if (CurrentState != null) {
            CurrentState.Deactivate(time);
        }
        CurrentState = state;
        CurrentState.Activate(time);
    }

    #region States

    private class WaitinigState : IState
    {
        private readonly RandomFlash _randomFlash;
        private float _playTime;

        public WaitinigState(RandomFlash randomFlash) { _randomFlash = randomFlash; }

        public void Activate(object param)
        {
            float time = (float)param;
            // With the defaults, 2 s plus a deviation between -1 and 1 gives a wait of 1 to 3 s
            // from activation.
            float deviation = UnityEngine.Random.Range(-_randomFlash.WaitDurationDeviation, _randomFlash.WaitDurationDeviation);
            _playTime = time + _randomFlash.BaseWaitDuration + deviation;

            for (int i = 0, len = _randomFlash.Sprites.Length; i < len; ++i) {
                tk2dBaseSprite sprite = _randomFlash.Sprites[i];
                if (sprite == null) {
                    continue;
                }
                // Restoring the base colors here undoes whatever color the fade left on each
                // sprite.
                sprite.color = _randomFlash.BaseColors[i];
            }
        }

        public void Deactivate(object param) { }

        public void Update(object param)
        {
            float time = (float)param;
            if (_playTime <= time) {
                _randomFlash.SetState(_randomFlash.Playing);
            }
        }
    }

    private class PlayingState : IState
    {
        private readonly RandomFlash _randomFlash;
        private float _fadeTime;

        public PlayingState(RandomFlash randomFlash) { _randomFlash = randomFlash; }

        public void Activate(object param)
        {
            float time = (float)param;
            // With the defaults, the flash lasts 0.1 to 0.3 s.
            float deviation = UnityEngine.Random.Range(-_randomFlash.FlashDurationDeviation, _randomFlash.FlashDurationDeviation);
            _fadeTime = time + _randomFlash.BaseFlashDuration + deviation;

            for (int i = 0, len = _randomFlash.Sprites.Length; i < len; ++i) {
                tk2dBaseSprite sprite = _randomFlash.Sprites[i];
                if (sprite == null) {
                    continue;
                }
                sprite.color = _randomFlash.FlashColor;
            }
        }

        public void Deactivate(object param) { }

        public void Update(object param)
        {
            float time = (float)param;
            if (_fadeTime <= time) {
                _randomFlash.SetState(_randomFlash.Fading);
            }
        }
    }

    private class FadingState : IState
    {
        private readonly RandomFlash _randomFlash;
        private float _waitTime;
        private float _initialTime;
        public FadingState(RandomFlash randomFlash) { _randomFlash = randomFlash; }

        public void Activate(object param)
        {
            _initialTime = (float)param;
            _waitTime = _initialTime + _randomFlash.FadeDuration;
        }

        public void Deactivate(object param) { }

        public void Update(object param)
        {
            float time = (float)param;
            // func grows linearly from 1 at the start of the fade to 3.5 at its end.
            float func = (time - _initialTime) * 2.5f / _randomFlash.FadeDuration + 1f;
            // val is 1 - 1/func², and a sprite shows FlashColor when a random value exceeds it,
            // which happens with chance 1/func². That chance is 1 at the start, about 0.20 at half
            // time (func 2.25) and about 0.08 at the end.
            float val = 1f + 1f / (-func * func);
            for (int i = 0, len = _randomFlash.Sprites.Length; i < len; ++i) {
                tk2dBaseSprite sprite = _randomFlash.Sprites[i];
                if (sprite == null) {
                    continue;
                }
                sprite.color = UnityEngine.Random.value > val ? _randomFlash.FlashColor : _randomFlash.BaseColors[i];
            }
            // Sprites keep whatever color this last frame drew until Waiting's Activate resets
            // them.
            if (_waitTime <= time) {
                _randomFlash.SetState(_randomFlash.Waiting);
            }
        }
    }

    #endregion
}
