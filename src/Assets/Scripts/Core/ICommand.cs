/*
 * A command does its work in Execute, which takes an untyped state argument.
 */
namespace Assets.Scripts.Core
{
    public interface ICommand
    {
        void Execute(object state);
    }
}
