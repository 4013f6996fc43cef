/*
 * Only holds data: an AdventurerBook reference and the float m_fLastPointPos.
 */
using UnityEngine;

public class PageBtnOnControll : MonoBehaviour {
    /*================ property variables ===================*/
    public AdventurerBook m_AdventurerBook;
    public float m_fLastPointPos;
}
