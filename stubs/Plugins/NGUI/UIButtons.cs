// Stands in for NGUI's button effects, sprite animation and scale tween: no drawing, only the members the scripts set.
using UnityEngine;

public class UIButtonOffset : MonoBehaviour
{
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIButtonSound : MonoBehaviour
{
}

public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix = string.Empty;
}

public class TweenScale : MonoBehaviour
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
}
