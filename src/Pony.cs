/// <summary>
/// A pony's kind, name and happiness from 0 to 1.
/// </summary>
public class Pony
{
    public enum PonyType
    {
        Bluebell,
        Clover,
        Daisy,
        Maple,
        Willow
    }

    public PonyType Type;
    public string Name;
    public float Happiness = 0;

    /// <summary>
    /// A pony lets the player ride once it is at least half happy.
    /// </summary>
    public bool CanMount()
    {
        return Happiness >= 0.5f;
    }
}
