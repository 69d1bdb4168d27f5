/*
 * Turns its first child about local Z in steps. StartLerp fixes the start at the current angle and
 * moves the target by rotationIncrement per position change, negated when reverse is set; for
 * example, 35 × 2 adds 70 degrees. LerpActions takes progress from 0 to 1 and places the child
 * between the two angles, shaped by the rickety curve.
 */
using UnityEngine;

public class Gear : MonoBehaviour
{
    [SerializeField]
    float rotationIncrement = 35;
    public AnimationCurve rickety;
    [SerializeField]
    bool reverse;

    Transform spin;
    Vector3 currentSpin;
    float startRot;
    float endRot;
    float currentRot;

    void Start()
    {
        spin = transform.GetChild(0);        
        currentRot = spin.localEulerAngles.z;
        endRot = currentRot;
    }

    public void StartLerp(bool moveStopped, int positionChange)
    {
        startRot = currentRot;
        if (reverse)
        {
            endRot -= (rotationIncrement * positionChange);
        }
        else
        {
            endRot += (rotationIncrement * positionChange);
        }
    }

    public void LerpActions(float percent)
    {
        currentRot = Mathf.Lerp(startRot, endRot, percent * rickety.Evaluate(percent));
        spin.localRotation = Quaternion.Euler(0f, 0f, currentRot);
    }
}
