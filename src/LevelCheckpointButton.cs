/*
 * Lets a checkpoint button under a level button show that checkpoint's stats when it is selected,
 * and load the level from that checkpoint when it is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;

public class LevelCheckpointButton : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private int checkpoint;
    [SerializeField]
    private LevelButton levelButton;
    private Button button;

    private void Start()
    {
        button = GetComponent<Button>();
    }

    public void SelectOnHover()
    {
        button.Select();
        button.OnSelect(null);
    }

    public void OnSelect(BaseEventData eventData)
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // The stats call gets checkpoint minus one, so checkpoint 1 maps to index 0.
        levelButton.mainMenuManager.UpdateCheckpointStats(levelButton.level, checkpoint - 1);
    }

    public void LoadLevelFromCheckpoint()
    {
        levelButton.LoadLevel(checkpoint);
    }
}
