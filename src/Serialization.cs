using UnityEngine;

/// <summary>
/// The player's progress in PlayerPrefs, saved at once so it lasts across runs.
/// </summary>
public static class Serialization
{
    public static bool GetRated()
    {
        return PlayerPrefs.GetInt("Rated", 0) == 1;
    }

    public static void SetRated()
    {
        PlayerPrefs.SetInt("Rated", 1);
        PlayerPrefs.Save();
    }

    public static int GetVideosWatched()
    {
        return PlayerPrefs.GetInt("VideosWatched", 0);
    }

    public static void SetVideosWatch(int videos)
    {
        PlayerPrefs.SetInt("VideosWatched", videos);
        PlayerPrefs.Save();
    }

    public static bool GetPonyUnlocked(Pony.PonyType type)
    {
        return PlayerPrefs.GetInt("PonyUnlocked" + type, 0) == 1;
    }

    public static void SetPonyUnlocked(Pony.PonyType type)
    {
        PlayerPrefs.SetInt("PonyUnlocked" + type, 1);
        PlayerPrefs.Save();
    }
}
