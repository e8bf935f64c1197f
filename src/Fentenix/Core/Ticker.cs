/*
 * Base clock source: Ticks gives the reading and OnTick raises Tick with it; the base constructor
 * calls Setup before the subclass constructor body runs.
 */
namespace Fentenix.Core
{
    public abstract class Ticker 
    {
        protected double initialTicks;

        public event TickEventHandler Tick;
        
        public abstract double Ticks
        {
            get;
        }

        protected void OnTick()
        {
            if(this.Tick != null)
            {
                this.Tick(this.Ticks);
            }
        }

        protected abstract void Setup();

        public Ticker()
        {
            this.Setup();
        }
    }
}
