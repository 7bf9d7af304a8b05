using UnityEngine;

/// <summary>
/// A placed pony in the world. Chatting holds it still.
/// </summary>
public class AVPonyController : MonoBehaviour
{
    public Pony pony;

    public bool Chatting = false;

    public GameObject RenderTextureCamera;
}
