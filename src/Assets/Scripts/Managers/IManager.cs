/*
 * A manager is initialized, stepped on fixed updates and told about application pause and quit.
 */
namespace Assets.Scripts.Managers
{
    public interface IManager
    {
        void Init();
        void FixedUpdate();

        void ApplicationPause();
        void ApplicationQuit();
    }
}
