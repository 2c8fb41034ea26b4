/*
 * Checks gameplay rules on a freshly loaded GameScene: drag-and-drop between puzzle, inventory and
 * new-item slots, how GameStats records results, and how CustomerManager picks difficulty. It also
 * checks weighted item generation, layer masks and the frames that ItemAsset.Test loads. GameStats
 * and CustomerManager share the GameLoop object, so manager calls show up in the stats.
 */
using System.Linq;
using C;
using UnityEngine;
using Xunit;

public class RulesTests
{
    public RulesTests() => Play.Load("GameScene");

    [Fact]
    public void DropSwapsSlotItemsAndRatesTheGrid()
    {
        var gameLoop = Play.Find<GameLoop>("GameLoop");
        Puzzle puzzle = PuzzleGenerator.instance.GeneratePuzzle(Difficulty.Easy);
        PuzzleInstance.instance.ShowPuzzle(puzzle);
        Play.Find<Inventory>("Inventory").OnStartPuzzle(puzzle);
        int[] filled = Enumerable.Range(0, 9).Where(i => puzzle.GetStartItems()[i] != null).ToArray();
        ItemAsset first = puzzle.GetStartItems()[filled[0]], second = puzzle.GetStartItems()[filled[1]];
        // Puzzle slots show a sprite whose name begins with the item's name; inventory slots show
        // DefaultSprite's first frame.
        Assert.StartsWith(first.name, Play.Sprite($"PuzzleSlot{filled[0]}Item"));
        Assert.Null(Play.Sprite("InventorySlot0Item"));

        // Moving an item out of the grid reruns the rating: GameLoop's private currentResult must
        // equal CalculateFlow on the grid with that cell emptied.
        Play.Drag($"PuzzleSlot{filled[0]}", "InventorySlot0");
        Assert.Equal(first.DefaultSprite.spites[0].name, Play.Sprite("InventorySlot0Item"));
        Assert.Null(Play.Sprite($"PuzzleSlot{filled[0]}Item"));
        ItemAsset[] grid = puzzle.GetStartItems().ToArray();
        grid[filled[0]] = null;
        Assert.Equal(puzzle.CalculateFlow(grid), Play.Field(gameLoop, "currentResult"));

        // Dropping onto a filled puzzle slot swaps, so the inventory now holds the second item and
        // the slot the first.
        Play.Drag("InventorySlot0Item", $"PuzzleSlot{filled[1]}Item");
        Assert.Equal(second.DefaultSprite.spites[0].name, Play.Sprite("InventorySlot0Item"));
        Assert.StartsWith(first.name, Play.Sprite($"PuzzleSlot{filled[1]}Item"));

        // Dropping onto NewItemSlot leaves both slots as they were.
        Play.Drag("InventorySlot0", "NewItemSlot");
        Assert.Equal(second.DefaultSprite.spites[0].name, Play.Sprite("InventorySlot0Item"));
        Assert.Null(Play.Sprite("NewItemSlotItem"));
    }

    [Fact]
    public void StatsStoreOnlyRepairAttemptsAndKeepTheLastTen()
    {
        var stats = Play.Find<GameStats>("GameLoop");
        var customer = new Customer();

        // A result that is not a repair attempt is not stored: performance stays -1 and the buffer
        // stays empty.
        stats.StoreLastResults(customer, Difficulty.Hard, false, Puzzle.Result.VeryBad);
        Assert.Equal(-1, stats.performanceOfLastPuzzle);
        Assert.Empty(stats.lastPerformancesBuffer);

        // Two VeryBad repairs count as two failures in a row and add complexities 100 for Hard and
        // 60 for Medium; a Bad result then resets the count.
        stats.StoreLastResults(customer, Difficulty.Hard, true, Puzzle.Result.VeryBad);
        stats.StoreLastResults(customer, Difficulty.Medium, true, Puzzle.Result.VeryBad);
        Assert.Equal(2, stats.counterFailuresInRow);
        Assert.Equal(new[] { 100, 60 }, stats.lastComplexityOfPuzzlesBuffer);
        stats.StoreLastResults(customer, Difficulty.Easy, true, Puzzle.Result.Bad);
        Assert.Equal(0, stats.counterFailuresInRow);
        Assert.Same(customer, stats.lastCustomer);

        // Ten VeryGood results of 100 push out the three earlier entries, so both buffers keep
        // only the last ten.
        for (int i = 0; i < 10; i++)
            stats.StoreLastResults(customer, Difficulty.Easy, true, Puzzle.Result.VeryGood);
        Assert.Equal(Enumerable.Repeat(100, 10), stats.lastPerformancesBuffer);
        Assert.Equal(10, stats.lastComplexityOfPuzzlesBuffer.Count);
    }

    [Fact]
    public void NextCustomerDiffersFromTheLastAndFollowsPerformance()
    {
        var manager = Play.Find<CustomerManager>("GameLoop");
        var stats = Play.Find<GameStats>("GameLoop");

        // After a non-repair result the first customer is Easy, and each of twenty calls returns a
        // new object.
        Customer customer = manager.ReturnNextCustomer(new Customer(), false, Puzzle.Result.Good);
        Assert.Equal(Difficulty.Easy, customer.difficulty);
        for (int i = 0; i < 20; i++)
        {
            Customer next = manager.ReturnNextCustomer(customer, false, Puzzle.Result.Good);
            Assert.NotSame(customer, next);
            customer = next;
        }
        Assert.Empty(stats.lastPerformancesBuffer);

        // A VeryGood repair stores 100 and leads to Hard, Bad leads to Medium, and a second
        // VeryBad in a row leads to Easy.
        customer = manager.ReturnNextCustomer(customer, true, Puzzle.Result.VeryGood);
        Assert.Equal(new[] { 100 }, stats.lastPerformancesBuffer);
        Assert.Equal(Difficulty.Hard, customer.difficulty);
        Assert.Equal(Difficulty.Medium, manager.ReturnNextCustomer(customer, true, Puzzle.Result.Bad).difficulty);
        manager.ReturnNextCustomer(customer, true, Puzzle.Result.VeryBad);
        Assert.Equal(Difficulty.Easy, manager.ReturnNextCustomer(customer, true, Puzzle.Result.VeryBad).difficulty);
    }

    [Fact]
    public void GeneratorPicksItemsByWeight()
    {
        ItemAsset rare = Resources.Load<ItemAsset>("Items/Cross"), common = Resources.Load<ItemAsset>("Items/TopDown");
        var generatorObject = new GameObject("Generator");
        // Kept inactive while items are set, since Unity runs a component's Awake only once its
        // object becomes active.
        generatorObject.SetActive(false);
        Scenes.Set(generatorObject.AddComponent<ItemGenerator>(), ("items", new[]
        {
            new ItemProbability { item = rare, sampleValue = 1 },
            new ItemProbability { item = common, sampleValue = 3 }
        }));
        generatorObject.SetActive(true);

        // Weights 1 and 3 give the rare item a quarter of the draws, about 1000 of 4000; the range
        // allows 150 either way.
        int rareCount = Enumerable.Range(0, 4000).Count(_ => ItemGenerator.instance.GenerateItem() == rare);
        Assert.InRange(rareCount, 850, 1150);
    }

    [Fact]
    public void LayerMasks()
    {
        // 33 has only bits 0 and 5 set and ~16 clears only bit 4, which pins the layer indices.
        Assert.Equal(33, Layers.OnlyIncluding(Layers.DEFAULT, Layers.UI));
        Assert.Equal(~16, Layers.EverythingBut(Layers.WATER));
        Assert.True(Layers.UI.IsInLayerMask(Layers.OnlyIncluding(Layers.UI)));
        Assert.False(Layers.WATER.IsInLayerMask(Layers.EverythingBut(Layers.WATER)));
    }

    [Fact]
    public void TestNamesPipeSpritesAndLoadsNumberedFrames()
    {
        var pipe = ScriptableObject.CreateInstance<ItemAsset>();
        JsonUtility.FromJsonOverwrite("{\"itemInterface\":{\"left\":{\"inputOutputType\":\"InputOutput\"},\"right\":{\"inputOutputType\":\"InputOutput\"}}}", pipe);

        pipe.Test();

        Assert.Equal(36, pipe.Animations.Length);
        // Frame names combine the side prefix, the animation index and a frame number in
        // parentheses; an index without such sprites stays empty.
        Assert.Equal(new[] { "LeftRight8 (1)", "LeftRight8 (2)" }, pipe.Animations[8].spites.Select(s => s.name));
        Assert.Empty(pipe.Animations[0].spites);
        Assert.Equal(8, pipe.GetIndexFor(new[] { Puzzle.Element.Red, Puzzle.Element.Blue }));
    }
}
