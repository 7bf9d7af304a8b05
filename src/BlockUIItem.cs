using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A selection slot holding one block.
/// </summary>
public class BlockUIItem : MonoBehaviour
{
    [SerializeField]
    private Text blockName = null;

    public BlockObj CurrentBlock { get; private set; }

    public void SetBlock(BlockObj block)
    {
        CurrentBlock = block;
        blockName.text = block.Type.ToString();
    }
}
