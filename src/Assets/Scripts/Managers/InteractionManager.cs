/*
 * Registered manager whose lifecycle methods are all empty. It holds no state and does nothing
 * when Managers forwards frame, pause or quit calls.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class InteractionManager : IManager
    {
        public void Init()
        {

        }

        public void FixedUpdate()
        {

        }

        public void ApplicationPause()
        {

        }

        public void ApplicationQuit()
        {

        }
    }
}
