/*
 * Slot of type NEW whose empty press handler never starts a drag.
 */
using UnityEngine.EventSystems;

public class NewItemSlot : ItemSlot
{
	public override UIInterface.SlotType SlotType => UIInterface.SlotType.NEW;

	public override void OnPointerDown(PointerEventData eventData)
	{
	}
}
