/*
 * Puzzle slot that swaps its item's sprite to the animation matching a reported state for its
 * index.
 */
using UnityEngine;

public class PuzzleItemSlot : ItemSlot
{
	public override UIInterface.SlotType SlotType => UIInterface.SlotType.PUZZLE;

	private void Init()
	{
	}

	protected override void SubscribeToEvents()
	{
		base.SubscribeToEvents();
		UIInterface.OnItemDroppedIntoPuzzleSlot += UpdateState;
	}

	protected override void Awake()
	{
		base.Awake();
		Init();
	}

	private void UpdateState(int slotIndex, int state)
	{
		if (slotIndex != Index)
		{
			return;
		}

		if (Item == null)
		{
			return;
		}

		// A state past the array's end logs a warning and falls back to entry 0, for example three
		// animations and state 5.
		if (Item.Animations.Length > state)
		{
			ItemDisplay.AnimatedSprite = Item.Animations[state];
			return;
		}

		Debug.LogWarning("Missing AnimatedSprite state " + state + " for " + Item.name);
		ItemDisplay.AnimatedSprite = Item.Animations[0];
	}
}
