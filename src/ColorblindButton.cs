/*
 * Lets a player pick one of three colour profiles held by ColorManager. Start tints the three
 * buttons with each profile's GUI colour, and a press stores the chosen index and then refreshes
 * the profile picture and highlights.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorblindButton : MonoBehaviour
{
	[Range (1, 3)]
	[SerializeField] int PlayerNumber = 1;
	[SerializeField] Image ProfilePicture;

	[SerializeField] private Image[] ButtonColors;
	[SerializeField] private Image[] Highlights;



	void Start ()
	{
		// Needs at least three entries in ButtonColors and in the player's colorProfiles.
		for (int i = 0; i < 3; i++) {
			ButtonColors [i].color = ColorManager.Instance.playerColors [PlayerNumber].colorProfiles [i].GUI;
		}
		UpdateButtonVisuals ();
	}

	public void UpdateButtonVisuals ()
	{
		SwapColorProfile (ColorManager.Instance.playerColors [PlayerNumber].ActiveProfile);
	}

	public void ColorButtonPressed (int index)
	{
		ColorManager.Instance.playerColors [PlayerNumber].ActiveProfile = index;
		UpdateButtonVisuals ();
	}

	void SwapColorProfile (int index)
	{

		ProfilePicture.sprite = ColorManager.Instance.playerColors [PlayerNumber].CurrentProfile.profilePic;

		// Only the highlight at the chosen index stays active; for example, index 1 shows
		// Highlights[1] and hides 0 and 2.
		for (int i = 0; i < 3; i++) {
			if (i == index) {
				Highlights [i].gameObject.SetActive (true);
			} else {
				Highlights [i].gameObject.SetActive (false);
			}
		}

	}
}
