using System.Reflection;
using UnityEngine;

// Starts a test on a fresh engine and fresh game registries: Managers and TweenNano keep static state.
internal static class Fresh
{
    public static void Start(float gravity = -9.81f)
    {
        EngineHost.Reset();
        Physics.gravity = new Vector3(0, gravity, 0);
        foreach (var (t, f) in new[] { (typeof(Managers), "managers"), (typeof(Managers), "isInitialized"), (typeof(Fentenix.TweenNano), "_first"), (typeof(Fentenix.TweenNano), "_last"), (typeof(Fentenix.TweenNano), "_isInitialized") })
            t.GetField(f, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, f.Contains("nit") ? false : null);
    }
}
