/*
 * Spins the object Speed full turns per second on each axis; a Speed.z of 0.5 adds 180 degrees per
 * second.
 */
using UnityEngine;

public class Rotation : EffectBehaviour
{
    [Compact]
    public Vector3 Speed;

    void Start()
    {

    }

    void Update()
    {
        if (!IsActive) {
            return;
        }
        Vector3 rot = Speed * Time.deltaTime * 360;
        transform.eulerAngles += rot;
    }
}
