/*
 * Shows a stage result sent by the server and, on close, passes the stage id and record back to
 * the main screen. Open must come first, since OnMusic and Close read the stored protocol;
 * g_Instance points at the open window from Awake until Close.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// A stage's result. Closing it hands the stage and its record to MainScreenControll.CalculationOver.
/// </summary>
public class CalculationWnd : MonoBehaviour
{
    public static CalculationWnd g_Instance = null;

    public UILabel m_Result;
    public UILabel m_Gain;
    private M2C_BattleResult m_Protocol;

    void Awake()
    {
        g_Instance = this;
    }

    public void Open(M2C_BattleResult Protocol)
    {
        m_Protocol = Protocol;
        m_Result.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(Protocol.bWin ? 3006u : 3007u).pString;
        m_Gain.text = "EXP +" + Protocol.nExp + "  MONEY +" + Protocol.nMoney;
    }

    public void OnMusic()
    {
        NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip(m_Protocol.bWin ? "Data/mus03" : "Data/mus06"));
    }

    void Close()
    {
        // Hidden at once, because Destroy only takes effect at the end of the frame; g_Instance is
        // cleared before the callbacks, so CalculationWnd.g_Instance is already null while they
        // run.
        gameObject.SetActive(false);
        g_Instance = null;
        MainScreenControll.g_Instance.CalculationOver(m_Protocol.uPointID, m_Protocol.PointRecord);
        Destroy(gameObject);
        MainScreenControll.g_Instance.OnMusic();
    }
}
