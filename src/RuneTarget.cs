/*
 * Marks a rune's destination and hides its mesh renderer on Awake.
 */
using UnityEngine;

public class RuneTarget : MonoBehaviour {
    public Rune myParent;
    public Mesh gizmo;
    public Mesh gizmoOutline;

    private void Awake() {
        transform.GetComponent<MeshRenderer>().enabled = false;
    }
}
