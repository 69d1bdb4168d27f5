/*
 * A page indicator: pressing it switches the main menu to its page, and UpdateSprite shows the
 * filled sprite only when its page is the current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageButton : MonoBehaviour
{
    [Header("Automatically Set By MainMenu")]
    public MainMenuManager mainMenuManager;
    public Page pageContainer;

    [Header("Manually Set")]
    [SerializeField]
    private Sprite filledSprite;
    [SerializeField]
    private Sprite emptySprite;
    [SerializeField]
    private Image buttonSprite;


    public void SwitchPage()
    {
        // The target page is given by its sibling index. The second argument is true when the
        // target comes after the current page, so going from index 1 to index 3 gives true.
        if (pageContainer != mainMenuManager.currentPage)
            mainMenuManager.SwitchToPage(pageContainer.transform.GetSiblingIndex(), pageContainer.transform.GetSiblingIndex() > mainMenuManager.currentPage.transform.GetSiblingIndex(), null, true);
    }

    public void UpdateSprite()
    {
        if(pageContainer == mainMenuManager.currentPage)
        {
            buttonSprite.sprite = filledSprite;
            return;
        }
        buttonSprite.sprite = emptySprite;
    }
}
