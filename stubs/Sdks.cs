// Stand-ins for the outside SDKs, not the SDKs themselves: Firebase Analytics (logs the event),
// ControlFreak2 (the host presses a button), MoPub rewarded videos (a requested video is ready two
// seconds of game time later; showing a ready one plays it to its end: the shown, the reward, then
// the closed event) and Unity Ads (ready once initialized; a shown video finishes). No ad is served.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { Debug.Log("Analytics event: " + name); }
    }
}

namespace ControlFreak2
{
    public static class CF2Input
    {
        internal static HashSet<string> down = new HashSet<string>();
        public static bool GetButtonDown(string name) { return down.Contains(name); }
        /// <summary>Host side: the button is down in the next frame.</summary>
        public static void Press(string name) { down.Add(name); }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        internal static bool initialized;
        public static void Initialize(string gameId) { initialized = true; }
        public static bool IsReady(string placementId) { return initialized; }
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: video shown in " + placementId);
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

public static class MoPub
{
    internal static Dictionary<string, float> readyAt = new Dictionary<string, float>();

    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { }
    public static void initializeRewardedVideo() { }

    // A request while one is loading or ready keeps that one.
    public static void requestRewardedVideo(string adUnitId)
    {
        if (!readyAt.ContainsKey(adUnitId)) readyAt[adUnitId] = Time.time + 2;
    }

    public static bool hasRewardedVideo(string adUnitId)
    {
        return readyAt.TryGetValue(adUnitId, out float at) && Time.time >= at;
    }

    public static void showRewardedVideo(string adUnitId)
    {
        if (!hasRewardedVideo(adUnitId)) return;
        readyAt.Remove(adUnitId);
        Debug.Log("MoPub: rewarded video shown for " + adUnitId);
        MoPubManager.onRewardedVideoShownEvent?.Invoke(adUnitId);
        MoPubManager.onRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "", 0);
        MoPubManager.onRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}

public class MoPubManager
{
    public static Action<string> onRewardedVideoShownEvent;
    public static Action<string, string, float> onRewardedVideoReceivedRewardEvent;
    public static Action<string> onRewardedVideoClosedEvent;

    internal static void Clear()
    {
        onRewardedVideoShownEvent = onRewardedVideoClosedEvent = null;
        onRewardedVideoReceivedRewardEvent = null;
    }
}
