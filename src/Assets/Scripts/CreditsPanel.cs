/*
 * Opens a given link in the browser and toggles this panel's visibility.
 */
using UnityEngine;

public class CreditsPanel : MonoBehaviour
{
	public void OpenUrl(string url)
	{
		Application.OpenURL(url);
	}

	public void Toggle()
	{
		base.gameObject.SetActive(!base.gameObject.activeSelf);
	}
}
