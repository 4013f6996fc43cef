/*
 * Handles the result side of one stage battle. Start labels the stage and asks the main screen for
 * music. Both Finish and a confirmed give-up go through Report, which posts one C2M_BattleResult
 * for the stage. m_IsOver makes the first report the only one, and also stops back from asking
 * once the result is sent.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// A stage battle. Finish reports a win; back asks to give up, which reports a loss. The result
/// comes back through MainScreenControll.BattleOver.
/// </summary>
public class BattleWnd : MonoBehaviour
{
    [HideInInspector]
    public _POINTDATA_ m_PointData;
    public UILabel m_Stage;
    private CommonAskWnd m_Ask;
    private bool m_IsOver;

    void Start()
    {
        m_Stage.text = m_PointData.pName;
        MainScreenControll.g_Instance.TransparentMark.SetActive(false);
        MainScreenControll.g_Instance.OnMusic();
    }

    public void OnMusic()
    {
        NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus02"));
    }

    void Finish()
    {
        Report(true);
    }

    public void TouchBack()
    {
        // A destroyed popup compares equal to null in Unity, so after a cancel closes it, back can
        // ask again.
        if (m_Ask == null && !m_IsOver)
        {
            m_Ask = CommonAskWnd.CreateCommonYesNoWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3005).pString, GiveUp, null);
        }
    }

    bool GiveUp()
    {
        Report(false);
        return true;
    }

    private void Report(bool bWin)
    {
        if (m_IsOver)
            return;
        m_IsOver = true;
        C2M_BattleResult Protocol = new C2M_BattleResult();
        Protocol.point = m_PointData.id;
        Protocol.win = bWin;
        NetworkTask.PostPacket(Protocol, this);
    }
}
