/*
 * Ticker clocked by Unity's Time.time. Ticks counts seconds since Setup, and ticks fire only when
 * its owner calls Update.
 */
using UnityEngine;

namespace Fentenix.Core
{
    public class UnityTicker : Ticker
    {
        public UnityTicker() { }

        public override double Ticks
        {
            get { return UnityEngine.Time.time - initialTicks; }
        }


        protected override void Setup()
        {
            initialTicks = UnityEngine.Time.time;
        }

        public void Update()
        {
            OnTick();
        }
    }
}
