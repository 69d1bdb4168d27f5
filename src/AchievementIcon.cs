/*
 * Shows one achievement slot in the main menu. On start it draws the number ID+1. If the
 * achievement is unlocked, it shows that achievement's sprite at full opacity with a checkmark;
 * otherwise it shows the shared locked sprite at half alpha with no checkmark. Selecting it, by UI
 * navigation or through SelectOnHover, reports its ID to the main menu manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class AchievementIcon : MonoBehaviour, ISelectHandler
{
    [SerializeField] private MainMenuManager mainMenuManager;
    [SerializeField] int ID;

    [SerializeField]Image sprite;

    [SerializeField] TextMeshProUGUI numberText;

    [SerializeField] GameObject checkmark;

    Button button;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
        UpdateImage();
        // The displayed number is one-based, so ID 0 shows as 1.
        numberText.text = (1 + ID).ToString();
    }

    public void SelectOnHover()
    {
        button.Select();
        // OnSelect ignores its event data, so passing null works, and the info shows on hover
        // straight away.
        OnSelect(null);
    }

    public void OnSelect(BaseEventData eventData)
    {
        ShowInfo();
    }

    public void ShowInfo()
    {
        mainMenuManager.AchievementButtonPressed(ID);
    }

    public void UpdateImage()
    {
        if (AchievementManager.Instance.Achievements[ID].Unlocked)
        {
            checkmark.SetActive(true);
            sprite.color = new Color(1, 1, 1, 1);
            sprite.sprite = AchievementManager.Instance.Achievements[ID].Sprite;
        }
        else
        {
            checkmark.SetActive(false);
            sprite.color = new Color(1, 1, 1, 0.5f);
            sprite.sprite = AchievementManager.Instance.LockedSprite;
        }
    }
}
