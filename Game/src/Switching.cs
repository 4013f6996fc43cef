using UnityEngine;
using System.Collections;

/// <summary>
/// The curtain between the title and the main screen.
/// </summary>
public class Switching : MonoBehaviour
{
    public static Switching g_Instance = null;

    public UISprite m_Curtain;

    private void Awake()
    {
        g_Instance = this;
    }

    public IEnumerator Co()
    {
        // fades out in half a second, then goes away
        float fStart = Time.time;
        while (Time.time - fStart < 0.5f)
        {
            m_Curtain.color = new Color(0f, 0f, 0f, 1f - (Time.time - fStart) / 0.5f);
            yield return null;
        }
        Destroy(gameObject);
    }
}
