/*
 * Ticker driven by a thread-pool timer that calls OnTick at once and then once per second.
 */
using System;
using System.Threading;

namespace Fentenix.Core
{
    public class NetTicker : Ticker
    {
        protected Timer timer;

        public override double Ticks
        {
            // DateTime ticks are 100 ns, so multiplying by 1e-7 gives elapsed seconds.
            get { return (DateTime.Now.Ticks - initialTicks) * 1e-7; }
        }

        protected override void Setup()
        {
            initialTicks = DateTime.Now.Ticks;
            // The callback runs on a pool thread, so OnTick runs off the Unity main thread.
            timer = new Timer(s => {
                OnTick();
            }, null, 0, 1000);
        }
    }
}
