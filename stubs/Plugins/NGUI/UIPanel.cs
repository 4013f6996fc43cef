// Stands in for NGUI's UIPanel: the clip range; moving it asks the owners to recheck visibility until Refresh.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    private Vector4 mClipRange;

    [HideInInspector]
    public bool CheckVisibility;

    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; CheckVisibility = true; }
    }

    public void Refresh()
    {
        CheckVisibility = false;
    }
}
