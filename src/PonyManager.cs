using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places the ponies in the world, one of each type, and draws their menu icons.
/// </summary>
public class PonyManager : MonoBehaviour
{
    [SerializeField]
    private AVPonyController ponyPrefab = null;

    private Dictionary<Pony.PonyType, AVPonyController> ponies = new Dictionary<Pony.PonyType, AVPonyController>();

    public IEnumerable<AVPonyController> Ponies
    {
        get { return ponies.Values; }
    }

    /// <summary>
    /// Summons the pony of that type to position, creating it the first time.
    /// </summary>
    public void PlacePony(Vector3 position, Pony.PonyType type)
    {
        AVPonyController ponyController;
        if (!ponies.TryGetValue(type, out ponyController))
        {
            ponyController = Instantiate(ponyPrefab);
            ponyController.pony = new Pony();
            ponyController.pony.Type = type;
            ponyController.pony.Name = type.ToString();
            ponies.Add(type, ponyController);
        }
        ponyController.transform.position = position;
    }

    public RawImage CreateMenuIcon(Camera cam, RawImage raw, Pony pony)
    {
        RenderTexture icon = new RenderTexture(128, 128, 16);
        icon.name = pony.Type.ToString();
        cam.targetTexture = icon;
        cam.Render();
        raw.texture = icon;
        return raw;
    }
}
