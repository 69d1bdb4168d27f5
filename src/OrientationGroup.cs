/*
 * Switches a RectTransform between a landscape layout and a portrait layout. The choice depends on
 * whether the camera's pixel width is greater than its pixel height, so a square view counts as
 * portrait. Each layout property has an enable flag and a portrait/landscape value pair, and
 * AdjustForResolution writes only the flagged properties, leaving the rest untouched. Start and
 * OnEnable read the orientation and apply it unconditionally, while Update reapplies only when the
 * cached landscape flag no longer matches the camera. Reset seeds both values of every pair from
 * the rect's current layout, so a freshly added component changes nothing until values are edited.
 */
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Adjust this object when orientations change
/// </summary>
public class OrientationGroup : MonoBehaviour {
    /// <summary>
    /// Its pixel dimensions decide the orientation; Reset fills it with Camera.main.
    /// </summary>
    [SerializeField]
    private Camera cam;
    /// <summary>
    /// Rect that gets rewritten; Reset takes the RectTransform on this same GameObject.
    /// </summary>
    [SerializeField]
    private RectTransform orientRect;
    /// <summary>
    /// Right and top values are insets measured inward, and AdjustForResolution negates them into
    /// offsetMax: rightPortrait 20 gives offsetMax.x = -20.
    /// </summary>
    [SerializeField]
    private bool adjustRight;
    [Indent(1)]
    [ShowIf("adjustRight", true)]
    [SerializeField]
    private int rightPortrait;
    [Indent(1)]
    [ShowIf("adjustRight", true)]
    [SerializeField]
    private int rightLandscape;
    /// <summary>
    /// Left and bottom values keep the sign of offsetMin, so leftLandscape 15 gives offsetMin.x =
    /// 15.
    /// </summary>
    [SerializeField]
    private bool adjustLeft;
    [Indent(1)]
    [ShowIf("adjustLeft", true)]
    [SerializeField]
    private int leftPortrait;
    [Indent(1)]
    [ShowIf("adjustLeft", true)]
    [SerializeField]
    private int leftLandscape;
    [SerializeField]
    private bool adjustTop;
    [Indent(1)]
    [ShowIf("adjustTop", true)]
    [SerializeField]
    private int topPortrait;
    [Indent(1)]
    [ShowIf("adjustTop", true)]
    [SerializeField]
    private int topLandscape;
    [SerializeField]
    private bool adjustBottom;
    [Indent(1)]
    [ShowIf("adjustBottom", true)]
    [SerializeField]
    private int bottomPortrait;
    [Indent(1)]
    [ShowIf("adjustBottom", true)]
    [SerializeField]
    private int bottomLandscape;
    /// <summary>
    /// Anchored positions are whole numbers here, and Reset rounds the current value, so 12.6 is
    /// stored as 13.
    /// </summary>
    [SerializeField]
    private bool adjustAnchoredX;
    [Indent(1)]
    [ShowIf("adjustAnchoredX", true)]
    [SerializeField]
    private int anchoredXPortrait;
    [Indent(1)]
    [ShowIf("adjustAnchoredX", true)]
    [SerializeField]
    private int anchoredXLandscape;
    [SerializeField]
    private bool adjustAnchoredY;
    [Indent(1)]
    [ShowIf("adjustAnchoredY", true)]
    [SerializeField]
    private int anchoredYPortrait;
    [Indent(1)]
    [ShowIf("adjustAnchoredY", true)]
    [SerializeField]
    private int anchoredYLandscape;
    /// <summary>
    /// Only x and y scale are configurable; every write keeps the current z scale.
    /// </summary>
    [SerializeField]
    private bool adjustScaleX;
    [Indent(1)]
    [ShowIf("adjustScaleX", true)]
    [SerializeField]
    private float scaleXPortrait;
    [Indent(1)]
    [ShowIf("adjustScaleX", true)]
    [SerializeField]
    private float scaleXLandscape;
    [SerializeField]
    private bool adjustScaleY;
    [Indent(1)]
    [ShowIf("adjustScaleY", true)]
    [SerializeField]
    private float scaleYPortrait;
    [Indent(1)]
    [ShowIf("adjustScaleY", true)]
    [SerializeField]
    private float scaleYLandscape;
    /// <summary>
    /// Width and height go into sizeDelta, which is the real size only when the anchors meet at a
    /// point; with stretched anchors it is the amount added to the anchor span.
    /// </summary>
    [SerializeField]
    private bool adjustWidth;
    [Indent(1)]
    [ShowIf("adjustWidth", true)]
    [SerializeField]
    private float widthPortrait;
    [Indent(1)]
    [ShowIf("adjustWidth", true)]
    [SerializeField]
    private float widthLandscape;
    [SerializeField]
    private bool adjustHeight;
    [Indent(1)]
    [ShowIf("adjustHeight", true)]
    [SerializeField]
    private float heightPortrait;
    [Indent(1)]
    [ShowIf("adjustHeight", true)]
    [SerializeField]
    private float heightLandscape;
    /// <summary>
    /// Cached orientation that Update compares against the camera each frame, so the layout is
    /// rewritten only when it flips.
    /// </summary>
    bool landscape;

    /// <summary>
    /// Runs in the editor when the component is added or reset. Offsets and anchored positions are
    /// rounded to ints, while scale and size are copied as floats.
    /// </summary>
    private void Reset() {
        cam = Camera.main;
        orientRect = GetComponent<RectTransform>();
        // Without a RectTransform, none of the value pairs are seeded.
        if (orientRect) {
            // Seeded as AdjustForResolution applies them: right and top are insets, negated in
            // offsetMax.
            rightPortrait = Mathf.RoundToInt(-orientRect.offsetMax.x);
            rightLandscape = rightPortrait;
            leftPortrait = Mathf.RoundToInt(orientRect.offsetMin.x);
            leftLandscape = leftPortrait;
            topPortrait = Mathf.RoundToInt(-orientRect.offsetMax.y);
            topLandscape = topPortrait;
            bottomPortrait = Mathf.RoundToInt(orientRect.offsetMin.y);
            bottomLandscape = bottomPortrait;
            anchoredXPortrait = Mathf.RoundToInt(orientRect.anchoredPosition.x);
            anchoredXLandscape = anchoredXPortrait;
            anchoredYPortrait = Mathf.RoundToInt(orientRect.anchoredPosition.y);
            anchoredYLandscape = anchoredYPortrait;
            scaleXPortrait = orientRect.localScale.x;
            scaleXLandscape = scaleXPortrait;
            scaleYPortrait = orientRect.localScale.y;
            scaleYLandscape = scaleYPortrait;
            widthPortrait = orientRect.sizeDelta.x;
            widthLandscape = widthPortrait;
            heightPortrait = orientRect.sizeDelta.y;
            heightLandscape = heightPortrait;
        }
    }

    // Adjust this UI group to be the correct resolution @ Landscape or Portrait
    void AdjustForResolution() {
        // Does nothing when either reference is missing.
        if ((orientRect != null) && (cam) != null) {

            // Both branches write in the same order: offsets, anchored position, scale, size.
            // Offsets, anchoredPosition and sizeDelta all describe one rect, so a later write acts
            // on the rect the earlier ones produced. With adjustLeft and adjustWidth both on, for
            // example, the width ends up as widthLandscape regardless of the left offset.
            if (landscape) {
                // right
                if (adjustRight) {
                    // Only x is replaced and the current y is read back, so the top adjustment
                    // below can set y independently.
                    orientRect.offsetMax = new Vector2(-rightLandscape, orientRect.offsetMax.y);
                }
                // left
                if (adjustLeft) {
                    orientRect.offsetMin = new Vector2(leftLandscape, orientRect.offsetMin.y);
                }
                // top
                if (adjustTop) {
                    // Reads the offsetMax.x just written by the right adjustment, so the right and
                    // top insets both survive.
                    orientRect.offsetMax = new Vector2(orientRect.offsetMax.x, -topLandscape);
                }
                // bottom
                if (adjustBottom) {
                    orientRect.offsetMin = new Vector2(orientRect.offsetMin.x, bottomLandscape);
                }
                // anchoredX
                if (adjustAnchoredX) {
                    // Overrides the position that the offset writes above produced, while keeping
                    // the size.
                    orientRect.anchoredPosition = new Vector2(anchoredXLandscape, orientRect.anchoredPosition.y);
                }
                // anchoredY
                if (adjustAnchoredY) {
                    orientRect.anchoredPosition = new Vector2(orientRect.anchoredPosition.x, anchoredYLandscape);
                }
                // localScaleX
                if (adjustScaleX) {
                    // Z scale is preserved.
                    orientRect.localScale = new Vector3(scaleXLandscape, orientRect.localScale.y, orientRect.localScale.z);
                }
                // localScaleY
                if (adjustScaleY) {
                    orientRect.localScale = new Vector3(orientRect.localScale.x, scaleYLandscape, orientRect.localScale.z);
                }
                // width
                if (adjustWidth) {
                    // Applied last, so the width it sets wins over any width implied by the
                    // left/right offsets.
                    orientRect.sizeDelta = new Vector2(widthLandscape, orientRect.sizeDelta.y);
                }
                // height
                if (adjustHeight) {
                    orientRect.sizeDelta = new Vector2(orientRect.sizeDelta.x, heightLandscape);
                }
            }
            else {
                // right
                if (adjustRight) {
                    orientRect.offsetMax = new Vector2(-rightPortrait, orientRect.offsetMax.y);
                }
                // left
                if (adjustLeft) {
                    orientRect.offsetMin = new Vector2(leftPortrait, orientRect.offsetMin.y);
                }
                // top
                if (adjustTop) {
                    orientRect.offsetMax = new Vector2(orientRect.offsetMax.x, -topPortrait);
                }
                // bottom
                if (adjustBottom) {
                    orientRect.offsetMin = new Vector2(orientRect.offsetMin.x, bottomPortrait);
                }
                // anchoredX
                if (adjustAnchoredX) {
                    orientRect.anchoredPosition = new Vector2(anchoredXPortrait, orientRect.anchoredPosition.y);
                }
                // anchoredY
                if (adjustAnchoredY) {
                    orientRect.anchoredPosition = new Vector2(orientRect.anchoredPosition.x, anchoredYPortrait);
                }
                // localScaleX
                if (adjustScaleX) {
                    orientRect.localScale = new Vector3(scaleXPortrait, orientRect.localScale.y, orientRect.localScale.z);
                }
                // localScaleY
                if (adjustScaleY) {
                    orientRect.localScale = new Vector3(orientRect.localScale.x, scaleYPortrait, orientRect.localScale.z);
                }
                // width
                if (adjustWidth) {
                    orientRect.sizeDelta = new Vector2(widthPortrait, orientRect.sizeDelta.y);
                }
                // height
                if (adjustHeight) {
                    orientRect.sizeDelta = new Vector2(orientRect.sizeDelta.x, heightPortrait);
                }
            }
        }
    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so the same layout is applied twice.
    /// </summary>
    void Start() {
        if (cam.pixelWidth > cam.pixelHeight) {
            landscape = true;
        }
        else {
            landscape = false;
        }
        AdjustForResolution();
    }

    /// <summary>
    /// Re-reads the orientation whenever the object is re-enabled, because Update does not run
    /// while it is disabled and the screen may have turned in the meantime.
    /// </summary>
    private void OnEnable() {
        if (cam.pixelWidth > cam.pixelHeight) {
            landscape = true;
        }
        else {
            landscape = false;
        }
        AdjustForResolution();
    }

    // Reposition the UI elements if the resolution changes
    void Update() {
        // Width equal to height counts as portrait, matching Start and OnEnable.
        if (cam.pixelWidth > cam.pixelHeight) {
            if (!landscape) {
                landscape = true;
                AdjustForResolution();
            }
        }
        else {
            if (landscape) {
                landscape = false;
                AdjustForResolution();
            }
        }
    }
}
