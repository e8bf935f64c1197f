/*
 * Lets observers follow an object's integer state; StateChanged passes both the object and its new
 * state.
 */
namespace Assets.Scripts.Core
{
    public delegate void StateChangedHandler(ITrackable target, int newState);

    /// <summary>
    /// Trackable interafce
    /// </summary>
    public interface ITrackable
    {
        #region Events

        event StateChangedHandler StateChanged;

        #endregion

        #region Properties

        int State { get; }

        #endregion
    };
}
