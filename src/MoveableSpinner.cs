/*
 * Turns the spin transform about one chosen local axis in steps of rotationIncrement degrees,
 * easing from startRot to endRot while each platform gets the opposite angle on the same axis.
 * ApplyOffset snaps straight to a whole number of steps. StartLerp moves endRot by one step in the
 * direction of forward and sizes lerpTime to the angle to cover. The base class supplies
 * lerpPercent, and LerpActions turns it into the current angle.
 */
using UnityEngine;
using FMODUnity;

public class MoveableSpinner : Moveable
{
    public enum Axis { x, y, z };
    [Header("Spinner Specific")]     
    public Axis rotationAxis = Axis.z;
    public float rotationIncrement = 120;
    public Transform spin;
    public SpinnerPlatform[] platforms;
    /// <summary>
    /// Angles in degrees that the lerp runs between; endRot builds up step by step and is never
    /// wrapped, so four forward steps of 120 from zero leave it at 480.
    /// </summary>
    private float startRot;
    private float endRot;
    float currentRotation;
    
    public override void Start()
    {
        base.Start();
    }

    public override void ApplyOffset(int offset)
    {
        base.ApplyOffset(offset);
        // Snaps to a whole number of steps, for example offset 2 with an increment of 120 gives
        // 240 degrees.
        currentRotation = offset * rotationIncrement;
        startRot = currentRotation;
        endRot = currentRotation;

        switch (rotationAxis)
        {
            case Axis.x:
                spin.localRotation = Quaternion.Euler(currentRotation, 0, 0);       
                break;
            case Axis.y:
                spin.localRotation = Quaternion.Euler(0, currentRotation, 0);          
                break;
            case Axis.z:
                spin.localRotation = Quaternion.Euler(0, 0, currentRotation);
                break;
        }
        // With start and end equal, LerpActions holds this angle and counter-turns the platforms.
        LerpActions();
    }

    protected override void LerpActions()
    {
        base.LerpActions();
        // Mathf.Lerp clamps lerpPercent to 0..1, so with startRot 120 and endRot 240, a
        // lerpPercent of 0.5 gives 180 and anything at or above 1 stays at 240.
        currentRotation = Mathf.Lerp(startRot, endRot, lerpPercent);

        switch (rotationAxis)
        {
            case Axis.x:
                spin.localRotation = Quaternion.Euler(currentRotation, 0, 0);
                break;
            case Axis.y:
                spin.localRotation = Quaternion.Euler(0, currentRotation, 0);       
                break;
            case Axis.z:
                spin.localRotation = Quaternion.Euler(0, 0, currentRotation);
                break;
        }

        // Each platform gets the negated angle, so when spin is at 180 the platforms are set to
        // -180 on the same axis.
        for (int i = 0; i < platforms.Length; i++)
        {
            switch (rotationAxis)
            {
                case Axis.x:
                    platforms[i].transform.localRotation = Quaternion.Euler(-currentRotation, 0, 0);
                    break;
                case Axis.y:
                    platforms[i].transform.localRotation = Quaternion.Euler(0, -currentRotation, 0);
                    break;
                case Axis.z:
                    platforms[i].transform.localRotation = Quaternion.Euler(0, 0, -currentRotation);
                    break;
            }
        }
    }

    public override void StartLerp(bool moveStopped, bool reset)
    {
        // The move starts from the live angle, but endRot grows from its old target, so a second
        // forward call halfway from 120 to 240 runs from 180 to 360.
        startRot = currentRotation;

        if (forward)
        {
            endRot += rotationIncrement;

            if (!reset)
            {
                if (triggersEnvAudio)
                    AudioManager.Instance.EnvLayer = 1;

                if (triggersEnvSimpleAudio)
                    AudioManager.Instance.EnvSimpleLayer = 1;
            }
        }
        else
        {
            endRot -= rotationIncrement;

            if (!reset)
            {
                if (triggersEnvAudio)
                    AudioManager.Instance.EnvLayer = 2;

                if (triggersEnvSimpleAudio)
                    AudioManager.Instance.EnvSimpleLayer = 2;
            }
        }

        // The duration scales with the degrees to cover: 120 degrees at moveSpeed 1 gives 2.4, or
        // 0.36 on reset. Reset moves also leave the audio layers untouched.
        if (reset)        
            lerpTime = Mathf.Abs(endRot - startRot) * moveSpeed * 0.003f;        
        else        
            lerpTime = Mathf.Abs(endRot - startRot) * moveSpeed * 0.02f;

        base.StartLerp(moveStopped, reset);      
    }
}
