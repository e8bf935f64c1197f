/*
 * Static registry of the game's managers, keyed by type, plus a MonoBehaviour that relays Unity's
 * frame, pause and quit callbacks to each of them. Get registers everything lazily on first use,
 * so managers can be reached before any scene object calls in.
 */
using Assets.Scripts.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class Managers : MonoBehaviour
{
    public int id;

    
    private static IDictionary<Type, IManager> managers;
    private static bool isInitialized = false;
    private static Managers instance;

    #region Init
    
    void Awake()
    {
        if (managers == null)
        {
            managers = new Dictionary<Type, IManager>();
        }

        instance = this;
    }
    #endregion

    public static void RegisterManagers()
    {
        // The flag is set before any Init runs, so a manager's Init that calls Get returns
        // straight here instead of registering twice, which Dictionary.Add would reject.
        if (isInitialized)
            return;

        isInitialized = true;

        if (managers == null)
            managers = new Dictionary<Type, IManager>();

        Debug.Log("Registering managers...");

        RegisterManager<InteractionManager>();
        RegisterManager<TweenerManager>();
        RegisterManager<ControllerManager>();
        RegisterManager<LevelManager>();
        RegisterManager<CheckpointManager>();
        RegisterManager<SaveManager>();

        // All managers are created before any Init runs, so each Init may look up any other
        // registered manager.
        foreach (var kvp in managers)
            kvp.Value.Init();
    }

    private static void RegisterManager<TManager>()
        where TManager : class, IManager, new()
    {
        var type = typeof(TManager);
        var manager = new TManager();

        Debug.Log("Registering manager [" + type.FullName + "]...");
        managers.Add(type, manager);
    }

    public static TManager Get<TManager>()
        where TManager : class, IManager
    {
        RegisterManagers();
        // A type not registered above, such as PlayerManager, throws KeyNotFoundException.
        return managers[typeof(TManager)] as TManager;
    }

    void Update()
    {
        // Runs once every rendered frame, despite the name of the manager method it calls.
        foreach (var kvp in managers)
            kvp.Value.FixedUpdate();
    }

    void OnApplicationQuit()
    {
        foreach (var kvp in managers)
            kvp.Value.ApplicationQuit();
    }

    void OnApplicationPause()
    {
        foreach (var kvp in managers)
            kvp.Value.ApplicationPause();
    }
}
