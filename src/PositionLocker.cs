/*
 * Captures the local position on Awake and restores it every frame, undoing any movement relative
 * to the parent.
 */
using UnityEngine;

public class PositionLocker : MonoBehaviour
{

    void Awake()
    {
        pos = transform.localPosition;
    }

    void Update()
    {
        transform.localPosition = pos;
    }

    private Vector3 pos;
}
