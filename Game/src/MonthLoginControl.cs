/*
 * Fills m_Day with string 3001 from _STRINGDATA_, formatted with the award record's Count.
 * TouchBack destroys the whole panel object, not just the label.
 */
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// The day's login reward panel; closing destroys it.
/// </summary>
public class MonthLoginControl : MonoBehaviour
{
    [HideInInspector]
    public MainScreenControll m_MainScreenControl;
    public UILabel m_Day;

    public void Open(DB_AWARD_RECORD AwardRecord)
    {
        m_Day.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(3001).pString, AwardRecord.Count);
    }

    public void TouchBack()
    {
        Destroy(gameObject);
    }
}
