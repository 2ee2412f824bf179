/*
 * Each frame finds which of contentRoot's buttons, collected at Start, is selected in the current
 * EventSystem. It then sets contentRoot's local y to the negative of that button's local y,
 * cancelling the button's vertical offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollToFollowSelection : MonoBehaviour 
{
	public GameObject contentRoot;
	private Button[] buttons;

	private void Start()
	{
		buttons = contentRoot.GetComponentsInChildren<Button> ();
	}

	private void Update()
	{
		GameObject selected = UnityEngine.EventSystems.EventSystem.current ? UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject : null;
		for (int i = 0; i < buttons.Length; i++)
		{
			// Destroyed buttons fail Unity's null check; when nothing is selected, the content
			// stays where it is.
			if (buttons[i] && buttons[i].gameObject == selected)
			{
				Vector3 position = contentRoot.transform.localPosition;
				position.y = -buttons[i].transform.localPosition.y;
				contentRoot.transform.localPosition = position;
			}
		}
	}
}
