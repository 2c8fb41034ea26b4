/*
 * Models one puzzle: a 3x3 grid of item slots, indexed row by row from 0 at top left, ringed by
 * twelve ship interfaces listed clockwise from top left. The constructor places the layout's
 * required items plus generated ones in random slots. Setup must run next to bind a PuzzleInstance
 * and record which ship slots need input. CalculateFlow seeds flow from ship outputs and from
 * items without input sides, then pushes elements wave by wave through item sides and internal
 * connections until no new side activates. It lights the ship inputs reached, reports each item's
 * animation index to the UI and grades the result.
 */
using System.Collections.Generic;

using UnityEngine;

using Sirenix.OdinInspector;

[System.Serializable]
public class Puzzle
{
    /// <summary>
    /// None is 0, and the six values give the factor 6 in ItemAsset's animation index.
    /// </summary>
    public enum Element { None = 0, Blue, Red, Green, Steam, Energy }

    public enum InputOutputType { None, Input, Output, InputOutput }

    /// <summary>
    /// Graded by CalculateFlow from whether all ship inputs are met and whether fewer items than at
    /// start were used.
    /// </summary>
    public enum Result { VeryBad = 0, Bad = 1, Good = 2, VeryGood = 3 }

    [System.Serializable]
    public struct ElementInterface
    {
        public InputOutputType inputOutputType;

        /// <summary>
        /// The Odin attributes only change inspector visibility: the restriction toggle hides for
        /// None sides, and the element shows only when restricted.
        /// </summary>
        [HideIf("inputOutputType", true, Value = InputOutputType.None)]
        public bool restrictToElement;

        [ShowIf("restrictToElement", true)]
        public Element element;
    }

    /// <summary>
    /// The twelve fields run clockwise around the grid; Setup and TryGetSideBorderIndex rely on
    /// this order for ship slot numbers 0 to 11.
    /// </summary>
    public ElementInterface topLeft;
    public ElementInterface topCenter;
    public ElementInterface topRight;

    public ElementInterface rightTop;
    public ElementInterface rightCenter;
    public ElementInterface rightBottom;

    public ElementInterface bottomRight;
    public ElementInterface bottomCenter;
    public ElementInterface bottomLeft;

    public ElementInterface leftBottom;
    public ElementInterface leftCenter;
    public ElementInterface leftTop;

    private PuzzleInstance puzzleInstance;

    private ElementInterface[] shipInterfaces;
    /// <summary>
    /// Per ship slot, true while an Input slot has not been reached; recopied from
    /// shipInputsNeededRaw on each CalculateFlow.
    /// </summary>
    private bool[] shipInputsUnmet;
    private bool[] shipInputsNeededRaw;

    private ItemAsset[] items;

    /// <summary>
    /// Number of items placed at the start; using fewer than this upgrades the grade.
    /// </summary>
    private int itemsAtStart = 0;
    
    /// <summary>
    /// Per grid slot flow state for the current run, null for empty slots.
    /// </summary>
    private FlowingData[] flowData;

    [ShowInInspector]
    private ItemAsset[] startingItems;

    public Puzzle(ElementInterface topLeft, ElementInterface topCenter, ElementInterface topRight,
                  ElementInterface rightTop, ElementInterface rightCenter, ElementInterface rightBottom,
                  ElementInterface bottomRight, ElementInterface bottomCenter, ElementInterface bottomLeft,
                  ElementInterface leftBottom, ElementInterface leftCenter, ElementInterface leftTop, params ItemAsset[] necesseryItemsInShip)
    {
        this.topLeft = topLeft;
        this.topCenter = topCenter;
        this.topRight = topRight;
        this.rightTop = rightTop;
        this.rightCenter = rightCenter;
        this.rightBottom = rightBottom;
        this.bottomRight = bottomRight;
        this.bottomCenter = bottomCenter;
        this.bottomLeft = bottomLeft;
        this.leftBottom = leftBottom;
        this.leftCenter = leftCenter;
        this.leftTop = leftTop;
        this.startingItems = GenerateRandomItems(necesseryItemsInShip);
    }

    /// <summary>
    /// Needs at least twelve interfaces, in the same clockwise order as the fields.
    /// </summary>
    public Puzzle(ElementInterface[] elements, params ItemAsset[] necesseryItemsInShip) : this(elements[0], elements[1], elements[2],
                                                                                               elements[3], elements[4], elements[5],
                                                                                               elements[6], elements[7], elements[8],
                                                                                               elements[9], elements[10], elements[11],
                                                                                               necesseryItemsInShip)
    { }

    private ItemAsset[] GenerateRandomItems(ItemAsset[] necesseryItemsInShip)
    {
        ItemAsset[] items = new ItemAsset[3 * 3];
        List<int> possibleIndexes = new() { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        // Unity's integer Random.Range excludes the upper bound, so between max(required count, 4)
        // and 8 items are placed, e.g. 2 required gives 4 to 8.
        int itemAmount = Random.Range(Mathf.Max(necesseryItemsInShip.Length, 4), 3 * 3);
        this.itemsAtStart = itemAmount;
        for (int i = 0; i < itemAmount; i++)
        {
            ItemAsset item;
            // Required items take the first places in sequence; the rest come from the shared
            // ItemGenerator.
            if (i < necesseryItemsInShip.Length)
            {
                item = necesseryItemsInShip[i];
            }
            else
            {
                item = ItemGenerator.instance.GenerateItem();
            }

            // Removing the chosen slot from the candidates keeps every item in a distinct slot;
            // unfilled slots stay null.
            int randomIndex = Random.Range(0, possibleIndexes.Count);
            items[possibleIndexes[randomIndex]] = item;
            possibleIndexes.RemoveAt(randomIndex);
        }

        return items;
    }

    public void Setup(PuzzleInstance puzzleInstance)
    {
        this.puzzleInstance = puzzleInstance;


        // Copied in the clockwise field order, so each array index matches its ship slot number.
        this.shipInterfaces = new ElementInterface[] { topLeft, topCenter, topRight,
                                                       rightTop, rightCenter, rightBottom,
                                                       bottomRight, bottomCenter, bottomLeft,
                                                       leftBottom, leftCenter, leftTop };

        shipInputsNeededRaw = new bool[shipInterfaces.Length];
        for (int i = 0; i < shipInterfaces.Length; i++)
        {
            // Only pure Input slots count as needed; Output and InputOutput slots never block
            // success.
            shipInputsNeededRaw[i] = shipInterfaces[i].inputOutputType == InputOutputType.Input;
            // Assumes the instance exposes at least twelve ship interface views in the same order.
            puzzleInstance.ShipInterfaces[i].SetInterface(shipInterfaces[i]);
        }
    }

    internal ItemAsset[] GetStartItems()
    {
        // When no starting items were generated, callers still get nine empty slots.
        if (startingItems != null)
            return startingItems;
        return new ItemAsset[3 * 3];
    }

    /// <summary>
    /// Needs Setup first. Items are expected as nine slots in grid order; empty slots get no flow
    /// data and are skipped throughout.
    /// </summary>
    public Result CalculateFlow(ItemAsset[] items)
    {
        this.items = items;

        this.flowData = new FlowingData[items.Length];
        int usedItemNumb = 0;
        for (int i = 0; i < flowData.Length; i++)
        {
            if (items[i] == null)
                continue;
            usedItemNumb++;
            this.flowData[i] = new FlowingData();
            this.flowData[i].assignedElementsToDirection = new Element[4];
            this.flowData[i].elementsFlowingOnInternalConnections = new Element[items[i].InternalConnections.Length];
        }

        // Cloning keeps the needed flags intact, so repeated calls start from the same unmet set.
        this.shipInputsUnmet = (bool[])shipInputsNeededRaw.Clone();
        SetAllShipInputsAsInactive();

        List<ActiveItemSide> activeSides = new List<ActiveItemSide>();

        // Seeds the first wave; source items' border outputs are reported to the ship here
        // directly.
        FillAlwaysOnPartnerInterfaceList(activeSides);

        List<ActiveItemSide> sidesToActivate = activeSides;
        // Each pass handles one wave of entering sides. The loop ends because each item side can
        // be assigned only once, so entries eventually find no free side.
        while (sidesToActivate.Count > 0)
        {
            activeSides = new List<ActiveItemSide>();

            foreach (ActiveItemSide side in sidesToActivate)
            {
                foreach (ActiveItemSide newOutput in GetAllNewActiveOutputsFromInput(side))
                {
                    // An output on the grid edge feeds a ship slot instead of a neighbor; checking
                    // this first keeps GetNeighborSide from stepping off the grid.
                    if (TryGetSideBorderIndex(newOutput, out int borderIndex))
                    {
                        HandleInputToShip(newOutput.element, borderIndex);
                        continue;
                    }
                    // The neighbor's facing side becomes an entry for the next wave; an empty
                    // neighbor slot stops it there.
                    activeSides.Add(GetNeighborSide(newOutput));
                }
            }
            sidesToActivate = activeSides;
        }

        // Counts ship inputs that are still unmet.
        int inputsUnmet = 0;
        foreach (bool shipInputUnmet in shipInputsUnmet)
        {
            if (shipInputUnmet)
            {
                inputsUnmet++;
            }
        }

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] == null)
                continue;
            // Each occupied slot reports its animation index, built from the elements recorded on
            // its internal connections.
            UIInterface.OnItemDroppedIntoPuzzleSlot.Invoke(i, items[i].GetIndexFor(flowData[i].elementsFlowingOnInternalConnections));
        }
        // Example: all inputs met with 5 items used out of 6 at start gives VeryGood; unmet inputs
        // with all 6 used gives Bad.
        if (inputsUnmet == 0)
        {
            if (usedItemNumb < itemsAtStart)
            {
                return Result.VeryGood;
            }
            else
            {
                return Result.Good;
            }
        }
        else if (usedItemNumb < itemsAtStart)
        {
            return Result.VeryBad;
        }
        else
        {
            return Result.Bad;
        }
    }

    /// <summary>
    /// An input counts on any element unless restricted, then only on an exact element match; its
    /// view lights and its unmet flag clears. Ship outputs and mismatches are ignored.
    /// </summary>
    private void HandleInputToShip(Element element, int shipInterfaceSlot)
    {
        ElementInterface interf = this.shipInterfaces[shipInterfaceSlot];

        if (interf.inputOutputType == InputOutputType.Input && (!interf.restrictToElement || interf.element == element))
        {
            puzzleInstance.ShipInterfaces[shipInterfaceSlot].UpdateView(true);
            shipInputsUnmet[shipInterfaceSlot] = false;
        }
    }

    private void SetAllShipInputsAsInactive()
    {
        for (int i = 0; i < shipInterfaces.Length; i++)
        {
            // Output slots show lit because they are sources; all others start dark until the flow
            // reaches them.
            puzzleInstance.ShipInterfaces[i].UpdateView(shipInterfaces[i].inputOutputType == InputOutputType.Output);
        }
    }

    private ActiveItemSide GetNeighborSide(ActiveItemSide side)
    {
        return GetNeighborSide(side.itemIndex, side.direction, side.element);
    }

    /// <summary>
    /// Steps to the adjacent slot in the row-major grid (Top -3, Bottom +3, Left -1, Right +1) and
    /// flips the direction, so the result names the side facing back. Example: slot 4 going Top
    /// gives slot 1, side Bottom. Callers test the border first, since there is no range check
    /// here.
    /// </summary>
    private ActiveItemSide GetNeighborSide(int index, Direction direction, Element element, bool copyElement = true)
    {
        Direction oppositeDirection;
        switch (direction)
        {
            case Direction.Top:
                index -= 3;
                oppositeDirection = Direction.Bottom;
                break;
            case Direction.Left:
                index -= 1;
                oppositeDirection = Direction.Right;
                break;
            case Direction.Bottom:
                index += 3;
                oppositeDirection = Direction.Top;
                break;
            case Direction.Right:
                index += 1;
                oppositeDirection = Direction.Left;
                break;
            default:
                index++;
                oppositeDirection = Direction.Left;
                break;
        }
        return new ActiveItemSide() { direction = oppositeDirection, element = element, itemIndex = index };
    }

    private bool TryGetSideBorderIndex(ActiveItemSide sidePartner, out int outputIndex)
    {
        return TryGetSideBorderIndex(sidePartner.itemIndex, sidePartner.direction, out outputIndex);
    }

    /// <summary>
    /// Maps an edge slot and outward direction to its ship slot. The bottom and left edges count
    /// backwards because ship slots run clockwise, e.g. slot 6 Bottom gives 8 (bottomLeft) and slot
    /// 6 Left gives 9 (leftBottom). Inner sides return false with -1.
    /// </summary>
    private bool TryGetSideBorderIndex(int currentIndex, Direction direction, out int outputIndex)
    {
        if (currentIndex == 0 && direction == Direction.Top)//Top
        {
            outputIndex = 0;
            return true;
        }
        else if (currentIndex == 1 && direction == Direction.Top)//Top
        {
            outputIndex = 1;
            return true;
        }
        else if (currentIndex == 2 && direction == Direction.Top)//Top
        {
            outputIndex = 2;
            return true;
        }
        else if (currentIndex == 6 && direction == Direction.Bottom)//Bottom
        {
            outputIndex = 8;
            return true;
        }
        else if (currentIndex == 7 && direction == Direction.Bottom)//Bottom
        {
            outputIndex = 7;
            return true;
        }
        else if (currentIndex == 8 && direction == Direction.Bottom)//Bottom
        {
            outputIndex = 6;
            return true;
        }
        else if (currentIndex == 0 && direction == Direction.Left)//Left
        {
            outputIndex = 11;
            return true;
        }
        else if (currentIndex == 3 && direction == Direction.Left)//Left
        {
            outputIndex = 10;
            return true;
        }
        else if (currentIndex == 6 && direction == Direction.Left)//Left
        {
            outputIndex = 9;
            return true;
        }
        else if (currentIndex == 2 && direction == Direction.Right)//Right
        {
            outputIndex = 3;
            return true;
        }
        else if (currentIndex == 5 && direction == Direction.Right)//Right
        {
            outputIndex = 4;
            return true;
        }
        else if (currentIndex == 8 && direction == Direction.Right)//Right
        {
            outputIndex = 5;
            return true;
        }
        outputIndex = -1;
        return false;
    }

    /// <summary>
    /// Lets an element enter an item through one side and returns the sides it leaves by, each with
    /// the element it carries.
    /// </summary>
    private List<ActiveItemSide> GetAllNewActiveOutputsFromInput(ActiveItemSide itemSide)
    {
        List<ActiveItemSide> activatedOutputs = new List<ActiveItemSide>();

        // Empty slot: the flow stops at this side.
        if (!items[itemSide.itemIndex])
            return activatedOutputs;

        ElementInterface inputInterface = items[itemSide.itemIndex].ItemInterfaces.GetInterfaceOfDirection(itemSide.direction);
        // The side must accept input, still be unassigned and, if restricted, match the arriving
        // element; otherwise nothing propagates.
        if (inputInterface.inputOutputType != InputOutputType.Input &&
            inputInterface.inputOutputType != InputOutputType.InputOutput || (
            inputInterface.restrictToElement && inputInterface.element != itemSide.element) ||
            flowData[itemSide.itemIndex].assignedElementsToDirection[(int)itemSide.direction] != Element.None)
        {
            return activatedOutputs;
        }

        // FlowingData is a class, so writes through this local update the shared flowData entry.
        FlowingData flowDataTemp = flowData[itemSide.itemIndex];

        // Marking the entry side first means a later arrival at the same side is refused by the
        // check above.
        flowDataTemp.assignedElementsToDirection[(int)itemSide.direction] = itemSide.element;

        for (int j = 0; j < items[itemSide.itemIndex].InternalConnections.Length; j++)
        {
            ItemAsset.InternalConnection internalConnection = items[itemSide.itemIndex].InternalConnections[j];
            List<ActiveItemSide> outputs = new List<ActiveItemSide>();
            bool hasInputForSide = false;

            bool isConnectionOpen = true;

            // A connection carries flow only if it includes the entry side and none of its other
            // pure Input sides is still empty; InputOutput sides become outputs only while
            // unassigned.
            foreach (Direction interfaceDirection in internalConnection.connectedInterfaces)
            {
                if (interfaceDirection == itemSide.direction)
                {
                    hasInputForSide = true;
                    continue;
                }

                ElementInterface internalItemInterface = items[itemSide.itemIndex].ItemInterfaces.GetInterfaceOfDirection(interfaceDirection);

                if (internalItemInterface.inputOutputType == InputOutputType.Input &&
                    flowDataTemp.assignedElementsToDirection[(int)interfaceDirection] == Element.None)
                {
                    isConnectionOpen = false;
                    break;
                }
                else if (internalItemInterface.inputOutputType == InputOutputType.Output)
                {
                    // An Output side restricted to an element converts the flow to that element;
                    // otherwise it passes the entering element on.
                    Element elementToPutOut = itemSide.element;
                    if (internalItemInterface.restrictToElement)
                        elementToPutOut = internalItemInterface.element;
                    outputs.Add(new ActiveItemSide() { direction = interfaceDirection, element = elementToPutOut, itemIndex = itemSide.itemIndex });
                    continue;
                }
                else if (internalItemInterface.inputOutputType == InputOutputType.InputOutput &&
                        flowDataTemp.assignedElementsToDirection[(int)interfaceDirection] == Element.None)
                {
                    outputs.Add(new ActiveItemSide() { direction = interfaceDirection, element = itemSide.element, itemIndex = itemSide.itemIndex });
                    continue;
                }
            }
            //Fill when found new output
            if (isConnectionOpen)
            {
                // Outputs are assigned at once, so other connections and later waves treat those
                // sides as taken; the connection's element is recorded only when it has at least
                // one output.
                if (hasInputForSide)
                {
                    foreach (ActiveItemSide output in outputs)
                    {
                        activatedOutputs.Add(output);
                        flowDataTemp.assignedElementsToDirection[(int)output.direction] = output.element;
                        flowDataTemp.elementsFlowingOnInternalConnections[j] = itemSide.element;
                    }
                }
            }
        }
        return activatedOutputs;
    }

    /// <summary>
    /// Collects the first wave. Each ship Output slot enters the facing side of an occupied edge
    /// slot, carrying the slot's element field.
    /// </summary>
    private void FillAlwaysOnPartnerInterfaceList(List<ActiveItemSide> listToFill)
    {
        AddIf(listToFill, topLeft, Direction.Top, 0);
        AddIf(listToFill, topCenter, Direction.Top, 1);
        AddIf(listToFill, topRight, Direction.Top, 2);
        AddIf(listToFill, rightTop, Direction.Right, 2);
        AddIf(listToFill, rightCenter, Direction.Right, 5);
        AddIf(listToFill, rightBottom, Direction.Right, 8);
        AddIf(listToFill, bottomLeft, Direction.Bottom, 6);
        AddIf(listToFill, bottomCenter, Direction.Bottom, 7);
        AddIf(listToFill, bottomRight, Direction.Bottom, 8);
        AddIf(listToFill, leftTop, Direction.Left, 0);
        AddIf(listToFill, leftCenter, Direction.Left, 3);
        AddIf(listToFill, leftBottom, Direction.Left, 6);

        // Items with no Input or InputOutput side act as sources: their Output sides with an
        // element set emit it, straight to the ship on the border or to an occupied neighbor.
        for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
        {
            ItemAsset item = items[itemIndex];
            if (item == null)
                continue;

            bool itemHasOutputActivatedWhenFull = true;
            List<ActiveItemSide> partnerList = new List<ActiveItemSide>();
            //Foreach side
            for (int interfaceItemDirectionInt = 0; interfaceItemDirectionInt < 4; interfaceItemDirectionInt++)
            {
                Direction interfaceItemDirection = (Direction)interfaceItemDirectionInt;
                ElementInterface inputInterfaceOfCurrentSide = item.ItemInterfaces.GetInterfaceOfDirection(interfaceItemDirection);

                if (inputInterfaceOfCurrentSide.inputOutputType == InputOutputType.Output &&
                    inputInterfaceOfCurrentSide.element != Element.None)
                {
                    if (TryGetSideBorderIndex(itemIndex, interfaceItemDirection, out int index))
                    {
                        HandleInputToShip(inputInterfaceOfCurrentSide.element, index);
                        continue;
                    }

                    ActiveItemSide outputItemSide = GetNeighborSide(itemIndex, interfaceItemDirection, inputInterfaceOfCurrentSide.element);
                    if (items[outputItemSide.itemIndex] != null)
                    {
                        partnerList.Add(outputItemSide);
                    }
                    continue;
                }
                if (inputInterfaceOfCurrentSide.inputOutputType == InputOutputType.Input || inputInterfaceOfCurrentSide.inputOutputType == InputOutputType.InputOutput)
                {
                    itemHasOutputActivatedWhenFull = false;
                    break;
                }
            }

            // Neighbor entries are kept only if no input side was found; a border output seen
            // before such a side was already reported to the ship.
            if (itemHasOutputActivatedWhenFull)
            {
                //Save new Started list
                listToFill.AddRange(partnerList);
            }
        }
    }

    private void AddIf(List<ActiveItemSide> list, ElementInterface elementInterface, Direction interfaceOfItem, int itemIndex)
    {
        // Relies on items already being set by CalculateFlow; the ship's element field is passed
        // on even when it is not restricted.
        if (elementInterface.inputOutputType == InputOutputType.Output && items[itemIndex])
        {
            list.Add(new ActiveItemSide() { direction = interfaceOfItem, itemIndex = itemIndex, element = elementInterface.element });
        }
    }

    /// <summary>
    /// Flow state of one grid slot: the element per side, indexed by the Direction value, and the
    /// element per internal connection, in InternalConnections order.
    /// </summary>
    public class FlowingData
    {
        public Element[] assignedElementsToDirection;
        public Element[] elementsFlowingOnInternalConnections;
        public bool alreadyActivatedOutputs;
    }

    /// <summary>
    /// One side of a grid slot and the element on it; depending on use it is a side being left or a
    /// side being entered.
    /// </summary>
    public struct ActiveItemSide
    {
        public int itemIndex;
        public Direction direction;
        public Element element;
    }
}
