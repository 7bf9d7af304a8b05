using UnityEngine;

/// <summary>
/// The player: the block it places, and riding a pony.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController PlayerCont;

    public BlockObj EquippedBlock { get; private set; }

    private void Awake()
    {
        PlayerCont = this;
    }

    public void SetEquippedBlock(BlockObj block)
    {
        EquippedBlock = block;
    }

    /// <summary>
    /// The player stands on the pony's back.
    /// </summary>
    public void MountUp(AVPonyController ponyController)
    {
        transform.position = ponyController.transform.position + Vector3.up;
    }
}
