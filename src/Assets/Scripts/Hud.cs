/*
 * Drives the in-game overlay. On its first Update it sets up the fade masks, the per-player status
 * indicators and the touch controls based on how many player instances gameManager holds. Each
 * later frame it first runs the entry fade, and then handles Escape, the dimming fade, the timer
 * text and the game-over countdown. OnGameOver marks the overlay visible, after which
 * UpdateVisibility waits timeToShow seconds before opening the game-over menu and enabling Retry.
 * PauseGame toggles Time.timeScale between 0 and 1, stashing the active indicators and inputs in
 * queues that ShowHUD restores on resume.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Hud : MonoBehaviour 
{
	/// <summary>
	/// Static, so the count survives the scene reload that Retry triggers. The check runs before
	/// the increment, so an ad shows on the 1st, 4th, 7th and so on retry (counts 0, 3, 6).
	/// </summary>
	private static int adPlayCount = 0;

	public GameManager gameManager;
	public PlayerStatusIndicator[] playerStatusIndicators;
	public float targetFadeValue;
	public Image fadeMask;
	public Image entryFadeMask;
	private bool isInitialized;
	public GameObject[] touchscreenInputs;
	public Text gameTimer;

	public MenuRibbonGroup pauseMenu;
	public MenuRibbonGroup gameOverMenu;
	public Button pauseMenuDefaultButton;
	public Button gameOverDefaultButton;

	public GameObject everyplayRibbon;

	public bool allowRetry;

	/// <summary>
	/// Eased toward targetFadeValue every frame. 0.75 dims the game behind the pause and game-over
	/// menus, and 0 clears it.
	/// </summary>
	private float fadeValue = 1f;
	private float entryFade = 1f;

	/// <summary>
	/// Seconds of unscaled time between game over and the result menu opening. It counts down only
	/// while isVisible is set and is never reset.
	/// </summary>
	private float timeToShow = 2f;
	private bool isVisible;

	/// <summary>
	/// Hold exactly what was active when the game paused, so resuming reactivates only those
	/// objects and not ones that were hidden for the current player count.
	/// </summary>
	private Queue<PlayerStatusIndicator> activeIndicators = new Queue<PlayerStatusIndicator>();
	private Queue<GameObject> activeInputs = new Queue<GameObject>();

	private void Awake()
	{

	}

	private void Start()
	{
	}
	
	private void Update()
	{
		// One-time setup on the first frame; every later frame takes the else branch.
		if (!isInitialized)
		{
			isInitialized = true;
			entryFade = 1f;
			targetFadeValue = 0f;
			fadeValue = 0f;
			fadeMask.color = new Color(0f, 0f, 0f, fadeValue);
			if (fadeValue <= 0f && fadeMask.gameObject.activeSelf)
				fadeMask.gameObject.SetActive(false);
			else
				fadeMask.gameObject.SetActive(true);

			for(int i=0; i < playerStatusIndicators.Length;i++)
			{
				playerStatusIndicators[i].gameObject.SetActive(false);
			}
			// With a single player, indicator 0 and touch input 0 are used. Otherwise player i
			// uses indicator i+2 and touch input i+1, so two players light indicators 2 and 3 and
			// inputs 1 and 2.
			if(gameManager.playerInstances.Count == 1)
			{
				playerStatusIndicators[0].gameObject.SetActive(true);
				playerStatusIndicators[0].stats = gameManager.playerInstances[0].stats;
				
				touchscreenInputs[0].gameObject.SetActive(true);
				touchscreenInputs[1].gameObject.SetActive(false);
				touchscreenInputs[2].gameObject.SetActive(false);
			}
			else
			{
				touchscreenInputs[0].gameObject.SetActive(false);
				
				for(int i=0; i < gameManager.playerInstances.Count;i++)
				{
					playerStatusIndicators[i+2].gameObject.SetActive(true);
					playerStatusIndicators[i+2].stats = gameManager.playerInstances[i].stats;
					
					//if its versus then show respective touch input
					touchscreenInputs[i+1].gameObject.SetActive(true);
				}
			}
		}
		else
		{
			// The entry mask fades on unscaled time, so it runs even while paused. Once its alpha
			// drops below 0.01 the mask object is destroyed, and only after that are Escape, the
			// timer and the game-over countdown handled.
			if(entryFade > 0.01f)
			{
				entryFadeMask.color = new Color(0f,0f,0f,entryFade);
				entryFade = Mathf.Lerp(entryFade, 0f, Time.unscaledDeltaTime * 2f);
				if(entryFade <= 0.01f)
				{
					entryFade = 0f;
					Destroy(entryFadeMask.gameObject);
				}
			}
			else 
			{
				if(Input.GetKeyDown(KeyCode.Escape))
				{
					PauseGame();
				}
				fadeMask.color = new Color(0f, 0f, 0f, fadeValue);
				fadeValue = Mathf.Lerp(fadeValue, targetFadeValue, Time.unscaledDeltaTime * 2f);
				
				gameTimer.text = gameManager.GetTimeLeftString();
				
				UpdateVisibility();
			}
		}
	}

	public void ExitToMenu()
	{
		//autosave stats
		StatisticsManager.instance.Save();
		GameServices.instance.StopRecording();
		// isVisible is set only by OnGameOver, so an ad is shown on exit after a finished game but
		// not when quitting from pause.
		if(isVisible)
		{
			GameServices.instance.ShowAD();
		}
		
		// Pausing leaves timeScale at 0, which would otherwise carry into the menu scene.
		Time.timeScale = 1f;
		Application.LoadLevel("Menu");
	}

	public void Retry()
	{
		// OnGameOver clears allowRetry and UpdateVisibility sets it again when the result menu
		// opens, so Retry is ignored during the countdown.
		if(!allowRetry)
			return;

		StatisticsManager.instance.Save();
		if(adPlayCount % 3 == 0)
		{
			GameServices.instance.ShowAD();
		}
		adPlayCount++;

		LevelManager.instance.isLevelLoadRequested = true;
		Application.LoadLevel(Application.loadedLevel);
	}

	public void ShareReplay()
	{
		GameServices.instance.ShareReplay();
	}

	public void WatchReplay()
	{
		GameServices.instance.WatchReplay();
	}
	
	private void UpdateVisibility()
	{
		if(isVisible)
		{
			if(timeToShow > 0f)
			{
				timeToShow -= Time.unscaledDeltaTime;
				// This fires once, on the frame timeToShow crosses zero, because the outer check
				// stops the countdown afterwards.
				if(timeToShow <= 0f)
				{
					everyplayRibbon.SetActive( GameServices.isEveryplayReady );

					Dictionary<string, object> metadata = new Dictionary<string, object>();
					// Any mode other than ArenaSingle or ArenaCoop is labelled as a versus match.
					metadata.Add("Game mode", GameManager.gameMode == GameManager.GameMode.ArenaSingle?"Single Player":GameManager.gameMode == GameManager.GameMode.ArenaCoop ? "Coop":"Versus Match");

					switch(GameManager.gameMode)
					{
					case GameManager.GameMode.ArenaSingle:
					case GameManager.GameMode.ArenaCoop:
						targetFadeValue = 0.75f;
						gameOverMenu.state = MenuRibbon.RibbonState.Opened;
						// Only the arena modes add the combined score to the replay metadata.
						metadata.Add("Knocked out", GameManager.instance.GetCombinedScoreString());
						break;
					case GameManager.GameMode.Versus:
						targetFadeValue = 0.75f;
						gameOverMenu.state = MenuRibbon.RibbonState.Opened;
						break;
					}
					GameServices.instance.SetReplayMetadata(metadata);
					GameServices.instance.StopRecording();
					allowRetry = true;
				}
			}
		}
	}

	public void OnGameOver()
	{
		// Blocks Retry until the result countdown in UpdateVisibility finishes.
		allowRetry = false;

		//update statistics
		StatisticsManager.OnGameEnded();
		
		isVisible = true;
		
		for(int i=0; i < playerStatusIndicators.Length;i++)
		{
			if(playerStatusIndicators[i] != null)
				playerStatusIndicators[i].gameObject.SetActive(false);
		}
		
		foreach(PlayerStatusIndicator psi in playerStatusIndicators)
		{
			psi.gameObject.SetActive(false);
		}
		
		foreach(GameObject go in touchscreenInputs)
		{
			go.gameObject.SetActive(false);
		}

		if(gameOverDefaultButton)
			gameOverDefaultButton.Select();
	}

	public void PauseGame()
	{
		// Pausing is ignored once the game-over overlay is visible.
		if(isVisible)
			return;
		
		// Time.timeScale serves as the pause flag. A non-zero value means the game is running, so
		// this call pauses; zero means it is paused, so this call resumes.
		if(Time.timeScale != 0f)
		{
			GameServices.instance.PauseRecording();
			targetFadeValue = 0.75f;
			Time.timeScale = 0f;
			pauseMenu.state = MenuRibbon.RibbonState.Opened;
			
			foreach(PlayerStatusIndicator psi in playerStatusIndicators)
			{
				if(psi.gameObject.activeSelf)
				{
					activeIndicators.Enqueue(psi);
					psi.gameObject.SetActive(false);
				}
			}
			
			foreach(GameObject go in touchscreenInputs)
			{
				if(go.activeSelf)
				{
					activeInputs.Enqueue(go);
					go.SetActive(false);
				}
			}

			if(pauseMenuDefaultButton) 
				pauseMenuDefaultButton.Select();
		}
		else 
		{
			targetFadeValue = 0f;
			Time.timeScale = 1f;
			pauseMenu.state = MenuRibbon.RibbonState.Closed;
			
			ShowHUD();
			Everyplay.ResumeRecording();
		}
	}

	/// <summary>
	/// Dequeuing empties both queues, so the next pause records a fresh set of active objects.
	/// </summary>
	private void ShowHUD()
	{
		while(activeIndicators.Count > 0)
		{
			activeIndicators.Dequeue().gameObject.SetActive(true);
		}
			
		while(activeInputs.Count > 0)
		{
			activeInputs.Dequeue().gameObject.SetActive(true);
		}
	}
}
