/*
 * Shows and hides scene objects to match the game manager's quality level, where 0 to 3 select the
 * Low, Med, High and Ultra lists. For the current level, the Show list is activated and the Hide
 * list deactivated. The lists of the other levels are not touched. The switch runs in Start and
 * again on every frame where the manager's SwitchQuality flag is true.
 */
using UnityEngine;

public class QualitySwitch : MonoBehaviour
{
    [SerializeField]
    private GameObject[] LowShow;
    [SerializeField]
    private GameObject[] LowHide;
    [SerializeField]
    private GameObject[] MedShow;
    [SerializeField]
    private GameObject[] MedHide;
    [SerializeField]
    private GameObject[] HighShow;
    [SerializeField]
    private GameObject[] HighHide;
    [SerializeField]
    private GameObject[] UltraShow;
    [SerializeField]
    private GameObject[] UltraHide;

    /// <summary>
    /// Cached in Start. Update reads it every frame without fetching it again.
    /// </summary>
    GameManager gameManager;


    private void Start()
    {
        gameManager = GameManager.Instance;
        SwitchForQuality();
    }

    private void Update()
    {
        // This component only reads SwitchQuality and never resets it, so the switch repeats on
        // every frame the flag stays set.
        if (gameManager.SwitchQuality)
        {
            SwitchForQuality();
        }
    }

    private void SwitchForQuality()
    {
        // A quality outside 0 to 3 matches no case and leaves every object as it is.
        int targetQuality = gameManager.Quality;
        int length = 0;
        // In each case Show runs before Hide, so an object listed in both ends up inactive. Null
        // entries are skipped.
        switch (targetQuality)
        {
            case 0:

                length = LowShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if (LowShow[i] != null)
                        LowShow[i].SetActive(true);
                }

                length = LowHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (LowHide[i] != null)
                        LowHide[i].SetActive(false);
                }

                break;
            case 1:

                length = MedShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if (MedShow[i] != null)
                        MedShow[i].SetActive(true);
                }

                length = MedHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (MedHide[i] != null)
                        MedHide[i].SetActive(false);
                }

                break;
            case 2:
                length = HighShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if (HighShow[i] != null)
                        HighShow[i].SetActive(true);
                }

                length = HighHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (HighHide[i] != null)
                        HighHide[i].SetActive(false);
                }

                break;
            case 3:

                length = UltraShow.Length;
                for (int i = 0; i < length; i++)
                {
                    if (UltraShow[i] != null)
                        UltraShow[i].SetActive(true);
                }

                length = UltraHide.Length;
                for (int i = 0; i < length; i++)
                {
                    if (UltraHide[i] != null)
                        UltraHide[i].SetActive(false);
                }

                break;
        }
    }
}
