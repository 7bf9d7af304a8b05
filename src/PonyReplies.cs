/// <summary>
/// Replies for messages that match no keyword in PonyChat.
/// </summary>
public static class PonyReplies
{
    public static string[] RandomReplies =
    {
        "Tilts its head curiously",
        "Flicks its tail",
        "Snorts softly",
        "Paws at the ground"
    };

    public static string[] PositiveReplies =
    {
        "Nods enthusiastically",
        "Neighs happily",
        "Stamps a hoof in agreement"
    };

    public static string[] NegativeReplies =
    {
        "Shakes its mane",
        "Turns away with a huff",
        "Looks unconvinced"
    };
}
