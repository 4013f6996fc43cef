/*
 * Builds the hero book from the hero table and the player's owned heroes, and shows a hero's
 * detail over it. Open fills m_List with one token per table row, and each token calls back
 * DetailOpen. TouchBack first closes an open detail; only when none is open does it return to the
 * hero window and destroy the book.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// The hero book: a token per hero of the hero table, owned ones in colour; pages with dots; a tap
/// on an owned token opens its detail.
/// </summary>
public class AdventurerBook : MonoBehaviour
{
    public CommonList m_List;
    public HeroDetail m_HeroDetail;
    [HideInInspector]
    public HeroWndControl m_HeroWndControl;

    public void Open()
    {
        // The table is walked by index until GetByIndex returns null, so nCount is the number of
        // rows before the first gap.
        int nCount = 0;
        while (_GAMEDATA_<uint, _HERODATA_>.GetByIndex(nCount) != null)
            ++nCount;
        // Ten tokens fit on a page (two rows of five), rounded up: 23 heroes give (23 + 9) / 10 =
        // 3 pages.
        m_List.LoadData((nCount + 9) / 10);
        Object pPrefab = Resources.Load("THSGUIEx/HeroWnd/AdventurerBookToken");
        for (int i = 0; i < nCount; ++i)
        {
            _HERODATA_ pHeroData = _GAMEDATA_<uint, _HERODATA_>.GetByIndex(i);
            DB_HEROBOOK_DATA Book = null;
            // A linear search of the owned heroes; Book stays null for a hero the player does not
            // own.
            foreach (DB_HERO_DATA Hero in GData.PlayerParams.m_Heros.Values)
            {
                if (Hero.heroID == pHeroData.id)
                {
                    Book = new DB_HEROBOOK_DATA();
                    Book.heroID = Hero.heroID;
                    break;
                }
            }
            AdventurerBookToken pToken = (Instantiate(pPrefab) as GameObject).GetComponent<AdventurerBookToken>();
            pToken.transform.parent = m_List.m_Grid;
            pToken.transform.localPosition = CommonList.GetPosition(i, 2);
            pToken.m_AdventurerBook = this;
            pToken.m_DragFunc = m_List.Drag;
            pToken.m_ReleaseFunc = m_List.Release;
            pToken.SetData((int)pHeroData.id, pHeroData, Book);
        }
    }

    public void DetailOpen(_HERODATA_ HeroData, DB_HEROBOOK_DATA Book)
    {
        // The detail is activated before StartTextRun, since a coroutine cannot start on an
        // inactive object. Book must not be null, because its heroID is read here.
        m_HeroDetail.gameObject.SetActive(true);
        m_HeroDetail.SetData(DB_HERO_DATA.CreateHero(Book.heroID, 1, 0));
        m_HeroDetail.StartTextRun();
    }

    public void TouchBack()
    {
        if (m_HeroDetail.gameObject.activeSelf)
        {
            m_HeroDetail.Back();
            return;
        }
        m_HeroWndControl.Open();
        Destroy(gameObject);
    }
}
