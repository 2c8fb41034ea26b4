/*
 * Main-menu buttons: start the game, swap between the menu and credits panels, or quit.
 */
using System.Collections;
using VALRETRA.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
	[SerializeField] private GameObject _mainMenu;
	[SerializeField] private GameObject _credits;
	[SerializeField] private RectTransform _screenTransitionObject;
	[SerializeField] private Vector2 _screenTransitionTargetPosition;
	[SerializeField] private float _transitionDuration = 0.5f;

	private void Init()
	{
		_credits.SetActive(false);
	}

	private void Start()
	{
		Init();
	}

	public void StartGame()
	{
		StartCoroutine(LoadGameScene());
	}

	public void ToggleCredits(bool active)
	{
		_credits.SetActive(active);
		_mainMenu.SetActive(!active);
	}

	public void Quit()
	{
		Application.Quit();
	}

	private IEnumerator LoadGameScene()
	{
		var load = SceneManager.LoadSceneAsync("GameScene");
		// The scene loads in the background but waits to activate until the coroutine has yielded
		// what Interpolate returns, so the switch follows the screen transition; the name must
		// match a scene in the build settings.
		load.allowSceneActivation = false;
		yield return _screenTransitionObject.Interpolate(_screenTransitionTargetPosition, _transitionDuration, Space.Self);
		load.allowSceneActivation = true;
	}
}
