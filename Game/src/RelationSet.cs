/*
 * Fills one relation row. It shows portraits for the relation's listed heroes, then the name and
 * explanation from the record with the same ID, and whether the relation is open for the given
 * hero IDs. All instances share one atlas, loaded once from a fixed path.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.GameData;
using System.Linq;

public class RelationSet : MonoBehaviour
{
    public UILabel m_RelationName;
    public UILabel m_RelationExplain;
    public UISprite[] m_Heros = new UISprite[4];
    public GameObject m_NoOpenMark;
    public GameObject m_OpenIcon;

    public static UIAtlas m_HeroAtlas = null;
    public void SetData(uint RelationID, uint[] Heros)
    {
        _RELATIONDATA_ pRelationData = _RELATIONDATA_.GetData(RelationID);
        if (pRelationData == null) { return; }
        if (m_HeroAtlas == null)
        {
            m_HeroAtlas = GData.dataLoadManager.
                LoadObject("Data/icon1/icon1").
                GetComponent<UIAtlas>();
        }

        // A slot shows only if the relation lists a hero at that index and that hero's data
        // exists. For example, with four slots, a relation listing two heroes hides slots 2 and 3.
        for (int i = 0; i < m_Heros.Length; i++)
        {
            _HERODATA_ pHeroData = null;
            if (i < pRelationData.Heros.Length)
            {
                pHeroData = _HERODATA_.GetData(pRelationData.Heros[i]);
            }

            m_Heros[i].gameObject.SetActive((i < pRelationData.Heros.Length && pHeroData != null));

            if (i < pRelationData.Heros.Length && pHeroData != null)
            {
                m_Heros[i].atlas = m_HeroAtlas;
                m_Heros[i].spriteName = pHeroData.pSprite;
                m_Heros[i].MakePixelPerfect();
            }
        }

        _PECULIARITYDATA_ pPeculiarityData = _PECULIARITYDATA_.GetData(RelationID);
        // Without this record, the labels and marks keep their previous state.
        if (pPeculiarityData == null) { return; }
        m_RelationName.text = pPeculiarityData.pName;
        m_RelationExplain.text = pPeculiarityData.pCommon;
        bool State = _RELATIONDATA_.IsOpenRelation(pRelationData, Heros.ToList());
        m_NoOpenMark.SetActive(!State);
        m_OpenIcon.SetActive(State);
    }
}
