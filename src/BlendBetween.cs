/*
 * Each frame, places this object on the straight line between two transforms, so it follows them
 * as they move.
 */
using UnityEngine;

public class BlendBetween : MonoBehaviour
{
	[SerializeField] private Transform transformA;
	[SerializeField] private Transform transformB;
	/// <summary>
	/// 0 puts the object on transformA, 1 on transformB, and 0.5 midway between them.
	/// </summary>
	[SerializeField, Range (0, 1)] private float blend;

	void Start ()
	{
		transform.position = Vector3.Lerp (transformA.position, transformB.position, blend);
	}

	void Update ()
	{
		transform.position = Vector3.Lerp (transformA.position, transformB.position, blend);
	}
}
