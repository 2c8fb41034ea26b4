/// <summary>
/// Static hub of delegate fields through which gameplay code and UI components notify each other.
/// The UI components here add handlers in Awake and raise events with ?.Invoke, so a field with no
/// subscribers is skipped. ItemSlotInfo identifies a slot by type and index rather than by
/// reference. ClearAllEvents sets every field back to null.
/// </summary>
public static class UIInterface
{
	[System.Serializable]
	public struct ItemSlotInfo
	{
		public SlotType Type;
		public int Index;
		
		public ItemSlotInfo(ItemSlot slot)
		{
			Type = slot.SlotType;
			Index = slot.Index;
		}
	}

	/// <summary>
	/// ItemSlot matches updates on this value together with the index, so inventory and puzzle
	/// slots may share index numbers.
	/// </summary>
	public enum SlotType
	{
		INVENTORY,
		PUZZLE,
		NEW
	}

	public delegate void DragAndDropPerformedDelegate(ItemSlotInfo sourceSlot, ItemSlotInfo targetSlot);

	public delegate void ItemDiscartedDelegate(ItemSlotInfo slot);

	public delegate void DialogOptionSelectedDelegate(int optionIndex);

	public delegate void InventorySlotUpdatedDelegate(ItemSlotInfo slot, ItemAsset item);

	public delegate void AddItemToFullInventoryDelegate();

	public delegate void ItemDroppedIntoPuzzleSlotStateDelegate(int slotIndex, int itemState);

	public delegate void DialogMessagePostedDelegate(string message, bool fromCustomer);

	public delegate void DialogAnswerOptionsDelegate(string option1, string option2);

	public delegate void ReputationChangedDelegate(float value);

	public delegate void CreditsChangedDelegate(int delta, int newTotal);

	public delegate void NewCustomerArrived();

	public delegate void PuzzleStateChanged(bool started);


	/// <summary>
	/// These are plain public fields rather than events, so any code can invoke them or replace all
	/// handlers by assignment.
	/// </summary>
	public static DragAndDropPerformedDelegate OnDragAndDropPerformed;
	public static ItemDiscartedDelegate OnItemDiscarted;
	public static DialogOptionSelectedDelegate OnDialogOptionSelected;
	public static InventorySlotUpdatedDelegate OnItemSlotUpdated;
	public static AddItemToFullInventoryDelegate OnItemAddToFullInventory;
	public static ItemDroppedIntoPuzzleSlotStateDelegate OnItemDroppedIntoPuzzleSlot;
	public static DialogMessagePostedDelegate OnDialogMessagePosted;
	public static DialogAnswerOptionsDelegate OnDialogOptions;
	public static ReputationChangedDelegate OnReputationChanged;
	public static CreditsChangedDelegate OnCreditsChanged;
	public static NewCustomerArrived OnNewCustomerArrived;
	public static PuzzleStateChanged OnPuzzleStateChanged;
	/// <summary>
	/// The components shown add handlers and never remove them, so handlers from destroyed objects
	/// remain in these static fields until this runs.
	/// </summary>
	public static void ClearAllEvents()
	{
		OnDragAndDropPerformed = null;
		OnItemDiscarted = null;
		OnDialogOptionSelected = null;
		OnItemSlotUpdated = null;
		OnItemAddToFullInventory = null;
		OnItemDroppedIntoPuzzleSlot = null;
		OnDialogMessagePosted = null;
		OnDialogOptions = null;
		OnReputationChanged = null;
		OnCreditsChanged = null;
		OnNewCustomerArrived = null;
		OnPuzzleStateChanged = null;
	}
}
