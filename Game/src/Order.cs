using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Sort panel of the hero lists: a choice sets the order of PlayerParams.GetHeroList, tells the
/// owner to refresh and closes.
/// </summary>
public class Order : MonoBehaviour
{
    public delegate void OrderUpdate();
    public delegate void OrderClose();

    public UISprite[] m_Buttons = new UISprite[4];
    [HideInInspector]
    public OrderUpdate m_UpdateFunc;
    [HideInInspector]
    public OrderClose m_CloseFunc;

    private static int m_nOrder;

    public void SetButtonSprite()
    {
        for (int i = 0; i < m_Buttons.Length; ++i)
        {
            m_Buttons[i].spriteName = (i == m_nOrder) ? "OrderOn" : "OrderOff";
        }
    }

    /// <summary>
    /// 0 by time got, 1 by level, 2 by rank (both high first), 3 by element.
    /// </summary>
    void OrderClick(int nOrder)
    {
        m_nOrder = nOrder;
        switch (nOrder)
        {
        case 1:
            SetOrder(x => -x.level);
            break;
        case 2:
            SetOrder(x => -x.rank);
            break;
        case 3:
            SetOrder(x => x.element);
            break;
        default:
            m_nOrder = 0;
            GData.PlayerParams.m_HeroOrder = null;
            break;
        }
        SetButtonSprite();
        if (m_UpdateFunc != null)
            m_UpdateFunc();
        Back();
    }

    private static void SetOrder(System.Func<DB_HERO_DATA, int> Key)
    {
        GData.PlayerParams.m_HeroOrder = (a, b) => (Key(a) != Key(b)) ? Key(a).CompareTo(Key(b)) : a.uniqID.CompareTo(b.uniqID);
    }

    public void Back()
    {
        gameObject.SetActive(false);
        if (m_CloseFunc != null)
            m_CloseFunc();
    }
}
