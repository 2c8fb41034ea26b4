/// <summary>
/// A side of a grid cell; the values index the per-side arrays of Puzzle.
/// </summary>
public enum Direction
{
    Top,
    Right,
    Bottom,
    Left
}
