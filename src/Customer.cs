using UnityEngine;

/// <summary>
/// A visitor of the shop: faction, face, what they say, and the puzzle of their ship.
/// </summary>
[System.Serializable]
public class Customer
{
    public Faction faction;
    public Sprite customerFace;

    public Dialog welcomeDialog;
    public Dialog acceptDialog;
    public Dialog declineDialog;
    public Dialog endDialogGood;
    public Dialog endDialogBad;

    public Difficulty difficulty;

    private Puzzle puzzle;
    public Puzzle Puzzle => puzzle;

    public void SetPuzzle(Puzzle puzzle)
    {
        this.puzzle = puzzle;
    }
}
