// Stands in for NGUI's NGUITools: music and sound through engine AudioSources, and SetLayer.
using UnityEngine;

public static class NGUITools
{
    private static AudioSource mMusic;
    private static AudioSource mSound;

    private static AudioSource Play(ref AudioSource pSource, string pName, AudioClip clip, bool bLoop)
    {
        if (pSource == null)
        {
            pSource = new GameObject(pName).AddComponent<AudioSource>();
        }
        pSource.clip = clip;
        pSource.loop = bLoop;
        pSource.Play();
        return pSource;
    }

    public static AudioSource PlayMusic(AudioClip clip)
    {
        if (clip == null)
        {
            if (mMusic != null)
            {
                mMusic.Stop();
            }
            return null;
        }
        return Play(ref mMusic, "Music", clip, true);
    }

    public static AudioSource PlaySound(AudioClip clip)
    {
        return clip == null ? null : Play(ref mSound, "Sound", clip, false);
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }
}
