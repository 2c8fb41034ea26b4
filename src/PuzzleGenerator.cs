/*
 * Builds puzzles from designer layouts chosen by difficulty; Awake registers the component in a
 * static instance for callers.
 */
using UnityEngine;

public class PuzzleGenerator : MonoBehaviour
{
    public static PuzzleGenerator instance;
    
    [SerializeField] private PuzzleLayout[] easyLayouts;
    [SerializeField] private PuzzleLayout[] mediumLayouts;
    [SerializeField] private PuzzleLayout[] hardLayouts;

    private void Awake()
    {
        instance = this;
    }

    public Puzzle GeneratePuzzle(Difficulty difficulty)
    {
        Puzzle.ElementInterface[] interfaces = new Puzzle.ElementInterface[12];

        PuzzleLayout layout = GetLayout(difficulty);

        // Each layout point picks random candidate ship slots until it finds one still None, so
        // two points never share a slot; after 100000 failed picks it throws, e.g. when every
        // candidate is taken.
        for (int i = 0; i < layout.inOutPuts.Length; i++)
        {
            PuzzlePoint point = layout.inOutPuts[i];
            int timesTryingLeft = 100000;
            int index;
            do
            {
                index = (int) point.oneOf[Random.Range(0, point.oneOf.Length)];
                timesTryingLeft--;
            } while (interfaces[index].inputOutputType != Puzzle.InputOutputType.None &&
                timesTryingLeft > 0);
            if (timesTryingLeft <= 0)
            {
                throw new System.Exception("Algorithm Error!");
            }
            // Placed interfaces are always restricted to the point's element; slots no point
            // picked keep the default type, None.
            interfaces[index].inputOutputType = point.isInput ? Puzzle.InputOutputType.Input : Puzzle.InputOutputType.Output;
            interfaces[index].restrictToElement = true;
            interfaces[index].element = point.element;
        }
        return new Puzzle(interfaces, layout.necesseryItems);
    }

    private PuzzleLayout GetLayout(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Easy:
                return easyLayouts[Random.Range(0, easyLayouts.Length)];
            case Difficulty.Medium:
                return mediumLayouts[Random.Range(0, mediumLayouts.Length)];
            // Any difficulty other than Easy or Medium uses the hard set; an empty set makes the
            // index throw.
            default:
                return hardLayouts[Random.Range(0, hardLayouts.Length)];
        }
    }
}
