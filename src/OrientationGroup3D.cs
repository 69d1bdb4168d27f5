/*
 * Switches this object's local position, rotation and scale between a portrait pose and a
 * landscape pose, choosing landscape when the camera's pixel width is greater than its height.
 * Start reads the current orientation and applies the matching pose. After that, Update applies a
 * pose again only on frames where the orientation flips, so transform changes made between flips
 * stay in place. Each of the three properties is written only when its adjust flag is set. Reset
 * seeds both poses from the current transform, so turning on a flag moves nothing until the
 * inspector values are edited.
 */
using UnityEngine;

public class OrientationGroup3D : MonoBehaviour
{
	[SerializeField]
	private bool adjustPosition;

	[Sirenix.OdinInspector.ShowIf("adjustPosition", true)]
	[SerializeField]
	[Sirenix.OdinInspector.Indent(1)]
	private Vector3 positionPortrait;

	[Sirenix.OdinInspector.ShowIf("adjustPosition", true)]
	[SerializeField]
	[Sirenix.OdinInspector.Indent(1)]
	private Vector3 positionLandscape;

	[SerializeField]
	private bool adjustRotation;

	[Sirenix.OdinInspector.ShowIf("adjustRotation", true)]
	[SerializeField]
	[Sirenix.OdinInspector.Indent(1)]
	private Vector3 rotationPortrait;

	[Sirenix.OdinInspector.ShowIf("adjustRotation", true)]
	[SerializeField]
	[Sirenix.OdinInspector.Indent(1)]
	private Vector3 rotationLandscape;

	[SerializeField]
	private bool adjustScale;

	[Sirenix.OdinInspector.ShowIf("adjustScale", true)]
	[SerializeField]
	[Sirenix.OdinInspector.Indent(1)]
	private Vector3 scalePortrait;

	[Sirenix.OdinInspector.ShowIf("adjustScale", true)]
	[SerializeField]
	[Sirenix.OdinInspector.Indent(1)]
	private Vector3 scaleLandscape;

	/// <summary>
	/// Holds the orientation last applied, which Update compares against to detect a flip. A square
	/// viewport counts as portrait because the test is a strict greater-than.
	/// </summary>
	private bool landscape;

	[SerializeField]
	private Camera cam;

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset. Copying the current
	/// transform into both poses means the object keeps its authored placement in either
	/// orientation.
	/// </summary>
	private void Reset()
	{
		cam = Camera.main;
		positionPortrait = transform.localPosition;
		positionLandscape = transform.localPosition;
		rotationPortrait = transform.localRotation.eulerAngles;
		rotationLandscape = transform.localRotation.eulerAngles;
		scalePortrait = transform.localScale;
		scaleLandscape = transform.localScale;
	}

	private void AdjustForResolution()
	{
		// If no camera is assigned, the transform is left untouched.
		if (cam == null)
		{
			return;
		}
		if (landscape)
		{
			if (adjustPosition)
			{
				transform.localPosition = positionLandscape;
			}
			if (adjustRotation)
			{
				// Rotations are stored as Euler angles in degrees and converted to a quaternion
				// each time they are applied.
				transform.localRotation = Quaternion.Euler(rotationLandscape);
			}
			if (adjustScale)
			{
				transform.localScale = scaleLandscape;
			}
		}
		else
		{
			if (adjustPosition)
			{
				transform.localPosition = positionPortrait;
			}
			if (adjustRotation)
			{
				transform.localRotation = Quaternion.Euler(rotationPortrait);
			}
			if (adjustScale)
			{
				transform.localScale = scalePortrait;
			}
		}
	}

	private void Start()
	{
		if (cam.pixelWidth > cam.pixelHeight)
		{
			landscape = true;
		}
		else
		{
			landscape = false;
		}
		AdjustForResolution();
	}

	private void Update()
	{
		// For example, 1920×1080 reads as landscape and 1080×1920 as portrait. AdjustForResolution
		// runs once on the frame the reading changes, not every frame.
		if (cam.pixelWidth > cam.pixelHeight)
		{
			if (!landscape)
			{
				landscape = true;
				AdjustForResolution();
			}
		}
		else if (landscape)
		{
			landscape = false;
			AdjustForResolution();
		}
	}
}
