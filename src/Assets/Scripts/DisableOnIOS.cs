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
		#if UNITY_IOS
		if (ios)
		{
			base.gameObject.SetActive(false);
		}
		#endif
	}
}
