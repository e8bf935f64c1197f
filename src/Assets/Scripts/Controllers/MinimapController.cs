/*
 * The HUD's minimap (HUD object Minimap).
 */
using UnityEngine;

namespace Assets.Scripts.Controller
{
    public class MinimapController : MonoBehaviour
    {
    }
}
