/*
 * Exercises the plugin layer against a local HTTP listener, cached files under the persistent data
 * path, PlayerPrefs and a call log. Helpers write a feed into the house-ad cache folder and make
 * blank PNGs, so the tests can check how feeds are parsed, how images are filtered, how slots are
 * matched and when refreshes happen. Other tests check the key lookup, the reward callbacks from
 * the video managers, the AdMob bridge setup and the scheduling of native notifications.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// PluginInterface: house ads, keys, the video managers, AdMob and the native manager.
/// </summary>
public class PluginTests : GameTest
{
    public PluginTests() : base(false) { }

    /// <summary>
    /// A shared instance, so feeds and slot state set in one test live on in it.
    /// </summary>
    static PluginInterface.AVHouseAdManager Ads { get { return PluginInterface.HouseAdInstance; } }

    /// <summary>
    /// A blank square PNG with sides of the given size, for images on either side of the 20-pixel
    /// limit.
    /// </summary>
    static byte[] Png(int size) { return new Texture2D(size, size, TextureFormat.ARGB32, false).EncodeToPNG(); }

    static string CacheFolder { get { return Path.Combine(Application.persistentDataPath, "HouseAds"); } }

    /// <summary>Puts a feed in the cache and has the manager read it, as at start.</summary>
    static void LoadCachedFeed(string ads)
    {
        Directory.CreateDirectory(CacheFolder);
        // The feed is wrapped in an ads root, so callers pass only the ad elements.
        File.WriteAllText(Path.Combine(CacheFolder, "advertCache.xml"), "<ads>" + ads + "</ads>");
        // Passing false reads the cached file instead of calling the server.
        Ads.GetXMLFromServer(false);
    }

    [Fact]
    public void HouseAds_FeedAndImagesFetchedFromTheKeysLinkAndCached()
    {
        string link = PluginInterface.GetKey("HouseAds/AndroidLink");
        string feed = "Service unavailable";
        HttpListener server = new HttpListener();
        server.Prefixes.Add(link + "/");
        server.Start();
        // Requests to the path /true get the current feed, and any other path gets a 32-pixel PNG;
        // the finally block stops the listener so the loop's IsListening check fails.
        Task.Run(() =>
        {
            while (server.IsListening)
            {
                HttpListenerContext context = server.GetContext();
                byte[] body = context.Request.Url.AbsolutePath == "/true" ? Encoding.UTF8.GetBytes(feed) : Png(32);
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        });
        try
        {
            Restart();
            // The startup fetch gets plain text, not XML, so any later cache contents must come
            // from the forced fetch.
            Run("wait 3");
            // The image URL points back at this listener; the cached image is named by slot and
            // update time, giving Interstitial7.png.
            feed = "<ads><ad slotid=\"Interstitial\" imgurl=\"" + link + "/i.png\" updatetime=\"7\" active=\"1\"/></ads>";
            Ads.GetXMLFromServer(true);
            Run("wait 3");
        }
        finally
        {
            server.Stop();
        }
        Assert.Equal(feed, File.ReadAllText(Path.Combine(CacheFolder, "advertCache.xml")));
        Assert.True(File.Exists(Path.Combine(CacheFolder, "Interstitial7.png")));
        Assert.Equal(32, Ads.GetAdvertAtSlot("Interstitial").image.width);
        // "Inter" finds Interstitial because slots match by substring.
        Assert.Equal("Interstitial", Ads.GetAdFromSlot("Inter").slotId);
    }

    [Fact]
    public void HouseAds_ParsingReplacesOnANewUpdateTimeAndAppendsUnknownSlots()
    {
        // A with time 2 replaces A with time 1 and drops its hd flag; the second A with time 2 has
        // the same time, so its hd=true is ignored; B is a new slot and is appended.
        LoadCachedFeed("<ad slotid='A' updatetime='1' hd='true'/><ad slotid='B' updatetime='1' hd='true' active='0'/>"
            + "<ad slotid='A' updatetime='2' active='1'/><ad slotid='A' updatetime='2' hd='true'/>");
        AVHouseAd a = Ads.GetAdvertAtSlot("A", true), b = Ads.GetAdvertAtSlot("B", true);
        Assert.Equal(2, a.updateTime);
        Assert.True(a.active);
        Assert.False(a.HD);
        Assert.True(b.HD);
        Assert.False(b.active);
    }

    [Fact]
    public void HouseAds_SlotsMatchBySubstringKeepFallBacksApartAndFallToTheDefault()
    {
        LoadCachedFeed("<ad slotid='MenuTop'/><ad slotid='MenuBottom'/><ad slotid='MenuFallBack'/><ad slotid='Shop'/>");
        Ads.GetAdvertAtSlot("Shop", true).defaultAd = true;
        // Once Shop is flagged as the default, the one-argument lookup skips it, while the true
        // overload still returns it.
        Assert.Null(Ads.GetAdvertAtSlot("Shop"));
        // The first Menu request returns null; later ones go Bottom, Top, Bottom and never give
        // MenuFallBack.
        Assert.Null(Ads.GetAdFromSlot("Menu"));
        Assert.Equal(new[] { "MenuBottom", "MenuTop", "MenuBottom" }, new[] { Ads.GetAdFromSlot("Menu").slotId, Ads.GetAdFromSlot("Menu").slotId, Ads.GetAdFromSlot("Menu").slotId });
        Assert.Equal("MenuFallBack", Ads.GetAdFromSlot("MenuFallBack").slotId);
        Assert.Equal("Shop", Ads.GetAdFromSlot("Shop").slotId);
    }

    [Fact]
    public void HouseAds_CachedImagesOnlyFromTheCacheFolderAndLargerThan20Pixels()
    {
        Directory.CreateDirectory(CacheFolder);
        File.WriteAllBytes(Path.Combine(CacheFolder, "Big1.png"), Png(21));
        File.WriteAllBytes(Path.Combine(CacheFolder, "Small1.png"), Png(20));
        // Out1.png sits one level above the cache, where the slot "../Out" would reach it.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Out1.png"), Png(32));
        LoadCachedFeed("<ad slotid='Big' updatetime='1'/><ad slotid='Small' updatetime='1'/><ad slotid='../Out' updatetime='1'/>");
        Assert.Equal(21, Ads.GetAdvertAtSlot("Big").image.width);
        // A 20-pixel image is rejected and a 21-pixel one is kept.
        Assert.Null(Ads.GetAdvertAtSlot("Small"));
        Assert.Null(Ads.GetAdvertAtSlot("../Out"));
    }

    [Fact]
    public void HouseAds_FeedRefreshedOnlyAfter60Minutes()
    {
        bool fetched = false;
        Ads.OnAdsFetched = () => fetched = true;
        // 59 minutes is under the 60-minute gap, so no fetch takes place; 61 minutes is over it
        // and triggers a fetch.
        PlayerPrefs.SetString("TimeOfLastAdvertUpdate", DateTime.Now.AddMinutes(-59).ToString());
        Ads.GetXMLFromServer(false);
        Run("wait 2.5");
        Assert.False(fetched);
        PlayerPrefs.SetString("TimeOfLastAdvertUpdate", DateTime.Now.AddMinutes(-61).ToString());
        Ads.GetXMLFromServer(false);
        Run("wait 2.5");
        Assert.True(fetched);
    }

    [Fact]
    public void Keys_NestedPathsAndAMissingKey()
    {
        Assert.Equal("mopub-rewarded-placeholder", PluginInterface.GetKey("MopubAds/AndroidKey"));
        Assert.Equal("com.example.voxelponies", PluginInterface.GetPackageName());
        // A missing key throws instead of returning an empty value.
        Assert.ThrowsAny<Exception>(() => PluginInterface.GetKey("AdMob/Missing"));
    }

    [Fact]
    public void VideoManagers_ReportOnlyAVideoWatchedToTheEnd()
    {
        string watched = null;
        PluginInterface.MopubAdsInstance.OnVideoWatched += videoId => watched = videoId;
        // Shown and then closed with no reward event, so no video counts as watched.
        MoPubManager.onRewardedVideoShownEvent("mopub-rewarded-placeholder");
        MoPubManager.onRewardedVideoClosedEvent("mopub-rewarded-placeholder");
        Assert.Null(watched);
        PluginInterface.UnityAdsInstance.OnVideoWatched += videoId => watched = videoId;
        PluginInterface.UnityAdsInstance.VideoComplete(UnityEngine.Advertisements.ShowResult.Skipped);
        Assert.Null(watched);
        PluginInterface.UnityAdsInstance.ShowVideo("Bonus");
        Assert.Equal("Bonus", watched);
    }

    [Fact]
    public void AdMob_CreateSetsTheKeysFromKeysJsonOnTheBridge()
    {
        PluginInterface.AdmobInstance.Create();
        PluginInterface.AdmobInstance.ShowBannerWithConfiguration(PluginInterface.AVAdPositionConfiguration.eAdConfigTopCenter);
        // The log records each bridge call with its arguments, so the assertions check order-free
        // substrings.
        string calls = log.ToString();
        Assert.Contains("AdMobManager.setApplicationID(admob-application-placeholder)", calls);
        Assert.Contains("AdMobManager.setBannerKeyAndInitialize(admob-banner-placeholder, SMART_BANNER)", calls);
        Assert.Contains("AdMobManager.setInterstitialKeyAndInitialize(admob-interstitial-placeholder)", calls);
        Assert.Contains("AdMobManager.showBanner()", calls);
    }

    [Fact]
    public void Native_NotificationWithinAMinuteDroppedElseSentInUnixSeconds()
    {
        // A notification less than a minute away is dropped; a later one is sent as seconds since
        // the Unix epoch, followed by a trailing 0.
        PluginInterface.NativeInstance.SetNotification(DateTime.Now.AddSeconds(50), "Soon", "dropped");
        Assert.DoesNotContain("startNotification", log.ToString());
        PluginInterface.NativeInstance.SetNotification(new DateTime(2030, 1, 1), "Ponies", "miss you");
        Assert.Contains("NotificationManager.startNotification(1893456000, Ponies, miss you, 0)", log.ToString());
    }
}
