/*
 * Shows the team in a single row and hands control to one child screen at a time: the strengthen
 * screen for a tapped member, or the team bonus screen. While a child is open this object is
 * hidden, and TouchBack and ChangeScene go to that child. Once the child is destroyed, Unity
 * reports the reference as null and they act on this screen again. Backing out with no child
 * reopens the hero window and destroys this screen.
 */
using UnityEngine;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Team organizing: the team's heroes; a member opens strengthen for it, a button the team bonus list.
/// </summary>
public class HeroOrganizeControl : MonoBehaviour
{
    [HideInInspector]
    public HeroWndControl m_HeroWndControl;
    public Transform m_TeamGrid;

    private HeroCombineControl m_HeroCombineControl;
    private RelationControl m_RelationControl;

    public void Open()
    {
        gameObject.SetActive(true);
        for (int i = 0; i < m_TeamGrid.childCount; i++)
            Destroy(m_TeamGrid.GetChild(i).gameObject);
        // Destroy only takes effect at the end of the frame, so the old cells are detached to keep
        // them out of the grid.
        m_TeamGrid.DetachChildren();
        Object pHero = Resources.Load("THSGUIEx/HeroWnd/Hero");
        int nCount = 0;
        foreach (DB_HERO_DATA Hero in GData.PlayerParams.GetHeroList())
        {
            if (!Hero.IsOrganize()) { continue; }
            HeroSet pHeroSet = (Instantiate(pHero) as GameObject).GetComponent<HeroSet>();
            pHeroSet.transform.parent = m_TeamGrid;
            // Members sit in one row, 140 units apart: the third member goes to x = 280.
            pHeroSet.transform.localPosition = new Vector3(nCount++ * 140f, 0f, 0f);
            pHeroSet.SetData(Hero);
            pHeroSet.m_ClickFunc = MemberClick;
        }
    }

    private void MemberClick(DB_HERO_DATA Hero, HeroSet NowHero)
    {
        m_HeroCombineControl = m_HeroWndControl.CreateCombine();
        m_HeroCombineControl.m_HeroOrganizeControl = this;
        gameObject.SetActive(false);
        m_HeroCombineControl.OrganizeOpen(Hero);
    }

    void RelationClick()
    {
        List<uint> Heros = new List<uint>();
        foreach (DB_HERO_DATA Hero in GData.PlayerParams.GetHeroList())
        {
            if (Hero.IsOrganize())
                Heros.Add(Hero.heroID);
        }
        m_RelationControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/RelationWnd")) as GameObject).GetComponent<RelationControl>();
        // Parented to the hero window rather than to this object, since this object is deactivated
        // next and would hide its children.
        m_RelationControl.transform.parent = m_HeroWndControl.transform;
        m_RelationControl.m_HeroOrganizeControl = this;
        gameObject.SetActive(false);
        m_RelationControl.Open(Heros);
    }

    public void TouchBack()
    {
        if (m_HeroCombineControl != null)
            m_HeroCombineControl.TouchBack();
        else if (m_RelationControl != null)
            m_RelationControl.TouchBack();
        else
        {
            m_HeroWndControl.Open();
            Destroy(gameObject);
        }
    }

    public void ChangeScene(string pNextWnd)
    {
        if (m_HeroCombineControl != null)
            m_HeroCombineControl.ChangeScene(pNextWnd);
        else if (m_RelationControl != null)
            m_RelationControl.ChangeScene(pNextWnd);
        else
            StartCoroutine(VestigesWndControll.Leave(pNextWnd));
    }
}
