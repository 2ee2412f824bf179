using UnityEngine;


public class DisableOnIOS : MonoBehaviour
{
	public bool android;

	public bool ios = true;

	private void Start()
	{
		if (android)
		{
			base.gameObject.SetActive(false);
		}
	}
}
