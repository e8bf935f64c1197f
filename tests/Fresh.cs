/*
 * Resets static engine and game state by reflection so that each test starts from the same point.
 * Every listed GameObject and its components are flagged destroyed before the host's object,
 * destroy, coroutine and scene lists are emptied. Loading, level, time, input, resource, contact
 * and prefs fields then go back to start values, gravity takes the argument, and the Managers and
 * TweenNano registries are cleared.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// Starts a test on a fresh engine and fresh game registries, as a new start of the player has them: the
// engine's stand-ins, Managers and TweenNano keep static state.
internal static class Fresh
{
    const BindingFlags Static = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

    /// <summary>
    /// Looks up the plain field first, then the backing-field name an auto-property of that name
    /// uses. If neither exists, SetValue is called on null and throws.
    /// </summary>
    static void Set(Type t, string name, object value) => (t.GetField(name, Static) ?? t.GetField("<" + name + ">k__BackingField", Static)).SetValue(null, value);

    static void Clear(Type t, params string[] names)
    {
        foreach (var name in names)
        {
            var list = t.GetField(name, Static).GetValue(null);
            // Clear is looked up by name on the field's runtime type, so each named field must
            // hold an object with a parameterless Clear method.
            list.GetType().GetMethod("Clear").Invoke(list, null);
        }
    }

    public static void Start(float gravity = -9.81f)
    {
        var destroyed = typeof(Object).GetField("destroyed", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (GameObject g in (IList)typeof(EngineHost).GetField("objects", Static).GetValue(null))
        {
            // Objects are flagged before the list is emptied, so any that an earlier test still
            // references read as destroyed rather than staying live outside the host's list.
            destroyed.SetValue(g, true);
            foreach (var c in g.GetComponents<Component>()) destroyed.SetValue(c, true);
        }
        Clear(typeof(EngineHost), "objects", "destroys", "coroutines", "scenes");
        foreach (var (name, value) in new (string, object)[] { ("loading", false), ("prefabBuild", 0), ("pendingLevel", -1), ("QuitRequested", false) })
            Set(typeof(EngineHost), name, value);
        Set(typeof(Application), "loadedLevel", 0);
        Set(typeof(Application), "loadedLevelName", "");
        Time.timeScale = 1;
        foreach (var name in new[] { "deltaTime", "time", "timeSinceLevelLoad" }) Set(typeof(Time), name, 0f);
        Set(typeof(Time), "frameCount", 0);
        Clear(typeof(Input), "held", "last", "down", "up");
        Set(typeof(Input), "mousePosition", Vector3.zero);
        Clear(typeof(Resources), "builders", "loaded");
        Clear(typeof(Physics), "contacts");
        Set(typeof(PlayerPrefs), "data", null);
        Physics.gravity = new Vector3(0, gravity, 0);
        foreach (var (t, f) in new[] { (typeof(Managers), "managers"), (typeof(Managers), "isInitialized"), (typeof(Fentenix.TweenNano), "_first"), (typeof(Fentenix.TweenNano), "_last"), (typeof(Fentenix.TweenNano), "_isInitialized") })
            t.GetField(f, Static).SetValue(null, f.Contains("nit") ? false : null);
    }
}
