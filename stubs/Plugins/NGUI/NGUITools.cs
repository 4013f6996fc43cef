// Stands in for NGUI's NGUITools: music and sound through engine AudioSources, and SetLayer.
using UnityEngine;

public static class NGUITools
{
    private static AudioSource mMusic;
    private static AudioSource mSound;

    private static AudioSource Play(ref AudioSource pSource, string pName, AudioClip clip)
    {
        if (pSource == null)
        {
            pSource = new GameObject(pName).AddComponent<AudioSource>();
        }
        pSource.clip = clip;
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
        return Play(ref mMusic, "Music", clip);
    }

    public static AudioSource PlaySound(AudioClip clip)
    {
        // Each clip replaces the last on one source, so a new sound cuts off the previous one;
        // NGUI's PlaySound uses PlayOneShot, so its sounds overlap.
        return clip == null ? null : Play(ref mSound, "Sound", clip);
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
