/*
 * Gives lazily created singletons for Android ad and device services: an AdMob banner and
 * interstitial bridge, a house-ad feed manager, MoPub and Unity Ads rewarded-video managers, and a
 * native notification and store bridge. Each accessor puts its component on a new GameObject that
 * is kept across scene loads. Service keys come from GetKey, which reads the Keys JSON resource
 * once into a shared JToken and walks it by a slash-separated path. The house-ad manager caches
 * its XML feed and ad images under the persistent data path and merges parsed ads into one list.
 * Its Update fills in missing images one at a time.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class PluginInterface
{
	/// <summary>
	/// Bit flags for banner placement: each combined value is the sum of one vertical bit and one
	/// horizontal bit, for example eAdConfigBottomCenter is 2 + 16 = 18.
	/// </summary>
	public enum AVAdPositionConfiguration
	{
		eAdConfigTop = (1 << 0),
		eAdConfigBottom = (1 << 1),
		eAdConfigLeft = (1 << 2),
		eAdConfigRight = (1 << 3),
		eAdConfigCenter = (1 << 4),

		eAdConfigBottomLeft = (1 << 1) + (1 << 2),
		eAdConfigBottomRight = (1 << 1) + (1 << 3),
		eAdConfigBottomCenter = (1 << 1) + (1 << 4),
		
		eAdConfigTopLeft = (1 << 0) + (1 << 2),
		eAdConfigTopRight = (1 << 0) + (1 << 3),		
		eAdConfigTopCenter = (1 << 0) + (1 << 4),
	}

	private static AdMob admobInstance;
	/// <summary>
	/// The Android implementation is created on first access, but naming and DontDestroyOnLoad are
	/// applied on every access.
	/// </summary>
	public static AdMob AdmobInstance
	{
		get
		{
            if (admobInstance == null)
                admobInstance = new GameObject().AddComponent<AdMobAndroid>();

			admobInstance.gameObject.name = "AdMobManager";
			UnityEngine.Object.DontDestroyOnLoad(admobInstance.gameObject);
			
			return admobInstance;
		}
	}

	
	/// <summary>
	/// Base banner and interstitial API whose virtual members are mostly empty or return false or
	/// zero. AdMobAndroid overrides them with calls into the Java plugin.
	/// </summary>
	public class AdMob : MonoBehaviour
	{
		protected bool m_ShowingAdvert = false;
		protected AVAdPositionConfiguration m_BannerConfig = AVAdPositionConfiguration.eAdConfigBottomCenter;
		
		/// <summary>
		/// Calls go through AdmobInstance, so they reach the singleton. The application ID is set
		/// before the banner and interstitial units are created from their configured keys.
		/// </summary>
		public void Create ()
		{
			AdmobInstance.SetApplicationID (GetKey("AdMob/AndroidApplicationKey"));
            AdmobInstance.CreateBanner(GetKey("AdMob/AndroidBannerKey"));
			AdmobInstance.CreateInterstitial(GetKey("AdMob/AndroidInterstitialKey"));
		}
		
		public virtual void SetApplicationID (string key)
		{}
		
		public virtual void CreateBanner (string key)
		{}
		
		/// <summary>
		/// The configuration is stored before the banner is shown, so an override of ShowBanner can
		/// read m_BannerConfig.
		/// </summary>
		public virtual void ShowBannerWithConfiguration (AVAdPositionConfiguration config)
		{
			SetBannerConfiguration (config);
			ShowBanner ();
		}
		
		public virtual void SetBannerConfiguration (AVAdPositionConfiguration config)
		{
			m_BannerConfig = config;
		}
		
		public virtual void ShowBanner ()
		{}
		
		public virtual void HideBanner ()
		{}
		
		public virtual float GetBannerHeight ()
		{
			return 0;
		}
		
		public bool IsAdvertShowing ()
		{
			return m_ShowingAdvert;
		}
		
		public virtual void CreateInterstitial (string key)
		{}
		
		public virtual bool IsInterstitialReady ()
		{
			return false;
		}
		
		public virtual void ShowIntersitial ()
		{}


        public virtual void RefreshBanner()
        { }

    }

	/// <summary>
	/// Forwards each call by method name to a Java singleton fetched in Awake. Unity runs Awake
	/// inside AddComponent, so adMobJava is set before the accessor returns.
	/// </summary>
	public class AdMobAndroid : AdMob {
		
		AndroidJavaObject adMobJava;
		
		void Awake() 
		{
			Debug.Log("AV admob awake");
			
			// Get the AdMob instance.
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass javaClass = new AndroidJavaClass ("com.torriro.unityplugins.admob.AdMobManager");

			// The Java getInstance receives the current Unity activity.
			adMobJava = javaClass.CallStatic<AndroidJavaObject>("getInstance", activity);
		}

		public override void SetApplicationID (string key) {
			adMobJava.Call("setApplicationID", key);
		}

		public override void CreateBanner (string key) {
			adMobJava.Call("setBannerKeyAndInitialize", key, "SMART_BANNER");
		}

		public override void CreateInterstitial (string key) {
			adMobJava.Call("setInterstitialKeyAndInitialize", key);
		}

		public override void ShowIntersitial () {
			adMobJava.Call("showInterstitial");
		}

		public override void ShowBanner ()
		{
			adMobJava.Call("showBanner");
		}

		public override void HideBanner ()
		{
			adMobJava.Call("hideBanner");
		}

		public override float GetBannerHeight ()
		{
            // The int from Java is widened to float.
            return adMobJava.Call<int>("getBannerHeight");
		}
	}

	private static AVHouseAdManager m_HouseAdInstance;
	/// <summary>
	/// Unlike AdmobInstance, naming and DontDestroyOnLoad happen only when the object is created.
	/// No loading starts here: callers must call Create or GetXMLFromServer to get ads.
	/// </summary>
	public static AVHouseAdManager HouseAdInstance
	{	
		get {
			if (m_HouseAdInstance == null)
			{
                m_HouseAdInstance = new GameObject().AddComponent<AVHouseAdManager>();
				
				m_HouseAdInstance.gameObject.name = "AVHouseAdManager";
				UnityEngine.Object.DontDestroyOnLoad(m_HouseAdInstance.gameObject);
			}			
			return m_HouseAdInstance;
		}
	}	
	
	public class AVHouseAdManager : MonoBehaviour
	{
		/// <summary>
		/// Raised at the end of every server fetch that runs, whether or not the download
		/// succeeded.
		/// </summary>
		public System.Action OnAdsFetched;

		/// <summary>
		/// Age threshold for RequiresXmlUpdate: a feed 60 or more minutes old is fetched again when
		/// GetXMLFromServer is called without force.
		/// </summary>
		const int MINUTES_BEFORE_XML_REFRESH = 60;

		/// <summary>
		/// Raised after a cache load has been parsed, and by DownloadXML after a successful
		/// download. In the download case it fires before the new XML is parsed.
		/// </summary>
		public event EventAdData advertDataUpdated;
		public event EventAdImage advertImageDownloaded;
		
		/// <summary>
		/// Raw feed text. It stays empty until a cache file or a download supplies it.
		/// </summary>
		private string m_XmlSrc = string.Empty;
        /// <summary>
        /// Null until the first ad element is parsed. Entries are matched by slotId across parses.
        /// </summary>
        private List<AVHouseAd> m_AdvertList = null;
		/// <summary>
		/// Together with m_IsDownloadingImage, limits the work to one feed download and one image
		/// download at a time. Update also waits while either flag is set.
		/// </summary>
		private bool m_IsDownloadingNewXML = false;
		private bool m_IsDownloadingImage = false;
		
		string cachePath;
		
		public class HouseAdUrls
		{
			public static string GetUrlForCurrentPlatform()
			{
			    return GetKey("HouseAds/AndroidLink");
			}


        }
		
		protected virtual void AdvertDataUpdated()
		{
			if (advertDataUpdated != null)
			{
				advertDataUpdated();
			}
		}

        protected virtual void AdvertImageDownloaded(string slotId)
		{
			if (advertImageDownloaded != null)
			{
				advertImageDownloaded(slotId);
			}
		}

        private AVHouseAd m_CurrentAdvert;
		private AVHouseAd m_CurrentFullscreenAdvert;
        /// <summary>
        /// Slot groupings built by GetAdsWithSlotID. They are cleared after each server fetch, so
        /// slots are rebuilt from the merged list.
        /// </summary>
        private List<AVHouseAdSlot> m_AdSlots;
        private string xmlCacheFilePath;



		/// <summary>
		/// The cached feed is loaded first, so ads are available while a download runs. A download
		/// starts only when forced, or when the feed is stale and a URL key is set. For example,
		/// with the last update 30 minutes ago and force false, nothing is downloaded.
		/// </summary>
		public void GetXMLFromServer (bool force)
		{
			//use cached xml no matter what
			LoadXmlFromCache ();
			
			//only load new if forced, or if an update is due
			if (force || (RequiresXmlUpdate () && PluginInterface.AVHouseAdManager.HouseAdUrls.GetUrlForCurrentPlatform() != string.Empty)) {
				StartCoroutine (DownloadXmlFromServer ());
			} 
			
		}
		
		public void Create ()
		{
			GetXMLFromServer (true);
		}
		
		/// <summary>
		/// Reads advertCache.xml under the persistent HouseAds folder, parses it and raises
		/// advertDataUpdated. It then loads each ad's cached PNG and raises advertImageDownloaded
		/// for every ad, even one whose image is still null.
		/// </summary>
		void LoadXmlFromCache ()
		{
			if (cachePath == null)
				cachePath = System.IO.Path.Combine (Application.persistentDataPath, "HouseAds/");
			// xmlCacheFilePath is set only here, and DownloadXML writes to it. This method
			// therefore has to run before a download, which GetXMLFromServer ensures.
			xmlCacheFilePath = System.IO.Path.Combine (cachePath, "advertCache.xml");
			if (File.Exists (xmlCacheFilePath)) {
				m_XmlSrc = File.ReadAllText (xmlCacheFilePath);
			}
			
			// With no cache file and no earlier text, parsing is skipped.
			if (m_XmlSrc == string.Empty) {
                Debug.Log("AVHouseAdManager: XML Cache Not Found.");
				return;
			}
			 
			ParseXmlFile ();
			
			AdvertDataUpdated ();
			
			// A feed with no ad elements leaves no list and no images to load.
			if (m_AdvertList == null)
				return;
			
			if (cachePath == null)
				cachePath = System.IO.Path.Combine (Application.persistentDataPath, "HouseAds/");
			for (int i = 0; i < m_AdvertList.Count; i++) {
				
				AVHouseAd ad = m_AdvertList [i];
				string filePath = GetImageCachePath (ad);
				
				ad.image = GetLocalImage (filePath);
				AdvertImageDownloaded (ad.slotId);
				
			}
		}

        /// <summary>
        /// The feed is stale when no timestamp has been stored yet, or when the stored time is 60
        /// or more minutes old. DownloadXML writes that time with DateTime.ToString, and
        /// DateTime.Parse reads it back. For example, a store at 10:00 and a check at 11:05 give 65
        /// minutes, which returns true.
        /// </summary>
        bool RequiresXmlUpdate()
		{
			
			string timeOfLastAdUpdateText = PlayerPrefs.GetString("TimeOfLastAdvertUpdate");
			if (timeOfLastAdUpdateText == string.Empty)
			{
				return true;
			}
			
			if (m_XmlSrc == null)
			{
				return true;
			}
			
			DateTime timeOfLastAdUpdate = DateTime.Parse(timeOfLastAdUpdateText);
			
			var differenceBetweenNowAndLastUpdate = DateTime.Now - timeOfLastAdUpdate;

            if (differenceBetweenNowAndLastUpdate.TotalMinutes >= MINUTES_BEFORE_XML_REFRESH)
				return true;
						
			return false;
		}
		
		/// <summary>
		/// Starts at most one image fetch per frame, and only while nothing is downloading. It
		/// picks the first active ad without an image. DownloadImageForAdvert sets
		/// m_IsDownloadingImage before its first yield, so later frames wait for it. A failed
		/// download leaves the image null, so that ad is picked again on a later frame.
		/// </summary>
		void Update()
		{
			if (m_IsDownloadingNewXML == true || m_IsDownloadingImage == true || m_AdvertList == null)
				return;
			
			for (int i = 0; i < m_AdvertList.Count; i++) {
				if (m_AdvertList [i].active && m_AdvertList [i].image == null)
				{
					StartCoroutine (DownloadImageForAdvert(m_AdvertList[i]));
					break;
				}
			}
		}

        /// <summary>
        /// Uses the cached or newly built slot from GetAdsWithSlotID.
        /// </summary>
        public AVHouseAd GetAdFromSlot(string slot)
        {
            return GetAdsWithSlotID(slot).GetNextAdvert();
        }

        /// <summary>
        /// Returns the cached slot with exactly this name. Otherwise it builds a slot from the ads
        /// whose slotId contains the name and caches it in m_AdSlots.
        /// </summary>
        private AVHouseAdSlot GetAdsWithSlotID(string slot)
        {
            AVHouseAdSlot returnSlot = new AVHouseAdSlot();
            returnSlot.Name = slot;
            if (m_AdSlots != null)
            {
                //find the slot
                foreach (AVHouseAdSlot adSlot in m_AdSlots)
                {
                    if (adSlot.Name == slot)
                    {
                        return adSlot;
                    }
                }
                //if not found create a new one
                if (m_AdvertList != null)
                {
                    foreach (AVHouseAd ad in m_AdvertList)
                    {
                        // This is a substring match: slot "menu" matches the slotIds "menu" and
                        // "menuFallBack" alike.
                        if (ad.slotId.Contains(slot))
                        {
                            // A slot whose name contains "fallback" in any letter case takes every
                            // matching ad, default ads included.
                            if (slot.ToLower().Contains("FallBack".ToLower()))
                            {
                                returnSlot.AddAdvert(ad);
                            }
                            else
                            {
                                //dont add fall back ads for non fall back slots
                                if (ad.slotId.ToLower().Contains("FallBack".ToLower()) == false)
                                {
                                    if (ad.defaultAd)
                                    {
                                        returnSlot.DefaultAdvert = ad;
                                    }
                                    else
                                    {
                                        returnSlot.AddAdvert(ad);
                                    }

                                }
                            }
                                
                        }
                    }
                }
                returnSlot.Reverse();
                m_AdSlots.Add(returnSlot);
            }
            else
            {
                m_AdSlots = new List<AVHouseAdSlot>();
            }
            return returnSlot;
        }
		
		public AVHouseAd GetAdvertAtSlot (string slot)
		{
			return GetAdvertAtSlot (slot, false);
		}
		
		/// <summary>
		/// Returns the first ad in list order whose slotId contains the text. With allowNullImage
		/// false, a first match without a loaded image returns null; later matches are not tried.
		/// </summary>
		public AVHouseAd GetAdvertAtSlot (string slot, bool allowNullImage)
		{
			
			if (m_AdvertList != null)
			{
			    foreach (AVHouseAd ad in m_AdvertList)
			    {
				    if (ad.slotId.Contains(slot))
				    {
					    if (allowNullImage == false && ad.image == null)
					    {
						    Debug.Log("AVHouseAdManager: AVHouseAd slot found for id '" + slot + "' but no image has downloaded yet.");
						    return null;
					    }
					    return ad;
				    }
			    }
				
				Debug.Log("AVHouseManager: Failed to find a matching AVHouseAd slot for Id '" + slot + "'.");
			}
			return null;
		}
		
		/// <summary>
		/// Tries the disk cache before the network. The flag is cleared only after the nested
		/// download has finished.
		/// </summary>
		IEnumerator DownloadImageForAdvert (AVHouseAd advert)
		{
			if (m_IsDownloadingImage == true || advert.active == false || advert.image != null)
				yield break;
			
			m_IsDownloadingImage = true;
			
			if (cachePath == null)
				cachePath = System.IO.Path.Combine (Application.persistentDataPath, "HouseAds/");
			
			string path = GetImageCachePath (advert);
			
			advert.image = GetLocalImage (path);
			
			if (advert.image == null) {
				yield return StartCoroutine (DownloadImageToAdvert (advert, path));
			}
			m_IsDownloadingImage = false;
		}
		
		/// <summary>
		/// The cache file name is slotId, then updateTime, then ".png". A new updateTime in the
		/// feed therefore gives a new file. For example, slot "menu" with updateTime 5 gives
		/// HouseAds/menu5.png.
		/// </summary>
		private string GetImageCachePath (AVHouseAd ad)
		{
			// A trailing separator is added so that a sibling folder such as "HouseAdsX" does not
			// pass the StartsWith test.
			string baseDir = System.IO.Path.GetFullPath (cachePath);
			if (!baseDir.EndsWith (System.IO.Path.DirectorySeparatorChar.ToString ()))
				baseDir += System.IO.Path.DirectorySeparatorChar;
			string filePath = System.IO.Path.GetFullPath (System.IO.Path.Combine (cachePath, ad.slotId + ad.updateTime + ".png"));
			// Full paths are compared, so a slotId with ".." or a rooted path that resolves
			// outside the folder yields null. Callers treat null as having no cached file and skip
			// saving.
			if (!filePath.StartsWith (baseDir, StringComparison.Ordinal)) {
				Debug.LogError ("AVHouseAdManager: Image cache path for slot '" + ad.slotId + "' is outside the cache folder.");
				return null;
			}
			return filePath;
		}
		
		/// <summary>
		/// LoadImage resizes the 1x1 texture to the decoded image. A result of 20 pixels or less in
		/// width or height is logged and discarded.
		/// </summary>
		Texture2D GetLocalImage (string path)
		{
			if (File.Exists (path)) {
				byte[] bytes = File.ReadAllBytes (path);
				Texture2D tex = new Texture2D (1, 1, TextureFormat.ARGB32, false);
				tex.LoadImage (bytes);
				if (tex != null && tex.width > 20 && tex.height > 20) {
                    return tex;	
				} else {
					Debug.LogError ("AVHouseAdManager.GetLocalImage() - Error loading image: " + path);
				}
			}
			return null;
		}
		
		/// <summary>
		/// On success, the texture is assigned to the ad and saved as PNG to savePath, and
		/// advertImageDownloaded is raised. On error, only a log is written and the image stays
		/// null. The WWW is disposed either way.
		/// </summary>
		IEnumerator DownloadImageToAdvert (AVHouseAd advert, string savePath)
		{
			WWW imageDownload = new WWW (advert.imageURL);
			yield return imageDownload;
			
			if ( !string.IsNullOrEmpty(imageDownload.error) ) {
				Debug.LogError("Image Download error: " + imageDownload.error);
			}else{
				//create a new texture to fit the ad
				Texture2D container = new Texture2D (0, 0, TextureFormat.ARGB32, false);			
				
				// assign the downloaded image to the advert
				imageDownload.LoadImageIntoTexture (container);
				advert.image = container;
				
				if (savePath != null) {
					// The cache folder may not exist yet on a first run, so it is created before
					// the file is opened.
					Directory.CreateDirectory(cachePath);
					
					// FileMode.Create overwrites an existing file at that path.
					var fileStream = new FileStream(savePath,FileMode.Create);
					var binaryWriter = new BinaryWriter(fileStream);

					binaryWriter.Write(advert.image.EncodeToPNG());
					binaryWriter.Close();
					fileStream.Close();
				}
				
				AdvertImageDownloaded (advert.slotId);
				
			}
			imageDownload.Dispose();
			imageDownload = null;
			GC.Collect ();
		}
		
		/// <summary>
		/// A second call while a fetch is running exits at once. DownloadXML changes m_XmlSrc only
		/// on success, so after a failed download the cached text is parsed again.
		/// </summary>
		IEnumerator DownloadXmlFromServer ()
		{
			if (m_IsDownloadingNewXML) {
				yield break;
			}
			m_IsDownloadingNewXML = true;
            
			//wait so if theres a continuity it doesn't break
			yield return new WaitForSeconds(2f);


            // With no URL key, the string is just "/true", which DownloadXML refuses.
            yield return StartCoroutine (DownloadXML (PluginInterface.AVHouseAdManager.HouseAdUrls.GetUrlForCurrentPlatform() + "/true"));
			
			
			if (m_XmlSrc != string.Empty) {
				ParseXmlFile ();
			} else {
				Debug.LogError ("Advert XML source was empty! From link: " + PluginInterface.AVHouseAdManager.HouseAdUrls.GetUrlForCurrentPlatform() + "/true");
			}

            // Slots are reset so that the next GetAdFromSlot regroups them from the updated list.
            if (m_AdSlots != null)
                m_AdSlots.Clear();
            else
                m_AdSlots = new List<AVHouseAdSlot>();
			
			m_IsDownloadingNewXML = false;

            if (OnAdsFetched != null)
                OnAdsFetched();
		}
		
		/// <summary>
		/// Merges rather than replaces. An ad whose slotId is already listed replaces the old entry
		/// only when updateTime differs; otherwise the old entry keeps its loaded image. New
		/// slotIds are appended, and ads dropped from the feed stay in the list.
		/// </summary>
		private void ParseXmlFile ()
		{
            

            StringReader     stringreader = new StringReader (m_XmlSrc);
			
			XmlReader reader = XmlReader.Create(stringreader);
			// A body that is not well-formed XML, or an advert attribute that is not a number, ends
			// the parse there; the adverts read before it stay.
			try {
	            while (reader.Read ()) {
	                if (reader.NodeType == XmlNodeType.Element) {
	                    if (reader.Name == "ad") {
	                        AVHouseAd tempAd = GetAdFromCurrentNode (reader);
							bool onList = false;
							if(m_AdvertList == null)
								m_AdvertList = new List<AVHouseAd>();
						
							for(int i = 0; i < m_AdvertList.Count; i++){
								if(m_AdvertList[i].slotId == tempAd.slotId){
									onList = true;
									// For example, listed "menu" with updateTime 3 and feed "menu"
									// with updateTime 4 gives a replacement with a null image.
									// Update then downloads it as menu4.png.
									if( (m_AdvertList[i].updateTime != tempAd.updateTime))
									{
										m_AdvertList[i] = tempAd;
										// Setting i to Count ends the scan after a replacement.
										i = m_AdvertList.Count;
									}
								}
							}
						
							if(!onList)
								m_AdvertList.Add(tempAd);
	                    }
	                }
	            }
			} catch (Exception e) {
				Debug.LogError ("AVHouseAdManager: Advert XML could not be parsed: " + e.Message);
			}

        }
		
		/// <summary>
		/// A missing attribute leaves the field at its default. HD becomes true only for the exact
		/// string "true", and active only for "1".
		/// </summary>
		private AVHouseAd GetAdFromCurrentNode (XmlReader reader)
		{

            AVHouseAd tempAd = new AVHouseAd();
			
			string attrString = reader.GetAttribute ("updatetime");
			if (!string.IsNullOrEmpty (attrString)) {
				// int.Parse and float.Parse throw on malformed attributes, which ends the parse at
				// this advert. The float parses use the device culture.
				tempAd.updateTime = int.Parse (attrString);	
			}
			
			tempAd.slotId = reader.GetAttribute ("slotid");
			tempAd.adURL = reader.GetAttribute ("adurl");
			tempAd.imageURL = reader.GetAttribute ("imgurl");
			
			attrString = reader.GetAttribute ("hd");
			if (attrString == "true") {
				tempAd.HD = true;
			}
			
			attrString = reader.GetAttribute ("x");
			if (!string.IsNullOrEmpty (attrString)) {
				tempAd.x = float.Parse (attrString);	
			}
			
			attrString = reader.GetAttribute ("y");
			if (!string.IsNullOrEmpty (attrString)) {
				tempAd.y = float.Parse (attrString);	
			}
			
			attrString = reader.GetAttribute ("active");
			if (attrString == "1") {
				tempAd.active = true;
			}
			
			return tempAd;
		}
		
		/// <summary>
		/// On success, the response is decoded as UTF-8 and the current time is stored for
		/// RequiresXmlUpdate. A copy goes into PlayerPrefs, the cache file is written, and
		/// advertDataUpdated is raised. The method depends on cachePath and xmlCacheFilePath having
		/// been set by LoadXmlFromCache.
		/// </summary>
		IEnumerator DownloadXML (string xmlURL)
		{
			if (xmlURL != string.Empty && xmlURL != "/true") {
				// start a download of the given URL
				WWW xmlDownload = new WWW (xmlURL);				
				// Wait for download to complete
				yield return xmlDownload;
				if (!string.IsNullOrEmpty(xmlDownload.error) ) {
					Debug.LogError("Xml Download Error(" + xmlURL + "): " + xmlDownload.error + " " + xmlDownload.text);
				}else{
					
					m_XmlSrc = System.Text.Encoding.UTF8.GetString (xmlDownload.bytes, 0, xmlDownload.bytes.Length);
					
					PlayerPrefs.SetString ("TimeOfLastAdvertUpdate",System.DateTime.Now.ToString());
					PlayerPrefs.Save ();
					PlayerPrefs.SetString ("HOUSEADXML", m_XmlSrc);
					
					Directory.CreateDirectory(cachePath);
					File.WriteAllText(xmlCacheFilePath, m_XmlSrc);

					AdvertDataUpdated ();
				}
			} else {
				Debug.LogError("AVHouseAdManager: Xml download string was empty");
			}
		}
	}

	private static MoPubAdsManager mopubAdsInstance;
	/// <summary>
	/// Create runs only on first access. It subscribes to the MoPub events and requests the first
	/// video.
	/// </summary>
	public static MoPubAdsManager MopubAdsInstance
	{
		get
		{
			if (mopubAdsInstance == null)
			{
				mopubAdsInstance = new GameObject().AddComponent<MoPubAdsManager>();
				
				mopubAdsInstance.gameObject.name = "AVMopubManager";
				UnityEngine.Object.DontDestroyOnLoad (mopubAdsInstance.gameObject);
				
				mopubAdsInstance.Create();
			}
			
			return mopubAdsInstance;
		}
	}
	
	public class MoPubAdsManager : MonoBehaviour
	{
		/// <summary>
		/// The ad unit used for every request and show. The videoId that callers pass is only
		/// remembered in m_lastZone.
		/// </summary>
		private string videoKey = string.Empty;
		/// <summary>
		/// The caller's videoId from the last video shown, reported back through the callbacks.
		/// </summary>
		protected string m_lastZone = string.Empty;
		
		private bool requestVideo = false;
		
		public Action<string> OnVideoWatched;
		public Action OnVideoShown;
		public Action OnVideoDismissed;
		public Action<string> NoVideoAvailable;


		public void Create ()
		{
			SetVideoKey(GetKey("MopubAds/AndroidKey"));
			// Only the reward event, raised for a video watched to its end, reaches VideoComplete,
			// so a video closed early grants nothing.
			MoPubManager.onRewardedVideoShownEvent += VideoShown;
			MoPubManager.onRewardedVideoReceivedRewardEvent += (adUnitId, label, amount) => VideoComplete (adUnitId);
			MoPubManager.onRewardedVideoClosedEvent += VideoDismissed;
		}
		
		protected void SetVideoKey (string key)
		{
			// The plugins for the unit are loaded and rewarded video is initialized before the
			// first video is requested.
			MoPub.loadRewardedVideoPluginsForAdUnits (new string[]{key});
			MoPub.initializeRewardedVideo ();
			MoPub.requestRewardedVideo(key);

			videoKey = key;
		}
        
		/// <summary>
		/// m_lastZone changes only when a video is actually shown. When none is loaded,
		/// NoAdAvailable requests another.
		/// </summary>
		public void ShowVideo (string videoId)
		{
			if (MoPub.hasRewardedVideo (videoKey)) {
				m_lastZone = videoId;
				MoPub.showRewardedVideo (videoKey);
			} else {
				NoAdAvailable (videoKey);
			}
		}
		
		public bool VideoAvailable (string videoId)
		{
            return Advertisement.IsReady("rewardedVideoZone");
		}
		
		/// <summary>
		/// The ad unit id from the event is ignored. Listeners get the videoId from the last
		/// ShowVideo that showed a video.
		/// </summary>
		public void VideoComplete (string zoneId)
		{
			print ("VIDEO WATCHEDDDDDDD");	
			if (OnVideoWatched != null) {
				print ("VIDEO WATCHEDDDDD 2");
					OnVideoWatched (m_lastZone);
			}
		}
		
		void RequestVideo ()
		{
			MoPub.requestRewardedVideo(videoKey);
		}
		
		public void NoAdAvailable (string param)
		{
			MoPub.requestRewardedVideo(videoKey);
			
			if (NoVideoAvailable != null)
			{
				NoVideoAvailable(m_lastZone);
			}
		}
		
		public void VideoShown (string param)
		{
			
			if (OnVideoShown != null)
			{
				OnVideoShown();
			}
		}
		
		/// <summary>
		/// A new video is requested after each close, so the next ShowVideo can find one loaded.
		/// </summary>
		public void VideoDismissed (string param)
		{
			
			if (OnVideoDismissed != null)
			{
				OnVideoDismissed();
			}
			
			RequestVideo ();
		}
	}
	
	private static UnityAdsManager unityAdsInstance;
	/// <summary>
	/// Each access names the object, keeps it across scene loads and calls Create, which
	/// initializes Unity Ads with the configured key.
	/// </summary>
	public static UnityAdsManager UnityAdsInstance
	{
		get
		{
			if (unityAdsInstance == null) {
            	unityAdsInstance = new GameObject().AddComponent<UnityAdsManager>();
			}
			
			unityAdsInstance.gameObject.name = "AVUnityManager";
			UnityEngine.Object.DontDestroyOnLoad (unityAdsInstance.gameObject);
			
			unityAdsInstance.Create();
			
			return unityAdsInstance;
		}
	}
	
	public class UnityAdsManager: MonoBehaviour
	{
		
		protected string m_lastZone = string.Empty;
	
		public Action<string> OnVideoWatched;
		public Action OnVideoShown;
		public Action OnVideoDismissed;
		public Action<string> NoVideoAvailable;
		

		public void Create ()
		{
			SetVideoKey(GetKey("UnityAds/AndroidKey"));
		}
		
		protected void SetVideoKey (string key)
		{
			Advertisement.Initialize(key);
		}
        
		public void ShowVideo (string videoId)
		 {
			Debug.Log("AV show video");
			ShowOptions opts = new ShowOptions();
			// The callback runs for any ShowResult, and reports m_lastZone, the videoId of the video
			// shown, only when it finished.
			opts.resultCallback = VideoComplete;
		    // Both the readiness check and the show use the fixed placement "rewardedVideoZone".
		    // videoId only labels the result.
		    if(Advertisement.IsReady("rewardedVideoZone"))
			{
				m_lastZone = videoId;
				Debug.Log("AV show video started");

				Advertisement.Show("rewardedVideoZone", opts);
			}
		
			else
		              {
		                       NoAdAvailable(videoId);
		              }
		}
		
		public bool VideoAvailable (string videoId)
		{
            return Advertisement.IsReady("rewardedVideoZone");
		}
		
		/// <summary>
		/// Skipped and Failed results reach this method but call no listener.
		/// </summary>
		public void VideoComplete (ShowResult result)
		{
			print ("VIDEO WATCHEDDDDDDD");	
			if (result == ShowResult.Finished && OnVideoWatched != null) {
				print ("VIDEO WATCHEDDDDD 2");
					OnVideoWatched (m_lastZone);
			}
		}
        
		
		public void NoAdAvailable (string param)
		{
			if (NoVideoAvailable != null)
			{
				NoVideoAvailable(m_lastZone);
			}
		}
		
		public void VideoShown (string param)
		{
			
			if (OnVideoShown != null)
			{
				OnVideoShown();
			}
		}
		
		public void VideoDismissed (string param)
		{
			
			if (OnVideoDismissed != null)
			{
				OnVideoDismissed();
			}
			
		}
	}
	
	private static NativeManager nativeInstance;
	/// <summary>
	/// The Android implementation is created once, on first access.
	/// </summary>
	public static NativeManager NativeInstance
	{
		get
		{
			if (nativeInstance == null)
			{
				nativeInstance = new GameObject().AddComponent<NativeManagerAndroid>();
				
				nativeInstance.gameObject.name = "AVNativeManager";
				UnityEngine.Object.DontDestroyOnLoad (nativeInstance.gameObject);
			}
			
			return nativeInstance;
		}
	}
	
	/// <summary>
	/// Base device API with empty virtual members. NativeManagerAndroid does not override
	/// RequestNotificationPermission, so that call does nothing on Android.
	/// </summary>
	public class NativeManager: MonoBehaviour
	{

        public virtual void RequestNotificationPermission()
        {

        }

        public virtual void CancelNotifications ()
		{
		}
		
		public virtual void SetNotification (DateTime when, string title, string contents)
		{
		}
		
		public virtual void OpenStoreToApp(string app)
		{
		}
		
		public virtual void OpenStoreToRate()
		{
		}
	}
	
	/// <summary>
	/// Forwards calls by method name to a Java singleton fetched in Awake, which runs inside
	/// AddComponent.
	/// </summary>
	public class NativeManagerAndroid:NativeManager
	{
		AndroidJavaObject nativeManager;
		
		void Awake ()
		{
			Debug.Log ("AV game services awake");

			AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaClass javaClass = new AndroidJavaClass ("com.torriro.unityplugins.notifications.NotificationManager");
			
			nativeManager = javaClass.CallStatic<AndroidJavaObject> ("getInstance", activity);
		}
		
		public override void CancelNotifications ()
		{
			nativeManager.Call ("clearNotifications");
		}
		
		public override void SetNotification (DateTime when, string title, string contents)
		{
			Debug.Log ("Start Notification code");
			// Only times strictly later than one minute from now are scheduled; earlier ones are
			// dropped without a message.
			if (when.CompareTo (DateTime.Now.AddMinutes (1)) > 0) {
				Debug.Log ("Call Native Notification code");
		        // The time is passed as a string of whole seconds from GetTime, cut to int. For
		        // example, a time one day after GetTime's reference gives "86400".
		        nativeManager.Call("startNotification" , "" + (int)GetTime(when) , title , contents , 0);
			}
		}
        
		/// <summary>
		/// DateTime subtraction ignores DateTimeKind, so the count comes from the clock value of
		/// when as given, whether local or UTC.
		/// </summary>
		private double GetTime(DateTime when)
		{
			DateTime zero = new DateTime(1970, 1, 1, 0, 0, 0);
			return (when - zero).TotalSeconds;
		}

		public override void OpenStoreToRate ()
		{
			nativeManager.Call ("openStoreToRate");
		}
		
		public override void OpenStoreToApp (string appLink)
		{
			nativeManager.Call ("openStoreToApp", appLink);
		}
	}
	
	public class NativeManagerIOS:NativeManager
	{
		
	}
	/// <summary>
	/// Loads the keys on first use, then indexes one segment at a time. For example,
	/// "AdMob/AndroidBannerKey" reads mKeys["AdMob"]["AndroidBannerKey"] as a string. A missing
	/// segment yields null from the indexer, and the next step throws.
	/// </summary>
	public static string GetKey(string path){
		if (mKeys == null) {
			LoadKeys();
		}
		string[] parts = path.Split ( '/' );
		var data = mKeys;
		foreach (string part in parts) {
			data = data[part];
		}
		return data.Value<string>();

	}

	private static JToken mKeys; 
    /// <summary>
    /// Walks the path the same way as GetKey, then casts the result. A value that is not a JSON
    /// array throws InvalidCastException.
    /// </summary>
    public static JArray GetArray(string path)
    {
        if (mKeys == null)
        {
            LoadKeys();
        }
        string[] parts = path.Split('/');
        var data = mKeys;
        foreach (string part in parts)
        {
            data = data[part];
        }
        return (JArray)data;

    }
    public static string GetPackageName(){
		return GetKey ("BaseLibrary/AndroidPackage");
	}
	/// <summary>
	/// Reads the TextAsset named Keys from Resources and parses it once into the shared mKeys
	/// token.
	/// </summary>
	private static void LoadKeys(){
		TextAsset targetFile = (TextAsset) Resources.Load("Keys", typeof(TextAsset));

		string data = targetFile.text;
		mKeys = JToken.Parse(data);
	}

    private static PluginInterface instance;
    public static PluginInterfaceAndroid Instance
    {
        get
        {
            if (instance == null)
                instance = new PluginInterfaceAndroid();
            return instance as PluginInterfaceAndroid;
        }
    }
}
