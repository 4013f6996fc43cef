using UnityEngine;
using System.Collections.Generic;
using TELRELIN.GameData;

/// <summary>
/// Plays the lines of one _DIALOGDATA_ id, a tap (Next) each, and closes after the last.
/// </summary>
public class DialogWnd : MonoBehaviour
{
    public static DialogWnd g_Instance = null;

    public UILabel m_Name;
    public UILabel m_Text;
    private List<_DIALOGDATA_> m_Lines;
    private int m_nLine;

    void Awake()
    {
        g_Instance = this;
    }

    public static DialogWnd CreateDialogWnd(uint uDialogID, bool bMusic)
    {
        DialogWnd pWnd = (Instantiate(Resources.Load("THSGUIEx/Dialog/DialogWnd")) as GameObject).GetComponent<DialogWnd>();
        pWnd.transform.parent = GData.m_MainPanel.transform;
        pWnd.m_Lines = _DIALOGDATA_.Range(uDialogID);
        pWnd.ShowLine();
        if (bMusic && g_Instance == pWnd)
        {
            pWnd.OnMusic();
        }
        return pWnd;
    }

    public void OnMusic()
    {
        NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus04"));
    }

    void Next()
    {
        m_nLine++;
        ShowLine();
    }

    private void ShowLine()
    {
        if (m_nLine < m_Lines.Count)
        {
            m_Name.text = m_Lines[m_nLine].pName;
            m_Text.text = m_Lines[m_nLine].pText;
            return;
        }
        // Closed before OnMusic so that the music goes back to the screen below.
        gameObject.SetActive(false);
        if (g_Instance == this)
        {
            g_Instance = null;
        }
        Destroy(gameObject);
        MainScreenControll.g_Instance.OnMusic();
    }
}
