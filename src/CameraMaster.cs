/*
 * Drives the level camera through a sequence of stops supplied by CameraPositionsManager, and adds
 * a pinch-style zoom and pan. NextPosition captures the current centre, offset, rotation and FOV,
 * and Update eases them toward the next stop; on arrival it may show the title and activate the
 * next checkpoint. PanZoom places a zoom pivot under the gesture's screen point and scales it,
 * while PanZoomRelease eases the zoom back to scale 1. Each frame camPosition chases either
 * defaultCamPosition or the zoom pan target. Update does nothing while GameManager reports pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class CameraMaster : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance; CameraShaker reaches the camera through
    /// it.
    /// </summary>
    public static CameraMaster Instance;
    CameraPositionsManager cameraPositions;

    public Camera MainCamera;
    [SerializeField] Camera GUICamera;

    public Transform camCenter;
    public Transform camPosition;
    public Transform playerOrbit;
    public Transform defaultCamPosition;

    public bool followDefaultPosition = true;
    [SerializeField] float followSpeed = 10;

    public Transform playerZoom;
    public Transform playerZoomCamPosition;
    public Transform playerZoomPanPosition;
    [SerializeField] float followSpeed_Zoom = 40;

    private GameManager gameManager;
    /// <summary>
    /// Index into cameraPositions of the stop the camera is at or heading to; NextPosition
    /// increments it when a transition starts, not when it ends.
    /// </summary>
    [HideInInspector] public int currentPosition;

    private int camPos;
    /// <summary>
    /// Timer for the transition between stops; useLerp stays true until the timer reaches lerpTime,
    /// which CamInTransition reports.
    /// </summary>
    Lerp positionLerp;

    Vector3 startOffsetPosition;
    Vector3 endOffsetPosition;
    Vector3 startCenterPosition;
    Vector3 endCenterPosition;
    Quaternion startOffsetRotation;
    Quaternion endOffsetRotation;
    float startFOV;
    float endFOV;
    /// <summary>
    /// Target yaw of playerOrbit in degrees, set by RotateCamera and reset to 0 by NextPosition.
    /// </summary>
    float rotateTarget;

    [SerializeField] Animator shakeAnim;
    [SerializeField] Animator zoomAnim;
    [SerializeField] GameObject zoomBlocker;

    AnimationCurve translationEase;
    AnimationCurve rotationEase;

    public bool usingZoom;
    public bool adjustingZoom;

    Vector2 zoomStartCenterPosition;
    public AnimationCurve panEase;
    /// <summary>
    /// Timer for easing the zoom back to scale 1 after release.
    /// </summary>
    Lerp zoomToDefault;

    Vector3 startScale;
    Vector3 startPan;
    /// <summary>
    /// Smallest zoom pivot scale; PanZoom clamps the scale to 0.4..1.
    /// </summary>
    float minScale = 0.4f;
    public float maxPan = 2;

    public bool revealTitle = true;

    public float CurrentScale
    {
        get { 
            if (usingZoom)
            {
                // Maps pivot scale 1..0.4 to 1..2.2, so 0.7 gives 1.6; it returns 1 whenever no
                // zoom is in use.
                return (1 - playerZoom.localScale.x) * 2 + 1;
            }
            else
            {
                return 1;
            }
        }
    }

    void Awake()
    {
        Instance = this;
        gameManager = GameManager.Instance;
        cameraPositions = CameraPositionsManager.Instance;
        // currentPosition is still its default 0 here; Start reapplies the FOV once it has read
        // the checkpoint.
        MainCamera.fieldOfView = cameraPositions.cameraPositions[currentPosition].FOV;
        GUICamera.fieldOfView = MainCamera.fieldOfView;
        zoomBlocker.SetActive(false);

    }

    void Start()
    {
        followDefaultPosition = true;
        currentPosition = gameManager.CurrentCheckpoint;
        
        if(gameManager.CurrentCheckpoint == 0)
        {
            // At the first checkpoint the camera holds the opening stop for two seconds, then
            // WaitAndZoomOut advances both the checkpoint and the camera.
            StartCoroutine(WaitAndZoomOut());
        }

        positionLerp = new Lerp();
        positionLerp.useLerp = false;

        MainCamera.fieldOfView = cameraPositions.cameraPositions[currentPosition].FOV;
        GUICamera.fieldOfView = MainCamera.fieldOfView;

        camCenter.position = cameraPositions.cameraPositions[currentPosition].transform.position;
        // Each stop's first child holds the camera offset and rotation relative to the stop; they
        // are copied onto defaultCamPosition.
        defaultCamPosition.localPosition = cameraPositions.cameraPositions[currentPosition].transform.GetChild(0).localPosition;
        defaultCamPosition.localRotation = cameraPositions.cameraPositions[currentPosition].transform.GetChild(0).localRotation;
        
        // Snaps the follow target to the default pose so the camera starts in place instead of
        // gliding there.
        camPosition.position = defaultCamPosition.position;
        camPosition.rotation = defaultCamPosition.rotation;

        MainCamera.transform.localPosition = new Vector3(0, 0, 0);
        MainCamera.transform.localRotation = Quaternion.identity;

        zoomToDefault = new Lerp();
        zoomToDefault.useLerp = false;
        zoomToDefault.lerpTime = 0.5f;
    }

    IEnumerator WaitAndZoomOut()
    {
        yield return new WaitForSeconds(2);
        // Increments the GameManager checkpoint before NextPosition, which moves the camera from
        // stop 0 to stop 1.
        gameManager.CurrentCheckpoint += 1;
        NextPosition();
    }

    void Update()
    {
        if(!gameManager.Pause)
        { 
            if (positionLerp.useLerp)
            {
                positionLerp.currentLerpTime += Time.deltaTime;
                if (positionLerp.currentLerpTime > positionLerp.lerpTime)
                {
                    // Clamping keeps percent at exactly 1 on the final frame, so the camera lands
                    // on the end pose before useLerp is cleared.
                    positionLerp.currentLerpTime = positionLerp.lerpTime;

                    // Arriving at stop 1 triggers the title pop-up unless revealTitle is off.
                    if(currentPosition == 1 && revealTitle)
                        CameraUI.Instance.demoPopUp.SetTrigger("ShowTitle");

                    // Unless the current checkpoint is an exit door, the next checkpoint is
                    // activated once the camera arrives, and only if it is not already active.
                    if (CheckpointManager.Instance.CurrentCheckpoint.checkpointMode != Checkpoint.CheckpointModes.exitDoor)
                        if (CheckpointManager.Instance.NextCheckpoint.checkpointState != Checkpoint.CheckpointStates.active)
                            CheckpointManager.Instance.NextCheckpoint.SwitchCheckpointState(Checkpoint.CheckpointStates.active);

                    positionLerp.useLerp = false;
                }
                positionLerp.percent = positionLerp.currentLerpTime / positionLerp.lerpTime;
                // The ease curves come from the departing stop; position and FOV share the
                // translation curve, while rotation uses its own.
                float transPerc = translationEase.Evaluate(positionLerp.percent);
                float rotPerc = rotationEase.Evaluate(positionLerp.percent);

                camCenter.position = Vector3.Lerp(startCenterPosition, endCenterPosition, transPerc);
                defaultCamPosition.localPosition = Vector3.Lerp(startOffsetPosition, endOffsetPosition, transPerc);
                defaultCamPosition.localRotation = Quaternion.Lerp(startOffsetRotation, endOffsetRotation, rotPerc);

                MainCamera.fieldOfView = Mathf.Lerp(startFOV, endFOV, transPerc);
                GUICamera.fieldOfView = MainCamera.fieldOfView;
            }

            // Zoom-back only runs while a zoom is in use. When it ends, it leaves zoom mode and
            // returns the camera to following defaultCamPosition.
            if(usingZoom && zoomToDefault.useLerp)
            {
                zoomToDefault.currentLerpTime += Time.deltaTime;
                if(zoomToDefault.currentLerpTime > zoomToDefault.lerpTime)
                {
                    zoomToDefault.currentLerpTime = zoomToDefault.lerpTime;
                    zoomToDefault.useLerp = false;
                    usingZoom = false;
                    followDefaultPosition = true;
                }

                zoomToDefault.percent = zoomToDefault.currentLerpTime / zoomToDefault.lerpTime;
                zoomToDefault.percent = EaseUtility.CalculateEase(zoomToDefault.percent, EaseUtility.EaseStyles.easeOut);

                playerZoom.localScale = Vector3.Lerp(startScale, new Vector3(1, 1, 1), zoomToDefault.percent);
                // The pan target eases toward the default camera position, so the follow target
                // hands over smoothly when followDefaultPosition turns true.
                playerZoomPanPosition.position = Vector3.Lerp(startPan, defaultCamPosition.position, zoomToDefault.percent);
            }


            // Each frame this blends 5×deltaTime of the remaining angle, so the orbit approaches
            // rotateTarget gradually rather than at a fixed speed.
            playerOrbit.localRotation = Quaternion.Lerp(playerOrbit.localRotation, Quaternion.Euler(new Vector3(0, rotateTarget, 0)), 5 * Time.deltaTime);

            if (followDefaultPosition)
            {
                // followDelta is used both as a distance for MoveTowards and as a Slerp fraction.
                // At 60 fps with followSpeed 10, that is about 0.17 units and 17% of the remaining
                // rotation per frame, measured from the camera's current world pose.
                float followDelta = 1 * followSpeed * Time.deltaTime;
                camPosition.position = Vector3.MoveTowards(MainCamera.transform.position, defaultCamPosition.position, followDelta);
                camPosition.rotation = Quaternion.Slerp(MainCamera.transform.rotation, defaultCamPosition.rotation, followDelta);
            }
            else
            {
                // This is the same scheme as the default follow, but four times faster with the
                // default speeds, so the view keeps up with pinch gestures.
                float followDelta = 1 * followSpeed_Zoom * Time.deltaTime;
                camPosition.position = Vector3.MoveTowards(MainCamera.transform.position, playerZoomPanPosition.position, followDelta);
                camPosition.rotation = Quaternion.Slerp(MainCamera.transform.rotation, playerZoomPanPosition.rotation, followDelta);
            }
        }
    }

    public int Shake
    {
        set
        {
            // Requests in the first half second after a level loads are ignored; accepted values
            // are clamped to 0..2 before driving the shake animator.
            if (Time.timeSinceLevelLoad > 0.5f)
            {
                int settingShake = value;
                if (settingShake > 2)
                {
                    Debug.Log("Warning, shake integer too high");
                    settingShake = 2;
                }

                else if (settingShake < 0)
                {
                    Debug.Log("Warning, shake integer too low");
                    settingShake = 0;
                }
                shakeAnim.SetInteger("Shake", settingShake);
            }
        }
    }

    public void Impact()
    {
        if (Time.timeSinceLevelLoad > 0.5f)
        {
            // Uses the same half-second guard as Shake; the Impact flag is raised for 0.1 s so the
            // animator sees a single pulse.
            StartCoroutine(ImpactThenStop());
        }
    }

    IEnumerator ImpactThenStop()
    {
        shakeAnim.SetBool("Impact", true);
        yield return new WaitForSeconds(0.1f);
        shakeAnim.SetBool("Impact", false);
    }

    public void NextPosition()
    {
        startCenterPosition = camCenter.transform.position;
        // Requires a stop at currentPosition + 1. The start values are the live pose, so a
        // transition begun mid-transition continues from wherever the camera is.
        endCenterPosition = cameraPositions.cameraPositions[currentPosition + 1].transform.position;

        startOffsetPosition = defaultCamPosition.transform.localPosition;
        startOffsetRotation = defaultCamPosition.transform.localRotation;
        endOffsetPosition = cameraPositions.cameraPositions[currentPosition + 1].transform.GetChild(0).localPosition;
        endOffsetRotation = cameraPositions.cameraPositions[currentPosition + 1].transform.GetChild(0).localRotation;

        startFOV = MainCamera.fieldOfView;
        endFOV = cameraPositions.cameraPositions[currentPosition + 1].FOV;

        positionLerp.currentLerpTime = 0;
        // The duration comes from the manager's TimeToNext, while the eases come from the stop
        // being left.
        positionLerp.lerpTime = cameraPositions.TimeToNext;
        translationEase = cameraPositions.cameraPositions[currentPosition].translationEase;
        rotationEase = cameraPositions.cameraPositions[currentPosition].rotationEase;

        currentPosition += 1;
        positionLerp.useLerp = true;
        rotateTarget = 0;
        // Forces any active zoom to ease out over 0.5 s so the transition starts from the unzoomed
        // view.
        ResetZoom();
    }

    public bool CamInTransition
    {
        get
        {
            return positionLerp.useLerp;
        }
    }

    public float RotateCamera
    {
        set
        { 
            // Sine-eases the input into a yaw of up to 15 degrees: value 1 gives 15, 0.5 gives
            // about 10.6, and negative values turn the other way.
            rotateTarget = Mathf.Sin(value * Mathf.PI * 0.5f) * 15;
        }
    }
    
    public void PanZoom(float zoomIncrement, Vector2 centerPosition, Vector2 movementDelta)
    {
        // Zoom is only allowed after the first checkpoint and before the last, and never during a
        // transition between stops.
        if (gameManager.CurrentCheckpoint != 0 && gameManager.CurrentCheckpoint < CheckpointManager.Instance.checkpoints.Length)
        {
            if (!positionLerp.useLerp)
            {
                // The first call of a gesture sets up the pivot; later calls until PanZoomRelease
                // only update scale and pan.
                if (!adjustingZoom)
                {
                    zoomBlocker.SetActive(true);
                    zoomAnim.SetBool("Active", true);
                    adjustingZoom = true;
                    // Starting a gesture cancels any zoom-back still in progress.
                    zoomToDefault.useLerp = false; //Overriding
                    zoomStartCenterPosition = centerPosition;
                    Vector3 startPanPosition = playerZoomPanPosition.position;
                    Quaternion startPanRotation = playerZoomPanPosition.rotation;

                    RaycastHit hit;
                    // The pivot goes on the first surface hit within 300 units under the gesture
                    // centre; otherwise it sits at a depth equal to the camera-to-centre distance.
                    if (Physics.Raycast(MainCamera.ScreenPointToRay(centerPosition), out hit, 300))
                    {
                        playerZoom.position = hit.point;
                    }
                    else
                    {
                        float depth = Vector3.Distance(camPosition.position, camCenter.position);
                        playerZoom.position = MainCamera.ScreenToWorldPoint(new Vector3(centerPosition.x, centerPosition.y, depth));
                    }
                    
                    playerZoom.rotation = cameraPositions.cameraPositions[currentPosition].transform.GetChild(0).rotation;

                    // Re-gripping while still zoomed starts from the current pan pose, so the view
                    // does not jump; otherwise the zoom starts from the default pose.
                    if (usingZoom)
                    {

                        playerZoomCamPosition.position = startPanPosition;
                        playerZoomCamPosition.rotation = startPanRotation;
                    }
                    else
                    {
                        usingZoom = true;
                        playerZoomCamPosition.position = defaultCamPosition.position;
                        playerZoomCamPosition.rotation = defaultCamPosition.rotation;
                    }

                    playerZoomPanPosition.localPosition = new Vector3(0, 0, 0);
                    playerZoomPanPosition.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                }

                followDefaultPosition = false;

                // Positive increments zoom in by shrinking the pivot; negative ones zoom back out,
                // up to scale 1.
                float scale = Mathf.Clamp(playerZoom.localScale.x - zoomIncrement, minScale, 1);
                Vector3 scaleVector = new Vector3(scale, scale, scale);
                playerZoom.localScale = scaleVector;

                Vector3 panPosition = new Vector3(playerZoomPanPosition.localPosition.x + movementDelta.x, playerZoomPanPosition.localPosition.y + movementDelta.y, 0);
                playerZoomPanPosition.localPosition = panPosition;

                // Clamping happens in defaultCamPosition's local space, so the limits follow the
                // default view's axes.
                Vector3 clampedPanPosition = defaultCamPosition.InverseTransformPoint(playerZoomPanPosition.position);
                // progress runs from 0 at scale 1 to 1 at minScale, widening the allowed pan from
                // 0 to 6 units. For example, scale 0.7 gives progress 0.5 and a ±3 limit.
                float progress = (1 - scale) / (1 - minScale);
                float panClamp = Mathf.Lerp(0, 6, progress);
                clampedPanPosition.x = Mathf.Clamp(clampedPanPosition.x, -panClamp, panClamp);
                clampedPanPosition.y = Mathf.Clamp(clampedPanPosition.y, -panClamp, panClamp);
                Vector3 worldClampedPanPosition = defaultCamPosition.TransformPoint(clampedPanPosition);
                playerZoomPanPosition.position = worldClampedPanPosition;

            }
        }
    }
    

    public void PanZoomRelease(bool forceRelease, float lerpTime)
    {
        if (usingZoom)
        {
            adjustingZoom = false;
            // Without force, the zoom only eases back if the pivot has been let out past 0.85;
            // otherwise the zoomed view stays where the gesture left it.
            if ((playerZoom.localScale.x > 0.85f) | forceRelease)
            {
                startScale = playerZoom.localScale;
                startPan = playerZoomPanPosition.position;
                zoomToDefault.useLerp = true;
                zoomToDefault.currentLerpTime = 0;
                zoomToDefault.lerpTime = lerpTime;
                // The blocker hides 0.3 s later unless a new gesture has begun by then.
                Invoke("DisableZoomBlocker", 0.3f);
                zoomAnim.SetBool("Active", false);
            }
        }
    }

    void DisableZoomBlocker()
    {
        if (!adjustingZoom)
            zoomBlocker.SetActive(false);
    }

    public void ResetZoom()
    {
        PanZoomRelease(true, 0.5f);
    }

    public float DepthOfField
    {
        get
        {
            // The timer is also created here because this getter can be read before Start has
            // built it.
            if (positionLerp == null)
            {
                positionLerp = new Lerp();
                positionLerp.useLerp = false;
            }

            if (positionLerp.useLerp)
            {
                // During a transition currentPosition is already the destination. This blends the
                // previous and next DOF linearly by the raw percent, scaled by the zoom pivot.
                return Mathf.Lerp(cameraPositions.cameraPositions[currentPosition - 1].DOF * playerZoom.localScale.x, cameraPositions.cameraPositions[currentPosition].DOF * playerZoom.localScale.x, positionLerp.percent);
            }
            else
            {
                // At rest the DOF scales from 100% at zoom 1 down to 64% at zoom 0.4; for example,
                // DOF 8 becomes 5.12.
                return cameraPositions.cameraPositions[currentPosition].DOF * (0.4f + 0.6f * playerZoom.localScale.x);
            }
        }
    }
}
