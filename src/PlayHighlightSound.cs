/*
 * Plays the UI arrow sound when the object is selected without the cursor, and the click sound
 * when its Button, if it has one, is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayHighlightSound : MonoBehaviour, ISelectHandler
{

    void Start()
    {
        if (gameObject.GetComponent<Button>())
            gameObject.GetComponent<Button>().onClick.AddListener(Click);
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Selection while the cursor is in use makes no arrow sound.
        if (gameObject.activeSelf && !InputHelper.Instance.UsingCursor)
        {
            AudioManager.Instance.PlayUIArrowSound();
        }
    }

    public void Click()
    {
        if (gameObject.activeSelf)
        {
            AudioManager.Instance.PlayUIClickSound();
        }
    }
}
