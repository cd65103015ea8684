/*
 * Scene-level singleton that holds the canvases and the SoundHandler, which SoundHandler's static
 * methods reach through Instance. On start it hides the loading overlay and refreshes every
 * TextConfig to the current language.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CCHandler : MonoBehaviour
{
    public static CCHandler Instance;
    public CanvasGroup baseCanvas;
    public CanvasGroup overlayCanvas;
    public SoundHandler soundHandler;

    void Awake ()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);
    }

    private void Start() 
    {
        LoadingHandler.Instance.HideLoading(); 
        
        foreach (TextConfig item in FindObjectsOfType<TextConfig>())
        {
            item.RefreshLanguage();
        }
    }
}
