using UnityEngine;

/// <summary>
/// Shows one ship interface of the puzzle's border: its element, lit or idle.
/// </summary>
public class ShipInterfaceDisplay : MonoBehaviour
{
	[SerializeField] private AnimatedUIImage _display;

	private Puzzle.ElementInterface _interface;

	public void SetInterface(Puzzle.ElementInterface elementInterface)
	{
		_interface = elementInterface;
	}

	/// <summary>
	/// An interface without an element shows the missing-display sprite.
	/// </summary>
	public void UpdateView(bool active)
	{
		_display.AnimatedSprite = _interface.element.GetSprite(active);
	}
}
