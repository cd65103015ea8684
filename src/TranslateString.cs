/*
 * LangString holds an Indonesian and an English text and returns the one for the current interface
 * language; any other language gives an empty string.
 */
using UnityEngine;

public class VarText
{
    
}

[System.Serializable]
public struct LangString
{
    [TextArea(3, 10)]
    [SerializeField] string Indonesia;
    [TextArea(3, 10)]
    [SerializeField] string English;

    public string Text
    {
        get
        {
            switch (InGameConfiguration.InterfaceLanguage)
            {
                case Language.Indonesia:
                    return Indonesia;
                case Language.English:
                    return English;
                default:
                    return string.Empty;
            }
        }
    }
}
