/*
 * Shows one item's name, comment and icon in a message panel, and passes sell, use or cancel
 * actions on to delegates set by the caller. SetData must run first, because it stores the item
 * that ItemSell and UseItem later hand to their delegates. Icon atlases are cached in static
 * fields that every instance of this class shares.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class ItemMsgControl : MonoBehaviour
{
    /*====================  type define  ====================*/
    public delegate void MsgCancel();
    public delegate void MsgSell(DB_ITEM_DATA Data);
    public delegate void MsgUse(DB_ITEM_DATA Data);
    /*----------------------------------------------------------*/

    /*==================== right level define ===================*/
	public UILabel m_MsgName;
	public UILabel m_MsgComment;
	public UISprite m_MsgIcon;
    public MsgSell m_Sell;
    public MsgCancel m_Cancel;
    public MsgUse m_Use;
    /*----------------------------------------------------------*/

    /*================ not shown in editor ===========================*/
    private static UIAtlas m_HeroAtlas;
    [HideInInspector]
    public DB_ITEM_DATA Item;
    /*--------------------------------------------------------------*/

    private static UIAtlas m_ItemAtlas = null;
	public void SetData(DB_ITEM_DATA Data)
	{
        if (Data.ItemData == null) { return; }
        Item = Data;
        UIAtlas Atlas = null;
        // Items with cType 9 use m_HeroAtlas and all others use m_ItemAtlas. Each cache is loaded
        // from the pAtlas of the first item that reaches its branch, then reused for later items
        // whatever their own pAtlas names.
        if (Data.ItemData.cType == 9)
        {
            if (m_HeroAtlas == null)
                m_HeroAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            Atlas = m_HeroAtlas;
        }
        else
        {
            if (m_ItemAtlas == null)
                m_ItemAtlas = GData.dataLoadManager.LoadObject(Item.ItemData.pAtlas).GetComponent<UIAtlas>();
            Atlas = m_ItemAtlas;
        }

        m_MsgName.text = Data.ItemData.pName;
        m_MsgComment.text = Data.ItemData.pComment;
        m_MsgIcon.atlas = Atlas;
		m_MsgIcon.spriteName = Item.ItemData.pSprite;
		m_MsgIcon.MakePixelPerfect();
	}

    void ItemSell()
    {
        // Each action does nothing when its delegate is unassigned.
        if (m_Sell != null)
        {
            m_Sell(Item);
        }
    }

    void Cancel()
    {
        if (m_Cancel != null)
        {
            m_Cancel();
        }
    }

    void UseItem()
    {
        if (m_Use != null)
        {
            m_Use(Item);
        }
    }
}
