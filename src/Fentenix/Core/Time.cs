/*
 * Gives the current local time as DateTime ticks, converted to double.
 */
using System;

namespace Fentenix.Core
{
    public static class Time
    {
        public static double Ticks
        {
            get
            {
                return DateTime.Now.Ticks;
            }
        }
    }
}
