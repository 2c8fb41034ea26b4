/*
 * Fades a tint image in when an item is added to a full inventory and out again once a slot
 * reports a discard.
 */
using VALRETRA.Utility.Fading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemDiscardModeManager : MonoBehaviour
{
	[SerializeField] private Image _discardModeTintMask;
	[SerializeField] private float _fadeDuration = 0.1f;

	private void Init()
	{
		// Starts inactive; after that, only the two Fade calls below change it.
		_discardModeTintMask.gameObject.SetActive(false);
	}

	private void SubscribeToEvents()
	{
		UIInterface.OnItemAddToFullInventory += EnableDiscardMode;
		UIInterface.OnItemDiscarted += DisableDiscardMode;
	}

	private void Awake()
	{
		SubscribeToEvents();
		Init();
	}

	private void EnableDiscardMode()
	{
		_discardModeTintMask.Fade(true, _fadeDuration);
	}

	private void DisableDiscardMode(UIInterface.ItemSlotInfo slot)
	{
		_discardModeTintMask.Fade(false, _fadeDuration);
	}
}
