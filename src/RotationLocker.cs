/*
 * Keeps the local z rotation near its starting angle. The angle swings freely within Gap degrees
 * and is pulled back when it goes further.
 */
using UnityEngine;

public class RotationLocker : EffectBehaviour
{
    protected float originalRotation;
    [Range(0f, 180f)]
    public float Gap = 15;

    void Start()
    {
        originalRotation = transform.localEulerAngles.z;
        // Maps the 0 to 360 Euler angle into (-180, 180], so 350 becomes -10.
        while (originalRotation > 180f) {
            originalRotation -= 360f;
        }
    }

    void LateUpdate()
    {
        float curRotation = transform.localEulerAngles.z;

        // Wraps the current angle to within 180 degrees of the original, so the error takes the
        // short way round.
        while (curRotation - originalRotation > 180) {
            curRotation -= 360;
        }
        while (curRotation - originalRotation < -180) {
            curRotation += 360;
        }

        float error = curRotation - originalRotation;

        // Beyond Gap, each frame removes 5% of the error, so the pull is per frame, not per
        // second. With original 0 and Gap 15, an angle of 40 becomes 38.
        if (curRotation - originalRotation > Gap) {
            curRotation -= error * .05f;
        }

        if (curRotation - originalRotation < -Gap) {
            curRotation -= error * .05f;
        }

        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, curRotation);
    }
}
