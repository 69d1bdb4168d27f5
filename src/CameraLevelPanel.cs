/*
 * Forwards level-end actions from this panel to GameManager: completing the level, loading the
 * main menu, or calling RestartLevel(false).
 */
using UnityEngine;


public class CameraLevelPanel : MonoBehaviour
{
    private void LoadNextLevel()
    {
        GameManager.Instance.LevelComplete();
    }

    private void LoadMainMenu()
    {
        GameManager.Instance.LoadMainMenu();
    }

    private void RestartCheckpoint()
    {
        GameManager.Instance.RestartLevel(false);
    }
}
