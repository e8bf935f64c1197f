/*
 * A state begins, updates and ends, and tells whether it can be interrupted.
 */
namespace Assets.Scripts.Core.StateMachine
{
    public interface IState
    {
        bool IsInterruptable { get; }

        void Update();
        void Begin();
        void End();
    }
}
