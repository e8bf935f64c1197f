/*
 * Ticker whose clock is the running sum of tk2dUITime.deltaTime. It starts at zero and advances
 * only when Update is called, after which OnTick fires.
 */
using Fentenix;
using Fentenix.Core;
using UnityEngine;
using Time = UnityEngine.Time;

namespace Fentenix.Core
{
    public class tk2dTicker : Ticker
    {
        float _time = 0;
        public tk2dTicker()
        {
        }

        public override double Ticks
        {
            // Returns the accumulated total directly, so initialTicks set in Setup plays no part.
            get { return _time; }
        }


        protected override void Setup()
        {
            initialTicks = 0;
        }

        public void Update()
        {
            _time += tk2dUITime.deltaTime;
            
            OnTick();
        }
    }
}
