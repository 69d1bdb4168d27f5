/*
 * Keeps a UI element pinned to a world object. Each LateUpdate projects the followed transform
 * into viewport coordinates, adds an offset scaled by the camera's current scale, sets both
 * anchors there, and scales the element by that same value. The target is set through the
 * write-only FollowObject property. OnEnable resets the animator, plays an optional sound and
 * snaps the element into place, so its first shown frame is already positioned. TurnOff only
 * clears the animator bool; Disable clears the target and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFollowObject : MonoBehaviour
{
    Transform followObject;
    public Vector3 offsetPosition;
    CameraMaster camMaster;

    public Animator animator;
    public string animBoolName = "Active";
    public bool follow = true;
    public string audioClipName;

    RectTransform rect;

    Camera cam;
    AudioManager audioManager;

    public Transform FollowObject
    {
        set { followObject = value; }
    }

    void Start()
    {
        cam = Camera.main;
        camMaster = CameraMaster.Instance;
        rect = GetComponent<RectTransform>();
        if (AudioManager.Instance != null)
        {
            audioManager = AudioManager.Instance;
        }
        // Starts hidden and shows when activated again, unless a caller has already shown it with an
        // object to follow (a pooled copy handed out before its first frame).
        if (followObject == null)
            gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Objects enabled within the first 0.1 seconds of the level skip the rebind, sound and
        // snap.
        if (Time.timeSinceLevelLoad > 0.1f)
        {
            if (camMaster == null)
            {
                camMaster = CameraMaster.Instance;
            }

            if (audioManager == null)
            {
                audioManager = AudioManager.Instance;
            }

            if (animator != null)
            {
                animator.Rebind();
            }

            if (audioManager != null && audioClipName != "")
            {
                audioManager.PlaySoundEffect(audioClipName);
            }

            if (followObject != null && camMaster != null)
            {
                // A pooled copy shown before its first frame has not run Start yet.
                cam = Camera.main;
                rect = GetComponent<RectTransform>();
                float currentScale = camMaster.CurrentScale;
                // The offset is scaled by the camera's scale divided by 100, e.g. an offset of (0,
                // 10, 0) at scale 2 adds 0.2 to the viewport y.
                Vector3 pos = cam.WorldToViewportPoint(followObject.position) + (offsetPosition * currentScale * 0.01f);
                // Setting both anchors to the same point places the element by its anchors; the
                // projected depth in z is dropped, because anchors are 2D.
                rect.anchorMin = pos;
                rect.anchorMax = pos;
                rect.localScale = new Vector3(currentScale, currentScale, 1);
            }
        }        
    }

    void LateUpdate()
    {
        // With follow off, the element stays where OnEnable last placed it.
        if (followObject != null && follow && camMaster != null)
        {
            float currentScale = camMaster.CurrentScale;
            Vector3 pos = cam.WorldToViewportPoint(followObject.position) + (offsetPosition * currentScale * 0.01f);
            rect.anchorMin = pos;
            rect.anchorMax = pos;
            rect.localScale = new Vector3(currentScale, currentScale, 1);
        }
    }

    public void TurnOff()
    {
        if (animator != null && animBoolName != "")
        {
            animator.SetBool(animBoolName, false);
        }
    }

    /// <summary>
    /// Clearing the target stops LateUpdate from moving a hidden element and lets Start keep it
    /// hidden next time.
    /// </summary>
    void Disable()
    {
        followObject = null;
        gameObject.SetActive(false);
    }
}
