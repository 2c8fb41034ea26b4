/*
 * Builds the chat log: each posted message instantiates a customer or player prefab under the
 * container, and a new customer destroys every message. After a post, LateUpdate forces the layout
 * to rebuild on two frames and on the second removes messages whose rect no longer overlaps the
 * viewport. The two answer buttons stay hidden until OnDialogOptions supplies their texts;
 * clicking one reports its index through OnDialogOptionSelected and hides both.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogDisplayManager : MonoBehaviour
{
	[SerializeField] private GameObject _playerMessagePrefab;
	[SerializeField] private GameObject _customerMessagePrefab;
	[SerializeField] private RectTransform _messageContainer;
	[SerializeField] private RectTransform _viewPort;
	[SerializeField] private Button _option0Button;
	[SerializeField] private Button _option1Button;

	private readonly List<RectTransform> _messages = new List<RectTransform>();
	private TMP_Text _dialogOption0Text;
	private TMP_Text _dialogOption1Text;
	/// <summary>
	/// Frames of layout rebuilding still pending; each post sets it to 2 and LateUpdate counts it
	/// down.
	/// </summary>
	private int _update;

	private void Init()
	{
		_dialogOption0Text = _option0Button.GetComponentInChildren<TMP_Text>();
		_dialogOption1Text = _option1Button.GetComponentInChildren<TMP_Text>();
		_option0Button.gameObject.SetActive(false);
		_option1Button.gameObject.SetActive(false);
	}

	private void SubscribeToEvents()
	{
		UIInterface.OnDialogMessagePosted += OnMessagePosted;
		UIInterface.OnNewCustomerArrived += ClearDialog;
		UIInterface.OnDialogOptions += DialogOptionsAppeared;
		_option0Button.onClick.AddListener(() => OnDialogOptionSelected(0));
		_option1Button.onClick.AddListener(() => OnDialogOptionSelected(1));
	}

	private void Awake()
	{
		SubscribeToEvents();
	}

	private void Start()
	{
		Init();
	}

	private void LateUpdate()
	{
		if (_update <= 0)
		{
			return;
		}

		LayoutRebuilder.MarkLayoutForRebuild(_messageContainer);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_messageContainer);

		// Offscreen culling waits for the second pass so it sees positions after the new message
		// has been laid out.
		if (_update == 1)
		{
			DespawnOffscreenMessages();
		}

		_update--;
	}

	private void OnMessagePosted(string message, bool fromCustomer)
	{
		var instance = Instantiate(fromCustomer ? _customerMessagePrefab : _playerMessagePrefab, _messageContainer);
		instance.GetComponentInChildren<TMP_Text>().text = message;
		_messages.Add(instance.GetComponent<RectTransform>());
		_update = 2;
	}

	private void DespawnOffscreenMessages()
	{
		// Walks backwards so RemoveAt does not shift indices still to be checked.
		for (var i = _messages.Count - 1; i >= 0; i--)
		{
			if (RectOverlaps(_messages[i], _viewPort))
			{
				continue;
			}

			Destroy(_messages[i].gameObject);
			_messages.RemoveAt(i);
		}
	}

	private void ClearDialog()
	{
		for (var i = 0; i < _messages.Count; i++)
		{
			Destroy(_messages[i].gameObject);
		}

		_messages.Clear();
	}

	private void DialogOptionsAppeared(string option1, string option2)
	{
		_dialogOption0Text.text = option1;
		_dialogOption1Text.text = option2;
		_option0Button.gameObject.SetActive(true);
		_option1Button.gameObject.SetActive(true);
	}

	private void OnDialogOptionSelected(int index)
	{
		UIInterface.OnDialogOptionSelected?.Invoke(index);
		_option0Button.gameObject.SetActive(false);
		_option1Button.gameObject.SetActive(false);
	}

	private bool RectOverlaps(RectTransform rectTrans1, RectTransform rectTrans2)
	{
		// Each rect takes its localPosition as the corner and its rect size, so both are compared
		// as if in the same local space.
		var rect1 = new Rect(rectTrans1.localPosition.x, rectTrans1.localPosition.y, rectTrans1.rect.width, rectTrans1.rect.height);
		var rect2 = new Rect(rectTrans2.localPosition.x, rectTrans2.localPosition.y, rectTrans2.rect.width, rectTrans2.rect.height);

		return rect1.Overlaps(rect2);
	}
}
