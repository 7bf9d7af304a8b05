using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A placeable block type, its inventory category, and how many watched videos unlock it.
/// </summary>
[System.Serializable]
public class BlockObj
{
    public enum BlockType
    {
        Grass,
        Stone,
        Sand,
        Rose,
        Tulip,
        Brick,
        Roof,
        Horseshoe
    }

    public enum BlockCategory
    {
        Basic,
        Flower,
        House,
        Pony
    }

    public BlockType Type;
    public BlockCategory Category;
    public int VideosToUnlock;

    public bool CheckIfUnlocked()
    {
        return VideosToUnlock <= Serialization.GetVideosWatched();
    }

    public RawImage CreateMenuIcon(Camera cam, RawImage raw)
    {
        RenderTexture icon = new RenderTexture(128, 128, 16);
        icon.name = Type.ToString();
        cam.targetTexture = icon;
        cam.Render();
        raw.texture = icon;
        return raw;
    }
}
