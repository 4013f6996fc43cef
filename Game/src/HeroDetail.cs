/*
 * Fills in a hero's portrait, name, level and a stats text, then types that text out over time.
 * SetData builds the text and blanks the label, StartTextRun restarts the typing, and Back ends
 * it, shows the full text and hides the view before calling m_Close.
 */
using UnityEngine;
using System.Collections;
using TELRELIN;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// Full view of one hero; its text is typed out a letter at a time. Back hides it and calls m_Close.
/// </summary>
public class HeroDetail : MonoBehaviour
{
    public delegate void DetailClose();

    public UISprite m_HeroSD;
    public UILabel m_Name;
    public UILabel m_Level;
    public UILabel m_Text;
    public float m_TextSpeed = 0.02f;
    [HideInInspector]
    public DetailClose m_Close;

    private string m_pText = string.Empty;

    public void SetData(DB_HERO_DATA Hero)
    {
        if (Hero == null || Hero.HeroData == null) { return; }
        m_HeroSD.atlas = GData.dataLoadManager.LoadObject(Hero.HeroData.pAtlas).GetComponent<UIAtlas>();
        m_HeroSD.spriteName = Hero.HeroData.pSprite;
        m_Name.text = Hero.HeroData.pName;
        m_Level.text = HeroSet.LevelText(Hero);
        _ATTRIBDATA_ Attr = Hero.Attr;
        // String ids 440, 441 and 442 are format strings that receive nMaxHP, nATK and nResume in
        // turn.
        m_pText = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, Attr.nMaxHP) + "\n"
            + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, Attr.nATK) + "\n"
            + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, Attr.nResume);
        if (Hero.MagicData != null)
            m_pText += "\n" + _GAMEDATA_<uint, _STRINGDATA_>.GetData(487).pString + Hero.MagicData.pName + " LV." + Hero.MagicData.cLevel.ToString();
        m_Text.text = string.Empty;
    }

    public void StartTextRun()
    {
        // Stops a previous run so that two coroutines never write the label at once.
        StopAllCoroutines();
        StartCoroutine(TextRun());
    }

    IEnumerator TextRun()
    {
        float StartTime = Time.time;
        int nCount = 0;
        while (nCount < m_pText.Length)
        {
            // The number of letters shown grows with scaled time: at 0.02 s a letter, about 0.1 s
            // in gives 0.1 / 0.02 + 1 = 6, and the first frame already shows one.
            nCount = Mathf.Min(m_pText.Length, (int)((Time.time - StartTime) / m_TextSpeed) + 1);
            m_Text.text = m_pText.Substring(0, nCount);
            yield return null;
        }
    }

    public void Back()
    {
        StopAllCoroutines();
        m_Text.text = m_pText;
        gameObject.SetActive(false);
        if (m_Close != null)
        {
            m_Close();
        }
    }
}
