/*
 * Drives one clickable item slot. SetData picks and caches an atlas, shows the item's sprite and,
 * for stackable items, the owned count; touch messages go to delegates set by the owner. A short
 * click calls m_ClickFunc. Once OnPress runs with IsPress true and the press lasts m_PressWaitTime
 * seconds, it sets m_IsDetail and calls m_PressFunc, and m_IsDetail then keeps m_ReleaseFunc from
 * firing on the next release. A click, or a release that runs its handler, cancels a pending hold
 * timer with StopAllCoroutines, so a quick tap does not also fire the hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class ItemSet : MonoBehaviour
{
    /*====================  type define  ====================*/
    [HideInInspector]
    public delegate void Click(DB_ITEM_DATA Item, ItemSet NowItem);
    [HideInInspector]
    public delegate void Drag(Vector2 Delta);
    [HideInInspector]
    public delegate bool Filter(DB_ITEM_DATA Item, ItemSet Itemset);
    [HideInInspector]
    public delegate void Press(DB_ITEM_DATA Item, ItemSet NowItem);
    [HideInInspector]
    public delegate void Release();
    /*----------------------------------------------------------*/

    /*==================== right level define ===================*/
    public UISprite m_ItemPhoto;
    public UILabel m_Count;
    public UIButtonOffset m_BtnOffset;
    public UIButtonScale m_BtnScale;
    public UIButtonSound m_BtnSound;
    public GameObject m_ItemBlocker;
    public UILabel m_BlockerLabel;
    [HideInInspector]
    public float m_PressWaitTime = 3.0f;
    [HideInInspector]
    public Click m_ClickFunc;
    [HideInInspector]
    public Drag m_DragFunc;
    [HideInInspector]
    public Release m_ReleaseFunc;
    [HideInInspector]
    public Press m_PressFunc;
    [HideInInspector]
    public Filter m_FilterFunc;
    /// <summary>
    /// Set true once a hold completes; OnRelease reads it and clears it.
    /// </summary>
    [HideInInspector]
    public bool m_IsDetail;
    public DB_ITEM_DATA m_ItemData;
    /*----------------------------------------------------------*/

    /*================ not shown in editor ===========================*/
    private static UIAtlas m_HeroAtlas;
    public bool m_OpenEffect;
    public Vector3 m_LocalCenter;
    /*--------------------------------------------------------------*/

    /*====================  property define  ====================*/
    public Vector3 Center
    {
        set { m_LocalCenter = value; }
        get { return m_LocalCenter; }
    }
    public float m_FlickerSpeed = 5.0f;
    public float m_MarkMsgFlickerSpacing = 3.0f;
    /*----------------------------------------------------------*/

    public ItemSet Clone()
    {
        // The copy is a second ItemSet on the same GameObject, sharing the same widgets and
        // delegates.
        ItemSet Copy = gameObject.AddComponent<ItemSet>();
        Copy.m_ItemPhoto = m_ItemPhoto;
        Copy.m_Count = m_Count;
        Copy.m_ItemBlocker = m_ItemBlocker;
        Copy.m_BtnOffset = m_BtnOffset;
        Copy.m_BtnScale = m_BtnScale;
        Copy.m_BtnSound = m_BtnSound;
        Copy.m_BlockerLabel = m_BlockerLabel;
        Copy.m_ClickFunc = m_ClickFunc;
        Copy.m_DragFunc = m_DragFunc;
        Copy.m_PressFunc = m_PressFunc;
        Copy.m_PressWaitTime = m_PressWaitTime;
        Copy.m_FilterFunc = m_FilterFunc;
        Copy.m_IsDetail = m_IsDetail;
        Copy.m_ItemData = m_ItemData;
        Copy.m_OpenEffect = m_OpenEffect;
        Copy.m_FlickerSpeed = m_FlickerSpeed;
        Copy.m_MarkMsgFlickerSpacing = m_MarkMsgFlickerSpacing;
        // While disabled, the copy ignores clicks and holds, because OnClick and OnPress both
        // require enabled.
        Copy.enabled = false;
        return Copy;
    }

    private static UIAtlas m_ItemAtlas = null;
    public void SetData(DB_ITEM_DATA Item)
    {
        if (Item == null || Item.ItemData == null) { return; }
        m_ItemData = Item;
        UIAtlas Atlas = null;
        // cType 9 uses m_HeroAtlas and other types use m_ItemAtlas. Each is loaded once from the
        // first item's pAtlas and shared by all ItemSet instances.
        if (m_ItemData.ItemData.cType == 9)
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

        // The filter's bool result is discarded here; the filter only gets a chance to act on this
        // slot before the sprite is assigned.
        if (m_FilterFunc != null)
        {
            m_FilterFunc(m_ItemData, this);
        }
        m_ItemPhoto.atlas = Atlas;
        m_ItemPhoto.spriteName = Item.ItemData.pSprite;
        m_ItemPhoto.MakePixelPerfect();
        if (m_Count != null)
        {
            if (Item.ItemData.IsStack)
            {
                m_Count.gameObject.SetActive(true);
                // The count comes from the player's inventory by ItemID, not from the passed item.
                int Count = GData.PlayerParams.GetItemCount(Item.ItemID);
                m_Count.text = Count.ToString();
            }
            else
            {
                m_Count.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Unlike SetData, this only stores the item; sprite, count and filter stay unchanged.
    /// </summary>
    public void SetItemData(DB_ITEM_DATA Item)
    {
        if (Item != null && Item.ItemData != null) { m_ItemData = Item; }
    }


    private void OnDrag(Vector2 Delta)
    {
        if (m_DragFunc != null)
        {
            m_DragFunc(Delta);
        }
    }

    private void OnClick()
    {
        // An active blocker swallows the click entirely.
        if (m_ItemBlocker != null && m_ItemBlocker.activeInHierarchy) { return; }
        if (m_ClickFunc != null && m_ItemData != null && enabled)
        {
            m_ClickFunc(m_ItemData, this);
            // Cancels a hold still counting down in OnPress, so the click does not also fire
            // m_PressFunc.
            StopAllCoroutines();
        }
    }

    private void OnRelease()
    {
        // Runs only when no detail was opened, so releasing after a long press does not fire the
        // release handler; the release then clears m_IsDetail for the next press.
        if (m_ReleaseFunc != null && !m_IsDetail)
        {
            m_ReleaseFunc();
            StopAllCoroutines();
        }
        m_IsDetail = false;
    }

    IEnumerator OnPress(bool IsPress)
    {
        // A press-up (IsPress false) ends at once; a pending timer is stopped only by OnClick or
        // OnRelease.
        if (m_PressFunc != null && IsPress && enabled)
        {
            // Real time is used, so the hold length ignores Time.timeScale. With the default 3.0,
            // the press handler fires after three seconds of holding unless cancelled.
            float StartTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - StartTime < m_PressWaitTime)
            {
                // Yielding 0 resumes on the next frame, so the loop checks the elapsed time once
                // per frame.
                yield return 0;
            }
            m_IsDetail = true;
            m_PressFunc(m_ItemData, this);
        }
    }
}
