/*
 * Lists friends, friend requests and mails as rows under the menu, and opens one mail at a time.
 * Each Open destroys the old rows and rebuilds them from GData.PlayerParams, so returning from a
 * mail refreshes the list. Friend ids above the stored m_lFriendNumber are shown as new, and the
 * highest id seen is posted so the stored number catches up. An unread mail is reported read when
 * opened.
 */
using UnityEngine;
using System.Collections.Generic;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Friends, friend requests and mails. Opening marks the friends seen; ReadMail(id) opens a mail
/// and marks it read. Both go through the server and lower the news badge.
/// </summary>
public class FriendWndControll : MonoBehaviour
{
    public enum Scene
    {
        MENU,
        MAIL
    }
    [HideInInspector]
    public MainScreenControll m_MainScreenControll;
    public Scene m_NowScene = Scene.MENU;
    public GameObject m_Menu;
    public UILabel m_Mail;
    private List<UILabel> m_Rows = new List<UILabel>();
    private bool m_MenuLock;

    public void Open()
    {
        m_NowScene = Scene.MENU;
        m_Menu.SetActive(true);
        m_Mail.gameObject.SetActive(false);
        foreach (UILabel Row in m_Rows)
        {
            Destroy(Row.gameObject);
        }
        m_Rows.Clear();
        // lNumber ends as the largest of the stored number and all friend ids: stored 40 with
        // friends 38, 41 and 45 marks 41 and 45 NEW and posts 45.
        long lNumber = GData.PlayerParams.m_lFriendNumber;
        foreach (M2C_DB_FRIEND_DATA Friend in GData.PlayerParams.m_Friends.Values)
        {
            m_Rows.Add(VestigesWndControll.AddRow(m_Menu.transform, "F" + Friend.lUniqueID, Friend.pName + " LV." + Friend.cLevel + (Friend.lUniqueID > GData.PlayerParams.m_lFriendNumber ? " NEW" : string.Empty)));
            lNumber = System.Math.Max(lNumber, Friend.lUniqueID);
        }
        foreach (M2C_DB_FRIEND_DATA Friend in GData.PlayerParams.m_CheckFriendList)
        {
            m_Rows.Add(VestigesWndControll.AddRow(m_Menu.transform, "R" + Friend.lLoginID, Friend.pName + " LV." + Friend.cLevel + " ?"));
        }
        foreach (M2C_DB_MAIL_DATA Mail in GData.PlayerParams.m_Mails.Values)
        {
            m_Rows.Add(VestigesWndControll.AddRow(m_Menu.transform, "M" + Mail.lMailID, Mail.pTitle + (Mail.IsRead() ? string.Empty : " NEW")));
        }
        // Sent only when some friend id exceeds the stored number.
        if (lNumber > GData.PlayerParams.m_lFriendNumber)
        {
            C2M_UpdateFriendNumber Protocol = new C2M_UpdateFriendNumber();
            Protocol.lFriendNumber = lNumber;
            NetworkTask.PostPacket(Protocol);
        }
        m_MainScreenControll.TransparentMark.SetActive(false);
    }

    void ReadMail(string pID)
    {
        M2C_DB_MAIL_DATA Mail;
        // pID must be the mail id in plain digits, as long.Parse throws otherwise; an unknown id,
        // or a call while a mail is open, does nothing.
        if (m_NowScene != Scene.MENU || !GData.PlayerParams.m_Mails.TryGetValue(long.Parse(pID), out Mail))
            return;
        m_NowScene = Scene.MAIL;
        m_Menu.SetActive(false);
        m_Mail.gameObject.SetActive(true);
        m_Mail.text = Mail.pTitle + "\n" + Mail.pContent;
        // Only unread mails are reported; the read flag itself is not changed here.
        if (!Mail.IsRead())
        {
            C2M_ReadMail Protocol = new C2M_ReadMail();
            Protocol.lMailID = Mail.lMailID;
            NetworkTask.PostPacket(Protocol);
        }
    }

    public void TouchBack()
    {
        if (m_NowScene == Scene.MAIL)
        {
            Open();
        }
        else
        {
            m_MainScreenControll.CallLeave("NewsWnd");
        }
    }

    public void ChangeScene(string pNextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        StartCoroutine(VestigesWndControll.Leave(pNextWnd));
    }
}
