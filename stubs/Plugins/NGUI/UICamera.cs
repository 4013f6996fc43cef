// Stands in for NGUI's UICamera: the Camera on the same object (input events come as SendMessage from the host).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public Camera camera
    {
        get { return GetComponent<Camera>(); }
    }
}
