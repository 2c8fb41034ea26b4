/*
 * On Start it shows its Image, slides the object to _targetPosition in local space over _duration,
 * then deactivates it in Interpolate's callback.
 */
using VALRETRA.Utility;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SceneTransition : MonoBehaviour
{
	[SerializeField] private Vector2 _targetPosition;
	[SerializeField] private float _duration = 0.5f;

	private void Init()
	{
		GetComponent<Image>().enabled = true;
		transform.Interpolate(_targetPosition, _duration, Space.Self, () =>
		{
			gameObject.SetActive(false);
		});
	}

	private void Start()
	{
		Init();
	}
}
