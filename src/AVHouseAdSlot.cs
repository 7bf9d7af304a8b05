using System.Collections.Generic;

/// <summary>
/// The adverts of one slot, handed out in turn, and the default shown when it holds none.
/// </summary>
public class AVHouseAdSlot
{
    public string Name;
    public AVHouseAd DefaultAdvert;

    private List<AVHouseAd> adverts = new List<AVHouseAd>();
    private int nextAdvert = 0;

    public void AddAdvert(AVHouseAd ad)
    {
        adverts.Add(ad);
    }

    public void Reverse()
    {
        adverts.Reverse();
    }

    public AVHouseAd GetNextAdvert()
    {
        if (adverts.Count == 0)
        {
            return DefaultAdvert;
        }
        AVHouseAd ad = adverts[nextAdvert];
        nextAdvert = (nextAdvert + 1) % adverts.Count;
        return ad;
    }
}
