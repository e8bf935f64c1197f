/*
 * Base component that records every tween and delayed call it starts, so they can be killed all
 * together or by category name. It also plays positional sound through reusable audio references.
 * To, From and DelayedCall each add the new tween to activeTweens and, when a category is given,
 * to categorizedTweens. KillAllTweens and KillTweensOf empty both lists, and OnDestroy kills
 * everything so no tween outlives the object. A static helper turns a Weights flag set into a
 * string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Fentenix;

public class MiniIniMoBehaviour : MonoBehaviour
{
    protected readonly IList<TweenNano> activeTweens = new List<TweenNano>();
    /// <summary>
    /// A tween in a category is also in activeTweens. Category lists stay in the dictionary after
    /// being emptied, so a key's presence does not mean it still has live tweens.
    /// </summary>
    protected readonly IDictionary<string, IList<TweenNano>> categorizedTweens = new Dictionary<string, IList<TweenNano>>();
    protected void To(object target, double duration, object vars, string category = null)
    {
        TweenNano tween = TweenNano.to(target, duration, vars);
        activeTweens.Add(tween);
        if (!String.IsNullOrEmpty(category))
        {
            AddTweenToCategory(tween, category);
        }
    }

    protected void From(object target, double duration, object vars, string category = null)
    {
        TweenNano tween = TweenNano.from(target, duration, vars);
        activeTweens.Add(tween);
        if (!String.IsNullOrEmpty(category))
        {
            AddTweenToCategory(tween, category);
        }
    }

    protected void DelayedCall(double delay, Action<object> callback, object param = null, bool useFrames = false, string category = null)
    {
        TweenNano tween = TweenNano.delayedCall(delay, callback, param, useFrames);
        activeTweens.Add(tween);
        if (!String.IsNullOrEmpty(category))
        {
            AddTweenToCategory(tween, category);
        }
    }

    protected void AddTweenToCategory(TweenNano tween, string category)
    {
        if (categorizedTweens.ContainsKey(category))
            categorizedTweens[category].Add(tween);
        else
            categorizedTweens.Add(category, new List<TweenNano> { tween });
    }

    /// <summary>
    /// Shifts the position by half the camera bounds and sets z to a fixed depth, since z minus
    /// (250 + z) is always -250. With position (100, 50, 10) and bounds 800 by 600 the result is
    /// (-300, -250, -250).
    /// </summary>
    protected Vector3 GetAudioPosition()
    {
        var cam = Managers.Get<ControllerManager>().Camera;
        return transform.position - new Vector3(cam.GetCamBoundaries().width * .5f, cam.GetCamBoundaries().height * .5f, 250 + transform.position.z);
    }

    protected void Play(PoolableReference<AudioObject> audioRef, string audioID, Transform parent = null)
    {
        // An existing object is replayed rather than a new one started. Only when the reference
        // yields no object is a new sound started at GetAudioPosition, parented to parent or else
        // this transform, and stored back in the reference.
        AudioObject ao = audioRef.Get();
        if (ao == null)
        {
            ao = AudioController.Play(audioID, GetAudioPosition(), parent ?? transform);
            audioRef.Set(ao);
        }
        else
        {
            ao.Play();
        }
    }

    protected void Stop(PoolableReference<AudioObject> audioRef, float fade = -1)
    {
        AudioObject ao = audioRef.Get();
        if (ao != null)
        {
            ao.Stop(fade);
        }
    }

    protected virtual void KillAllTweens()
    {
        foreach (TweenNano tween in activeTweens)
            tween.kill();
        activeTweens.Clear();
        // Category lists are emptied but their keys are kept; every categorized tween was already
        // killed through activeTweens.
        foreach (KeyValuePair<string, IList<TweenNano>> categoryList in categorizedTweens)
            categoryList.Value.Clear();
    }

    protected virtual void KillTweensOf(string category)
    {
        if (!categorizedTweens.ContainsKey(category))
        {
            return;
        }
        foreach (TweenNano tween in categorizedTweens[category])
        {
            tween.kill();
            // Removing it from activeTweens keeps a later KillAllTweens from killing it a second
            // time.
            activeTweens.Remove(tween);
        }
        categorizedTweens[category].Clear();
    }

    /// <summary>
    /// Subclasses overriding this must call base so that their tweens die with the object.
    /// </summary>
    protected virtual void OnDestroy()
    {
        KillAllTweens();
    }

    /// <summary>
    /// Appends, in enum order and with no separator, the name of every Weights value whose bits are
    /// all set in weight. Flags A and B set give "AB", and a zero-valued member always matches.
    /// With fixFatMo, every "Fat" is stripped from the joined text.
    /// </summary>
    public static string GetWeightString(Weights weight, bool fixFatMo = false)
    {
        string targetList = string.Empty;
        foreach (Weights aux in Enum.GetValues(typeof(Weights)))
        {
            if ((weight & aux) == aux)
                targetList += aux;
        }
        if (fixFatMo)
        {
            targetList = targetList.Replace("Fat", string.Empty);
        }
        return targetList;
    }
}
