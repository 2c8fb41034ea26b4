/*
 * Inventory slot that, while the inventory is full, turns a press into a discard request instead
 * of a drag.
 */
using UnityEngine.EventSystems;

public class InventoryItemSlot : ItemSlot
{
	public override UIInterface.SlotType SlotType => UIInterface.SlotType.INVENTORY;

	private bool _discardMode;

	protected override void SubscribeToEvents()
	{
		base.SubscribeToEvents();
		UIInterface.OnItemAddToFullInventory += EnterDiscardMode;
		UIInterface.OnItemDiscarted += ExitDiscardMode;
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		if (!_discardMode)
		{
			base.OnPointerDown(eventData);
			return;
		}

		// Every inventory slot also listens to this event, so one discard returns all of them to
		// normal drag behaviour.
		UIInterface.OnItemDiscarted?.Invoke(new UIInterface.ItemSlotInfo(this));
	}

	private void EnterDiscardMode()
	{
		_discardMode = true;
	}

	private void ExitDiscardMode(UIInterface.ItemSlotInfo slot)
	{
		_discardMode = false;
	}
}
