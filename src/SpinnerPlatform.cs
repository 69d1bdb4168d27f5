/*
 * Declares a component type with no fields, methods or behaviour.
 */
using UnityEngine;

public class SpinnerPlatform : MonoBehaviour {
}
