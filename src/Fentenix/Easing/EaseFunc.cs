/*
 * Easing signature: time, start, change and duration, followed by any extra arguments.
 */
namespace Fentenix.Easing
{
    public delegate double EaseFunc(double time, double start, double change, double duration, params double[] extra);
}
