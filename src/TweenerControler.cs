/*
 * Keeps one persistent object that creates a UnityTicker, makes it the default tween clock and
 * advances it every physics step.
 */
using Fentenix.Core;
using UnityEngine;

public class TweenerControler : MonoBehaviour
{
    private static UnityTicker ticker;
    public static TweenerControler Instance { get; private set; }

    void Awake()
    {
        // Any later instance disables its own object, so only the first one's ticker is driven.
        if (Instance != null)
        {
            gameObject.SetActive(false);
            return;
        }
        Instance = this;
        ticker = new UnityTicker();
        // TweenerManager.Init assigns this same static, so whichever runs last decides the
        // default.
        Fentenix.TweenNano.defaultTicker = ticker;
        // Survives scene loads, so tweens keep ticking across levels.
        DontDestroyOnLoad(this);
    }

    void FixedUpdate()
    {
        ticker.Update();
    }
}
