using UnityEngine;

/// <summary>
/// Applies a portrait or landscape position, rotation and scale to this transform, chosen by
/// whether the camera is wider than tall; each channel is touched only when its adjust flag is set.
/// </summary>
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

	private bool landscape;

	[SerializeField]
	private Camera cam;

	/// <summary>
	/// Seeds both orientation sets from the current local transform so enabling a flag changes
	/// nothing until the values are edited.
	/// </summary>
	private void Reset()
	{
		cam = Camera.main;
		positionPortrait = base.transform.localPosition;
		positionLandscape = base.transform.localPosition;
		rotationPortrait = base.transform.localRotation.eulerAngles;
		rotationLandscape = base.transform.localRotation.eulerAngles;
		scalePortrait = base.transform.localScale;
		scaleLandscape = base.transform.localScale;
	}

	private void AdjustForResolution()
	{
		// With no camera the transform is left untouched; Start and Update still read the camera
		// directly.
		if (!(cam != null))
		{
			return;
		}
		if (landscape)
		{
			if (adjustPosition)
			{
				base.transform.localPosition = positionLandscape;
			}
			if (adjustRotation)
			{
				base.transform.localRotation = Quaternion.Euler(rotationLandscape);
			}
			if (adjustScale)
			{
				base.transform.localScale = scaleLandscape;
			}
		}
		else
		{
			if (adjustPosition)
			{
				base.transform.localPosition = positionPortrait;
			}
			if (adjustRotation)
			{
				base.transform.localRotation = Quaternion.Euler(rotationPortrait);
			}
			if (adjustScale)
			{
				base.transform.localScale = scalePortrait;
			}
		}
	}

	private void Start()
	{
		// A square viewport counts as portrait because the test is strictly greater.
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

	/// <summary>
	/// Reapplies only when the orientation flips, so manual transform changes survive until the
	/// next flip.
	/// </summary>
	private void Update()
	{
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
