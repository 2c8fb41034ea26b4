/*
 * Base for UI item slots: it shows the item sprite for its slot and starts a drag from a press
 * when it holds an item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ItemSlot : MonoBehaviour, IPointerDownHandler
{
	[SerializeField] private int _index;
	[SerializeField] protected AnimatedUIImage ItemDisplay;
	
	public abstract UIInterface.SlotType SlotType { get; }
	
	protected ItemAsset Item;

	public int Index => _index;

	private void Init()
	{
		ItemDisplay.gameObject.SetActive(false);
	}

	protected virtual void SubscribeToEvents()
	{
		UIInterface.OnItemSlotUpdated += OnSlotUpdated;
	}

	protected virtual void Awake()
	{
		SubscribeToEvents();
		Init();
	}

	public virtual void OnPointerDown(PointerEventData eventData)
	{
		if (Item == null)
		{
			return;
		}

		DragAndDropManager.DragItem(Item, this);
	}

	protected virtual void OnSlotUpdated(UIInterface.ItemSlotInfo slot, ItemAsset item)
	{
		// Every slot hears every update, so it acts only when both type and index match its own.
		if (slot.Type != SlotType || slot.Index != _index)
		{
			return;
		}

		Item = item;

		// A null item empties the slot and hides its display.
		if (Item == null)
		{
			ItemDisplay.gameObject.SetActive(false);
			return;
		}

		ItemDisplay.gameObject.SetActive(true);
		ItemDisplay.AnimatedSprite = Item.DefaultSprite;
	}
}
