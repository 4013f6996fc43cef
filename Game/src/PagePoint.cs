/*
 * Holds a page number and, when BtnClick runs, passes it to m_Click; with no delegate assigned the
 * click is ignored.
 */
using UnityEngine;

public class PagePoint : MonoBehaviour {
    /*====================  type define  ====================*/
    [HideInInspector]
    public delegate void Click(int Page);
    /*----------------------------------------------------------*/

    /*================ property variables ===================*/
    public int m_nPage;
    /// <summary>
    /// Not read by this class.
    /// </summary>
    public AdventurerBook m_AdventurerBook;
    [HideInInspector]
    public Click m_Click;
    /*-----------------------------------------------------------*/

    void BtnClick()
    {
        if (m_Click != null)
        {
            m_Click(m_nPage);
        }
        
    }
}
