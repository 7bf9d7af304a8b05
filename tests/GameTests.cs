/*
 * Xunit facts that drive the game through GameTest: each string given to Run goes to Commands.Run
 * in order, and At finds objects by a slash-separated path for the assertions. GameTests declares
 * no constructor, so GameTest's default one runs for every fact: a new temporary
 * persistentDataPath, a Host.Reset and a Restart of the game. Each fact therefore starts with
 * empty saved data and a newly started scene. A fact that calls Restart itself keeps the saved
 * data of its own earlier round, because Restart leaves the data path as it is. Most facts check
 * active flags, label text, colours, and values on the player and the target pony; the later ones
 * set happiness or positions directly before they check.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs of the game scene, driven by the example's commands, then the rules they rest on.
/// </summary>
public class GameTests : GameTest
{
    /// <summary>
    /// Reads the first UnityEngine.UI.Text found depth first under the path, and falls back to a
    /// TextMeshProUGUI only when there is none. A label on an object that is not active itself is
    /// skipped, because GetComponentInChildren stops there. If neither kind is found, the
    /// fallback's .text throws a NullReferenceException rather than returning null.
    /// </summary>
    static string Text(string path) { return At(path).GetComponentInChildren<Text>()?.text ?? At(path).GetComponentInChildren<TextMeshProUGUI>().text; }
    /// <summary>
    /// Looks only on the object at the path, not on its children, and throws if that object has no
    /// RawImage.
    /// </summary>
    static Color Colour(string path) { return At(path).GetComponent<RawImage>().color; }

    [Fact]
    public void Start_LoadsTheGameSceneAndEndsTheLoadingScreen()
    {
        // activeInHierarchy is checked at once, but later only activeSelf is checked, because the
        // panel's own flag is what the loading screen turns off.
        Assert.True(At("LoadingScreen/Panel").activeInHierarchy);
        Assert.NotEqual("", Text("LoadingScreen/Panel/LoadingSubText"));
        Assert.NotNull(At("GameManager"));
        Run("wait 1.5");
        Assert.False(At("LoadingScreen/Panel").activeSelf);
    }

    [Fact]
    public void Loading_DotsCycleWhileTheWorldLoads()
    {
        // Registering an empty builder under this name replaces the entry in Application.scenes,
        // so only the Loader scene's own objects run while the text is checked.
        Host.Reset();
        Loading.Showing = true;
        Host.RegisterScene("NewVoxelGeneration", () => { });
        Host.LoadScene("Loader");
        // The waits add up to 0.7, then 2.5, then 3.7 seconds of game time, and at those points
        // the label has one dot, none, then two.
        Run("wait 0.7");
        Assert.Equal("BUILDING WORLD.", Text("LoadingScreen/Panel/LoadingText"));
        Run("wait 1.8");
        Assert.Equal("BUILDING WORLD", Text("LoadingScreen/Panel/LoadingText"));
        Run("wait 1.2");
        Assert.Equal("BUILDING WORLD..", Text("LoadingScreen/Panel/LoadingText"));
    }

    [Fact]
    public void InventorySetUp_SortsButtonsIntoHoldersDimsLockedAndFillsSlots()
    {
        Run("press Inventory");
        // The texture names of the first three children of Basic, in child order, show the order
        // in which the buttons were sorted into that holder.
        Assert.Equal(new[] { "Grass", "Stone", "Sand" }, Enumerable.Range(0, 3).Select(i => At("Canvas/Inventory/Basic/" + i).GetComponent<RawImage>().texture.name));
        Assert.Equal(1, At("Canvas/Inventory/Special").transform.childCount);
        // In this start state the third basic block is the dimmed one. Its VideoIcon label, "2",
        // drops to "1" after one video in the BlockVideo fact.
        Assert.Equal(0.5f, Colour("Canvas/Inventory/Basic/2").a);
        Assert.Equal("2", Text("Canvas/Inventory/Basic/2/VideoIcon"));
        Assert.False(At("Canvas/Inventory/Basic/0/VideoIcon").activeSelf);
        // Color does not override Equals, so Assert.Equal compares its four floats field by field,
        // and only an exact (0,0,0,1) passes.
        Assert.All(Enumerable.Range(0, 5), i => Assert.Equal(Color.black, Colour("Canvas/Inventory/Ponies/" + i)));
        Assert.Equal(new[] { "Grass", "Stone", "Rose", "Brick" }, Enumerable.Range(0, 4).Select(i => Text("Canvas/Controls/Slot" + i)));
        Assert.Equal(BlockObj.BlockType.Grass, PlayerController.PlayerCont.EquippedBlock.Type);
    }

    [Fact]
    public void Inventory_OpensAndClosesWithTheButtonHidingTheInteraction()
    {
        Run("press Inventory");
        Assert.True(At("Canvas/Inventory").activeSelf);
        Assert.False(At("Canvas/PonyInteraction").activeSelf);
        Run("click Canvas/InventoryButton");
        Assert.False(At("Canvas/Inventory").activeSelf);
        Assert.True(At("Canvas/PonyInteraction").activeSelf);
        Assert.Null(Dialog());
    }

    [Fact]
    public void Inventory_RatePromptOnceEverThenTheInterstitial()
    {
        // Two presses open the inventory and close it again after 300 seconds of play. The closing
        // press brings up the rate prompt.
        Run("wait 300", "press Inventory", "press Inventory");
        Assert.Equal("Having Fun?", Dialog());
        Run("click Dialog/Panel/Yes", "click Dialog/Panel/Yes");
        // GameTest points Console output at log, and the stub's Debug.Log writes to the console,
        // so logged calls can be found in this text.
        Assert.Contains("openStoreToRate()", log.ToString());
        Assert.False(At("Canvas/HouseAdInterstitial").activeSelf);
        // Restart keeps the same persistentDataPath, and Host.Reset leaves PlayerPrefs alone. What
        // the first round stored therefore still holds, so the second round shows the interstitial
        // instead of the prompt.
        Restart();
        Run("wait 300", "press Inventory", "press Inventory");
        Assert.Null(Dialog());
        Assert.True(At("Canvas/HouseAdInterstitial").activeSelf);
    }

    [Fact]
    public void Inventory_NewsMarkerOnlyWhileClosedAndOpensTheNewsTab()
    {
        // The marker stays off while the inventory is open, even after 300 seconds. It turns on
        // only once the inventory is closed and a frame has passed.
        Run("press Inventory", "wait 300");
        Assert.False(At("Canvas/InventoryButton/NewsMarker").activeSelf);
        Run("press Inventory", "wait 0.1");
        Assert.True(At("Canvas/InventoryButton/NewsMarker").activeSelf);
        Run("press Inventory");
        Assert.False(At("Canvas/InventoryButton/NewsMarker").activeSelf);
        Assert.True(At("Canvas/Inventory/NewsTab").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void ChoosingABlock_FillsTheSelectedSlotAndEquipsIt_LockedAsksForAVideo()
    {
        Run("click Canvas/Controls/Slot2");
        Assert.Equal(BlockObj.BlockType.Rose, PlayerController.PlayerCont.EquippedBlock.Type);
        Run("press Inventory", "click Canvas/Inventory/Basic/1");
        Assert.Equal("Stone", Text("Canvas/Controls/Slot2"));
        Assert.Equal(BlockObj.BlockType.Stone, PlayerController.PlayerCont.EquippedBlock.Type);
        Run("click Canvas/Inventory/Basic/2");
        Assert.Equal("Free Blocks", Dialog());
        Assert.Equal("Stone", Text("Canvas/Controls/Slot2"));
    }

    [Fact]
    public void BlockVideo_UnlocksByTheSavedCountAndSaysWhenNoVideoIsReady()
    {
        // The 2.5-second wait comes before each video request. Without it, the second request in
        // this fact gets the "Video Ads" dialog instead of a reward.
        Run("wait 2.5", "press Inventory", "click Canvas/Inventory/BlockVideo", "click Dialog/Panel/Yes");
        Assert.Equal("Congratulations!", Dialog());
        Assert.Equal(1, Serialization.GetVideosWatched());
        Assert.Equal(Color.white, Colour("Canvas/Inventory/Flower/1"));
        Assert.False(At("Canvas/Inventory/Flower/1/VideoIcon").activeSelf);
        Assert.Equal("1", Text("Canvas/Inventory/Basic/2/VideoIcon"));
        Run("click Dialog/Panel/OK", "click Canvas/Inventory/BlockVideo", "click Dialog/Panel/Yes");
        Assert.Equal("Video Ads", Dialog());
        Run("click Dialog/Panel/OK");
        // Two more rounds, each after a fresh wait, bring the saved count from 1 to 3. At 3 the
        // BlockVideo button is turned off.
        for (int i = 0; i < 2; i++) Run("wait 2.5", "click Canvas/Inventory/BlockVideo", "click Dialog/Panel/Yes", "click Dialog/Panel/OK");
        Assert.Equal(3, Serialization.GetVideosWatched());
        Assert.False(At("Canvas/Inventory/BlockVideo").activeSelf);
    }

    [Fact]
    public void PonyButtons_HatchALockedPonyThenSummonIt()
    {
        Run("wait 2.5", "press Inventory", "click Canvas/Inventory/Ponies/2");
        Assert.Equal("Hatch Pony", Dialog());
        Run("click Dialog/Panel/Yes");
        Assert.True(At("EggMenu").activeSelf);
        Assert.False(At("Canvas").activeSelf);
        Run("click EggMenu/Hatch");
        Assert.False(At("EggMenu").activeSelf);
        Assert.True(At("Canvas").activeSelf && At("WorldCanvas").activeSelf && At("Canvas/Controls").activeSelf);
        // Single throws unless exactly one PonyType is unlocked, so this also proves the hatch
        // unlocked one pony and no more.
        Pony.PonyType hatched = System.Enum.GetValues<Pony.PonyType>().Single(Serialization.GetPonyUnlocked);
        Assert.Equal(Color.white, Colour("Canvas/Inventory/Ponies/" + (int)hatched));
        Assert.Equal(hatched, TargetPony().pony.Type);

        // The player is moved to x = 20 first, so x = 20 on the target pony shows that the summon
        // moved it to the player.
        PlayerController.PlayerCont.transform.position = new Vector3(20, 0, 0);
        Run("click Canvas/Inventory/Ponies/" + (int)hatched);
        Assert.Equal("Summon Pony", Dialog());
        Run("click Dialog/Panel/Yes");
        Assert.Equal(20, TargetPony().transform.position.x);
    }

    [Fact]
    public void Escape_ClosesTheInventoryElseAsksToQuit()
    {
        Run("press Inventory", "key Escape");
        Assert.False(At("Canvas/Inventory").activeSelf);
        Run("key Escape");
        Assert.Equal("Quit?", Dialog());
        Run("click Dialog/Panel/Yes");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void PonyMenu_MountsOnlyAHappyPonyAndTheLoveVideoFillsHappiness()
    {
        HatchPony();
        Run("click Canvas/PonyInteraction/Mount");
        // The first Mount happens while happiness is below full, and Dismount staying off shows
        // the mount was refused.
        Assert.False(At("Canvas/PonyInteraction/Dismount").activeSelf);
        Run("wait 2.5", "click Canvas/PonyInteraction/Love");
        Assert.True(TargetPony().Chatting);
        Run("click Dialog/Panel/Yes");
        Assert.False(TargetPony().Chatting);
        Assert.Equal(1, TargetPony().pony.Happiness);
        Run("click Canvas/PonyInteraction/Mount");
        Assert.True(At("Canvas/PonyInteraction/Dismount").activeSelf);
        Assert.Equal(1, PlayerController.PlayerCont.transform.position.y);
    }

    [Fact]
    public void Chat_AMessageThenThePonysReplyASecondLater()
    {
        HatchPony();
        Run("click Canvas/PonyInteraction/Chat");
        Assert.True(At("Canvas/ChatScreen").activeSelf);
        Assert.False(At("Canvas/Controls").activeSelf);
        Assert.True(TargetPony().Chatting);
        Run("type hello there");
        Assert.Equal("hello there", Text("Canvas/ChatScreen/ScrollView/Messages/0/Text"));
        Assert.Equal(1, At("Canvas/ChatScreen/ScrollView/Messages").transform.childCount);
        Run("wait 1");
        Assert.Equal("Neighs in greeting", Text("Canvas/ChatScreen/ScrollView/Messages/1/Text"));
        Assert.Equal(TargetPony().pony.Name.ToUpper(), Text("Canvas/ChatScreen/ScrollView/Messages/1/Title"));
        Assert.Equal(0, At("Canvas/ChatScreen/ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition);
        // With a precision of 3, both values are rounded to three decimals, so float error in 0.05
        // does not fail the check.
        Assert.Equal(0.05f, TargetPony().pony.Happiness, 3);
        Run("click Canvas/ChatScreen/Close");
        Assert.True(At("Canvas/Controls").activeSelf);
        Assert.False(TargetPony().Chatting);
    }

    [Fact]
    public void Chat_Rules()
    {
        HatchPony();
        // Typing nothing and waiting 1.5 seconds adds no message and no reply.
        Run("click Canvas/PonyInteraction/Chat", "type", "wait 1.5");
        Assert.Equal(0, At("Canvas/ChatScreen/ScrollView/Messages").transform.childCount);
        // Starting from 0.98, two more exchanges must end at exactly 1, so happiness has to stop
        // at 1 rather than go past it.
        TargetPony().pony.Happiness = 0.98f;
        Run("type I love to race", "wait 1", "type is it blue?", "wait 1");
        Assert.Equal("Loves you platonically", Text("Canvas/ChatScreen/ScrollView/Messages/1/Text"));
        Assert.Contains(Text("Canvas/ChatScreen/ScrollView/Messages/3/Text"), PonyReplies.PositiveReplies.Concat(PonyReplies.NegativeReplies));
        Assert.Equal(1, TargetPony().pony.Happiness);
        AVPonyController spokenTo = TargetPony();
        Run("type bye");
        // Messages 0 to 5 alternate between the player's message and the reply, so index 5 is the
        // reply to "bye". The pony is moved away before that reply arrives, and its name in the
        // title shows the reply still comes from the pony that was addressed.
        spokenTo.transform.position = new Vector3(10, 0, 0);
        Run("wait 1");
        Assert.Equal(spokenTo.pony.Name.ToUpper(), Text("Canvas/ChatScreen/ScrollView/Messages/5/Title"));
    }

    [Fact]
    public void HappinessMeter_ShowsFaceAndFillAboveTheTargetAndHidesWithoutOne()
    {
        HatchPony();
        foreach ((float happiness, string face) in new[] { (0f, "Crying"), (0.5f, "Neutral"), (1f, "Joyful") })
        {
            TargetPony().pony.Happiness = happiness;
            Run("wait 0.1");
            // Exactly one of the five face children may be active, and its name must match this
            // happiness level.
            Assert.Equal(new[] { face }, Enumerable.Range(0, 5).Select(i => At("WorldCanvas/PonyHappiness/Faces/" + i)).Where(f => f.activeSelf).Select(f => f.name));
            Assert.Equal(happiness, At("WorldCanvas/PonyHappiness/Fill").GetComponent<Image>().fillAmount);
        }
        Assert.Equal(2, At("WorldCanvas/PonyHappiness").transform.position.y);
        // After the pony is moved 10 units along x, the meter's own active flag is off.
        TargetPony().transform.position = new Vector3(10, 0, 0);
        Run("wait 0.1");
        Assert.False(At("WorldCanvas/PonyHappiness").activeSelf);
    }
}
