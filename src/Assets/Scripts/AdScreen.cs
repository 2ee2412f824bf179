/*
 * Sets LevelManager's level-load flag, then loads the scene whose index is stored in levelToLoad.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdScreen : MonoBehaviour
{
	public void OnContinue()
	{
		LevelManager.instance.isLevelLoadRequested = true;
		Application.LoadLevel(AdScreen.levelToLoad);
	}

	public static int levelToLoad
	{
		get;
		set;
	}
}
