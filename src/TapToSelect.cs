/*
 * Pins a UI element over a world object's on-screen position and restarts its intro animation each
 * time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapToSelect : MonoBehaviour
{
    public Transform followObject;
    private RectTransform rect;
    private Camera cam;
    public Animator anim;
    void OnEnable()
    {
        // The camera check makes the rect reset run only on the first enable; later enables just
        // replay the animation.
        if (cam == null)
        {
            cam = Camera.main;
            rect = GetComponent<RectTransform>();

            rect.transform.localPosition = new Vector3(0f, 0, 0);
            rect.anchoredPosition = new Vector2(0, 0);
            Debug.Log(rect.anchoredPosition);

            rect.transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);

            rect.localScale = new Vector3(1f, 1f, 1f);
        }
        anim.SetBool("Active", false);
        anim.Play("Start", 1, 0);
        // A random delay of 0.4 to 1 seconds staggers when StartAnim sets Active.
        Invoke("StartAnim", Random.Range(0.4f,1f));
    }
    
    void StartAnim()
    {
        anim.SetBool("Active", true);
    }
    void LateUpdate()
    {
        if (followObject != null)
        {
            // Viewport coordinates run from 0 to 1 across the screen, as anchors do, so an object
            // at screen centre gives anchors of (0.5, 0.5).
            Vector3 pos = cam.WorldToViewportPoint(followObject.position);
            rect.anchorMin = pos;
            rect.anchorMax = pos;
        }
    }
    void Disable()
    {
        followObject = null;
        gameObject.SetActive(false);
    }
}
