/*
 * Turns particle emission on and off according to GameManager's current checkpoint, with
 * ActiveDuration's x and y rounded to the first and last checkpoint. Start enables emission at
 * once when the checkpoint is already in range, or deactivates the object when it is past the
 * range. Otherwise Update enables emission once the checkpoint reaches start. When the checkpoint
 * reaches end, emission stops and the object is deactivated 8 seconds later.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

public class ParticleController : MonoBehaviour
{
	[MinMaxSlider(0f, 6f, true)]
	[Tooltip("What checkpoints it will remain active for")]
	public Vector2 ActiveDuration;

	private int start;

	private int end;

	private bool started;

	private bool ended;

	private ParticleSystem particles;

	private ParticleSystem.EmissionModule emit;

	private void Start()
	{
		particles = GetComponent<ParticleSystem>();
		emit = particles.emission;
		// For example, an ActiveDuration of (1.4, 3.6) rounds to checkpoints 1 through 4.
		start = Mathf.RoundToInt(ActiveDuration.x);
		end = Mathf.RoundToInt(ActiveDuration.y);
		if (GameManager.Instance.CurrentCheckpoint >= start)
		{
			if (GameManager.Instance.CurrentCheckpoint <= end)
			{
				EnableParticles(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	private void Update()
	{
		if (!started)
		{
			if (GameManager.Instance.CurrentCheckpoint >= start)
			{
				EnableParticles(true);
			}
		}
		else if (!ended && GameManager.Instance.CurrentCheckpoint >= end)
		{
			EnableParticles(false);
		}
	}

	private void EnableParticles(bool on)
	{
		if (on)
		{
			started = on;
		}
		else
		{
			// Setting ended before starting the coroutine stops Update from starting a second
			// deactivation on later frames.
			ended = true;
			StartCoroutine(Deactivate(8f));
		}
		emit.enabled = on;
	}

	private IEnumerator Deactivate(float time)
	{
		yield return new WaitForSeconds(time);
		gameObject.SetActive(false);
	}
}
