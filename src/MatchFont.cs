/*
 * Gives a language-name label its own language's font. The label text is compared with each
 * language's native name. On the first match the font is applied, plus the shadow material when
 * useDropShadow is set.
 */
using UnityEngine;
using TMPro;

public class MatchFont : MonoBehaviour
{
    [SerializeField]
    private bool useDropShadow;
    private void Start()
    {
        UpdateFont();
    }

    public void UpdateFont()
    {
        if(GetComponent<TextMeshProUGUI>() != null)
        {
            TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
            for(int i = 0; i < LanguageManager.Instance.Languages.Count; i++)
            {
                if(text.text == LanguageManager.Instance.Languages[i].nativeName)
                {
                    Language language = LanguageManager.Instance.Languages[i];
                    text.font = language.mainTmpFont;

                    // Without drop shadow the loop stops here and the font material is left as it
                    // is.
                    if (!useDropShadow)
                        break;
                    text.fontMaterial = language.mainTmpFontShadowMaterial;


                    break;
                }
            }
        }

    }
}
