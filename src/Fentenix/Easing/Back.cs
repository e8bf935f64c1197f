/*
 * Shared instances of the three back eases with the default overshoot.
 */
namespace Fentenix.Easing
{
    public sealed class Back
    {
        public static BackOut easeOut = new BackOut();
        public static BackIn easeIn = new BackIn();
        public static BackInOut easeInOut = new BackInOut();
    }
}
