/*
 * Handler signature for tick events, which pass the ticks as a double.
 */
namespace Fentenix.Core
{
    public delegate void TickEventHandler(double ticks);
}
