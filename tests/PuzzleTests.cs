/*
 * Checks how Puzzle rates a nine-cell item grid, which sprites the shown ship interfaces get, and
 * how PuzzleGenerator places layout points. Each test reloads GameScene and builds a puzzle with
 * Shown, which also displays it. It fills cells with Grid or with hand-built Item assets, then
 * compares CalculateFlow's Result and the ShipInterface sprite names.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Puzzle;

public class PuzzleTests
{
    static readonly ItemAsset Row = Resources.Load<ItemAsset>("Items/LeftRight");
    static readonly ItemAsset Column = Resources.Load<ItemAsset>("Items/TopDown");
    static readonly ItemAsset Converter = Resources.Load<ItemAsset>("Items/Converter");
    static readonly ItemAsset Source = Resources.Load<ItemAsset>("Items/Source");

    /// <summary>
    /// xUnit builds a new instance per test, so every test starts from a reloaded scene.
    /// </summary>
    public PuzzleTests() => Play.Load("GameScene");

    /// <summary>
    /// A puzzle with restricted ship inputs and outputs, shown as GameLoop shows it.
    /// </summary>
    static Puzzle Shown(params (BorderSlot slot, bool isInput, Element element)[] points)
    {
        // One entry per border slot, indexed by the BorderSlot value; unlisted slots stay null,
        // and a false isInput makes an output.
        var interfaces = new ElementInterface[12];
        foreach (var point in points)
        {
            interfaces[(int)point.slot] = new ElementInterface
            {
                inputOutputType = point.isInput ? InputOutputType.Input : InputOutputType.Output,
                restrictToElement = true,
                element = point.element
            };
        }
        var puzzle = new Puzzle(interfaces);
        // Showing the puzzle lets the sprite assertions see the interfaces that CalculateFlow
        // updates.
        PuzzleInstance.instance.ShowPuzzle(puzzle);
        return puzzle;
    }

    static ItemAsset[] Grid(params (int cell, ItemAsset item)[] items)
    {
        // Unset cells stay null, meaning empty; in the first test cells 3, 4 and 5 form the row
        // joining LeftCenter to RightCenter.
        var grid = new ItemAsset[9];
        foreach (var (cell, item) in items)
            grid[cell] = item;
        return grid;
    }

    [Fact]
    public void PipesCarryShipOutputToMatchingInput()
    {
        Puzzle puzzle = Shown((BorderSlot.LeftCenter, false, Element.Blue), (BorderSlot.RightCenter, true, Element.Blue));
        ItemAsset[] full = Grid((0, Column), (1, Column), (2, Column), (3, Row), (4, Row), (5, Row), (6, Column), (7, Column), (8, Column));

        // Filled completely, the grid still connects but rates Good, while that row alone rates
        // VeryGood, so extra pieces are expected to lower the rating.
        Assert.Equal(Result.Good, puzzle.CalculateFlow(full));
        Assert.Equal("water", Play.Sprite("ShipInterface4"));
        Assert.Equal("water", Play.Sprite("ShipInterface10"));
        Assert.Equal("missingDisplay", Play.Sprite("ShipInterface0"));

        // Emptying the centre cell breaks the row: the rating drops to Bad and the output sprite
        // becomes waterDeactivated.
        full[4] = null;
        Assert.Equal(Result.Bad, puzzle.CalculateFlow(full));
        Assert.Equal("waterDeactivated", Play.Sprite("ShipInterface4"));

        Assert.Equal(Result.VeryGood, puzzle.CalculateFlow(Grid((3, Row), (4, Row), (5, Row))));
        Assert.Equal(Result.VeryBad, puzzle.CalculateFlow(Grid((3, Row), (5, Row))));
    }

    [Fact]
    public void RestrictedInputsTakeOnlyTheirElementAndConvertersChangeIt()
    {
        // One chain is rated under four border setups; in the first, the converter turns the Blue
        // output into Red for the Red input, shown as fire.
        ItemAsset[] chain = Grid((1, Converter), (4, Column), (7, Column));

        Puzzle converted = Shown((BorderSlot.TopCenter, false, Element.Blue), (BorderSlot.BottomCenter, true, Element.Red));
        Assert.Equal(Result.VeryGood, converted.CalculateFlow(chain));
        Assert.Equal("fire", Play.Sprite("ShipInterface7"));

        // A Red output into the converter and a Blue input after it both fail, as a restricted
        // input takes only its element.
        Puzzle refused = Shown((BorderSlot.TopCenter, false, Element.Red), (BorderSlot.BottomCenter, true, Element.Red));
        Assert.Equal(Result.VeryBad, refused.CalculateFlow(chain));

        Puzzle wrongInput = Shown((BorderSlot.TopCenter, false, Element.Blue), (BorderSlot.BottomCenter, true, Element.Blue));
        Assert.Equal(Result.VeryBad, wrongInput.CalculateFlow(chain));

        Puzzle anyElement = Shown((BorderSlot.TopCenter, false, Element.Blue), (BorderSlot.BottomCenter, true, Element.None));
        // Setup is run again with the PuzzleInstance after lifting the restriction, before rating.
        anyElement.bottomCenter.restrictToElement = false;
        anyElement.Setup(PuzzleInstance.instance);
        Assert.Equal(Result.VeryGood, anyElement.CalculateFlow(chain));
    }

    /// <summary>
    /// An item whose sides take the given types, all on one internal connection.
    /// </summary>
    static ItemAsset Item(params (Direction side, InputOutputType type)[] sides)
    {
        // Held as object so each SetValue changes the one instance later stored, whether
        // ItemInterface is a class or a struct; the field name is the side in lower case, such as
        // left.
        object interfaces = new ItemAsset.ItemInterface();
        foreach (var (side, type) in sides)
            typeof(ItemAsset.ItemInterface).GetField(side.ToString().ToLower()).SetValue(interfaces, new ElementInterface { inputOutputType = type });
        var connection = new ItemAsset.InternalConnection { connectedInterfaces = sides.Select(s => s.side).ToArray() };
        return Scenes.Set(ScriptableObject.CreateInstance<ItemAsset>(), ("itemInterface", interfaces), ("internalConnections", new[] { connection }));
    }

    [Fact]
    public void TraceEndsOnAClosedLoopOfItems()
    {
        Puzzle puzzle = Shown((BorderSlot.LeftTop, false, Element.Blue), (BorderSlot.RightCenter, true, Element.Blue));
        // 0 feeds 1, 1 feeds 4, 4 feeds 3 and 5, and 3 feeds 0 again, whose output feeds 1 once more.
        ItemAsset[] loop = Grid(
            (0, Item((Direction.Left, InputOutputType.InputOutput), (Direction.Bottom, InputOutputType.InputOutput), (Direction.Right, InputOutputType.Output))),
            (1, Item((Direction.Left, InputOutputType.Input), (Direction.Bottom, InputOutputType.Output))),
            (4, Item((Direction.Top, InputOutputType.Input), (Direction.Left, InputOutputType.Output), (Direction.Right, InputOutputType.Output))),
            (3, Item((Direction.Right, InputOutputType.Input), (Direction.Top, InputOutputType.Output))),
            (5, Row));

        // Running on a pool thread lets a trace that never ends fail the test after five seconds
        // instead of hanging the run.
        Task<Result> trace = Task.Run(() => puzzle.CalculateFlow(loop));
        Assert.True(trace.Wait(5000), "the trace never ends");
        Assert.Equal("water", Play.Sprite("ShipInterface4"));
    }

    [Fact]
    public void SourceItemFeedsItsNeighbourWithoutShipOutput()
    {
        // Only a Green input is set; the Source in cell 3 supplies the element that the row
        // carries to it.
        Puzzle puzzle = Shown((BorderSlot.RightCenter, true, Element.Green));

        Assert.Equal(Result.VeryGood, puzzle.CalculateFlow(Grid((3, Source), (4, Row), (5, Row))));
        Assert.Equal("green", Play.Sprite("ShipInterface4"));
    }

    static PuzzleLayout Layout(ItemAsset[] items, params PuzzlePoint[] points)
    {
        // Installed as the only easy layout, so GeneratePuzzle(Difficulty.Easy) must build from
        // it.
        var layout = ScriptableObject.CreateInstance<PuzzleLayout>();
        layout.necesseryItems = items;
        layout.inOutPuts = points;
        Scenes.Set(PuzzleGenerator.instance, ("easyLayouts", new[] { layout }));
        return layout;
    }

    [Fact]
    public void GeneratorPlacesEachPointAtOneOfItsSlots()
    {
        BorderSlot[] left = { BorderSlot.LeftTop, BorderSlot.LeftCenter, BorderSlot.LeftBottom };
        BorderSlot[] right = { BorderSlot.RightTop, BorderSlot.RightCenter, BorderSlot.RightBottom };
        Layout(new[] { Source, Converter },
            new PuzzlePoint { oneOf = left, isInput = false, element = Element.Steam },
            new PuzzlePoint { oneOf = right, isInput = true, element = Element.Energy });

        // Slot choice within oneOf is random, so twenty runs try several choices, repeatably under
        // Play.Load's seed.
        for (int i = 0; i < 20; i++)
        {
            Puzzle puzzle = PuzzleGenerator.instance.GeneratePuzzle(Difficulty.Easy);
            // Every public ElementInterface field of Puzzle in declaration order; casting an index
            // to BorderSlot relies on that order matching the enum.
            ElementInterface[] border = typeof(Puzzle).GetFields().Where(f => f.FieldType == typeof(ElementInterface))
                .Select(f => (ElementInterface)f.GetValue(puzzle)).ToArray();

            int output = Array.FindIndex(border, b => b.inputOutputType == InputOutputType.Output);
            int input = Array.FindIndex(border, b => b.inputOutputType == InputOutputType.Input);
            Assert.Contains((BorderSlot)output, left);
            Assert.Contains((BorderSlot)input, right);
            // Exactly the two layout points are placed; every other border entry is None.
            Assert.Equal(2, border.Count(b => b.inputOutputType != InputOutputType.None));
            Assert.True(border[output].restrictToElement && border[output].element == Element.Steam);
            Assert.Equal(Element.Energy, border[input].element);
            Assert.Contains(Source, puzzle.GetStartItems());
            Assert.Contains(Converter, puzzle.GetStartItems());
        }

        // Both points demand TopLeft, so they cannot both be placed.
        Layout(new ItemAsset[0],
            new PuzzlePoint { oneOf = new[] { BorderSlot.TopLeft }, element = Element.Blue },
            new PuzzlePoint { oneOf = new[] { BorderSlot.TopLeft }, isInput = true, element = Element.Blue });
        // Assert.Throws matches the exact type, so the generator must throw a plain Exception, not
        // a subclass.
        Exception error = Assert.Throws<Exception>(() => PuzzleGenerator.instance.GeneratePuzzle(Difficulty.Easy));
        Assert.Equal("Algorithm Error!", error.Message);
    }
}
