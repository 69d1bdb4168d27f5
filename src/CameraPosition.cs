/*
 * Stop data read by CameraMaster: the eases for leaving this stop, plus its FOV and DOF.
 */
using UnityEngine;

public class CameraPosition : MonoBehaviour
{
    public AnimationCurve translationEase;
    public AnimationCurve rotationEase;
    public float timeToNext = 4.5f;
    public float FOV = 26;
    public float DOF = 8;
}
