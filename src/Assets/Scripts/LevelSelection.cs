/*
 * Shows the selected level's name on a button and fades a black overlay out on unscaled time.
 * OnLevelChanged resets the fade to fully black and refreshes the name. The level list is switched
 * on in Start and off on the first Update. ShowLevelList reopens it, links its buttons for
 * wrap-around up and down navigation, and selects the first button.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelection : MonoBehaviour
{
	public Text levelButtonText;
	public Image blackFade;
	public Button selectOnClose;
	private bool _listUpdated;

	public static LevelSelection instance { get; private set; }
	public GameObject levelList;

	private float fadeValue = 1f;

	private void Awake()
	{
		instance = this;
		fadeValue = 1f;
	}

	private void Start()
	{
		fadeValue = 1f;
		levelButtonText.text = "LEVEL: " + LevelManager.instance.levels [LevelManager.instance.selectedLevel].friendlyName;

		levelList.SetActive (true);
	}

	private void Update()
	{
		fadeValue = Mathf.Lerp (fadeValue, 0f, Time.unscaledDeltaTime * 2f);
		blackFade.color = new Color (0f, 0f, 0f, fadeValue);

		// Runs once, on the first frame after Start has activated the list.
		if (!_listUpdated)
		{
			levelList.SetActive(false);
			_listUpdated = true;
		}
	}

	public void ShowLevelList()
	{
		levelList.SetActive (true);

		Button [] buttons = levelList.GetComponentsInChildren<Button> ();

		for (int i = 0; i < buttons.Length; i++)
		{
			Navigation n = buttons[i].navigation;
			// Down leads to the next button and up to the previous one, wrapping at both ends.
			// With 3 buttons, button 2 moves down to 0 and button 0 moves up to 2.
			int up = ((i + 1) % buttons.Length);
			int down = (i - 1 < 0 ? buttons.Length - 1 : i - 1);
			n.mode = Navigation.Mode.Explicit;
			n.selectOnDown = buttons[up];
			n.selectOnUp = buttons[down];
			buttons[i].navigation = n;
		}

		// Requires at least one Button under levelList.
		buttons [0].Select ();
	}

	public void HideLevelList()
	{
		levelList.SetActive (false);
		if (selectOnClose)
			selectOnClose.Select ();
	}

	public void OnLevelChanged()
	{
		fadeValue = 1f;
		levelButtonText.text = "LEVEL: " + LevelManager.instance.levels [LevelManager.instance.selectedLevel].friendlyName;
	}
}
