/*
 * Handler signature for level events, which receive the level name as a string.
 */
using RestSharp;
using UnityEngine;
using System.Linq.Expressions;
using Fentenix;
using System.Xml.Serialization;

namespace Assets.Scripts.Managers
{
    public delegate void LevelEventHandler(string levelName);

}
