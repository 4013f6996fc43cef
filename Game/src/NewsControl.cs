/*
 * Joins the content of each notice into one label and hides the main screen's TransparentMark once
 * the text is set. ChangeScene starts the leave coroutine only once per instance, and TouchBack
 * passes straight to the main screen.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Home screen: the notices of m_GovernmentList. Back from here offers to quit.
/// </summary>
public class NewsControl : MonoBehaviour
{
    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    public UILabel m_Notice;
    private bool m_MenuLock;

    public void Open()
    {
        string pText = string.Empty;
        foreach (M2C_DB_GOVERNMENT_DATA Data in GData.PlayerParams.m_GovernmentList.Values)
        {
            // Each notice ends with a newline. Order follows Dictionary enumeration, not uID
            // order.
            pText += Data.content + "\n";
        }
        m_Notice.text = pText;
        m_MainScreenControll.TransparentMark.SetActive(false);
    }

    public void ChangeScene(string pNextWnd)
    {
        // m_MenuLock is never cleared, so later scene changes from this instance are ignored.
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        StartCoroutine(VestigesWndControll.Leave(pNextWnd));
    }

    public void TouchBack()
    {
        m_MainScreenControll.AppQuit();
    }
}
