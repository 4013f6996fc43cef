/*
 * Draws one hero in a list cell and turns touch events into calls on the owner's delegates.
 * SetData draws the hero and resets the refusal mark and the pick number; SetMark and SetSelect
 * redraw them later. Each handler checks enabled, so a disabled copy made by Clone takes no part.
 * A long press starts a wait that OnClick or OnRelease can cancel; when the wait completes, the
 * cell sets m_IsDetail, which then blocks click and release.
 */
using UnityEngine;
using System.Collections;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Hero cell of a list: icon, level, rank frame, a mark when the owner's filter refuses it and the
/// pick number. Click, drag, release and a long press go to delegates set by the owner.
/// </summary>
public class HeroSet : MonoBehaviour
{
    /*====================  type define  ====================*/
    [HideInInspector]
    public delegate void Click(DB_HERO_DATA Hero, HeroSet NowHero);
    [HideInInspector]
    public delegate void Drag(Vector2 Delta);
    [HideInInspector]
    public delegate bool Filter(DB_HERO_DATA Hero, HeroSet NowHero);
    [HideInInspector]
    public delegate void Press(DB_HERO_DATA Hero, HeroSet NowHero);
    [HideInInspector]
    public delegate void Release();
    /*----------------------------------------------------------*/

    /*==================== right level define ===================*/
    public UISprite m_HeroPhoto;
    public UISprite m_RankFrame;
    public UILabel m_Level;
    public GameObject m_Mark;
    public UILabel m_MarkMsg;
    public UILabel m_Select;
    public BoxCollider m_EventBox;
    [HideInInspector]
    public float m_PressWaitTime = 1.5f;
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
    [HideInInspector]
    public bool m_IsDetail;
    [HideInInspector]
    public int m_SelectNumber;
    [HideInInspector]
    public DB_HERO_DATA m_HeroData;
    /*----------------------------------------------------------*/

    private Vector3 m_LocalCenter;
    /// <summary>
    /// Shared by all cells and loaded on first use.
    /// </summary>
    private static UIAtlas m_HeroAtlas;

    public Vector3 Center
    {
        set { m_LocalCenter = value; }
        get { return m_LocalCenter; }
    }

    /// <summary>
    /// As ItemSet.Clone: a disabled copy on the same object sharing its widgets.
    /// </summary>
    public HeroSet Clone()
    {
        HeroSet Copy = gameObject.AddComponent<HeroSet>();
        Copy.m_HeroPhoto = m_HeroPhoto;
        Copy.m_RankFrame = m_RankFrame;
        Copy.m_Level = m_Level;
        Copy.m_Mark = m_Mark;
        Copy.m_MarkMsg = m_MarkMsg;
        Copy.m_Select = m_Select;
        Copy.m_EventBox = m_EventBox;
        // The event handlers and SetSelect(bool, int) check enabled, so the copy only stores
        // values and never acts.
        Copy.enabled = false;
        return Copy;
    }

    public void SetData(DB_HERO_DATA Hero)
    {
        if (Hero == null || Hero.HeroData == null) { return; }
        m_HeroData = Hero;
        if (m_HeroAtlas == null)
            m_HeroAtlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
        m_HeroPhoto.atlas = m_HeroAtlas;
        m_HeroPhoto.spriteName = Hero.HeroData.pSprite;
        m_HeroPhoto.MakePixelPerfect();
        m_RankFrame.atlas = m_HeroAtlas;
        m_RankFrame.spriteName = _HERODATA_.GetHeroRankFrame(Hero.rank);
        m_Level.text = LevelText(Hero);
        // A count of 0 against a limit of 1 never sets the default mark, so only a filter can mark
        // the cell here.
        SetMark(0, 1);
        SetSelect();
    }

    public static string LevelText(DB_HERO_DATA Hero)
    {
        // At or above the limit from GetLevelLimit the text is LV MAX; otherwise it reads, for
        // example, LV.12.
        return (Hero.level >= Hero.GetLevelLimit()) ? "LV MAX" : "LV." + Hero.level.ToString();
    }

    /// <summary>
    /// Updates the data without redrawing.
    /// </summary>
    public void SetHeroData(DB_HERO_DATA Hero)
    {
        if (Hero != null) { m_HeroData = Hero; }
    }

    public void SetMark(int Count, int Limit)
    {
        // The default mark is for unpicked cells once Count reaches Limit, so with 5 of 5 picked
        // the rest are marked; a filter, when set, decides alone.
        bool bMark = (m_SelectNumber == 0 && Count >= Limit);
        if (m_FilterFunc != null && m_HeroData != null)
            bMark = m_FilterFunc(m_HeroData, this);
        if (m_Mark != null)
            m_Mark.SetActive(bMark);
    }

    public void SetSelect()
    {
        if (m_Select == null) { return; }
        m_Select.gameObject.SetActive(m_SelectNumber > 0);
        m_Select.text = m_SelectNumber.ToString();
    }

    public void SetSelect(bool IsSelect, int Number)
    {
        // Unpicking stores 0, whatever Number is.
        m_SelectNumber = IsSelect ? Number : 0;
        if (enabled)
            SetSelect();
    }

    private void OnDrag(Vector2 Delta)
    {
        if (m_DragFunc != null && enabled)
        {
            m_DragFunc(Delta);
        }
    }

    private void OnClick()
    {
        // A cell the filter refused takes no click, so it can never be picked.
        if (m_Mark != null && m_Mark.activeInHierarchy) { return; }
        if (m_ClickFunc != null && m_HeroData != null && enabled && !m_IsDetail)
        {
            m_ClickFunc(m_HeroData, this);
            // Cancels a pending long press, so a tap does not also open the detail.
            StopAllCoroutines();
        }
    }

    private void OnRelease()
    {
        if (m_ReleaseFunc != null && !m_IsDetail && enabled)
        {
            m_ReleaseFunc();
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// Held for m_PressWaitTime seconds: the cell stops taking events and opens the detail.
    /// </summary>
    IEnumerator OnPress(bool IsPress)
    {
        if (m_PressFunc != null && m_HeroData != null && IsPress && enabled)
        {
            // Uses unscaled real time, so the wait runs even with the time scale at zero. A call
            // with IsPress false does nothing, so the wait ends only through StopAllCoroutines or
            // when the time runs out.
            float StartTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - StartTime < m_PressWaitTime)
            {
                yield return 0;
            }
            m_IsDetail = true;
            if (m_EventBox != null)
                m_EventBox.enabled = false;
            m_PressFunc(m_HeroData, this);
        }
    }
}
