/*
 * Runs the closing scene. It fires the "Open" trigger on both animators, plays sound effects
 * through AudioManager and switches the music layer index between 0 and 1. It also turns on the
 * victory sound object once, unlocking an achievement if that is not already done. SkipScene stops
 * the song and fades out, then loads the "WinScreen" scene one second later. Every frame, Shake is
 * copied into the weight of the master animator's layer 1, so animating or setting Shake blends
 * that layer in.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Outro : MonoBehaviour
{
	public Animator masterAnimator;

	public Animator glowAnimator;

	[SerializeField]
	[EventRef]
	private string boomSound;

	[SerializeField]
	[EventRef]
	private string whoa;

	/// <summary>
	/// These flags make PlayWhoa and StartVictory act at most once for each instance, no matter how
	/// many times they are called.
	/// </summary>
	private bool playedWhoa;

	private bool startedVictory;

	[SerializeField]
	private GameObject victorySound;

	[Range(0f, 1f)]
	public float Shake;

	private void PlayWhoa()
	{
		if (!playedWhoa)
		{
			AudioManager.Instance.PlaySoundEffect(whoa);
			playedWhoa = true;
		}
	}

	private void StartVictory()
	{
		if (!startedVictory)
		{
			victorySound.SetActive(true);
			startedVictory = true;
			// Checking first means an achievement that is already unlocked is not unlocked again.
			if (!AchievementManager.Instance.AchievementUnlocked(9))
			{
				AchievementManager.Instance.UnlockAchievement(9, true, 2f, true);
			}
		}
	}

	private void NextLayer()
	{
		AudioManager.Instance.MusicLayer = 1;
	}

	private void PreviousLayer()
	{
		AudioManager.Instance.MusicLayer = 0;
	}

	private void PlayBoom()
	{
		AudioManager.Instance.PlaySoundEffect(boomSound);
	}

	public void LantriPressed()
	{
		masterAnimator.SetTrigger("Open");
		glowAnimator.SetTrigger("Open");
	}

	public void SkipScene()
	{
		StartCoroutine(Skip());
	}

	private IEnumerator Skip()
	{
		ToggleFade();
		// WaitForSeconds uses scaled time, so the one-second wait for the fade stretches if
		// Time.timeScale is lowered.
		yield return new WaitForSeconds(1f);
		LoadCredits();
	}

	private void ToggleFade()
	{
		AudioManager.Instance.StopCurrentSong(true);
		InputHelper.Instance.FadeAnimator.SetTrigger("FadeOut");
	}

	private void LoadCredits()
	{
		// The GameManager level, world and checkpoint values are set before the load so they are
		// already in place when WinScreen starts.
		GameManager.Instance.loadedLevel = 1;
		GameManager.Instance.loadedWorld = 2;
		GameManager.Instance.CurrentCheckpoint = 0;
		SceneManager.LoadScene("WinScreen");
	}

	private void Update()
	{
		masterAnimator.SetLayerWeight(1, Shake);
	}
}
