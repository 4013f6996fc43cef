/*
 * Runs a three-state shop. In MENU, a purchase button opens a confirm dialog, or a refusal dialog
 * if points fall short. Yes posts the stored request through NetworkTask with this screen as its
 * reply target. The public Open…Success methods take reply data, show the new value and switch to
 * SUCCESS. m_NowSence gates the buttons so only one dialog is up at a time. Back steps out of ASK
 * or SUCCESS first and leaves for NewsWnd only from MENU.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Shop: energy refill and the hero, item and friend limit expansions, priced in points by
/// _PRICEDATA_. Each asks first; one the player cannot pay for is refused here.
/// </summary>
public class ShopWndControll : MonoBehaviour
{
    public enum Sence
    {
        MENU,
        ASK,
        SUCCESS
    }
    public Sence m_NowSence = Sence.MENU;
    public UILabel m_Price;
    public UILabel m_Success;
    /// <summary>
    /// Holds either dialog kind. TouchBack and ChangeScene destroy its object directly.
    /// </summary>
    private CommonAskWnd m_Ask;
    /// <summary>
    /// The request is kept between Ask and Buy. Only Buy sends it.
    /// </summary>
    private ProtocolBase m_Buy;
    private bool m_MenuLock;

    void Start()
    {
        m_Price.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3010).pString, _PRICEDATA_.GetEnergyResume(0), _PRICEDATA_.GetFenceExpand(), _PRICEDATA_.GetItemExpand(), _PRICEDATA_.GetFriendExpand());
        m_Success.gameObject.SetActive(false);
        MainScreenControll.g_Instance.TransparentMark.SetActive(false);
    }

    void EnergyResume()
    {
        Ask(_PRICEDATA_.GetEnergyResume(0), new C2M_EnergyResume());
    }

    void FenceExpand()
    {
        Ask(_PRICEDATA_.GetFenceExpand(), new C2M_FenceExpand());
    }

    void ItemExpand()
    {
        Ask(_PRICEDATA_.GetItemExpand(), new C2M_ItemExpand());
    }

    void FriendExpand()
    {
        Ask(_PRICEDATA_.GetFriendExpand(), new C2M_FriendExpand());
    }

    private void Ask(int nPrice, ProtocolBase Protocol)
    {
        // Presses are ignored while a dialog or the success label is up.
        if (m_NowSence != Sence.MENU)
            return;
        m_NowSence = Sence.ASK;
        // Paid and free points are added together. With 30 paid and 20 free, a price of 50 passes
        // and 51 is refused.
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < nPrice)
        {
            // Both callbacks are Cancel, so nothing is posted and the state returns to MENU.
            m_Ask = CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3011).pString, Cancel, Cancel);
            return;
        }
        m_Buy = Protocol;
        m_Ask = CommonAskWnd.CreateCommonYesNoWnd(string.Empty, string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3012).pString, nPrice), Buy, Cancel);
    }

    bool Buy()
    {
        // The state returns to MENU at once, before any reply. A success method later moves it to
        // SUCCESS.
        m_NowSence = Sence.MENU;
        // Passing this registers the shop as the reply target and shows the NowLoading overlay if
        // none exists.
        NetworkTask.PostPacket(m_Buy, this);
        return true;
    }

    bool Cancel()
    {
        m_NowSence = Sence.MENU;
        return true;
    }

    private void ShowSuccess(uint uString, long lValue)
    {
        m_Success.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(uString).pString, lValue);
        m_Success.gameObject.SetActive(true);
        m_NowSence = Sence.SUCCESS;
        MainScreenControll.g_Instance.UpdatePlayer();
    }

    public void OpenEnergyResumeSuccess()
    {
        // Energy comes from PlayerParams.GetEnergy, not from a reply object.
        ShowSuccess(3013, GData.PlayerParams.GetEnergy());
    }

    public void OpenFenceExpandSuccess(M2C_FenceExpand Protocol)
    {
        ShowSuccess(3014, Protocol.nFenceLimit);
    }

    public void OpenItemExpandSuccess(M2C_ItemExpand Protocol)
    {
        ShowSuccess(3015, Protocol.nItemLimit);
    }

    public void OpenFriendExpandSuccess(M2C_FriendExpand Protocol)
    {
        ShowSuccess(3016, Protocol.nFriendLimit);
    }

    void CloseSuccess()
    {
        m_Success.gameObject.SetActive(false);
        m_NowSence = Sence.MENU;
    }

    public void TouchBack()
    {
        switch (m_NowSence)
        {
            case Sence.ASK:
                // The dialog is destroyed without going through Cancel, so the state is reset
                // here.
                Destroy(m_Ask.gameObject);
                m_NowSence = Sence.MENU;
                break;
            case Sence.SUCCESS:
                CloseSuccess();
                break;
            default:
                MainScreenControll.g_Instance.CallLeave("NewsWnd");
                break;
        }
    }

    public void ChangeScene(string pNextWnd)
    {
        // The lock is never released, so only the first scene change from this shop runs.
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        if (m_Ask != null)
        {
            Destroy(m_Ask.gameObject);
        }
        StartCoroutine(VestigesWndControll.Leave(pNextWnd));
    }
}
