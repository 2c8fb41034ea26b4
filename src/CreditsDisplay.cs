/*
 * Shows the credit total and a signed change amount. On each OnCreditsChanged it counts the total
 * from its currently shown value toward the new total, while the change amount counts down to zero
 * over _animationDuration seconds. A new event stops the running coroutine and starts another from
 * whatever values were last shown, so rapid changes chain without jumping.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class CreditsDisplay : MonoBehaviour
{
	[SerializeField] private TMP_Text _creditsDisplay;
	[SerializeField] private TMP_Text _creditsChangeAmountDisplay;
	[SerializeField] private Color _creditsAddColor;
	[SerializeField] private Color _creditsRemoveColor;
	[SerializeField] private float _animationDuration = 1;

	private int _targetCredits;
	private int _addCreditsAmount;
	private int _creditsAnimationStartAmount;
	private int _currentDisplayedCredits;
	private int _currentDisplayedAddCredits;
	private Coroutine _creditsAnimation;

	private void Init()
	{
		_creditsDisplay.text = "0";
		_creditsChangeAmountDisplay.text = "";
	}

	private void SubscribeToEvents()
	{
		UIInterface.OnCreditsChanged += UpdateCredits;
	}

	private void Awake()
	{
		SubscribeToEvents();
		Init();
	}

	private void UpdateCredits(int amount, int newTotal)
	{
		_creditsChangeAmountDisplay.text = amount > 0 ? "+" + amount : amount.ToString();
		// Any change still shown from an interrupted animation is added on; for example, +30 left
		// on screen plus a new +20 shows +50 counting down.
		_addCreditsAmount = _currentDisplayedAddCredits + amount;
		_currentDisplayedAddCredits = _addCreditsAmount;
		_targetCredits = newTotal;
		_creditsAnimationStartAmount = _currentDisplayedCredits;
		
		_creditsChangeAmountDisplay.color = _addCreditsAmount > 0 ? _creditsAddColor : _creditsRemoveColor;
		
		if (_creditsAnimation != null)
		{
			StopCoroutine(_creditsAnimation);
		}
		_creditsAnimation = StartCoroutine(AnimateCredits());
	}

	private IEnumerator AnimateCredits()
	{
		var progress = 0f;

		// Progress can stop just short of 1, so the lines after the loop set the exact final total
		// and clear the change text.
		while (progress <= 1)
		{
			_currentDisplayedCredits = Mathf.FloorToInt(Mathf.Lerp(_creditsAnimationStartAmount, _targetCredits, progress));
			_currentDisplayedAddCredits = Mathf.FloorToInt(Mathf.Lerp(_addCreditsAmount, 0, progress));
			_creditsDisplay.text = _currentDisplayedCredits.ToString();
			_creditsChangeAmountDisplay.text = _currentDisplayedAddCredits.ToString();

			yield return null;
			
			progress += Time.deltaTime / _animationDuration;
		}

		_creditsDisplay.text = _targetCredits.ToString();
		_creditsChangeAmountDisplay.text = "";
	}
}
