/*
 * Fills one material slot from a material ID and type, showing its icon and marking whether the
 * player holds a free copy. SetData returns the unique ID of the first matching owned item or hero
 * not already in AddList, or 0 if there is none. Passing already-claimed IDs in AddList therefore
 * makes repeated calls pick different copies. IconClick reports the stored ID and type to
 * m_ClickFunc.
 */
using UnityEngine;
using TELRELIN;
using TELRELIN.GameData;
using System.Collections.Generic;

public class MaterialSet : MonoBehaviour
{
    /*====================  type define  ====================*/
    public delegate void Click(uint MaterialID, byte Type); 
    /*----------------------------------------------------------*/

    /*==================== right level define ===================*/
    public UISprite m_Icon;
    public GameObject m_Mark;
    [HideInInspector]
    public Click m_ClickFunc;   
    /*----------------------------------------------------------*/

    /*================ not shown in editor ===========================*/
    private uint m_MaterialID;
    private byte m_Type;
    /*--------------------------------------------------------------*/
    public long SetData(uint MaterialID, byte Type, List<long> AddList)
    {
        // Type 1 looks up item data; every other value, 0 included, is treated as a hero.
        switch (Type)
        {
            case 1:         //道具
                _ITEMDATA_ pItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(MaterialID);
                if (pItemData == null) { break; }
                m_MaterialID = MaterialID;
                m_Type = Type;
                m_Icon.atlas = GData.dataLoadManager.LoadObject(pItemData.pAtlas).GetComponent<UIAtlas>();
                m_Icon.spriteName = pItemData.pSprite;
                m_Icon.MakePixelPerfect();
                // The dictionary's enumeration order decides which matching copy is returned
                // first.
                foreach (var Item in GData.PlayerParams.m_Items.Values)
                {
                    if (Item.ItemID != MaterialID || AddList.Contains(Item.UniqID)) { continue; }
                    else
                    {
                        m_Mark.SetActive(false);
                        return Item.UniqID;
                    }
                }
                // With no free copy, the mark is shown and 0 is returned, while the icon stays
                // visible.
                m_Mark.SetActive(true);
                return 0;

            default:        //武将
                _HERODATA_ pHeroData = _GAMEDATA_<uint, _HERODATA_>.GetData(MaterialID);
                if (pHeroData == null) { break; }
                m_MaterialID = MaterialID;
                m_Type = Type;
                m_Icon.atlas = GData.dataLoadManager.LoadObject(pHeroData.pAtlas).GetComponent<UIAtlas>();
                m_Icon.spriteName = pHeroData.pSprite;
                m_Icon.MakePixelPerfect();
                foreach (var Hero in GData.PlayerParams.m_Heros.Values)
                {
                    // A hero also needs flag equal to 0 to count as free.
                    if (Hero.heroID != MaterialID || Hero.flag != 0 || AddList.Contains(Hero.uniqID)) { continue; }
                    else
                    {
                        m_Mark.SetActive(false);
                        return Hero.uniqID;
                    }
                }
                m_Mark.SetActive(true);
                return 0; 
        }
        // Reached only when the lookup fails: the slot hides itself and keeps its previous ID and
        // type.
        gameObject.SetActive(false);
        return 0;
    }

    private void IconClick()
    {
        // A zero ID or type blocks the callback, so a hero slot set with Type 0 never reports
        // clicks.
        if (m_ClickFunc != null && m_MaterialID != 0 && m_Type != 0)
        {
            m_ClickFunc(m_MaterialID, m_Type);
        }
    }
}
