using UnityEngine;

/// <summary>
/// Scene singleton: shows the puzzle panel and holds the views of the twelve ship interfaces, in
/// the clockwise order Puzzle packs them.
/// </summary>
public class PuzzleInstance : MonoBehaviour
{
    public static PuzzleInstance instance;

    [SerializeField] private GameObject puzzlePanel;
    [SerializeField] private ShipInterfaceDisplay[] shipInterfaces;

    public ShipInterfaceDisplay[] ShipInterfaces => shipInterfaces;

    private void Awake()
    {
        instance = this;
    }

    public void ShowPuzzle(Puzzle puzzle)
    {
        puzzlePanel.SetActive(true);
        puzzle.Setup(this);
    }

    public void HidePuzzle()
    {
        puzzlePanel.SetActive(false);
    }
}
