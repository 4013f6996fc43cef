/*
 * Runs the relation screen. Open builds one row per relation record, then slides the title and
 * rows in from 750 units to the left, staggering rows by their place in the scroll view. Leaving
 * slides them back out in reverse order, and the title leaves only after row 0 finishes. That last
 * step resets the layout, then either reopens m_HeroOrganizeControl for "Back" or asks the main
 * screen to load the named window. The row height of 165 ties Load's layout to the index math in
 * Open and Leave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN;
using TELRELIN.GameData;

public class RelationControl : MonoBehaviour
{
    /// <summary>
    /// With MAIN as the only value, ChangeScene and TouchBack always end in Leave.
    /// </summary>
    public enum Scene : int
    {
        MAIN
    };
    public GameObject m_RelationTitle;
    public GameObject m_RelationMenu;
    public Transform m_RelationGrid;
    public UIPanel m_RelationPanel;

    [HideInInspector]
    public HeroOrganizeControl m_HeroOrganizeControl;

    /// <summary>
    /// m_MoveTimeDelta is the delay step between rows; m_MoveSpeed is used as the length in seconds
    /// of each slide.
    /// </summary>
    public float m_MoveTimeDelta = 0.05f;
    public float m_MoveSpeed = 0.1f;
    private Vector3 m_RelationTitleStartPos;
    private List<GameObject> m_Relations = new List<GameObject>();
    private List<uint> m_Heros = new List<uint>();
    /// <summary>
    /// Set by Leave and cleared by TitleLeavel after the exit animation, so a second leave cannot
    /// start meanwhile.
    /// </summary>
    private bool m_MenuLock;
    public Scene m_NowScene = Scene.MAIN;

    /// <summary>
    /// 切换当前页面到下一页
    /// </summary>
    /// <param name="NextWnd"></param>
    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
        }
    }

    /// <summary>
    /// 触发回退事件
    /// </summary>
    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;

            default:
                break;
        }
    }

    #region private method
    /// <summary>
    /// 初始化主界面信息
    /// </summary>
    private void Init()
    {
        // The start position must be captured before the 750-unit shift, since every title
        // animation and Resume return to it.
        m_RelationTitleStartPos = m_RelationTitle.transform.position;
        m_RelationTitle.transform.position += new Vector3(-750, 0, 0);
        m_RelationTitle.SetActive(true);
        m_RelationMenu.SetActive(true);
    }

    /// <summary>
    /// 恢复主界面信息
    /// </summary>
    private void Resume()
    {
        m_RelationTitle.SetActive(false);
        m_RelationMenu.SetActive(false);
        foreach (var One in m_Relations)
        {
            One.transform.localPosition =
                new Vector3(0, One.transform.localPosition.y, One.transform.localPosition.z);
        }
        m_RelationTitle.transform.position = m_RelationTitleStartPos;
    }

    /// <summary>
    /// 打开羁绊界面
    /// </summary>
    /// <param name="Heros"></param>
    public void Open(List<uint> Heros)
    {
        m_NowScene = Scene.MAIN;
        m_Heros = Heros;
        Init();
        Load();
        // Rows wait off-screen during their start delay; MenuOpen then slides each one to x 0.
        foreach (var One in m_Relations)
        {
            One.transform.localPosition =
                new Vector3(-750, One.transform.localPosition.y, One.transform.localPosition.z);
        }
        StartCoroutine(TitleOpen());
        // Min is the first row inside the clip area, since rows sit 165 apart going down. For
        // example, clipRange.y of -330 gives Min 2 and Max 7. With the defaults, rows above Min
        // start at once, rows 2 to 7 start 0 to 0.25 s late in 0.05 s steps, and rows past Max
        // wait the full 0.25 s.
        int Min = (int)(m_RelationPanel.clipRange.y / (-165));
        int Max = (int)(m_RelationPanel.clipRange.y / (-165)) + 5;
        float Delta = 0;
        for (int i = 0; i < m_Relations.Count; i++)
        {
            if (i < Min) { Delta = m_MoveTimeDelta * 0; }
            else if (i > Max) { Delta = m_MoveTimeDelta * 5; }
            else { Delta = m_MoveTimeDelta * (i - Min); }
            StartCoroutine(MenuOpen(i, Delta));
        }
    }

    /// <summary>
    /// 离开当前界面
    /// </summary>
    /// <param name="NextWnd"></param>
    private void Leave(string NextWnd)
    {
        // While a leave is animating, further calls return without effect.
        if (m_MenuLock) { return; }
        m_MenuLock = true;
        if (m_Relations.Count > 0)
        {
            int Min = (int)(m_RelationPanel.clipRange.y / (-165));
            int Max = (int)(m_RelationPanel.clipRange.y / (-165)) + 5;
            float Delta = 0;
            for (int i = m_Relations.Count - 1; i >= 0; i--)
            {
                // The exit cascades in reverse: rows below the view go at once and rows above it
                // wait the longest. For example, 3 rows with Min 0 give row 2 a wait of 0, row 1 a
                // wait of 0.05 s and row 0 a wait of 0.1 s with the defaults.
                if (i < Min) { Delta = m_MoveTimeDelta * 5; }
                else if (i > Max) { Delta = m_MoveTimeDelta * 0; }
                else { Delta = m_MoveTimeDelta * (m_Relations.Count > 5 ? Max - i : (m_Relations.Count - 1) - i); }
                StartCoroutine(MenuLeavel(i, NextWnd, Delta));
            }
        }
        else
        {
            // Without rows there is no row 0 to chain from, so the title leaves directly.
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    /// <summary>
    /// 回退到上一级
    /// </summary>
    private void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// 加载羁绊信息
    /// </summary>
    private void Load()
    {
        // Destroy only takes effect at the end of the frame, so DetachChildren empties the grid
        // now and keeps the old rows apart from the new ones.
        m_Relations.Clear();
        for (int i = 0; i < m_RelationGrid.childCount; i++)
            Destroy(m_RelationGrid.GetChild(i).gameObject);
        m_RelationGrid.DetachChildren();

        UnityEngine.Object Prototype = Resources.Load("THSGUIEx/HeroWnd/Relation");
        int nIndex = 0;
        // Reads relation records by index from 0 until the first null, placing one row for each at
        // y = -165 × index.
        do
        {
            _RELATIONDATA_ pData = _RELATIONDATA_.GetByIndex(nIndex);
            if (pData == null) { break; }
            RelationSet OneRelation = (Instantiate(Prototype) as GameObject).GetComponent<RelationSet>();
            OneRelation.transform.parent = m_RelationGrid;
            OneRelation.transform.localPosition = new Vector3(0, -165 * nIndex, 0);
            OneRelation.SetData(pData.id, m_Heros.ToArray());
            m_Relations.Add(OneRelation.gameObject);
            ++nIndex;
        }
        while (true);
    }

    IEnumerator TitleOpen()
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        // Time.time is scaled, so the slide lengthens when Time.timeScale is below 1. The final
        // assignment snaps the title exactly home, since the loop stops before the factor reaches
        // 1.
        while ((Time.time - fStartTime) < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_RelationTitle.transform.position =
                Vector3.Lerp(m_RelationTitleStartPos + TitleMoveDis, m_RelationTitleStartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RelationTitle.transform.position = m_RelationTitleStartPos;
    }

    IEnumerator MenuOpen(int Index, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos =
            new Vector3(0, m_Relations[Index].transform.localPosition.y, m_Relations[Index].transform.localPosition.z);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Relations[Index].transform.localPosition =
                Vector3.Lerp(StartPos + MovDis, StartPos, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Relations[Index].transform.localPosition = StartPos;
    }

    IEnumerator TitleLeavel(string NextWnd)
    {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_RelationTitle.transform.position =
                Vector3.Lerp(m_RelationTitleStartPos, m_RelationTitleStartPos + TitleMoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_RelationTitle.transform.position = m_RelationTitleStartPos + TitleMoveDis;
        Resume();
        m_MenuLock = false;
        switch (NextWnd)
        {
            // "Back" reopens the organize view and destroys only this object; any other name loads
            // that window and destroys the whole hero window object.
            case "Back":
                m_HeroOrganizeControl.Open();
                Destroy(gameObject);
                break;

            default:
                m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(m_HeroOrganizeControl.m_HeroWndControl.gameObject);
                break;
        }
    }

    IEnumerator MenuLeavel(int Index, string NextWnd, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);

        Vector3 MovDis = new Vector3(-750, 0, 0);
        Vector3 StartPos =
            new Vector3(0, m_Relations[Index].transform.localPosition.y, m_Relations[Index].transform.localPosition.z);
        float fStartTime = Time.time;
        while ((Time.time - fStartTime) < m_MoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;
            m_Relations[Index].transform.localPosition =
                Vector3.Lerp(StartPos, StartPos + MovDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        m_Relations[Index].transform.localPosition = StartPos + MovDis;
        // Only row 0 starts the title exit, so that row's delay decides when the screen finishes
        // leaving.
        if (Index == 0)
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    #endregion
}
