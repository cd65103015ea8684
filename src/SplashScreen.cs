/*
 * Shows each splash image in turn: it fades in over about 1 s, holds for its duration, fades out,
 * then pauses 1 s. Afterwards it shows the loading overlay and loads the named scene, and
 * CCHandler hides the overlay once that scene starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
    [SerializeField] SplashImage[] splashImages;
    [SerializeField] string sceneToLoad;
    public Image container;
    
    IEnumerator Start()
    {
        Color c = Color.white;

        foreach (SplashImage si in splashImages)
        {
            c.a = 0f;

            container.sprite = si.image;

            float elapsed = 0f;
            
            while (elapsed < 1f)
            {
                elapsed += Time.deltaTime;
                c.a = elapsed;

                container.color = c;

                yield return null;
            }

            yield return new WaitForSeconds(si.duration);

            // elapsed counts back down from its fade-in value, so the fade-out takes about as long
            // as the fade-in; e.g. a 2 s duration gives roughly 5 s per image.
            while (elapsed > 0f)
            {
                Debug.Log("mlaku");
                elapsed -= Time.deltaTime;
                c.a = elapsed;
                container.color = c;

                yield return null;
            }
            yield return new WaitForSeconds(1f);
        }

        LoadingHandler.Instance.ShowLoading();
        SceneManager.LoadScene(sceneToLoad);
    }
}

[System.Serializable]
public struct SplashImage
{
    public Sprite image;
    public float duration;
}
