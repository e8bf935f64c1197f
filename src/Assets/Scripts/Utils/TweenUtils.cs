/*
 * Tweens shared by the level machinery: the gears of a door or elevator turn one full turn over a
 * move, with the move's ease, and their tweens join the caller's list so that they die with it.
 */
using System.Collections.Generic;
using Fentenix;
using Fentenix.Easing;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class TweenUtils
    {
        public static void StartGearTweens(Transform[] gears, IList<TweenNano> activeTweens, double duration, Ease ease)
        {
            foreach (Transform gear in gears)
            {
                activeTweens.Add(TweenNano.to(gear, duration, new { localEulerAngles = gear.localEulerAngles + new Vector3(0f, 0f, 360f), ease = ease }));
            }
        }
    }
}
