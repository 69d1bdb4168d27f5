/*
 * Tints every text and line with one color when the current checkpoint is 0, and hides the object
 * otherwise; an animator can set updateAlpha and alpha to refresh the fade each frame.
 */
using UnityEngine;

public class LevelName : MonoBehaviour
{
	public Color color;
	[SerializeField] private TMPro.TextMeshPro[] texts;
	[SerializeField] private LineRenderer[] lines;

	[Header("Animator Controlled")]
	public bool updateAlpha = false;
	public float alpha = 0f;

	private void Start()
	{
		if (GameManager.Instance.CurrentCheckpoint == 0) {
			UpdateColors();
		} else {
			gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (updateAlpha) UpdateColors();
	}

	private void UpdateColors()
	{
		Color c = color;

		// Outside play mode, the color keeps its own alpha.
		if (Application.isPlaying)
		{
			c.a = alpha;
		}

		foreach (var t in texts)
		{
			t.color = c;
		}

		foreach (var l in lines)
		{
			l.startColor = c;
			l.endColor = c;
		}
	}

	void TurnOff()
	{
		gameObject.SetActive(false);
	}
}
