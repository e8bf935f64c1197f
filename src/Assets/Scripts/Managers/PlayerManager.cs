/*
 * Manager with empty lifecycle methods and no state. It is not among the types Managers registers,
 * so Get cannot return it.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class PlayerManager : IManager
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
