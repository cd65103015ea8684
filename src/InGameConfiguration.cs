/*
 * Holds the interface language shared by every TextConfig and LangString, and handles the language
 * and mute toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameConfiguration : MonoBehaviour
{
    public static Language InterfaceLanguage;

    public void ChangeLanguage(Toggle t)
    {
        // Toggle on selects Indonesia and off selects English; French cannot be chosen here.
        InterfaceLanguage = t.isOn ? Language.Indonesia : Language.English;

        foreach (TextConfig item in FindObjectsOfType<TextConfig>())
        {
            item.RefreshLanguage();
        }
    }

    public void SetSoundMute(Toggle t)
    {
        AudioListener.pause = t.isOn;
    }
}

public enum Language
{
    Indonesia,
    English,
    French
}
