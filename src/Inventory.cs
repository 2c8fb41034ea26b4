using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the items of the inventory, of the puzzle grid and of the NEW slot. Drag and drop swaps
/// two slots' items, every change of the grid rates the puzzle again, and a new item goes into a
/// free inventory slot or, when none is free, into the one the player discards.
/// </summary>
public class Inventory : MonoBehaviour
{
    [SerializeField] private int inventorySize;
    [SerializeField] private GameLoop gameLoop;

    private ItemAsset[] inventoryItems;
    private ItemAsset[] puzzleItems = new ItemAsset[3 * 3];
    private ItemAsset[] newItems = new ItemAsset[1];

    private Puzzle puzzle;
    private int discardedIndex;

    private void Awake()
    {
        inventoryItems = new ItemAsset[inventorySize];
        UIInterface.OnDragAndDropPerformed += OnDragAndDropPerformed;
        UIInterface.OnItemDiscarted += OnItemDiscarted;
    }

    /// <summary>
    /// Puts the puzzle's start items into the grid.
    /// </summary>
    public void OnStartPuzzle(Puzzle puzzle)
    {
        this.puzzle = puzzle;
        ItemAsset[] startItems = puzzle.GetStartItems();
        for (int i = 0; i < puzzleItems.Length; i++)
        {
            SetItem(UIInterface.SlotType.PUZZLE, i, startItems[i]);
        }
        UpdatePuzzleResult();
    }

    /// <summary>
    /// Shows the item in the NEW slot, then moves it into the first empty inventory slot; with
    /// none empty, waits for the player to pick the slot whose item it replaces.
    /// </summary>
    public IEnumerator AddNewItem(ItemAsset item)
    {
        SetItem(UIInterface.SlotType.NEW, 0, item);

        int index = System.Array.IndexOf(inventoryItems, null);
        if (index < 0)
        {
            discardedIndex = -1;
            UIInterface.OnItemAddToFullInventory?.Invoke();
            yield return new WaitUntil(() => discardedIndex >= 0);
            index = discardedIndex;
        }

        SetItem(UIInterface.SlotType.INVENTORY, index, item);
        SetItem(UIInterface.SlotType.NEW, 0, null);
    }

    private void OnItemDiscarted(UIInterface.ItemSlotInfo slot)
    {
        discardedIndex = slot.Index;
    }

    /// <summary>
    /// An empty target takes the item; the NEW slot takes no drop.
    /// </summary>
    private void OnDragAndDropPerformed(UIInterface.ItemSlotInfo sourceSlot, UIInterface.ItemSlotInfo targetSlot)
    {
        if (targetSlot.Type == UIInterface.SlotType.NEW)
            return;

        ItemAsset sourceItem = ItemsOf(sourceSlot.Type)[sourceSlot.Index];
        SetItem(sourceSlot.Type, sourceSlot.Index, ItemsOf(targetSlot.Type)[targetSlot.Index]);
        SetItem(targetSlot.Type, targetSlot.Index, sourceItem);

        if (sourceSlot.Type == UIInterface.SlotType.PUZZLE || targetSlot.Type == UIInterface.SlotType.PUZZLE)
        {
            UpdatePuzzleResult();
        }
    }

    private void UpdatePuzzleResult()
    {
        gameLoop.SetPuzzleResult(puzzle.CalculateFlow(puzzleItems));
    }

    private ItemAsset[] ItemsOf(UIInterface.SlotType type)
    {
        switch (type)
        {
            case UIInterface.SlotType.INVENTORY:
                return inventoryItems;
            case UIInterface.SlotType.PUZZLE:
                return puzzleItems;
            default:
                return newItems;
        }
    }

    /// <summary>
    /// Slots show items only through OnItemSlotUpdated.
    /// </summary>
    private void SetItem(UIInterface.SlotType type, int index, ItemAsset item)
    {
        ItemsOf(type)[index] = item;
        UIInterface.OnItemSlotUpdated?.Invoke(new UIInterface.ItemSlotInfo { Type = type, Index = index }, item);
    }
}
