using UnityEngine;

/// <summary>
/// Shown while a screen waits for the server's reply.
/// </summary>
public class NowLoading : MonoBehaviour
{
    public static NowLoading g_Instance = null;

    public UILabel m_Text;

    private void Awake()
    {
        g_Instance = this;
    }
}
