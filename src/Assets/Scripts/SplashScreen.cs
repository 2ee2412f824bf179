/*
 * Start runs as a coroutine. It launches the animated "LOADING" text loop, loads the Menu scene
 * additively and asynchronously, waits for that load to finish, then destroys this object after
 * 0.5 s, which also ends its coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SplashScreen : MonoBehaviour 
{
	public Text loadingText;
	private AsyncOperation loadOp;
	private int dotCount = 1;

	private IEnumerator Start()
	{
		StartCoroutine ("UpdateLoadingText");
		loadOp = Application.LoadLevelAdditiveAsync ("Menu");

		while (!loadOp.isDone)
			yield return loadOp;

		Destroy (gameObject, 0.5f);
	}

	private void Update()
	{
		if (null != OutfitManager.instance)
		{

		}
	}

	private IEnumerator UpdateLoadingText()
	{
		while (true)
		{
			// dotCount cycles 2, 0, 1, so the text shows 3, 1, then 2 dots, changing every 0.05 s.
			dotCount = (int)Mathf.Repeat(dotCount + 1, 3);
			loadingText.text = "LOADING";
			for (int i = 0; i < dotCount + 1; i++)
			{
				loadingText.text += ".";
			}

			yield return new WaitForSeconds (0.05f);
		}
	}
}
