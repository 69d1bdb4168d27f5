using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton created by ResetManager from its InputManager prefab. It holds the screen
/// fade, the Rewired mouse, the achievement popup and the quality notice.
/// </summary>
public class InputHelper : MonoBehaviour
{
    public static InputHelper Instance;

    // Triggers FadeOut, FadeOutQuick and FadeOutSlow cover the screen before a scene change
    public Animator FadeAnimator;
    public Rewired.Components.PlayerMouse mouse;

    [Header("Achievement Popup")]
    [SerializeField]
    Animator achievementAnimator;
    [SerializeField]
    Image achievementImage;
    [SerializeField]
    StringReplace achievementName;

    [Header("Quality Notice")]
    [SerializeField]
    Animator qualityNoticeAnimator;
    [SerializeField]
    StringReplace qualityNoticeText;

    /// <summary>
    /// The mouse and touch steer a cursor; the keyboard and gamepad steer selections.
    /// </summary>
    public bool UsingCursor
    {
        get
        {
            return GameManager.Instance.InputMethod == GameManager.InputMethods.Mouse ||
                GameManager.Instance.InputMethod == GameManager.InputMethods.Touch;
        }
    }
    // Last frame's UsingCursor, so others can detect a change this frame.
    public bool UsingCursorDelta
    {
        get
        {
            return GameManager.Instance.InputMethodDelta == GameManager.InputMethods.Mouse ||
                GameManager.Instance.InputMethodDelta == GameManager.InputMethods.Touch;
        }
    }

    void Awake()
    {
        // The first instance is detached from its parent so DontDestroyOnLoad can apply to it.
        // Later duplicates destroy themselves.
        if (Instance == null)
        {
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Instance = this;

            ResetSettings();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called by ResetManager at the start of each scene after the first.
    /// </summary>
    public void ResetSettings()
    {
    }

    /// <summary>
    /// Fills the popup the way the main menu's achievement panel is filled, then plays it.
    /// </summary>
    public void ShowAchievementUnlock(int ID)
    {
        achievementImage.sprite = AchievementManager.Instance.Achievements[ID].Sprite;
        achievementName.key = "achievement_" + ((ID < 10) ? "0" : "") + ID + "_name";
        achievementName.SwitchText(LanguageManager.Instance.currentLanguage);
        achievementAnimator.SetTrigger("Show");
    }

    /// <summary>
    /// Tells the player the quality was lowered; the notice's text uses the key "CurrentQuality".
    /// </summary>
    public void IssueQualityNotice()
    {
        qualityNoticeText.SwitchText(LanguageManager.Instance.currentLanguage);
        qualityNoticeAnimator.SetTrigger("Show");
    }
}
