/*
 * Moves two faction markers to a height given by the reputation fraction, easing over
 * _interpolationDuration, and briefly lights the highlight of the side the value moved toward.
 */
using VALRETRA.Utility;
using UnityEngine;

public class ReputationDisplay : MonoBehaviour
{
	[SerializeField] private RectTransform _faction0Display;
	[SerializeField] private RectTransform _faction1Display;
	[SerializeField] private float _interpolationDuration = 0.5f;
	[SerializeField] private GameObject _faction0Highlight;
	[SerializeField] private GameObject _faction1Highlight;

	private RectTransform _viewport;
	private float _prevValue;

	private void Init()
	{
		_viewport = GetComponent<RectTransform>();
		// Both markers start at half the viewport height, matching the starting _prevValue of 0.5.
		_faction0Display.localPosition = new Vector3(_faction0Display.localPosition.x, _viewport.rect.height * 0.5f);
		_faction1Display.localPosition = new Vector3(_faction1Display.localPosition.x, _viewport.rect.height * 0.5f);
		_prevValue = 0.5f;
		DisableHighlights();
	}

	private void SubscribeToEvents()
	{
		UIInterface.OnReputationChanged += UpdateReputation;
	}

	private void Awake()
	{
		SubscribeToEvents();
		Init();
	}

	private void UpdateReputation(float value)
	{
		// Value is a fraction of viewport height; for example, height 400 and value 0.75 give y =
		// 300.
		var pos = _viewport.rect.height * value;

		// A rise lights faction 1; a fall or no change lights faction 0.
		if (_prevValue < value)
		{
			_faction1Highlight.SetActive(true);
		}
		else
		{
			_faction0Highlight.SetActive(true);
		}
		
		_prevValue = value;

		// Running moves are stopped before new ones start from the current positions.
		_faction0Display.StopAllInterpolations();
		_faction1Display.StopAllInterpolations();
		
		_faction0Display.Interpolate(new Vector3(_faction0Display.localPosition.x, pos), _interpolationDuration, Space.Self, DisableHighlights, Easing.OutCubic);
		_faction1Display.Interpolate(new Vector3(_faction1Display.localPosition.x, pos), _interpolationDuration, Space.Self, DisableHighlights, Easing.OutCubic);
	}

	private void DisableHighlights()
	{
		_faction0Highlight.SetActive(false);
		_faction1Highlight.SetActive(false);
	}
}
