/*
 * Toggles the SystemMusic pref between 0 and 1, shows the matching _STRINGDATA_ entry in m_Music,
 * and then calls the main screen's OnMusic. A missing pref counts as 1, so 3002 shows by default.
 * Back leaves for NewsWnd, and ChangeScene runs at most once per instance.
 */
using UnityEngine;
using TELRELIN.GameData;

/// <summary>
/// Settings: the music switch kept in the SystemMusic pref.
/// </summary>
public class SetWndControll : MonoBehaviour
{
    public enum Scene
    {
        MENU
    }
    public Scene m_NowScene = Scene.MENU;
    public UILabel m_Music;
    private bool m_MenuLock;

    void Start()
    {
        ShowMusic();
        MainScreenControll.g_Instance.TransparentMark.SetActive(false);
    }

    void Music()
    {
        // Example: an absent pref reads as 1, so the first toggle stores 0. The label then shows
        // 3003.
        PlayerPrefs.SetInt("SystemMusic", PlayerPrefs.GetInt("SystemMusic", 1) == 0 ? 1 : 0);
        ShowMusic();
        MainScreenControll.g_Instance.OnMusic();
    }

    private void ShowMusic()
    {
        m_Music.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(PlayerPrefs.GetInt("SystemMusic", 1) == 0 ? 3003u : 3002u).pString;
    }

    public void ChangeScene(string pNextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        StartCoroutine(VestigesWndControll.Leave(pNextWnd));
    }

    public void TouchBack()
    {
        MainScreenControll.g_Instance.CallLeave("NewsWnd");
    }
}
