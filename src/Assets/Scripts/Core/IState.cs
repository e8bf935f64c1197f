/*
 * A state takes an untyped argument when it is activated, on each update and when it is
 * deactivated.
 */
namespace Assets.Scripts.Core
{
    /// <summary>
    /// State interface
    /// </summary>
    public interface IState
    {
        #region Methods

        /// <summary>
        /// Activate method
        /// </summary>
        void Activate(object param);

        void Update(object param);

        /// <summary>
        /// Deavtivate method
        /// </summary>
        void Deactivate(object param); 

        #endregion
    }
}
