/*
 * Click handler that opens the configured url through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetMobileButton : MonoBehaviour
{
	public string url;

	public void OnClick()
	{
		Application.OpenURL(url);
	}
}
