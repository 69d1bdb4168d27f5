/*
 * Each frame, copies CameraMaster's DepthOfField value into the depth-of-field focus distance of
 * this object's post-process volume.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class AutoDOF : MonoBehaviour
{

	DepthOfField dof;
	CameraMaster camMaster;

	void Start ()
	{
		// Edits the shared profile, so every volume using that profile gets the same focus
		// distance.
		GetComponent<PostProcessVolume> ().sharedProfile.TryGetSettings (out dof);
		camMaster = CameraMaster.Instance;
		dof.focusDistance.value = camMaster.DepthOfField;
	}

	void Update ()
	{
		if (dof) {
			dof.focusDistance.value = camMaster.DepthOfField;

		}
	}
}
