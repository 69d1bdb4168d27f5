/*
 * While Rewired player 0 holds the configured action, darkens this Image 20% toward black, then
 * restores the colour captured at Start on release.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class Dim : MonoBehaviour
{
	Image image;
	Rewired.Player rewiredPlayer;
	Color startColor;
	[SerializeField] string action = "UISubmit";

	void Start ()
	{
		image = GetComponent<Image> ();
		rewiredPlayer = ReInput.players.GetPlayer (0);
		startColor = image.color;
	}

	void Update ()
	{
		if (rewiredPlayer.GetButtonDown (action)) {
			image.color = Color.Lerp (startColor, Color.black, 0.2f);
		}
		if (rewiredPlayer.GetButtonUp (action)) {
			image.color = startColor;
		}
	}
}
