using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the chat on its newest message.
/// </summary>
public class Scroller : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollRect = null;

    public void Scroll()
    {
        scrollRect.verticalNormalizedPosition = 0;
    }
}
