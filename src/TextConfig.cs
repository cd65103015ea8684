/*
 * Sets the TextMeshProUGUI on the same object to the string for the current interface language,
 * both on enable and whenever CCHandler or InGameConfiguration calls RefreshLanguage.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class TextConfig : MonoBehaviour
{
    [Header("Language")]
    [TextArea][SerializeField] private string Indonesia;

    [TextArea][SerializeField] private string English;

    [SerializeField] private string French;

    private void OnEnable()
    {
        RefreshLanguage();
    }

    public void RefreshLanguage()
    {
        string s = string.Empty;

        switch (InGameConfiguration.InterfaceLanguage)
        {
            case Language.Indonesia:
                s = Indonesia;
                break;
            case Language.English:
                s = English;
                break;
            case Language.French:
                s = French;
                break;
        }

        // An empty string for the language leaves the existing text unchanged.
        if (s.Length > 0)
            GetComponent<TextMeshProUGUI>().SetText(s);
    }
}
