/*
 * Shows one hero's icon, name and level, and forwards its three buttons to delegates set by the
 * owner; each button is skipped when its delegate is unset.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Popup of one hero: enter (strengthen it), detail and close go back to the owner by delegates.
/// </summary>
public class HeroMsgControl : MonoBehaviour
{
    public delegate void MsgEnter(DB_HERO_DATA Hero);
    public delegate void MsgDetail(DB_HERO_DATA Hero);
    public delegate void MsgClose();

    public UISprite m_Icon;
    public UILabel m_Name;
    public UILabel m_Level;
    [HideInInspector]
    public MsgEnter m_Eneter;
    [HideInInspector]
    public MsgDetail m_Detail;
    [HideInInspector]
    public MsgClose m_Close;

    private DB_HERO_DATA m_Hero;

    public void SetData(DB_HERO_DATA Hero)
    {
        // The hero is stored before the HeroData check, so the buttons pass it on even when the
        // display is left unchanged.
        m_Hero = Hero;
        if (Hero.HeroData == null) { return; }
        // The icon atlas is loaded on every call, unlike the static cache in HeroSet.
        m_Icon.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
        m_Icon.spriteName = Hero.HeroData.pSprite;
        m_Name.text = Hero.HeroData.pName;
        m_Level.text = HeroSet.LevelText(Hero);
    }

    void Enter()
    {
        if (m_Eneter != null)
            m_Eneter(m_Hero);
    }

    void Detail()
    {
        if (m_Detail != null)
            m_Detail(m_Hero);
    }

    void Close()
    {
        if (m_Close != null)
            m_Close();
    }
}
