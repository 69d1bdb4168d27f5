using UnityEngine;
using UnityEngine.SceneManagement;

/**
 * This stores the details about the current level and sets up everything to start properly.
 */
public class ResetManager : MonoBehaviour
{
    #region Target State
    // This value should be set to the current state when the scene starts
    [SerializeField]
    private GameManager.GameStates gameState = GameManager.GameStates.InGame;
    #endregion

    #region Addition Managers
    // Managers to spawn in if not existing
    public GameObject InputManager;
    #endregion

    void Start ()
    {
        // Reset the Input Manager only if it's already there
        bool resetInputManager = true;
        // A freshly created InputHelper is taken to be in its initial state and skips
        // ResetSettings; only one carried over from an earlier scene gets reset.
        if (InputHelper.Instance == null)
        {
            Instantiate(InputManager);
            resetInputManager = false;
        }

        // Reset transferrable scripts from last level. The others are not needed
        if (GameManager.Instance != null)
        {
            GameManager.Instance.Pause = false;
            // Set before ResetGameManager and before PlayerManager.ResetSettings, which switches
            // on GameManager.Instance.GameState.
            GameManager.Instance.GameState = gameState;
            GameManager.Instance.ResetGameManager();
        }
        if (resetInputManager)
        {
            InputHelper.Instance.ResetSettings();
        }

        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.CheckForPathfinderAchievement();
        }

        if (LanguageManager.Instance != null)
        {
            LanguageManager.Instance.PruneList();
        }

        if (gameState == GameManager.GameStates.InGame)
        {
            if (PlayerManager.Instance != null)
            {
                // Reactivated first because an earlier menu scene disables it; ResetSettings then
                // starts coroutines on it, which requires an active object.
                PlayerManager.Instance.gameObject.SetActive(true);
                PlayerManager.Instance.ResetSettings();
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.LevelStartActions();
            }
        }
        else if (gameState == GameManager.GameStates.Outro ||
            gameState == GameManager.GameStates.Credits)
        {
            // Reset the player settings for next time
            if (PlayerManager.Instance != null)
            {
                PlayerManager.Instance.gameObject.SetActive(true);
                PlayerManager.Instance.ResetSettings();
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.NonLevelActions();
            }
        }
        // Disable some unused objects
        else
        {
            if (PlayerManager.Instance != null)
            {
                // Any state other than InGame, Outro or Credits hides the persistent player
                // manager instead of destroying it.
                PlayerManager.Instance.gameObject.SetActive(false);
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.NonLevelActions();
            }
        }
    }
}
