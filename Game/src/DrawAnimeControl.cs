using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Shows the drawn heroes (id and rank) with its own music; a tap (Close) returns to the draw.
/// </summary>
public class DrawAnimeControl : MonoBehaviour
{
    public static DrawAnimeControl g_Instance = null;

    [HideInInspector]
    public DrawWndControl m_DrawWndControl;

    void Awake()
    {
        g_Instance = this;
    }

    public void Open(DB_HERO_DATA[] Heros)
    {
        foreach (DB_HERO_DATA Hero in Heros)
        {
            VestigesWndControll.AddRow(transform, Hero.heroID, "RANK " + Hero.rank);
        }
    }

    public void OnMusic()
    {
        NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus05"));
    }

    public void Close()
    {
        gameObject.SetActive(false);
        g_Instance = null;
        Destroy(gameObject);
        m_DrawWndControl.AnimeOver();
        MainScreenControll.g_Instance.OnMusic();
    }
}
