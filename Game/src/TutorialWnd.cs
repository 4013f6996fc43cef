using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Tutorial page n (text in string row 3100 + n). Closing it marks it done: flag bit n through
/// the server, except the shared bits of 9/11 (8) and 33 (32), and 10 kept on the device.
/// </summary>
public class TutorialWnd : MonoBehaviour
{
    public UILabel m_Text;
    public int m_nTutorial;

    public static void CreateTutorialWnd(int nTutorial)
    {
        TutorialWnd pWnd = (Instantiate(Resources.Load("THSGUIEx/Tutorial/TutorialWnd")) as GameObject).GetComponent<TutorialWnd>();
        pWnd.transform.parent = GData.m_MainPanel.transform;
        pWnd.m_nTutorial = nTutorial;
        _STRINGDATA_ pData = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(3100 + nTutorial));
        pWnd.m_Text.text = (pData != null) ? pData.pString : string.Empty;
    }

    void Close()
    {
        if (m_nTutorial == 10)
        {
            PlayerPrefs.SetInt("MyCardTutorial", 1);
        }
        else
        {
            C2M_ModifyFlag Protocol = new C2M_ModifyFlag();
            Protocol.uFlag = (m_nTutorial == 9 || m_nTutorial == 11) ? 8u : (m_nTutorial == 33 ? 32u : (uint)m_nTutorial);
            NetworkTask.PostPacket(Protocol);
        }
        Destroy(gameObject);
        // The first tutorial stands in for the home screen, which opens once it is done.
        if (m_nTutorial == 1)
        {
            MainScreenControll.g_Instance.CallLeave("NewsWnd");
        }
    }
}
