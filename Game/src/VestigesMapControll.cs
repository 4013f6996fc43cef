using UnityEngine;
using TELRELIN.GameData;

/// <summary>
/// One exploration's map: its name and its stage list.
/// </summary>
public class VestigesMapControll : MonoBehaviour
{
    public VestigesPointControll m_VestigesPointControll;
    public UILabel m_Title;

    public void Open(_VESTIGESDATA_ Data)
    {
        m_Title.text = Data.pVestigesName;
        m_VestigesPointControll.Open(Data.id);
    }
}
