/*
 * Shows how many more videos a locked inventory block needs, or hides that badge once it is
 * unlocked.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryVideoIcon : MonoBehaviour
{
    [SerializeField]
    private GameObject icon;
    [SerializeField]
    private TextMeshProUGUI videoAmount;

    /// <summary>
    /// Only the text changes; the icon stays as it is.
    /// </summary>
    public void SetVideosLeft(int amount)
    {
        videoAmount.text = amount.ToString();
    }

    /// <summary>
    /// Nothing here shows the icon again.
    /// </summary>
    public void Hide()
    {
        icon.SetActive(false);
    }
}
