using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, as the example does, with empty saved data.
/// </summary>
public abstract class GameTest
{
    protected readonly StringWriter log = new StringWriter();

    protected GameTest(bool startGame = true)
    {
        System.Console.SetOut(log);
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Host.Reset();
        if (startGame) Restart();
    }

    protected static void Restart()
    {
        Host.Reset();
        Loading.Showing = true;
        Commands.Start();
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    protected static GameObject At(string path) { return Commands.Find(path); }

    protected static string Dialog() { return At("Dialog/Panel").activeSelf ? At("Dialog/Panel/Title").GetComponent<Text>().text : null; }

    protected static AVPonyController TargetPony() { return At("GameManager").GetComponent<GameManager>().GetTargetPony(); }

    /// <summary>Opens the inventory, hatches the third pony's egg, and closes the inventory.</summary>
    protected static void HatchPony()
    {
        Run("wait 2.5", "press Inventory", "click Canvas/Inventory/Ponies/2", "click Dialog/Panel/Yes", "click EggMenu/Hatch", "press Inventory");
    }
}
