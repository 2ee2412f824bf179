/*
 * Base scene manager for every game mode. It keeps the single live instance, spawns human and CPU
 * characters at the scene's Spawnpoints, and tracks them in playerInstances and aiInstances.
 * Subclasses override Start, Update, OnKnockout and the score and timer strings. They must call
 * base.Start before using GetSpawnpoint, because that is where spawnpoints are collected.
 * PlayerAveragePosition turns the living players into a single camera target and, as a side
 * effect, sets the current Level's target distance and death cam.
 */
using UnityEngine;
using System.Collections.Generic;

//The core of the project; manages spawning Characters

public class GameManager : MonoBehaviour
{	
	#region Enums
	public enum GameMode
	{
		ArenaSingle,
		ArenaCoop,
		Versus,
	};
	#endregion

	#region Variables	
	/// <summary>
	/// Set in Awake; a newer manager destroys the previous one's GameObject.
	/// </summary>
	public static GameManager instance
	{
        get;
        set;
	}
	
	//instances of characters; use these to do hit detection, AI, etc.
	[HideInInspector]
	public List<Character> playerInstances;
	[HideInInspector]
	public List<Character> aiInstances;
	
	//Character prefab to spawn; assigned by default
	public Character characterPrefab;
	Spawnpoint[] spawnPoints;
	
	//HUD
	public Hud hudPrefab;
	protected Hud hud;
	int lastSpawnpointIndex = -1;		//use this to quickly get a spawnpoint and to make sure the next one isn't too close.
	
	/// <summary>
	/// Static, so the chosen mode outlives scene loads; subclasses and ArenaGameAI switch on it.
	/// </summary>
	public static GameManager.GameMode gameMode
    {
        get;
        set;
    }
    #endregion

    #region Unity
    void Awake()
	{
		// Runs before any player is created in a subclass Start.
		CharacterInput.Reset();
		if(null != instance && instance.gameObject)
			Destroy(instance.gameObject);
		instance = this;
		
		//Set up instances
		playerInstances = new List<Character>();
		// The lists are created in Awake so they exist before any subclass Start spawns
		// characters.
		aiInstances = new List<Character>();
	}
	// Called when the scene first starts
	protected virtual void Start()
	{
		// Collects all Spawnpoints once; GetSpawnpoint picks from this array afterwards.
		spawnPoints = GameObject.FindObjectsOfType<Spawnpoint>();
        GameServices.instance.StartRecording();
	}
	
	protected virtual void Update()
	{
	}

	void LateUpdate()
	{
	}
	#endregion

	#region Virtual Gameplay Functions

	public virtual string GetScoreString(int playerIndex)
    {
        return string.Empty;
    }
	public virtual string GetCombinedScoreString()
    {
        return string.Empty;
    }
	public virtual string GetTimeLeftString()
    {
        return string.Empty;
    }

    public virtual void OnKnockout(Character knocker, Character knockee)
    {
    }

    /// <summary>
    /// The default is a fresh two-entry zero array, one slot per player index.
    /// </summary>
    public virtual int[] GetScores()
    {
        return new int[2];
    }
    #endregion

    #region Accessors
    /// <summary>
    /// Averages the hip positions of living players. For example, two living players at x 0 and x 4
    /// give x 2, and in Versus or co-op also a target distance of 4. In Versus with one survivor it
    /// instead returns the head of the first fallen player and turns on the death cam. With nobody
    /// alive it turns on the death cam and returns player 0's head.
    /// </summary>
    public Vector3 PlayerAveragePosition
	{
		get
		{
			Vector3 AvPos = Vector3.zero;
			int num = 0;
			for(int i = 0; i < playerInstances.Count; i++)
			{
				if(playerInstances[i].stats.isAlive)
				{
					AvPos += playerInstances[i].hip.transform.position;
					num++;
				}
			}
			if(num > 0)
			{
				//VS Mode: Character Position is the death cam position
				if(gameMode == GameManager.GameMode.Versus)
				{
					if(num == 1)
					{
						for(int i = 0; i < playerInstances.Count; i++)
						{
							if(!playerInstances[i].stats.isAlive)
							{
								AvPos = playerInstances[i].head.transform.position;
								Level.Current.EnableDeathCam();
								return(AvPos);
							}
						}
					}
					else
					{
						float distance = Vector3.Distance(playerInstances[0].hip.transform.position, playerInstances[1].hip.transform.position);
						Level.Current.distanceBetweenTargets = distance;
					}
				}
				if(gameMode == GameManager.GameMode.Versus || gameMode == GameManager.GameMode.ArenaCoop)
				{
					if(num > 1)
					{
						float distance = Vector3.Distance(playerInstances[0].hip.transform.position, playerInstances[1].hip.transform.position);
						Level.Current.distanceBetweenTargets = distance;
					}
				}

				AvPos/=num;
				return(AvPos);
			}
			
			Level.Current.EnableDeathCam();
			return(playerInstances[0].head.transform.position);
		}
	}
	#endregion
	
	#region Public Functions
	public Character CreatePlayer(int index, Spawnpoint spawn)
	{
		// The index selects the input slot, the indicator colour from PlayerIndicator.playerColors
		// and the outfit. It also becomes stats.playerIndex, which the score arrays are indexed
		// by.
		var Player = Instantiate(characterPrefab, spawn.transform.position, spawn.transform.rotation);
		CharacterInput input;
		// GameServices decides between touchscreen and keyboard input, and both receive the same
		// playerIndex.
		if(GameServices.instance.useTouchscreenControls)
		{
			var touch = Player.gameObject.AddComponent<TouchscreenInput>();
			touch.playerIndex = index;
			input = touch;
		}
		else
		{
			var keyboard = Player.gameObject.AddComponent<KeyboardInput>();
			keyboard.playerIndex = index;
			input = keyboard;
		}
		input.characterColor = PlayerIndicator.playerColors[index];
		var indicator = Player.hip.gameObject.AddComponent<PlayerIndicator>();
		indicator.playerIndex = index;
		indicator.material = Player.playerMarkerMaterial;
		playerInstances.Add(Player);
        Player.stats.controllerType = CharacterInput.InputType.Human;
        Player.stats.playerIndex = index;
        Player.GetComponent<CharacterOutfit>().SetPlayerOutfit(index);

        return(Player);
	}
	
	public Character CreateAI(Spawnpoint spawn)
	{
		// CPU characters get an AICharacter component and a random outfit, and are registered in
		// aiInstances, which is where ArenaGameAI finds them.
		var AI = Instantiate(characterPrefab, spawn.transform.position, spawn.transform.rotation);
		AI.gameObject.AddComponent<AICharacter>();
		AI.stats.controllerType = CharacterInput.InputType.CPU;
		aiInstances.Add(AI);
		AI.GetComponent<CharacterOutfit>().RandomizeOutfit();
		return(AI);
	}
	
	//getSpawnpoint
	//1. Pick random spawnpoints for at least 32 attempts.
	//2. Keep looking until the spawnpoint has the requested type (and, for AI, isn't the last one used).
	//3. Return the spawnpoint that was found.
	protected Spawnpoint GetSpawnpoint(Spawnpoint.SpawnType spawnType, int playerID=0)
	{
		// With a single spawnpoint it logs an error and returns that one for every request.
		if(spawnPoints.Length <= 1)
		{
			Debug.LogError("There are not enough spawnpoints in the scene. Use at least 2 of each type");
			return(spawnPoints[0]);
		}
		if(spawnType == Spawnpoint.SpawnType.AI || spawnType == Spawnpoint.SpawnType.Preview)
		{
			int index = UnityEngine.Random.Range(0, spawnPoints.Length);
			Spawnpoint targetSpawn = spawnPoints[index];
			// The loop keeps drawing while tries remain, while the index equals the last one used,
			// or while the type differs. So it draws at least 32 more times, then returns the
			// first later pick that has the right type and differs from the previous result.
			int tries = 32;
			while
				( index == lastSpawnpointIndex ||
				(targetSpawn.spawnType != spawnType ||
				tries > 0))
			{
				tries--;
				index = UnityEngine.Random.Range(0, spawnPoints.Length);
				targetSpawn = spawnPoints[index];
			}
			lastSpawnpointIndex = index;
			return(targetSpawn);
		}
		else
		{
			int index = UnityEngine.Random.Range(0, spawnPoints.Length);
			Spawnpoint targetSpawn = spawnPoints[index];
			float distance = 0.0f;
			// The player branch works the same way: at least 32 draws, then it continues until
			// targetSpawn has the requested type. targetSpawn is only replaced by points whose
			// playerIndex equals playerID (0 or 1).
			int maxAttempts = 32;
			
			while
				(targetSpawn.spawnType != spawnType ||
				maxAttempts > 0)
			{
				maxAttempts--;

                index = UnityEngine.Random.Range(0, spawnPoints.Length);
                if(playerID == 0 && spawnPoints[index].playerIndex == 0)
                {
                    targetSpawn = spawnPoints[index];
                }
                else if(playerID == 1 && spawnPoints[index].playerIndex == 1)
                {
                    targetSpawn = spawnPoints[index];
                }
            }
			// Records the last index drawn, which the AI branch avoids on its next call.
			lastSpawnpointIndex = index;
			return(targetSpawn);
		}
	}
	#endregion
}
