/*
 * Button that opens its url in the browser on pointer down, then runs the normal Button press
 * handling.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class BrowserButton : Button
{
	public string url;

	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		Application.OpenURL(this.url);
		base.OnPointerDown(eventData);
	}

	[DllImport("__Internal")]
	private static extern void openWindow(string url);
}
