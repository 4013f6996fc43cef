using UnityEngine;

/// <summary>
/// Scales a particle effect placed in the UI with the screen, which is laid out 1920 units high.
/// </summary>
public class ParticleScaler : MonoBehaviour
{
    void Start()
    {
        transform.localScale = transform.localScale * (Screen.height / 1920f);
    }
}
