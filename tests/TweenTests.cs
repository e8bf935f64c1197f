/*
 * Checks TweenNano's tweens on Transform members, stepped frame by frame through EngineHost in a
 * scene prepared by Scene: eased values partway through, from-tweens, delayed calls, killing one
 * tween or all tweens of a target, and settings naming a member the target lacks. Expected values
 * are the ease curve at the elapsed fraction times the distance.
 */
using System;
using System.IO;
using Assets.Scripts.Managers;
using Fentenix;
using Fentenix.Easing;
using UnityEngine;
using Xunit;

public class TweenTests
{
    // A fresh scene whose Managers object drives TweenerManager's UnityTicker every frame, with no
    // tween left from an earlier test.
    private static Transform Scene(string name = "t")
    {
        Fresh.Start();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "tweentests.prefs");
        new GameObject("Managers").AddComponent<Managers>();
        // The result is discarded; the call is made so the TweenerManager is in place before any
        // tween starts.
        Managers.Get<TweenerManager>();
        return new GameObject(name).transform;
    }

    [Fact]
    public void ToMovesAMemberWithItsEaseAndCallsOnUpdateAndOnComplete()
    {
        var t = Scene();
        int updates = 0;
        object completed = null;
        TweenNano.to(t, 1, new
        {
            localPosition = new Vector3(10, 0, 0),
            ease = Quad.easeIn,
            onUpdate = new Action<object>(p => updates++),
            onComplete = new Action<object>(p => completed = p),
            onCompleteParams = "done"
        });
        EngineHost.Run(0.5f, 0.1f);
        // Quad.easeIn at half time gives 0.5 squared, 0.25 of the 10 units, so 2.5.
        Assert.Equal(2.5f, t.localPosition.x, 2);
        Assert.Null(completed);
        EngineHost.Run(0.6f, 0.1f);
        Assert.Equal(new Vector3(10, 0, 0), t.localPosition);
        Assert.Equal("done", completed);
        // The second run passes the one-second end; onUpdate ran once per frame up to it, 10
        // times, and onComplete received the onCompleteParams value.
        Assert.Equal(10, updates);
    }

    [Fact]
    public void ASettingsDictionaryServesTwoTweensAndBackInOutOvershootsBothEnds()
    {
        var a = Scene("a");
        var b = new GameObject("b").transform;
        var settings = new System.Collections.Generic.Dictionary<string, object> { ["localPosition"] = new Vector3(10, 0, 0), ["ease"] = Back.easeInOut };
        TweenNano.to(a, 1, settings);
        TweenNano.to(b, 1, settings);
        EngineHost.Run(0.1f, 0.1f);
        // Both tweens built from the one dictionary move alike; Back.easeInOut at 0.1 of the time
        // gives -0.0375 of the distance, so both sit at -0.375.
        Assert.Equal((-0.375f, -0.375f), (MathF.Round(a.localPosition.x, 3), MathF.Round(b.localPosition.x, 3)));
        EngineHost.Run(0.8f, 0.1f);
        // At 0.9 of the time the same curve gives 1.0375, so 10.375, overshooting the end.
        Assert.Equal(10.375f, b.localPosition.x, 3);
    }

    [Fact]
    public void FromStartsAtTheGivenValueAndRunsBackToTheCurrentOne()
    {
        var t = Scene();
        t.position = new Vector3(0, 5, 0);
        TweenNano.from(t, 1, new { position = new Vector3(0, 50, 0), ease = Linear.ease });
        // from jumps to 50 at once and runs linearly back to 5: at half time 50 - 0.5 × 45 = 27.5.
        Assert.Equal(50f, t.position.y, 3);
        EngineHost.Run(0.5f, 0.1f);
        Assert.Equal(27.5f, t.position.y, 2);
        EngineHost.Run(0.6f, 0.1f);
        Assert.Equal(5f, t.position.y, 3);
    }

    [Fact]
    public void DelayedCallRunsOnceAfterItsDelayWithItsParam()
    {
        Scene();
        var calls = new System.Collections.Generic.List<object>();
        TweenNano.delayedCall(0.5, p => calls.Add(p), 7);
        // After 0.4 s of the 0.5 s delay nothing has run; by 0.9 s the callback has run once with
        // 7.
        EngineHost.Run(0.4f, 0.1f);
        Assert.Empty(calls);
        EngineHost.Run(0.5f, 0.1f);
        Assert.Equal(new object[] { 7 }, calls);
    }

    [Fact]
    public void AKilledTweenStopsShortOfItsEndAndNeverCompletes()
    {
        var t = Scene();
        bool completed = false;
        var tween = TweenNano.to(t, 1, new { localPosition = new Vector3(10, 0, 0), ease = Linear.ease, onComplete = new Action<object>(p => completed = true) });
        EngineHost.Run(0.5f, 0.1f);
        tween.kill();
        EngineHost.Run(0.6f, 0.1f);
        // Linear at half time leaves x at 5; after kill the remaining frames change nothing and
        // onComplete never runs.
        Assert.Equal((5f, false), (MathF.Round(t.localPosition.x, 2), completed));
    }

    [Fact]
    public void KillTweensOfOneTargetLeavesTheOthersRunning()
    {
        var a = Scene("a");
        var b = new GameObject("b").transform;
        TweenNano.to(new[] { a, b }, 1, new { localScale = new Vector3(3, 3, 3), ease = Linear.ease });
        EngineHost.Run(0.5f, 0.1f);
        TweenNano.killTweensOf(a);
        EngineHost.Run(0.6f, 0.1f);
        // Scale runs from 1 to 3 linearly, so a, stopped at half time, holds 2 while b reaches 3.
        Assert.Equal(2f, a.localScale.x, 2);
        Assert.Equal(3f, b.localScale.x, 3);
    }

    [Fact]
    public void AMemberTheTargetLacksIsSkipped()
    {
        var t = Scene();
        // Transform has no Vec3 member, so that entry is skipped and the rotation still reaches 90
        // within the 0.3 s run of a 0.2 s tween.
        TweenNano.to(t, 0.2, new { Vec3 = new Vector3(1, 1, 1), localEulerAngles = new Vector3(0, 0, 90), ease = Linear.ease });
        EngineHost.Run(0.3f, 0.1f);
        Assert.Equal(90f, t.localEulerAngles.z, 2);
    }
}
