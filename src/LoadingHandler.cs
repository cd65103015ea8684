/*
 * Keeps one loading overlay alive across scene loads; ShowLoading makes its CanvasGroup visible
 * and input-blocking and spins the icon, and HideLoading reverses both.
 */
using System.Collections;
using UnityEngine;

public class LoadingHandler : MonoBehaviour
{
    public static LoadingHandler Instance;
    [SerializeField] Transform loadingIcon;
    CanvasGroup canvas;
    void Awake ()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
            Destroy(gameObject);
    }

    private void Start()
    {
        canvas = GetComponent<CanvasGroup>();
    }

    public void ShowLoading()
    {
        canvas.alpha = 1f;
        canvas.blocksRaycasts = true;
        StartCoroutine(Rotate());
    }

    public void HideLoading()
    {
        // Stopping all coroutines ends the endless Rotate loop, which has no exit of its own.
        StopAllCoroutines();
        canvas.alpha = 0f;
        canvas.blocksRaycasts = false;
    }

    IEnumerator Rotate()
    {
        while (true)
        {
            // Turns -100 degrees per second about the z axis.
            loadingIcon.Rotate(0f, 0f, -100f * Time.deltaTime);
            yield return null;
        }
    }
}
