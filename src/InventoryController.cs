/*
 * Builds the in-game inventory and its ad-driven unlocks. SetupInventory sorts the block
 * definitions by how many videos unlock them, then creates one button per block and one per pony
 * type, keyed by type so later refreshes can find them. Clicks either put a block in a selection
 * slot or summon a pony, or, if the item is locked, offer a rewarded video. When the ad plugin
 * reports a finished video, VideoWatched either raises the saved video count and refreshes the
 * block buttons, or opens the egg menu whose hatch button unlocks a pony. Update counts frame time
 * for the news, rating and house-ad prompts, which are shown only when the inventory closes.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

public class InventoryController : MonoBehaviour
{
    /// <summary>
    /// Quick-select slots; pos arguments index this array.
    /// </summary>
    [SerializeField]
    private BlockUIItem[] selectionButtons = null;
    [SerializeField]
    private BlockObj[] blockObjs = null;

    private List<BlockObj> blockObjsList;

    [SerializeField]
    private GameObject blockButtonPrefab = null;

    [SerializeField]
    private GameObject ponyButtonPrefab = null;

    [SerializeField]
    private Transform basicBlockButtonHolder = null;

    [SerializeField]
    private Transform specialBlockButtonHolder = null;

    [SerializeField]
    private Transform flowerBlockButtonHolder = null;

    [SerializeField]
    private Transform houseBlockButtonHolder = null;

    [SerializeField]
    private Transform ponyBlockButtonHolder = null;

    /// <summary>
    /// Slot last equipped by SelectBlockPress.
    /// </summary>
    private int selectedPos;

    [SerializeField]
    private GameObject InventoryPanel = null;

    [SerializeField]
    private Camera renderCam = null;

    [SerializeField]
    private Camera ponyRenderCam = null;

    [SerializeField]
    private PonyManager ponyManager;

    [SerializeField]
    private Transform playerTransform;

    /// <summary>
    /// Filled once in SetupInventory, with one entry per enum value or block type, so lookups by
    /// type find the button made for it.
    /// </summary>
    private Dictionary<Pony.PonyType, GameObject> ponyButtons;
    private Dictionary<BlockObj.BlockType, GameObject> blockButtons;

    [SerializeField]
    private GameObject eggMenu = null;

    [SerializeField]
    private GameObject screenSpaceCanvas = null;

    [SerializeField]
    private GameObject worldSpaceCanvas = null;

    [SerializeField]
    private GameObject playerControls = null;

    [SerializeField]
    private GameObject playerInteraction = null;

    [SerializeField]
    private GameObject houseAdInter;
    /// <summary>
    /// Seconds since each prompt last fired or was reset; the prompts act when a timer reaches 300.
    /// </summary>
    private float timeSinceInterstital = 0;
    private float timeSinceRate = 0;
    private float timeSinceNews = 0;
    
    /// <summary>
    /// Cached copy of the saved rated flag, so the rating prompt is skipped without a save lookup.
    /// </summary>
    private bool rated = false;

    [SerializeField]
    private GameObject exclamationMark = null;

    [SerializeField]
    private Toggle newsToggle = null;

    private string moPubId = "YOUR_MOPUB_AD_UNIT_ID";

    [SerializeField]
    private GameObject[] blockVideoButtons = null;
    /// <summary>
    /// VideosToUnlock of the last block after sorting, which is the highest value; once this many
    /// videos are watched, every block is unlocked.
    /// </summary>
    private int maxBlockVideos;

    /// <summary>
    /// Event handlers are added here and never removed.
    /// </summary>
    private void Start()
    {
        

        SetupInventory();


        PluginInterface.HouseAdInstance.Create();
        PluginInterface.MopubAdsInstance.OnVideoWatched += VideoWatched;
        PluginInterface.MopubAdsInstance.NoVideoAvailable += NoVideosAvailable;
    

    }

    /// <summary>
    /// Sorts ascending by VideosToUnlock, for example 0, 0, 1, 2, and keeps both the list and the
    /// array in that order. It needs at least one block, because it reads the last element.
    /// </summary>
    private void SortBlockObjs()
    {
        blockObjsList = blockObjs.ToList();

        blockObjsList = blockObjsList.OrderBy(o => o.VideosToUnlock).ToList();

        blockObjs = blockObjsList.ToArray();

        maxBlockVideos = blockObjs[blockObjs.Length - 1].VideosToUnlock;
    }

    /// <summary>
    /// Must run before any other use of the button dictionaries or the block order, since both are
    /// created here.
    /// </summary>
    private void SetupInventory()
    {
        rated = Serialization.GetRated();

        SortBlockObjs();

        ponyButtons = new Dictionary<Pony.PonyType, GameObject>();
        blockButtons = new Dictionary<BlockObj.BlockType, GameObject>();
        // The render cameras are turned on only while icons are drawn and turned off again after
        // each loop.
        renderCam.gameObject.SetActive(true);

        int videoCount = Serialization.GetVideosWatched();
        // White at half alpha greys out locked block icons; UpdateBlockButtons sets them back to
        // white once they unlock.
        Color disabled = new Color(1, 1, 1, 0.5f);
        for (int i = 0; i < blockObjs.Length; i++)
        {
            GameObject obj = Instantiate(blockButtonPrefab);

            obj.GetComponentInChildren<Text>().text = string.Empty;
            // A category with no case here keeps the new button at the scene root. Pony-category
            // blocks go to the special holder.
            switch (blockObjs[i].Category)
            {
                case BlockObj.BlockCategory.Basic:
                    {
                        obj.transform.parent = basicBlockButtonHolder;
                        break;
                    }
                case BlockObj.BlockCategory.Flower:
                    {
                        obj.transform.parent = flowerBlockButtonHolder;
                        break;
                    }
                case BlockObj.BlockCategory.House:
                    {
                        obj.transform.parent = houseBlockButtonHolder;
                        break;
                    }
                case BlockObj.BlockCategory.Pony:
                    {
                        obj.transform.parent = specialBlockButtonHolder;
                        break;
                    }
            }
            // A local copy for the lambda, so each button keeps its own block rather than sharing
            // the loop variable.
            BlockObj o = blockObjs[i];

            RawImage raw = obj.GetComponentInChildren<RawImage>();
            if(!o.CheckIfUnlocked())
            { 
                raw.color = disabled;
            }

            obj.GetComponentInChildren<Button>().targetGraphic = blockObjs[i].CreateMenuIcon(renderCam, raw);
            // selectedPos is a field, so the click reads the slot that is current when clicked,
            // not the one current during setup.
            obj.GetComponentInChildren<Button>().onClick.AddListener(() => SetSelectionButton(o, raw, selectedPos));
            obj.GetComponent<RectTransform>().localScale = new Vector3(3, 3, 3);
            // Dictionary.Add throws on a repeated Type, so each block type may appear only once.
            blockButtons.Add(o.Type, obj);

            // Shows the remaining count. For example, VideosToUnlock 3 with 1 video watched shows
            // 2, and 3 or more watched hides the icon.
            if (blockObjs[i].VideosToUnlock <= videoCount)
            {
                obj.GetComponentInChildren<InventoryVideoIcon>().Hide();
            }
            else
            {
                obj.GetComponentInChildren<InventoryVideoIcon>().SetVideosLeft(blockObjs[i].VideosToUnlock - videoCount);
            }
        }
        renderCam.gameObject.SetActive(false);

        ponyRenderCam.gameObject.SetActive(true);
        foreach (Pony.PonyType type in System.Enum.GetValues(typeof(Pony.PonyType)))
        {
            GameObject obj = Instantiate(ponyButtonPrefab);

            obj.GetComponentInChildren<Text>().text = string.Empty;
            obj.transform.parent = ponyBlockButtonHolder;
            // A throwaway Pony that only carries the type to the icon renderer.
            Pony p = new Pony();

            p.Type = type;

            RawImage raw = obj.GetComponentInChildren<RawImage>();

            // Locked ponies show as black silhouettes.
            if (Serialization.GetPonyUnlocked(type))
            {
                raw.color = Color.white;
            }
            else
            {
                raw.color = Color.black;
            }

            obj.GetComponentInChildren<Button>().onClick.AddListener(() => PonyIconPress(type));

            obj.GetComponentInChildren<Button>().targetGraphic = ponyManager.CreateMenuIcon(ponyRenderCam, raw, p);
            obj.GetComponent<RectTransform>().localScale = new Vector3(3, 3, 3);
            ponyButtons.Add(type, obj);
        }
        ponyRenderCam.gameObject.SetActive(false);

        // Fills slots 3 down to 0, so slot 0 is equipped last. It needs at least four blocks and
        // four slots, and a locked block among the first four brings up the video prompt instead.
        for (int i = 3; i >= 0; i--)
        {
            
            SetSelectionButton(blockObjs[i], null, i);
        }
    }

    /// <summary>
    /// Unlocking also summons the pony to the player at once.
    /// </summary>
    public void SetPonyButton(Pony.PonyType type, bool unlocked)
    {
        if (unlocked)
        {
            ponyButtons[type].GetComponentInChildren<RawImage>().color = Color.white;
            PlacePony(type);
        }
        else
        {
            ponyButtons[type].GetComponentInChildren<RawImage>().color = Color.black;
        }
    }

    private void Update()
    {
        
        timeSinceInterstital += Time.deltaTime;
        timeSinceRate += Time.deltaTime;
        timeSinceNews += Time.deltaTime;
        // While the panel is open the timer is not reset, so the mark appears on the first frame
        // after closing.
        if (timeSinceNews >= 300 /* 5 minutes */)
        {
            if (!InventoryPanel.activeSelf)
            {
                timeSinceNews = 0;
                exclamationMark.SetActive(true);                
            }
        }

        if (ControlFreak2.CF2Input.GetButtonDown("Inventory"))
        {
            ToggleInventory();
        }

        // QUIT application no back button on PC.
        if (Input.GetKeyDown(KeyCode.Escape) && !XRSettings.enabled)
        {
            // Escape closes an open inventory first; otherwise it asks to quit, unless a dialog is
            // already showing.
            if (InventoryPanel.activeSelf)
            {
                ToggleInventory();
            }
            else if(!AVMessageBox.IsShowingDialog())
            {
                AVMessageBox.Show("Quit?", "Are you sure you want to quit the game?", AVMsgBoxType.YES_NO, response =>
                {
                    if (response == AVMsgBoxResponse.YES)
                    {
                        Application.Quit();
                    }
                });
            }
        }
    }

    /// <summary>
    /// playerInteraction reads the new panel state, so interaction is off while the inventory is
    /// open.
    /// </summary>
    public void ToggleInventory()
    {
        InventoryPanel.SetActive(!InventoryPanel.activeSelf);
        playerInteraction.SetActive(!InventoryPanel.activeSelf);
        if (!InventoryPanel.activeSelf)
        {
            // The rating prompt takes priority over the house ad. When it does not fire, including
            // while its timer is still under 300, the house-ad branch is checked.
            if (!rated && timeSinceRate >= 300)
            {
                timeSinceRate = 0;
                if (!Serialization.GetRated())
                {
                    AVMessageBox.Show("Having Fun?", "Are you enjoying this game?", AVMsgBoxType.YES_NO, response =>
                    {
                        if (response == AVMsgBoxResponse.YES)
                        {
                            AVMessageBox.Show("Rate Me!", "Would you like to rate this app?", AVMsgBoxType.YES_NO, response2 =>
                            {
                                if (response2 == AVMsgBoxResponse.YES)
                                {
                                    PluginInterface.NativeInstance.OpenStoreToRate();
                                }
                            });
                        }
                    });
                    // Marked rated as soon as the first question is shown, whatever the answer, so
                    // later closes skip this branch.
                    Serialization.SetRated();
                    rated = true;
                }                
            }
            else if (timeSinceInterstital >= 300)
            {
                // The ad timer resets only when the ad is actually shown.
                houseAdInter.SetActive(true);
                timeSinceInterstital = 0;
            }            
        }
        // A visible mark opens the news tab by selecting and submitting its toggle; the mark is
        // then cleared in either case.
        if (exclamationMark.activeInHierarchy)
        {                                           
            newsToggle.Select();
            newsToggle.OnSubmit(null);
        }
        exclamationMark.SetActive(false);
    }

    /// <summary>
    /// A locked block only offers a video; an unlocked one is put in the slot and equipped right
    /// away.
    /// </summary>
    public void SetSelectionButton(BlockObj blockObj, RawImage raw, int pos)
    {
        if (!blockObj.CheckIfUnlocked())
        {
            WatchBlockVideo();
        }
        else
        {
            selectionButtons[pos].SetBlock(blockObj);
        
            SelectBlockPress(pos);
        }
    }

    /// <summary>
    /// Nothing is unlocked here. The unlock happens in VideoWatched when the plugin reports
    /// "Voxel".
    /// </summary>
    public void WatchBlockVideo()
    {
        AVMessageBox.Show("Free Blocks", "Would you like to watch a video for free block types?", AVMsgBoxType.YES_NO, response => {
            if (response == AVMsgBoxResponse.YES)
            {
                FirebaseAnalytics.LogEvent("Video Voxel");
                PluginInterface.MopubAdsInstance.ShowVideo("Voxel");
            }
        });
    }

    /// <summary>
    /// Rereads the saved count. Unlocked buttons turn white, and locked ones keep their color with
    /// an updated remaining count.
    /// </summary>
    private void UpdateBlockButtons()
    {
        int videoCount = Serialization.GetVideosWatched();


        for (int i = 0; i < blockObjs.Length; i++)
        {

            if (blockObjs[i].VideosToUnlock <= videoCount)
            {
                blockButtons[blockObjs[i].Type].GetComponentInChildren<InventoryVideoIcon>().Hide();
                blockButtons[blockObjs[i].Type].GetComponentInChildren<RawImage>().color = Color.white;
            }
            else
            {
                blockButtons[blockObjs[i].Type].GetComponentInChildren<InventoryVideoIcon>().SetVideosLeft(blockObjs[i].VideosToUnlock - videoCount);
            }
        }
        BlocksLeftToUnlock(videoCount);
    }

    /// <summary>
    /// Hides every video button once the count reaches the highest requirement; it never shows them
    /// again.
    /// </summary>
    private void BlocksLeftToUnlock(int videosWatched)
    {
        if (maxBlockVideos <= videosWatched)
        {
            for (int i = 0; i < blockVideoButtons.Length; i++)
            {
                blockVideoButtons[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Equips whatever block the slot currently holds.
    /// </summary>
    public void SelectBlockPress(int pos)
    {
        PlayerController.PlayerCont.SetEquippedBlock(selectionButtons[pos].CurrentBlock);
    
        selectedPos = pos;
    }

    /// <summary>
    /// An unlocked pony needs a confirmation before it is summoned; a locked one offers the egg
    /// video instead.
    /// </summary>
    public void PonyIconPress(Pony.PonyType type)
    {
        if(Serialization.GetPonyUnlocked(type))
        {        
            AVMessageBox.Show("Summon Pony", "Would you like to summon your pony to your location?", AVMsgBoxType.YES_NO, response =>
            {
                if (response == AVMsgBoxResponse.YES)
                {
                    PlacePony(type);
                }
            });
        }
        else
        {
            WatchPonyEggVideo();
        }
    }

    private void PlacePony(Pony.PonyType type)
    {
        ponyManager.PlacePony(playerTransform.position, type);
    }

    /// <summary>
    /// Follows the same flow as WatchBlockVideo, with the "Egg" id leading to ShowPonyEgg.
    /// </summary>
    public void WatchPonyEggVideo()
    {
        AVMessageBox.Show("Hatch Pony", "Would you like to watch a video for a free pony?", AVMsgBoxType.YES_NO, response => {
            if (response == AVMsgBoxResponse.YES)
            {
                FirebaseAnalytics.LogEvent("Video Egg");
                PluginInterface.MopubAdsInstance.ShowVideo("Egg");
            }
        });  
    }

    /// <summary>
    /// Hides the HUD and controls until HatchPonyEgg restores them.
    /// </summary>
    public void ShowPonyEgg()
    {        
        eggMenu.SetActive(true);
        screenSpaceCanvas.SetActive(false);
        worldSpaceCanvas.SetActive(false);
        playerControls.SetActive(false);
        
    }

    /// <summary>
    /// The egg menu's button: hatches a still-locked pony at random (any type once all are
    /// unlocked), saves it, summons it and brings the UI back.
    /// </summary>
    public void HatchPonyEgg()
    {
        List<Pony.PonyType> types = new List<Pony.PonyType>();
        foreach (Pony.PonyType type in System.Enum.GetValues(typeof(Pony.PonyType)))
        {
            if (!Serialization.GetPonyUnlocked(type))
            {
                types.Add(type);
            }
        }
        // When every pony is already unlocked, all types become candidates again.
        if (types.Count == 0)
        {
            types.AddRange((Pony.PonyType[])System.Enum.GetValues(typeof(Pony.PonyType)));
        }
        // The integer Random.Range excludes its maximum, so every candidate can be picked.
        Pony.PonyType hatched = types[Random.Range(0, types.Count)];
        Serialization.SetPonyUnlocked(hatched);

        eggMenu.SetActive(false);
        screenSpaceCanvas.SetActive(true);
        worldSpaceCanvas.SetActive(true);
        playerControls.SetActive(true);
        SetPonyButton(hatched, true);
    }

    /// <summary>
    /// Dispatches on the id passed to ShowVideo; other ids are ignored here.
    /// </summary>
    public void VideoWatched(string videoId)
    {
        Debug.Log("VIDEO INV " + videoId);
        if(videoId == "Egg")
        {
            ShowPonyEgg();
        }
        else if (videoId == "Voxel")
        {
            AVMessageBox.Show("Congratulations!", "You unlocked four new block types!", AVMsgBoxType.OK, response =>
            {

            });

            // Each Voxel video adds one to the saved count, which can push several blocks past
            // their threshold together.
            Serialization.SetVideosWatch(Serialization.GetVideosWatched() + 1);

            UpdateBlockButtons();
        }
    }

    /// <summary>
    /// Only shows a notice. The videoId is not used.
    /// </summary>
    public void NoVideosAvailable(string videoId)
    {
         AVMessageBox.Show("Video Ads", "No Videos available, please try again later", AVMsgBoxType.OK, response =>
            {

            });
    }
}
