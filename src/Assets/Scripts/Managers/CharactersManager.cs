/*
 * Manager stub whose lifecycle methods and MoveTo are all empty. Managers.RegisterManagers does
 * not register it, so Managers.Get cannot return it.
 */
using Assets.Scripts.Controller;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class CharactersManager : IManager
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

        public void MoveTo()
        {
            
        }
    }
}
