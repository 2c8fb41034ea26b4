/*
 * End-to-end tests that load the Menu or GameScene, drive them through clicks, drags and pointer
 * presses, and check what the player would see: active objects, label texts, sprite names, marker
 * positions and the text returned by Engine.Look. Each test starts its own scene with Play.Load
 * and moves time forward with Engine.Frame, Engine.Run or Play.Until. Play.Until is given a
 * condition on the UI, so a test follows the game's own pace rather than fixed timings. Most tests
 * end by asserting that Engine.Errors is empty.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Waits until the button is active before clicking, and fails the test if the click did not
    /// reach a button.
    /// </summary>
    static void Answer(string button)
    {
        Play.Until(() => Play.Active(button));
        Assert.True(Engine.Click(button));
    }

    /// <summary>
    /// Declines two visits in a row. This ends the game with money at 0: 1000 becomes 500 after the
    /// first decline and 0 after the second. The end is shown by the two option labels changing to
    /// the restart and end choices.
    /// </summary>
    static void LoseTwoVisits()
    {
        Play.Load("GameScene");
        Answer("Option1Button");
        Answer("Option1Button");
        Play.Until(() => Play.Active("Option0Button"));
        Assert.Equal("Restart!", Play.Text("Option0ButtonLabel"));
        Assert.Equal("End Game.", Play.Text("Option1ButtonLabel"));
    }

    [Fact]
    public void MenuShowsCreditsAndPlayOpensTheGame()
    {
        Play.Load("Menu");
        Engine.Frame();
        Assert.False(Play.Active("CreditsText"));

        Assert.True(Engine.Click("CreditsButton"));
        Assert.True(Play.Active("CreditsText"));
        Assert.False(Play.Active("PlayButton"));
        Assert.True(Engine.Click("BackButton"));
        Assert.False(Play.Active("CreditsText"));

        Assert.True(Engine.Click("PlayButton"));
        Engine.Run(0.2f);
        // The cover is checked partway through its move, after 0.2 s. It has risen above -600, but
        // GameLoop is not active yet, so the scene switch is still waiting on the cover.
        Assert.True(Play.Find<RectTransform>("Cover").localPosition.y > -600);
        Assert.False(Play.Active("GameLoop"));
        Play.Until(() => Play.Active("GameLoop"));
        Assert.True(Play.Active("Cover"));
        Play.Until(() => !Play.Active("Cover"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        Play.Load("Menu");
        // After QuitButton, the later click on PlayButton and the two-second wait must have no
        // effect, so the menu's Play button is still active.
        Engine.RunConsole("Menu", new StringReader("click QuitButton\nclick PlayButton\nwait 2\n"));

        Assert.True(Engine.QuitRequested);
        Assert.True(Play.Active("PlayButton"));
    }

    [Fact]
    public void DeclinedVisitCostsTheItemAndMovesReputation()
    {
        Play.Load("GameScene");
        Play.Until(() => Play.Active("Option1Button"));
        Customer customer = Play.Find<GameLoop>("GameLoop").currentCustomer;
        Assert.Contains("Ship (FlyIn)", Engine.Look());
        // The ship object that is shown depends on the customer's faction.
        Assert.True(Play.Active(customer.faction == Faction.REBEL ? "xwing" : "tiefighter"));
        Assert.Equal(customer.customerFace.name, Play.Sprite("CustomerImage"));
        Assert.All(customer.welcomeDialog.lines, line => Assert.Contains(line.message, Engine.Look()));
        Assert.Equal("Nah...", Play.Text("Option1ButtonLabel"));

        Engine.Click("Option1Button");
        Play.Until(() => Engine.Look().Contains(customer.declineDialog.lines[0].message));
        Play.Until(() => Play.Sprite("CustomerImage") == "NoCustomer");
        Assert.Contains("Ship (FlyOut)", Engine.Look());
        Play.Until(() => Play.Text("CreditsText") == "500");
        // Declining moves the rebel marker from 200 to 220 for a rebel customer and to 180 for any
        // other, compared to three decimal places.
        Assert.Equal(customer.faction == Faction.REBEL ? 220 : 180, Play.Find<RectTransform>("RebelMarker").localPosition.y, 3);
        Play.Until(() => Play.Sprite("InventorySlot0Item") != null);
        Assert.Null(Play.Sprite("NewItemSlotItem"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AcceptedVisitIsPaidForItsResult()
    {
        Play.Load("GameScene");
        var gameLoop = Play.Find<GameLoop>("GameLoop");
        Answer("Option0Button");
        Customer customer = gameLoop.currentCustomer;
        Play.Until(() => Play.Active("DoneButton"));
        Assert.Contains(customer.acceptDialog.lines[0].message, Engine.Look());
        ItemAsset[] start = customer.Puzzle.GetStartItems();
        int cell = System.Array.FindIndex(start, item => item != null);
        Assert.Equal(start[cell].DefaultSprite.spites[0].name, Play.Sprite($"PuzzleSlot{cell}Item"));
        // All twelve ship-interface images must have a sprite once the puzzle opens.
        Assert.Equal(12, Enumerable.Range(0, 12).Count(i => Play.Sprite("ShipInterface" + i) != null));

        Play.Drag($"PuzzleSlot{cell}", "InventorySlot0");
        Assert.Null(Play.Sprite($"PuzzleSlot{cell}Item"));
        // The result is read from GameLoop's private field before Done is clicked, so the test
        // knows which end dialog to expect.
        var result = (Puzzle.Result)Play.Field(gameLoop, "currentResult");
        Assert.True(Engine.Click("DoneButton"));
        Assert.False(Play.Active("PuzzlePanel"));

        Dialog end = result >= Puzzle.Result.Good ? customer.endDialogGood : customer.endDialogBad;
        Play.Until(() => Engine.Look().Contains(end.lines[0].message));
        Play.Until(() => Play.Sprite("InventorySlot1Item") != null);
        Engine.Run(1.5f);
        // The expected text is 1000, less 500, plus the table entry at the result's numeric value.
        // For example, a value of 2 gives 1000 - 500 + 2000 = 2500.
        Assert.Equal((1000 - 500 + new[] { 0, 500, 2000, 4000 }[(int)result]).ToString(), Play.Text("CreditsText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RestartAfterGameOverResetsMoneyAndReputation()
    {
        LoseTwoVisits();
        var stats = Play.Find<GameStats>("GameLoop");
        Assert.Equal(0, stats.money);

        Engine.Click("Option0Button");
        Play.Until(() => Play.Text("CreditsText") == "1000");
        Assert.Equal(50, stats.rebelReputation);
        Play.Until(() => Play.Active("Option0Button"));
        Assert.Equal("Yeah!", Play.Text("Option0ButtonLabel"));
        // After the restart, reputation is back at 50 and the marker is back at 200, its starting
        // height before any visit.
        Assert.Equal(200, Play.Find<RectTransform>("RebelMarker").localPosition.y, 3);
    }

    [Fact]
    public void EndGameReturnsToTheMenuAndPlayStartsAgain()
    {
        LoseTwoVisits();

        Engine.Click("Option1Button");
        Play.Until(() => Play.Active("PlayButton"));
        Assert.False(Play.Active("GameLoop"));
        Answer("PlayButton");
        Play.Until(() => Play.Active("Option0Button") && Play.Text("Option0ButtonLabel") == "Yeah!");
        Assert.Equal("1000", Play.Text("CreditsText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FullInventoryReplacesTheItemThePlayerPicks()
    {
        Play.Load("GameScene");
        var inventory = Play.Find<Inventory>("Inventory");
        // Seven items are loaded: six fill every inventory slot, and the seventh can only be taken
        // by replacing one.
        ItemAsset[] items = new[] { "LeftRight", "TopDown", "TopRight", "TopLeft", "BottomRight", "BottomLeft", "Cross" }
            .Select(name => Resources.Load<ItemAsset>("Items/" + name)).ToArray();
        for (int i = 0; i < 6; i++)
        {
            inventory.StartCoroutine(inventory.AddNewItem(items[i]));
            // The slot shows the item's sprite at once, with no frames run. A sprite name is the
            // item's name followed by 0.
            Assert.Equal(items[i].name + "0", Play.Sprite($"InventorySlot{i}Item"));
        }
        Assert.Null(Play.Sprite("NewItemSlotItem"));
        Assert.False(Play.Active("DiscardTint"));

        inventory.StartCoroutine(inventory.AddNewItem(items[6]));
        Engine.Run(0.5f);
        Assert.Equal("Cross0", Play.Sprite("NewItemSlotItem"));
        Assert.True(Play.Active("DiscardTint"));

        // Pressing slot 2 picks it as the one to replace. The new item lands there, and slot 0
        // keeps its item.
        Assert.True(Engine.Down("InventorySlot2"));
        Play.Until(() => !Play.Active("DiscardTint"));
        Assert.Equal("Cross0", Play.Sprite("InventorySlot2Item"));
        Assert.Null(Play.Sprite("NewItemSlotItem"));
        Assert.Equal("LeftRight0", Play.Sprite("InventorySlot0Item"));
    }

    [Fact]
    public void MessagesOutsideTheViewportAreDespawned()
    {
        Play.Load("GameScene");
        UIInterface.OnDialogMessagePosted("Out of sight.", true);
        UIInterface.OnDialogMessagePosted("Still here.", true);
        // Only the message object that Find returns is moved far above the view. The asserts
        // expect that object to be the first message posted.
        GameObject.Find("CustomerMessage").transform.localPosition = new Vector3(0, 1000);

        Engine.Run(0.1f);
        Assert.DoesNotContain("Out of sight.", Engine.Look());
        Assert.Contains("Still here.", Engine.Look());
    }
}
