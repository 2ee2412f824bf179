/*
 * Starts an additive asynchronous load of LevelManager.levelToLoad, and once the loaded scene's
 * GameManager.instance exists, destroys this screen after 0.5 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour 
{
	private void Start()
	{
		Application.LoadLevelAdditiveAsync(LevelManager.instance.levelToLoad);
	}

	private void Update()
	{
		if(null != GameManager.instance)
		{
			Destroy(gameObject, 0.5f);
		}
	}

	private void OnDestroy()
	{

	}
}
