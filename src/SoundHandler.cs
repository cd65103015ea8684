/*
 * Plays background music and effects from two AudioSources, picking clips by index from arrays set
 * in the inspector. The static methods reach the scene's instance through
 * CCHandler.Instance.soundHandler, so they need a CCHandler in the loaded scene.
 */
using UnityEngine;

public class SoundHandler : MonoBehaviour
{
    [SerializeField] ClipInfo[] BGMClips;
    [SerializeField] ClipInfo[] SFXClips;

    [SerializeField] AudioSource BGMSource;
    [SerializeField] AudioSource SFXSource;

    public static int CurrentBGMIndex;

    public void PlayBGM(int id)
    {
        BGMSource.Stop();

        BGMSource.clip = BGMClips[id].Clip;

        BGMSource.Play();
    }


    public void PlaySound(int id)
    {
        // One-shots can overlap each other and any looping clip.
        SFXSource.PlayOneShot(SFXClips[id].Clip);
    }

    public void PlaySoundRepeat(int id)
    {
        // Replaces whatever is playing on the effects source.
        SFXSource.Stop();

        SFXSource.clip = SFXClips[id].Clip;
        SFXSource.loop = true;

        SFXSource.Play();
    }

    public void StopSound()
    {
        SFXSource.Stop();
    }

    public static void ChangeBGM(int bgmIndex)
    {
        // Repeated requests for the current track are ignored; CurrentBGMIndex starts at 0, so an
        // initial ChangeBGM(0) plays nothing.
        if (CurrentBGMIndex == bgmIndex) return;
        
        CurrentBGMIndex = bgmIndex;

        CCHandler.Instance.soundHandler.PlayBGM(bgmIndex);
    }

    public static void PlaySFX(int sfxIndex)
    {
        CCHandler.Instance.soundHandler.PlaySound(sfxIndex);
    }

    public static void PlaySFXRepeat(int id)
    {
        CCHandler.Instance.soundHandler.PlaySoundRepeat(id);
    }

    public static void StopSFX()
    {
        CCHandler.Instance.soundHandler.StopSound();
    }
}

[System.Serializable]
struct ClipInfo
{
    [SerializeField] string clipName;
    [SerializeField] AudioClip clip;
    public AudioClip Clip => clip;
}
