/*
 * Tracks the level buttons on one menu page and which of them is selected. Selecting a button
 * updates the menu's level stats, selects it in the UI and sets its Selected animation flag. It
 * also clears Selected and Continue on every other button.
 */
using System.Collections.Generic;
using UnityEngine;

public class Page : MonoBehaviour
{
    public MainMenuManager menuManager;
    public RectTransform buttonContainer;
    public StringReplace Header;
    public List<LevelButton> LevelButtons;
    private int buttonCount;

    public LevelButton selectedButton;

    private void OnEnable()
    {
        SelectButton(selectedButton);
    }

    public void AddLevelButton(LevelButton levelButton)
    {
        // The first button added becomes the default selection, which OnEnable selects again each
        // time the page is shown.
        if (LevelButtons == null)
        {
            LevelButtons = new List<LevelButton>();
            selectedButton = levelButton;
        }

        LevelButtons.Add(levelButton);
        buttonCount += 1;
    }

    public void SelectButton(LevelButton levelButton)
    {
        if(menuManager != null && levelButton != null)
        {
            menuManager.UpdateLevelStats(levelButton.level);
        }

        selectedButton = levelButton;

        // The loop runs to buttonCount, which counts AddLevelButton calls, not LevelButtons.Count.
        for (int i = 0; i < buttonCount; i++)
        {
            if(selectedButton == LevelButtons[i])
            {
                LevelButtons[i].button.Select();
                LevelButtons[i].button.OnSelect(null);
                LevelButtons[i].anim.SetBool("Selected", true);
                continue;
            }

            LevelButtons[i].anim.SetBool("Selected", false);
            LevelButtons[i].anim.SetBool("Continue", false);
        }
    }
}
