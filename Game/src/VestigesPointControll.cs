using UnityEngine;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// The stages of one map (_POINTDATA_ of its group) with cleared marks. A stage is open when its
/// uOpen stage is cleared; a tap on an open one asks the server for the battle.
/// </summary>
public class VestigesPointControll : MonoBehaviour
{
    private List<_POINTDATA_> m_Points = new List<_POINTDATA_>();
    private List<UILabel> m_Rows = new List<UILabel>();

    public void Open(uint uGroup)
    {
        m_Points = _POINTDATA_.GetMapData(uGroup);
        foreach (_POINTDATA_ Point in m_Points)
        {
            m_Rows.Add(VestigesWndControll.AddRow(transform, Point.id, string.Empty));
        }
        RefreshClear();
    }

    private static bool IsOpen(_POINTDATA_ Point)
    {
        return Point.uOpen == 0 || GData.PlayerParams.m_PointRecords.ContainsKey(Point.uOpen);
    }

    public void RefreshClear()
    {
        for (int i = 0; i < m_Points.Count; i++)
        {
            string pMark = GData.PlayerParams.m_PointRecords.ContainsKey(m_Points[i].id) ? " CLEAR" : (IsOpen(m_Points[i]) ? string.Empty : " (LOCK)");
            m_Rows[i].text = m_Points[i].id + " " + m_Points[i].pName + " AP " + m_Points[i].nAp + pMark;
        }
    }

    public void SelectPoint(uint uID)
    {
        _POINTDATA_ Point = m_Points.Find(p => p.id == uID);
        if (Point == null || !IsOpen(Point))
            return;
        if (GData.PlayerParams.GetEnergy() < Point.nAp)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(3004).pString, null, null);
            return;
        }
        MainScreenControll.g_Instance.m_uBattlePoint = uID;
        C2M_CreateBattle Protocol = new C2M_CreateBattle();
        Protocol.point = uID;
        NetworkTask.PostPacket(Protocol, this);
    }
}
