using TMPro;
using UnityEngine;

/// <summary>
/// One chat message: who said it, and what.
/// </summary>
public class ChatPanel : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Text;
}
