/*
 * Asks the language manager to switch to the stored language ID.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
    public int LanguageID;
    

    public void SwitchLanguage()
    {
        LanguageManager.Instance.SwitchLanguage(LanguageID);
    }

}
