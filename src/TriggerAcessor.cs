/*
 * Forwards Unity's 3D trigger enter, stay and exit messages as C# events carrying this component
 * and the other collider, so other objects can react to this object's triggers. While IsEnabled is
 * false, all three are dropped.
 */
using UnityEngine;

public class TriggerAcessor : MonoBehaviour
{
    public bool IsEnabled = true;

    private void OnTriggerEnter(Collider other)
    {
        if (!IsEnabled) return;
        if (TriggerEnter != null)
        {
            TriggerEnter(this, other);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!IsEnabled) return;
        if (TriggerStay != null)
        {
            TriggerStay(this, other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!IsEnabled) return;
        if (TriggerExit != null)
        {
            TriggerExit(this, other);
        }
    }

    public delegate void TriggerExposerEventHandler(TriggerAcessor target, Collider other);

    public event TriggerExposerEventHandler TriggerEnter;
    public event TriggerExposerEventHandler TriggerStay;
    public event TriggerExposerEventHandler TriggerExit;
}
