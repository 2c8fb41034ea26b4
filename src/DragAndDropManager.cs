/*
 * Runs one drag at a time: a slot calls DragItem, which stores the item and source slot in static
 * fields, shows the item's sprite and starts a coroutine that keeps the sprite under the mouse
 * each frame. On left-button release it UI-raycasts at the cursor and reports the first hit
 * carrying an ItemSlot through OnDragAndDropPerformed. The drag ends whether or not a slot was
 * hit.
 */
using System.Collections;
using System.Collections.Generic;
using VALRETRA.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragAndDropManager : Singleton<DragAndDropManager>
{
	[SerializeField] private EventSystem _eventSystem;
	[SerializeField] private AnimatedUIImage _dragAndDropItemDisplay;

	private static ItemAsset _draggedItem;
	private static ItemSlot _startSlot;

	private RectTransform _displayTransform;
	private static bool _dragActive;

	public static ItemAsset DraggedItem => _draggedItem;

	private void Init()
	{
		_displayTransform = _dragAndDropItemDisplay.rectTransform;
		_dragAndDropItemDisplay.gameObject.SetActive(false);
	}

	protected override void Awake()
	{
		base.Awake();
		Init();
	}

	public static void DragItem(ItemAsset item, ItemSlot startSlot)
	{
		// A second drag request while one is running is ignored.
		if (_dragActive)
		{
			return;
		}

		_draggedItem = item;
		_startSlot = startSlot;
		Instance.StartDrag();
	}

	private void StartDrag()
	{
		_dragAndDropItemDisplay.gameObject.SetActive(true);
		_dragAndDropItemDisplay.AnimatedSprite = _draggedItem.DefaultSprite;
		_dragActive = true;
		StartCoroutine(PerformDrag());
	}

	private void StopDrag()
	{
		_dragActive = false;
		_dragAndDropItemDisplay.gameObject.SetActive(false);
	}

	private IEnumerator PerformDrag()
	{
		while (_dragActive)
		{
			_displayTransform.position = Input.mousePosition;

			if (Input.GetMouseButtonUp(0))
			{
				var eventData = new PointerEventData(EventSystem.current) {position = Input.mousePosition};
				var hits = new List<RaycastResult>();
				_eventSystem.RaycastAll(eventData, hits);
				ItemSlot hit = null;

				// Stops at the first result with an ItemSlot, in the order RaycastAll returned
				// them; the target may be the start slot itself.
				for (var i = 0; i < hits.Count; i++)
				{
					hit = hits[i].gameObject.GetComponent<ItemSlot>();

					if (hit != null)
					{
						break;
					}
				}

				if (hit != null)
				{
					UIInterface.OnDragAndDropPerformed?.Invoke(new UIInterface.ItemSlotInfo(_startSlot), new UIInterface.ItemSlotInfo(hit));
				}

				StopDrag();
				break;
			}

			yield return null;
		}
	}
}
