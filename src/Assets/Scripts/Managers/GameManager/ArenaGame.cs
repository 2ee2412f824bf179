/*
 * Runs the arena survival mode. One or two human players fight a fixed set of CPU characters that
 * are created once, hidden, and reactivated one at a time from a spawn queue. Knockouts feed both
 * that queue and the per-player score, and each reactivated CPU gets a higher toughness until
 * maxDifficulty is reached. The round ends when no player is alive; at that point input is
 * disabled and every CPU turns peaceful.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ArenaGame : GameManager
{

	#region Variables
	// AI Settings;
	private Character[] aiCharacters;
	public int maxAICharacters = 10;
	public float spawnFrequency = 5.0f;
	/// <summary>
	/// Counts CPU reactivations still owed. It starts at 1 so the first enemy appears before any
	/// knockout.
	/// </summary>
	private int spawnQueue = 1;
	
	//Score counter;	
	public int[] score
    {
        get;
        private set;
    }

	// Difficult Settings
	private float difficulty = 0.2f;
	public float maxDifficulty = 4.0f;
	public float difficultyIncrement = 0.2f;
	#endregion

	#region Unity
	protected override void Start()
	{
        // Allocated before anything else so GetScores and the score strings never see a null
        // array.
        score = new int[2];

		// base.Start gathers the Spawnpoints that GetSpawnpoint needs in the calls below.
		base.Start();

		switch(gameMode)
		{
		case GameManager.GameMode.ArenaSingle:
			CreatePlayer(0, GetSpawnpoint(Spawnpoint.SpawnType.Player, 0));
			// ArenaGameAI is added after CreateAICharacters, so its FindAgents sees the filled
			// aiInstances list.
			CreateAICharacters();
			gameObject.AddComponent<ArenaGameAI>();
			StartCoroutine(HandleSpawning());
            break;
		case GameManager.GameMode.ArenaCoop:
			CreatePlayer(0, GetSpawnpoint(Spawnpoint.SpawnType.Player, 0));
			CreatePlayer(1, GetSpawnpoint(Spawnpoint.SpawnType.Player, 1));
			CreateAICharacters();
			gameObject.AddComponent<ArenaGameAI>();
			StartCoroutine(HandleSpawning());
            break;
		}

        hud = Instantiate(hudPrefab);
        hud.gameManager = this;
		
        StatisticsManager.OnArenaGameStarted();
        
        GameServices.allowPlayerInput = true;
        Time.timeScale = 1.0f;
	}
	#endregion

	#region Public Accessors
    public override int[] GetScores()
    {
        return score;
    }

    #endregion

    #region Private Functions
    void CreateAICharacters()
	{
		aiCharacters = new Character[maxAICharacters];
		// Every CPU is created up front at an AI spawnpoint and deactivated. HandleSpawning reuses
		// these instances instead of creating new ones.
		for(int i = 0; i < maxAICharacters; i++)
		{
			aiCharacters[i] = CreateAI(GetSpawnpoint(Spawnpoint.SpawnType.AI, 0));
			aiCharacters[i].gameObject.SetActive(false);
		}
	}
	public override void OnKnockout(Character knocker, Character knockee)
    {
        base.OnKnockout(knocker, knockee);

        // A human knocking out a CPU scores for that player's index and queues two more enemies. A
        // CPU knocked out by anyone else queues one. A human being knocked out triggers a check
        // for whether any player is still alive.
        if(null != knocker && knocker.stats.controllerType == CharacterInput.InputType.Human)
		{
			if(knockee.stats.controllerType == CharacterInput.InputType.CPU)
			{
				score[knocker.stats.playerIndex]++;
				spawnQueue += 2;
                StatisticsManager.OnEnemyKnockout();
			}
		}
		else
		{
			if(knockee.stats.controllerType == CharacterInput.InputType.CPU)
			{
				spawnQueue++;
			}
			else
			{
				// The game ends only when every entry in playerInstances reports not alive.
				bool gameover = true;
                for(int i = 0; i < playerInstances.Count; i++)
				{
					if(playerInstances[i].stats.isAlive == true)
					{
						gameover = false;
                        break;
					}
				}
				if(gameover)
				{
                    GameServices.allowPlayerInput = false;
                    foreach (var ai in aiInstances)
                    {
                        ai.isPeaceful = true;
                    }

                    hud.OnGameOver();
				}
			}
		}
	}
	IEnumerator HandleSpawning()
	{
		while(true)
		{
			// Each frame with a pending spawn tries one random slot. If that slot is active and
			// alive, or was knocked out less than 1.5 × spawnFrequency ago (7.5 s at the default
			// 5), the loop tries again on the next frame.
			if(spawnQueue > 0)
			{
				int rnd = UnityEngine.Random.Range(0, maxAICharacters);
				{
					if(!aiCharacters[rnd].gameObject.activeSelf || !aiCharacters[rnd].stats.isAlive)
					{
						if(Time.time > aiCharacters[rnd].stats.lastKnockoutTime + spawnFrequency*1.5f)
						{
							Character AI = aiCharacters[rnd];
							AI.gameObject.SetActive(true);
							AI.stats.toughness = difficulty;
							AI.stats.health = 1.0f;
							// With the defaults, successive spawns get toughness 0.2, 0.4, 0.6 and
							// so on until difficulty reaches the 4.0 cap.
							difficulty = Mathf.Clamp(difficulty + difficultyIncrement, 0.0f, maxDifficulty);
							
							spawnQueue--;
							// After a successful spawn the loop pauses for spawnFrequency seconds
							// before serving the queue again.
							yield return new WaitForSeconds(spawnFrequency);
						}
					}
				}
			}
			yield return null;
		}
	}


	public override string GetScoreString(int index)
    {
		return score[index].ToString();
    }

	public override string GetCombinedScoreString()
	{
		// Adds both players' scores; in single mode score[1] stays 0.
		return (score[0] + score[1]).ToString();
	}
    #endregion

}
