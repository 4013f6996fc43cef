/*
 * Shows one island's title and lists its own exploration rows, marking the locked ones. When a row
 * opens a stage map, the map takes that list's place. VestigesWndControll calls Open, OpenMap and
 * CloseMap as the player taps rows or goes back.
 */
using UnityEngine;
using TELRELIN.GameData;

/// <summary>
/// An island: the _VESTIGESDATA_ rows of its own group, each opening a stage map.
/// </summary>
public class VestigesIslandControl : MonoBehaviour
{
    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll;
    [HideInInspector]
    public _VESTIGESDATA_ m_Data;
    public UILabel m_Title;
    public GameObject m_List;

    public void Open(_VESTIGESDATA_ Data)
    {
        m_Data = Data;
        m_Title.text = Data.pVestigesName;
        foreach (_VESTIGESDATA_ One in _VESTIGESDATA_.GetDegressDataList(Data.id))
        {
            // Locked rows are still listed, just marked; the window's OnSelect refuses taps on
            // them.
            VestigesWndControll.AddRow(m_List.transform, One.id, One.pVestigesName + (VestigesWndControll.IsOpen(One) ? string.Empty : " (LOCK)"));
        }
    }

    public void OpenMap(_VESTIGESDATA_ Data)
    {
        // The list is hidden rather than destroyed, so CloseMap can show it again without
        // rebuilding the rows.
        m_List.SetActive(false);
        m_VestigesMapControll = VestigesWndControll.Create<VestigesMapControll>("VestigesMap", transform);
        m_VestigesMapControll.Open(Data);
    }

    public void CloseMap()
    {
        Destroy(m_VestigesMapControll.gameObject);
        m_VestigesMapControll = null;
        m_List.SetActive(true);
    }
}
