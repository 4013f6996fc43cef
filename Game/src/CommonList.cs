using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Paged list of cells (5 columns by 4 rows, 140 by 137 units a cell). Drags move the grid, a
/// release snaps to the nearest page, and each page has a PagePoint whose click moves there.
/// </summary>
public class CommonList : MonoBehaviour
{
    public UIPanel m_ListPanel;
    public Transform m_Grid;
    public Transform m_PointGrid;
    public float m_PageWidth = 700f;

    private int m_nPages = 1;
    private List<PagePoint> m_Points = new List<PagePoint>();
    private Vector3 m_PanelStartPosition;

    public Vector3 PanelStartPosition
    {
        get { return m_PanelStartPosition; }
    }

    /// <summary>
    /// The grid's position; setting it makes the panel recheck which cells are in view.
    /// </summary>
    public Vector3 DragPanelRecordPos
    {
        get { return m_Grid.localPosition; }
        set
        {
            m_Grid.localPosition = value;
            m_ListPanel.clipRange = m_ListPanel.clipRange;
        }
    }

    private int NowPage
    {
        get { return Mathf.RoundToInt((m_PanelStartPosition.x - m_Grid.localPosition.x) / m_PageWidth); }
    }

    private void Awake()
    {
        m_PanelStartPosition = m_Grid.localPosition;
        m_ListPanel.clipRange = new Vector4(m_PageWidth / 2f - 70f, -205f, m_PageWidth, 548f);
    }

    /// <summary>
    /// Where cell nIndex goes in pages of nRows rows of 5.
    /// </summary>
    public static Vector3 GetPosition(int nIndex, int nRows)
    {
        return new Vector3((nIndex / (nRows * 5) * 5 + nIndex % 5) * 140f, (nIndex % (nRows * 5) / 5) * -137f, 0f);
    }

    /// <summary>
    /// Empties the grid for new cells and makes a dot a page.
    /// </summary>
    public void LoadData(int nPages)
    {
        m_nPages = Mathf.Max(1, nPages);
        for (int i = 0; i < m_Grid.childCount; i++)
            Destroy(m_Grid.GetChild(i).gameObject);
        m_Grid.DetachChildren();
        foreach (PagePoint pPoint in m_Points)
        {
            Destroy(pPoint.gameObject);
        }
        m_Points.Clear();
        for (int i = 0; i < m_nPages; ++i)
        {
            GameObject pObj = new GameObject(name + "Page" + i.ToString());
            pObj.transform.parent = m_PointGrid;
            pObj.transform.localPosition = new Vector3((i - (m_nPages - 1) / 2f) * 30f, 0f, 0f);
            pObj.AddComponent<UISprite>();
            PagePoint pPoint = pObj.AddComponent<PagePoint>();
            pPoint.m_nPage = i;
            pPoint.m_Click = MovePage;
            m_Points.Add(pPoint);
        }
        checkPageBtn();
    }

    public void checkPageBtn()
    {
        int nPage = NowPage;
        foreach (PagePoint pPoint in m_Points)
        {
            pPoint.GetComponent<UISprite>().spriteName = (pPoint.m_nPage == nPage) ? "PagePointOn" : "PagePointOff";
        }
    }

    private void MovePage(int nPage)
    {
        DragPanelRecordPos = m_PanelStartPosition - new Vector3(nPage * m_PageWidth, 0f, 0f);
        checkPageBtn();
    }

    public void Drag(Vector2 Delta)
    {
        float fX = Mathf.Clamp(m_Grid.localPosition.x + Delta.x,
            m_PanelStartPosition.x - (m_nPages - 1) * m_PageWidth, m_PanelStartPosition.x);
        DragPanelRecordPos = new Vector3(fX, m_Grid.localPosition.y, m_Grid.localPosition.z);
    }

    public void Release()
    {
        MovePage(NowPage);
    }
}
