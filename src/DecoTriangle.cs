/*
 * Inspector data holder: two gradients, a length and a thickness, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecoTriangle : MonoBehaviour
{
    public Gradient mainCol;
    public Gradient shadowCol;
    public float length = 1f;
    public float thickness = 1f;
}
