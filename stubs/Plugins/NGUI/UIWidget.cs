// Stands in for NGUI's UIWidget, UILabel, UISprite and UIAtlas: the state the scripts set; drawing is not rebuilt.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    /// <summary>
    /// Only x and y of the local position are rounded here; NGUI's UIWidget also rounds z and the
    /// local scale.
    /// </summary>
    public void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(System.MathF.Round(pos.x), System.MathF.Round(pos.y), pos.z);
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;

    public int m_nStringID;

    public override string Describe()
    {
        return text;
    }
}

public class UISprite : UIWidget
{
    private UIAtlas mAtlas;
    private Material mMaterial;
    private float mFillAmount = 1f;

    public string spriteName = string.Empty;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public Material material
    {
        get { return mMaterial != null ? mMaterial : (mAtlas != null ? mAtlas.spriteMaterial : null); }
        set { mMaterial = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = System.Math.Clamp(value, 0f, 1f); }
    }

    public override string Describe()
    {
        return spriteName;
    }
}

public class UIAtlas : MonoBehaviour
{
    [HideInInspector]
    public Material spriteMaterial;
}
