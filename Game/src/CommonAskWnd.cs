/*
 * Creates a popup from one of two prefabs, parents it under the main panel and fills in its title,
 * text and button delegates. The two public factories differ only in the prefab path. A button
 * handler destroys the popup when its delegate is missing or returns true, so a false return keeps
 * it open.
 */
using UnityEngine;

/// <summary>
/// Two-button popup under the main panel. A button calls its delegate and the popup closes when
/// the delegate returns true.
/// </summary>
public class CommonAskWnd : MonoBehaviour
{
    public delegate bool ButtonFunc();

    public UILabel m_Title;
    public UILabel m_Text;
    public UILabel m_OK;
    public UILabel m_Cancel;
    public ButtonFunc m_OkFunc;
    public ButtonFunc m_CancelFunc;

    public static CommonAskWnd CreateCommonAskWnd(string pTitle, string pText, ButtonFunc OkFunc, ButtonFunc CancelFunc)
    {
        return Create("THSGUIEx/Common/CommonAskWnd", pTitle, pText, OkFunc, CancelFunc);
    }

    public static CommonAskWnd CreateCommonYesNoWnd(string pTitle, string pText, ButtonFunc OkFunc, ButtonFunc CancelFunc)
    {
        return Create("THSGUIEx/Common/CommonYesNoWnd", pTitle, pText, OkFunc, CancelFunc);
    }

    private static CommonAskWnd Create(string pPath, string pTitle, string pText, ButtonFunc OkFunc, ButtonFunc CancelFunc)
    {
        CommonAskWnd pWnd = (Instantiate(Resources.Load(pPath)) as GameObject).GetComponent<CommonAskWnd>();
        pWnd.transform.parent = GData.m_MainPanel.transform;
        pWnd.m_Title.text = pTitle;
        pWnd.m_Text.text = pText;
        pWnd.m_OkFunc = OkFunc;
        pWnd.m_CancelFunc = CancelFunc;
        return pWnd;
    }

    void OnOK()
    {
        // A null delegate closes the popup at once, so passing null for both gives a notice that
        // either button dismisses.
        if (m_OkFunc == null || m_OkFunc())
        {
            Destroy(gameObject);
        }
    }

    void OnCancel()
    {
        if (m_CancelFunc == null || m_CancelFunc())
        {
            Destroy(gameObject);
        }
    }
}
