/*
 * Shows one entry of an adventurer-book grid. SetData fills in the portrait, frame and number for
 * a hero and marks the entry as owned or unknown. The input handlers pass drags and releases on to
 * callbacks that the owner assigns, and a click opens the detail view. ListDragDetection holds an
 * AdventurerBook reference and does nothing when dragged.
 */
using UnityEngine;
using TELRELIN.GameData;

public class AdventurerBookToken : MonoBehaviour
{
    public UISprite m_ADSetHeadPhoto = null;

    public UISprite m_ADFrame = null;

    public UISprite m_Question = null;

    public UILabel m_ADSetNO = null;

    /// <summary>
    /// Null when the hero has no book record; both the portrait tint and BtnClick test this.
    /// </summary>
    TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA m_HeroBookData = null;
    _HERODATA_ m_HeroData = null;

    public AdventurerBook m_AdventurerBook = null;
    
    [HideInInspector]
    public Drag m_DragFunc = null;
    [HideInInspector]
    public delegate void Drag(Vector2 Delta);

    [HideInInspector]
    public Release m_ReleaseFunc = null;
    [HideInInspector]
    public delegate void Release();

    [HideInInspector]
    public Press m_PressFunc = null;
    [HideInInspector]
    public delegate void Press(
        TELRELIN.Network.Protocols.GameClient.GameServer.DB_HERO_DATA Hero,
        HeroSet NowHero);

    /// <summary>
    /// The atlas is loaded through the data loader on every call, and the frame reuses it so both
    /// sprites draw from the same atlas. Example: no = 12 shows "No.12".
    /// </summary>
    public void SetData(
        int no,
        _HERODATA_ heroData,
        TELRELIN.Network.Protocols.GameClient.GameServer.DB_HEROBOOK_DATA book)
    {
        // 武將頭像
        m_ADSetHeadPhoto.atlas = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();

        m_ADSetHeadPhoto.spriteName = heroData.pSprite;

        // 編號
        m_ADSetNO.text = "No." + no.ToString();

        // 武將相框
        m_ADFrame.atlas = m_ADSetHeadPhoto.atlas;
        m_ADFrame.transform.gameObject.SetActive(true);
        m_ADSetNO.transform.gameObject.SetActive(true);

        m_HeroData = heroData;
        m_HeroBookData = book;

        // A missing record shows a black silhouette with the question mark; a present record shows
        // the portrait untinted.
        if (book != null)
        {
            m_ADSetHeadPhoto.color = Color.white;
        }
        else
        {
            m_ADSetHeadPhoto.color = Color.black;
        }

        m_Question.gameObject.SetActive(book == null);
    }

    /// <summary>
    /// Drag and release input is forwarded only when the owner has assigned a callback; otherwise
    /// it is dropped.
    /// </summary>
    void OnDrag(Vector2 Delta)
    {
        if (m_DragFunc != null)
        {
            m_DragFunc(Delta);
        }
    }

    void OnRelease()
    {
        if (m_ReleaseFunc != null)
        {
            m_ReleaseFunc();
        }
    }

    void BtnClick()
    {
        if (m_AdventurerBook == null)
        {
            return;
        }

        // Only heroes with a book record open the detail view; unknown entries ignore clicks.
        if (m_HeroBookData != null)
        {
            m_AdventurerBook.DetailOpen(m_HeroData, m_HeroBookData);
        }
    }
} // end of public class AdventurerBookToken






public class ListDragDetection : MonoBehaviour
{
    [HideInInspector]
    public AdventurerBook m_AdventurerBook = null;

    void OnDrag(Vector2 Delta)
    {

    }
}
