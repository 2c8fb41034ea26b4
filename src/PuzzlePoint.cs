/// <summary>
/// A ship input or output of one element, placed at one of the slots in oneOf.
/// </summary>
[System.Serializable]
public class PuzzlePoint
{
    public BorderSlot[] oneOf;
    public bool isInput;
    public Puzzle.Element element;
}

/// <summary>
/// The twelve border slots in Puzzle's clockwise field order, so a slot casts to its index.
/// </summary>
public enum BorderSlot
{
    TopLeft,
    TopCenter,
    TopRight,
    RightTop,
    RightCenter,
    RightBottom,
    BottomRight,
    BottomCenter,
    BottomLeft,
    LeftBottom,
    LeftCenter,
    LeftTop
}
