using UnityEngine;

/// <summary>
/// One house advert from the feed, and its downloaded image.
/// </summary>
public class AVHouseAd
{
    public string slotId;
    public string adURL;
    public string imageURL;
    public int updateTime;
    public bool HD = false;
    public float x;
    public float y;
    public bool active = false;
    public bool defaultAd = false;
    public Texture2D image;
}
