using UnityEngine;

/// <summary>
/// A puzzle's ship inputs and outputs, each drawn from its allowed border slots, and the items
/// that solve it.
/// </summary>
[CreateAssetMenu(fileName = "PuzzleLayout", menuName = "GGJ/Puzzle Layout")]
public class PuzzleLayout : ScriptableObject
{
    public ItemAsset[] necesseryItems;
    public PuzzlePoint[] inOutPuts;
}
