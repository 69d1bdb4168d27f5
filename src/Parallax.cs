/*
 * Scrubs the float parameter "time" on the root Animator between 0 and 1, driven by touch or mouse
 * drags, the mouse wheel and input axes. StartDrag begins a drag only when a UI raycast hits an
 * object named "Parallax". While the drag lasts, Update maps vertical pointer travel, as a share
 * of screen height and past a dead zone, onto that value and records pointer deltas for each
 * frame. EndDrag either fires the intro or outro transition when near the end over the right
 * button, or averages the recorded deltas into a fling. The fling becomes a sine-eased glide. Once
 * triggeredNextScene is set, all input is ignored.
 */
using Rewired;
using Rewired.Components;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Parallax : MonoBehaviour
{
	private bool triggeredNextScene;

	private Animator animator;

	private bool canContinue;

	private float animTime;

	private float startTime;

	/// <summary>
	/// Duration in seconds of the current glide. The 0.4 default applies only until a fling or
	/// scroll sets it.
	/// </summary>
	private float lerpTime = 0.4f;

	private float stopLerp;

	[Header("Velocity Calculations")]
	[MinMaxSlider(0f, 1f, true)]
	public Vector2 lerpTimes = new Vector2(0.05f, 0.5f);

	public float maxVelocity = 30f;

	[SerializeField]
	private float minimumDragPercent = 0.1f;

	public float scrollModifierWheelArrows = 0.01f;

	public Intro intro;

	public Outro outro;

	private RectTransform center;

	private float startLerp;

	private float currentLerpTime;

	private bool dragging;

	private bool useLerp;

	[SerializeField]
	private float dampPercent = 0.5f;

	/// <summary>
	/// Holds a rolling window of pointer Y deltas. Update adds one at the end and removes one from
	/// the front on each dragging frame, so the length stays at previousVelocityCount.
	/// </summary>
	private List<float> previousVelocity;

	private int previousVelocityCount;

	private float previousY;

	private float averageVelocity;

	private float touchDownY;

	private bool activated;

	private bool canScroll;

	private float minimumDragPercentAdjusted;

	private float scrollModifier;

	private GameManager gameManager;

	private Rewired.Player rewiredPlayer;

	private PlayerMouse rewiredMouse;

	private bool invert;

	/// <summary>
	/// Clamps to [0,1] and mirrors the stored value into the animator's "time" parameter. For
	/// example, setting 1.3 stores and sends 1.
	/// </summary>
	public float AnimTime
	{
		get
		{
			return animTime;
		}
		set
		{
			if (value < 0f)
			{
				animTime = 0f;
				animator.SetFloat("time", 0f);
			}
			else if (value > 1f)
			{
				animTime = 1f;
				animator.SetFloat("time", 1f);
			}
			else
			{
				animTime = value;
				animator.SetFloat("time", value);
			}
		}
	}

	/// <summary>
	/// EndDrag writes the field directly, so a fling target can fall outside 0..1. The AnimTime
	/// setter still clamps the value the glide produces.
	/// </summary>
	public float StopLerp
	{
		set
		{
			if (value < 0f)
			{
				stopLerp = 0f;
			}
			else if (value > 1f)
			{
				stopLerp = 1f;
			}
			else
			{
				stopLerp = value;
			}
		}
	}

	private void Start()
	{
		gameManager = GameManager.Instance;
		rewiredPlayer = ReInput.players.GetPlayer(0);
		rewiredMouse = InputHelper.Instance.mouse;
		animator = transform.root.GetComponent<Animator>();
		center = GetComponent<RectTransform>();
		previousVelocityCount = 4;
		previousY = 0f;
		ResetVelocity();
		invert = gameManager.Invert;
	}

	private void ResetVelocity()
	{
		previousVelocity = new List<float>();
		for (int i = 0; i < previousVelocityCount; i++)
		{
			previousVelocity.Add(0f);
		}
	}

	public void StartDrag()
	{
		if (triggeredNextScene)
		{
			return;
		}
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		if (gameManager.InputMethod == GameManager.InputMethods.Touch)
		{
			pointerEventData.position = Input.GetTouch(0).position;
		}
		else
		{
			pointerEventData.position = rewiredMouse.screenPosition;
		}
		List<RaycastResult> raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEventData, raycastResults);
		// Only a hit on "Parallax" starts a drag. Otherwise the drag state is unchanged and only
		// the velocity window is cleared.
		if (raycastResults.Count > 0)
		{
			foreach (RaycastResult result in raycastResults)
			{
				if (result.gameObject.name == "Parallax")
				{
					dragging = true;
					// A press that starts at the very end may count as a button tap in EndDrag.
					// Update clears canContinue once the pointer passes the dead zone, so a real
					// drag is not read as a tap.
					if (animTime > 0.98f)
					{
						canContinue = true;
					}
					else
					{
						canContinue = false;
					}
					canScroll = false;
					// Records the animation position at touch-down as the baseline that drag
					// offsets are measured from.
					startTime = animTime;
					touchDownY = pointerEventData.position.y;
					previousY = touchDownY;
					// Near the end, the dead zone grows to 20% of screen height so a tap on the
					// end button is not mistaken for a scroll.
					if (animTime > 0.95f)
					{
						minimumDragPercentAdjusted = 0.2f;
					}
					else
					{
						minimumDragPercentAdjusted = minimumDragPercent;
					}
					break;
				}
			}
		}
		ResetVelocity();
	}

	public void EndDrag()
	{
		if (triggeredNextScene)
		{
			return;
		}
		bool shouldFling = true;
		if (animTime > 0.97f && canContinue)
		{
			PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
			if (gameManager.InputMethod == GameManager.InputMethods.Touch)
			{
				pointerEventData.position = Input.GetTouch(0).position;
			}
			else
			{
				pointerEventData.position = rewiredMouse.screenPosition;
			}
			List<RaycastResult> raycastResults = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointerEventData, raycastResults);
			if (raycastResults.Count > 0)
			{
				foreach (RaycastResult result in raycastResults)
				{
					// Whichever of intro or outro is assigned decides which button name counts,
					// and a hit skips the fling.
					if (result.gameObject.name == "06-DoorButton" && intro != null)
					{
						triggeredNextScene = true;
						intro.DoorButtonPressed();
						shouldFling = false;
						break;
					}
					if (result.gameObject.name == "06-LantriButton" && outro != null)
					{
						outro.LantriPressed();
						triggeredNextScene = true;
						shouldFling = false;
						break;
					}
				}
			}
		}
		if (!shouldFling)
		{
			return;
		}
		// For example, deltas of 10, 20, 30 and 40 px average to 25. The glide length is then
		// 25×0.025 = 0.625 s, clamped to 0.5 by the default lerpTimes. The target is animTime +
		// 25×0.0018, that is 0.045 ahead. A positive delta means the pointer moved up, which also
		// advances the animation during the drag, so the fling keeps the drag's direction.
		averageVelocity = 0f;
		for (int i = 0; i < previousVelocityCount; i++)
		{
			averageVelocity += previousVelocity[i];
		}
		averageVelocity /= previousVelocityCount;
		if (averageVelocity > maxVelocity)
		{
			averageVelocity = maxVelocity;
		}
		else if (averageVelocity < -maxVelocity)
		{
			averageVelocity = -maxVelocity;
		}
		lerpTime = Mathf.Abs(averageVelocity) * 0.025f;
		if (lerpTime < lerpTimes.x)
		{
			lerpTime = lerpTimes.x;
		}
		if (lerpTime > lerpTimes.y)
		{
			lerpTime = lerpTimes.y;
		}
		startLerp = animTime;
		stopLerp = animTime + averageVelocity * 0.0018f;
		currentLerpTime = 0f;
		useLerp = true;
		// Clearing dragging lets the glide block in Update run.
		dragging = false;
	}

	private void Update()
	{
		if (triggeredNextScene)
		{
			return;
		}
		// Touch input takes priority. The mouse and controller path is read only when no finger is
		// down.
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			switch (touch.phase)
			{
			case TouchPhase.Began:
				StartDrag();
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				EndDrag();
				break;
			}
		}
		else
		{
			// Scroll axes are read only while the left mouse button is up, so the wheel does not
			// fight a mouse drag. The wheel is weighted four times as much as the other axes.
			if (!rewiredPlayer.GetButton("MouseLeftButton"))
			{
				float scrollInput = -(rewiredPlayer.GetAxis("MouseWheel") * 4f) - rewiredPlayer.GetAxis("UIVertical") - rewiredPlayer.GetAxis("Scroll");
				if (!InputHelper.Instance.UsingCursor)
				{
					scrollInput -= rewiredPlayer.GetAxis("MouseY");
				}
				if (invert)
				{
					scrollInput *= -1f;
				}
				float scrollSpeed = scrollModifierWheelArrows;
				if (rewiredPlayer.GetButton("MouseSpeedUp"))
				{
					scrollSpeed *= 2f;
				}
				if (rewiredPlayer.GetButton("MouseSlowDown"))
				{
					scrollSpeed *= 0.5f;
				}
				if (scrollInput == 0f)
				{
					// With no scroll input, pressing submit near the end triggers the same
					// transition as pressing the button.
					if (animTime > 0.98f && rewiredPlayer.GetButtonDown("UISubmit"))
					{
						if (intro != null)
						{
							triggeredNextScene = true;
							intro.DoorButtonPressed();
						}
						if (outro != null)
						{
							triggeredNextScene = true;
							outro.LantriPressed();
						}
					}
				}
				else
				{
					if (useLerp)
					{
						useLerp = false;
					}
					startLerp = animTime;
					// Each frame of axis input restarts an eased glide; e.g. scrollInput 1 with modifier
					// 0.01 aims 0.01 ahead over 0.15 s.
					stopLerp = Mathf.Clamp01(animTime + scrollInput * scrollSpeed);
					// The glide length grows with the size of the input. This branch runs only
					// when the input is nonzero, so the division by lerpTime in the glide is never
					// by zero here.
					lerpTime = Mathf.Abs(scrollInput) * 0.15f;
					currentLerpTime = 0f;
					useLerp = true;
				}
			}
			if (rewiredPlayer.GetButtonDown("MouseLeftButton"))
			{
				StartDrag();
			}
			if (rewiredPlayer.GetButtonUp("MouseLeftButton"))
			{
				EndDrag();
			}
		}
		if (!dragging && useLerp)
		{
			currentLerpTime += Time.deltaTime;
			if (currentLerpTime > lerpTime)
			{
				currentLerpTime = lerpTime;
				useLerp = false;
			}
			float progress = currentLerpTime / lerpTime;
			// Sine easing makes the glide start fast and slow at the end. For example, at half the
			// duration progress is about 0.707.
			progress = Mathf.Sin(progress * Mathf.PI * 0.5f);
			AnimTime = Mathf.Lerp(startLerp, stopLerp, progress);
		}
		// Pointer drag mapping applies only when the input method is mouse or touch.
		if (!dragging || (gameManager.InputMethod != GameManager.InputMethods.Mouse && gameManager.InputMethod != GameManager.InputMethods.Touch))
		{
			return;
		}
		float pointerY = (gameManager.InputMethod != GameManager.InputMethods.Touch) ? rewiredMouse.screenPosition.y : Input.GetTouch(0).position.y;
		float dragDistance = touchDownY - pointerY;
		float dragPercent = dragDistance / Screen.height;
		// Until the drag passes the threshold, offsets are zeroed and the animation stays at
		// startTime. When it crosses, scrollModifier stores the distance so motion starts from
		// zero instead of jumping. For example, with a 1000 px screen and threshold 0.1, the
		// pointer must move 100 px. If it crosses at 120 px, another 50 px gives 0.05, which
		// dampPercent 0.5 turns into 0.025.
		if (!canScroll)
		{
			if (Mathf.Abs(dragPercent) > minimumDragPercentAdjusted)
			{
				canScroll = true;
				scrollModifier = dragDistance;
				canContinue = false;
			}
			dragDistance = 0f;
		}
		else
		{
			dragDistance -= scrollModifier;
		}
		dragPercent = dragDistance / Screen.height;
		float dampedPercent = dragPercent * dampPercent;
		AnimTime = startTime - dampedPercent;
		float velocity = pointerY - previousY;
		previousVelocity.Add(velocity);
		previousVelocity.RemoveAt(0);
		previousY = pointerY;
	}
}
