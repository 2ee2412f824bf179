/*
 * Runs the main menu. The MenuRibbonGroup children are collected at Start and opened or closed by
 * setting their state, and HideAll closes every group before most others open. Buttons pick
 * GameManager.gameMode, and StartGame loads the loading scene after setting which scene
 * LevelManager should load next. Each frame the button group at mainMenuButtonGroup slides to the
 * origin while the others slide off to the left, and Escape opens the exit confirmation.
 */
using UnityEngine;
using System;

public class MainMenu : MonoBehaviour 
{
	public string[] levelList;
	public MenuRibbonGroup mainMenu;
	public MenuRibbonGroup levelSelectionMenu;
	public MenuRibbonGroup characterEditorMenu;
	public MenuRibbonGroup exitGameMenu;
	private int mainMenuButtonGroup;
	public GameObject[] mainMenuButtonGroups;


	private MenuRibbonGroup[] ribbonGroups;

	private void Awake()
	{
		// Clears the previous game's manager reference. LoadingScreen waits for
		// GameManager.instance to be non-null, so it waits for the new game's manager.
		GameManager.instance = null;
	}

	// Use this for initialization
	private void Start () 
	{
		// Collected once, so groups added later are not closed by HideAll.
		ribbonGroups = GetComponentsInChildren<MenuRibbonGroup>();
		//save memory
		GC.Collect ();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		UpdateMainMenuButtonGroups ();
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ShowExitConfirmation();
		}
	}

	public void StartSandbox()
	{
		Application.LoadLevel ("Sandbox");
	}

	public void StartGame()
	{
		switch (GameManager.gameMode)
		{
		case GameManager.GameMode.ArenaSingle:
		case GameManager.GameMode.ArenaCoop:
			StartArena ();
			break;
		case GameManager.GameMode.Versus:
			StartVersus ();
			break;
		}
	}

	private void StartArena()
	{
		// levelToLoad must be set before LoadingScreen.Start reads it.
		Application.LoadLevel ("LoadingScreen");
		LevelManager.instance.isLevelLoadRequested = true;
		LevelManager.instance.levelToLoad = "ArenaGame";
	}

	private void StartVersus()
	{
		Application.LoadLevel ("LoadingScreen");
		LevelManager.instance.isLevelLoadRequested = true;
		VersusGame.isNewGame = true;
		LevelManager.instance.levelToLoad = "VersusGame";
	}

	public void ShowMain()
	{
		HideAll ();
		mainMenu.state = MenuRibbon.RibbonState.Opened;
	}

	public void SetGameMode(int mode)
	{
		// The int is cast directly to GameMode; StartGame acts only on ArenaSingle, ArenaCoop and
		// Versus.
		GameManager.gameMode = (GameManager.GameMode)mode;
	}

	public void ShowLevelSelection()
	{
		HideAll ();
		levelSelectionMenu.state = MenuRibbon.RibbonState.Opened;
	}

	public void ShowCharacterEditor()
	{
		// Opens without HideAll, so the other groups keep their current state.
		characterEditorMenu.state = MenuRibbon.RibbonState.Opened;
	}

	public void HideCharacterEditor()
	{
		characterEditorMenu.state = MenuRibbon.RibbonState.Closed;
	}

	public void ShowExitConfirmation()
	{
		HideAll ();
		exitGameMenu.state = MenuRibbon.RibbonState.Opened;
	}

	private void HideAll ()
	{
		for (int i = 0; i < ribbonGroups.Length; i++)
		{
			ribbonGroups[i].state = MenuRibbon.RibbonState.Closed;
		}
	}

	public void ShowMainMenuButtonGroup(int index)
	{
		mainMenuButtonGroup = index;
	}

	private void UpdateMainMenuButtonGroups()
	{
		for (int i = 0; i < mainMenuButtonGroups.Length; i++)
		{
			// Eases by a factor of 10 times scaled deltaTime, so these groups stop moving while
			// timeScale is 0. The value -12000 places the inactive groups far off-screen.
			mainMenuButtonGroups[i].transform.localPosition = Vector3.Lerp(mainMenuButtonGroups[i].transform.localPosition, (i == mainMenuButtonGroup)?new Vector3(0f, 0f, 0f):new Vector3(-12000f, 0f, 0f), Time.deltaTime * 10f);
		}
	}

	public void OpenURL(string url)
	{
		Application.OpenURL (url);
	}

	public void OpenGreenlightPage()
	{
		OpenURL (SteamUniqueSellingPoints.instance.greenlightPageUrl);
	}

	public void ExitGame()
	{
		Application.Quit ();
	}
}
