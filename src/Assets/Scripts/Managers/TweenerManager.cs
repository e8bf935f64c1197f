/*
 * Owns two tween clocks, one on Unity time and one on tk2dUITime, and advances both each frame.
 * The Unity clock becomes the default for tweens.
 */
using Fentenix;
using Fentenix.Core;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class TweenerManager : IManager
    {
        private UnityTicker ticker;
        private tk2dTicker tk2dTicker;
        
        public Ticker UnityTicker { get { return ticker; } }
        public Ticker Tk2dTicker { get { return tk2dTicker; } }
        
        public void FixedUpdate()
        {
            ticker.Update();
            tk2dTicker.Update();
        }

        public void Init()
        {
            ticker = new UnityTicker();
            tk2dTicker = new tk2dTicker();

            // TweenerControler also sets this static, so whichever initializes last decides the
            // default.
            Fentenix.TweenNano.defaultTicker = ticker;
        }

        public void ApplicationPause()
        {
            
        }

        public void ApplicationQuit()
        {
            
        }
    }
}
