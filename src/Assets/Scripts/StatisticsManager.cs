/*
 * Counts gameplay statistics in a fixed array of twelve integers that is read from PlayerPrefs on
 * Awake and written back only when Save is called. Game code reports events through static methods
 * that go through the single kept instance, updating both lifetime totals and per-match punch
 * counters for two players. When a game ends, GetStatisticsInfo is primed to show the match result
 * first. Each later call returns one line of text, either following a fixed chain of follow-up
 * lines or picking a random topic not among the last four picks. A second instance destroys its
 * own game object in Awake.
 */
using UnityEngine;

public class StatisticsManager : MonoBehaviour 
{
	public static StatisticsManager instance
	{
		get;
		private set;
	}

	public bool resetAllStatistics;

	/// <summary>
	/// Each statistic is stored under this prefix followed by its array index, so the index
	/// constants below are also the saved keys and must not be renumbered.
	/// </summary>
	const string statistics_prefix = "KUJA_STATISTIC_";
	const int STATISTICS_COUNT = 12;

	const int ARENA_SINGLE_HIGHSCORE = 10;
	const int ARENA_COOP_HIGHSCORE = 11;
	
	const int TOTAL_ENEMY_KNOCKOUTS = 0;
	public const int ARENA_GAMES_PLAYED = 1;
	public const int VS_GAMES_PLAYED = 9;
	
	const int ENEMY_WEAPON_KNOCKOUTS = 2;
	
	const int PLAYER_PUNCHES_LANDED = 3;
	const int PLAYER_PUNCHES = 6;
	
	const int VS_P1_WINS = 4;
	const int VS_P2_WINS = 5;


	const int ARENA_TOTAL_GAME_LENGTH = 7;
	const int VS_TOTAL_GAME_LENGTH = 8;

	int[] statistics;

	/// <summary>
	/// Per-match counters, one slot per player index 0 or 1, allocated fresh by each game-start
	/// method, so punch events need a game to have started first.
	/// </summary>
	int[] punchesInMatch;
	int[] punchesLandedInMatch;

	bool isHighScore;
	
	void Awake(){
		if(instance){
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(this);
		Load ();
	}
	
	void Load(){
		statistics = new int[STATISTICS_COUNT];
		for(int i = 0; i  < STATISTICS_COUNT; i++){
			// Resetting only zeroes the in-memory values; the stored ones are overwritten on the
			// next Save.
			if(resetAllStatistics){
				statistics[i] = 0;
			}else{
				statistics[i] = PlayerPrefs.GetInt(statistics_prefix+i, 0);
			}
		}
	}
	public void Save(){
		for(int i = 0; i  < STATISTICS_COUNT; i++){
			PlayerPrefs.SetInt(statistics_prefix+i, statistics[i]);
		}
		PlayerPrefs.Save();
	}
	public static void OnEnemyKnockout(){
		instance.statistics[TOTAL_ENEMY_KNOCKOUTS]++;
	}
	public static void OnArenaGameStarted(){
		instance.isHighScore = false;
		instance.punchesLandedInMatch = new int[2];
		instance.punchesInMatch = new int[2];
		instance.statistics[ARENA_GAMES_PLAYED]++;
	}
	public static void OnVersusGameStarted(){
		instance.punchesLandedInMatch = new int[2];
		instance.punchesInMatch = new int[2];
		instance.statistics[VS_GAMES_PLAYED]++;
	}

	/// <summary>
	/// Called when the game has ended
	/// </summary>
	public static void OnGameEnded(){
		int[] scores = GameManager.instance.GetScores();

		if(GameManager.gameMode == GameManager.GameMode.ArenaSingle){
			// Award XP
			PlayerLevel.instance.AddXP(instance.punchesLandedInMatch[0], ((ArenaGame)GameManager.instance).score[0]);
			// check if highscore
			if(scores[0] > instance.statistics[ARENA_SINGLE_HIGHSCORE]){
				instance.isHighScore = true;
				instance.statistics[ARENA_SINGLE_HIGHSCORE] = scores[0];
			}
		}
		// Coop records the sum of both players' scores, e.g. scores of 7 and 5 beat a stored 11
		// with 12.
		if(GameManager.gameMode == GameManager.GameMode.ArenaCoop &&  scores[0] + scores[1] > instance.statistics[ARENA_COOP_HIGHSCORE]){
			instance.statistics[ARENA_COOP_HIGHSCORE] = scores[0] + scores[1];
			instance.isHighScore = true;
		}
		// Makes the next GetStatisticsInfo call show the match result before any random or chained
		// line.
		instance.forcedNextStat = FORCE_SHOW_RESULTS;
	}
	/// <summary>
	/// Particular to VS games
	/// </summary>
	public static void OnVersusGameEnded(int winnerIndex){
		// Any index other than 0 or 1 adds no win, but the game still counts as ended.
		switch(winnerIndex){
			case 0:
				instance.statistics[VS_P1_WINS]++;
				break;
			case 1:
				instance.statistics[VS_P2_WINS]++;
				break;
		}
		OnGameEnded();
	}
	public static void OnEnemyKnockedOutWithWeapon(){
		instance.statistics[ENEMY_WEAPON_KNOCKOUTS]++;
	}
	public static void OnPlayerPunch(int playerIndex){
		instance.punchesInMatch[playerIndex]++;
		// The lifetime attempt total counts only arena modes, while the per-match count covers
		// every mode.
		if(GameManager.gameMode == GameManager.GameMode.ArenaSingle || GameManager.gameMode == GameManager.GameMode.ArenaCoop){
			instance.statistics[PLAYER_PUNCHES]++;
		}
	}
	public static void OnPlayerPunchLanded(int playerIndex){
		instance.statistics[PLAYER_PUNCHES_LANDED]++;
		instance.punchesLandedInMatch[playerIndex]++;
	}
	
	/// <summary>
	/// Last four randomly chosen topics, oldest first; a new pick must differ from all of them.
	/// </summary>
	int[] previousRandomStat = new int[4]{-1 ,-1, -1, -1};
	
	/// <summary>
	/// A value of -1 means pick a random topic; any other value is the next topic to show, forming
	/// chains such as 3, then 3001, 3002 and 3003.
	/// </summary>
	int forcedNextStat = -1;
	const int FORCE_SHOW_RESULTS = -2;
	const int FORCE_NEW_HIGHSCORE = -2001;
	
	public string GetStatisticsInfo(){
		int index = forcedNextStat;
		if(forcedNextStat == -1){
			bool fitting = false;
			while(fitting == false){
				fitting = true;
				// Picks from 0 to 7; with at most four excluded, at least four candidates remain,
				// so the loop ends.
				index = Random.Range(0,8);
				for(int i  = 0; i < previousRandomStat.Length; i++){
					if(index == previousRandomStat[i]){
						fitting = false;
						break;
					}
				}
			}
			for(int i = 0; i < previousRandomStat.Length - 1; i++){
				previousRandomStat[i] = previousRandomStat[i+1];
			}
			previousRandomStat[previousRandomStat.Length - 1] = index;
		}
		switch(GameManager.gameMode){
			case GameManager.GameMode.Versus:
				VersusGame versusGame = GameManager.instance as VersusGame;
				switch(index){
					case FORCE_SHOW_RESULTS:
						forcedNextStat = -1;
						if(versusGame.scores[0] == versusGame.scores[1]){
							return "THE GAME IS TIED AT "+versusGame.scores[0]+" - "+versusGame.scores[1];
						}
						if(versusGame.scores[0] > versusGame.scores[1]){
							return "THE GAME IS "+versusGame.scores[0]+" - "+versusGame.scores[1]+" FOR PLAYER 1";
						}
						return "THE GAME IS "+versusGame.scores[1]+" - "+versusGame.scores[0]+" FOR PLAYER 2";
					case 1:
						return "PLAYER 1 LANDED "+punchesLandedInMatch[0]+" OF "+punchesInMatch[0]	+" PUNCHES";
					case 2:
						return "PLAYER 2 LANDED "+punchesLandedInMatch[1]+" OF "+punchesInMatch[1]+" PUNCHES";
					case 3:
						return "PLAYER 1 HAS WON "+statistics[VS_P1_WINS]+" OF "+statistics[VS_GAMES_PLAYED]+" MATCHES";
					case 4:
						return "PLAYER 2 HAS WON "+statistics[VS_P2_WINS]+" OF "+statistics[VS_GAMES_PLAYED]+" MATCHES";
				}
				// Topics with no case here, such as 0 or 5 to 7 in versus, fall through to the
				// final call, which picks again.
				break;
			case GameManager.GameMode.ArenaSingle:
			case GameManager.GameMode.ArenaCoop:
				ArenaGame arenaGame = GameManager.instance as ArenaGame;
				switch(index){
				case FORCE_SHOW_RESULTS:
					if(isHighScore){
						forcedNextStat = FORCE_NEW_HIGHSCORE;
					}else{
						forcedNextStat = -1;
					}
					return "KNOCKED OUT "+arenaGame.GetCombinedScoreString()+" OF THEM!";
				case 1:	
					if(GameManager.gameMode == GameManager.GameMode.ArenaCoop){
						// In coop, chains to 1001 so player 2's count follows; single play
						// discards this topic and picks another.
						forcedNextStat  = 1001;
						return "PLAYER 1 KNOCKED OUT "+arenaGame.GetScoreString(0)+" ENEMIES";
					}
					forcedNextStat = -1;
					return GetStatisticsInfo ();
				case 2:	
					// In coop, 2001 shows player 2's punches next; in single play the following
					// call returns a random line instead.
					forcedNextStat  = 2001;
					return "PLAYER 1 LANDED "+punchesLandedInMatch[0]+" OF "+punchesInMatch[0]	+" PUNCHES";
				case 3:	
					forcedNextStat  = 3001;
					return "TOTAL OF "+statistics[TOTAL_ENEMY_KNOCKOUTS]+" KNOCKOUTS IN "+statistics[ARENA_GAMES_PLAYED]+" MATCHES";
				case 4:	
					forcedNextStat = -1;
					return statistics[ARENA_GAMES_PLAYED]+" MATCHES PLAYED";
					
				case 5:	
					forcedNextStat = -1;
					return "TOTAL OF "+statistics[ENEMY_WEAPON_KNOCKOUTS]+" ENEMIES BEATEN UP WITH WEAPONS";

				case FORCE_NEW_HIGHSCORE:	
					isHighScore = false;
					forcedNextStat = -1;
					return "NEW HIGH SCORE!";
				case 1001:
					forcedNextStat = -1;
					if(GameManager.gameMode != GameManager.GameMode.ArenaCoop){
						return GetStatisticsInfo ();
					}
					return "PLAYER 2 KNOCKED OUT "+arenaGame.GetScoreString(1)+" ENEMIES";
				case 2001:
					forcedNextStat = -1;
					if(GameManager.gameMode != GameManager.GameMode.ArenaCoop){
						return GetStatisticsInfo ();
					}
					return "PLAYER 2 LANDED "+punchesLandedInMatch[1]+" OF "+punchesInMatch[1]+" PUNCHES";
				case 3001:	
					forcedNextStat  = 3002;
					return "TOTAL OF "+statistics[PLAYER_PUNCHES_LANDED]+" PUNCHES LANDED IN "+statistics[ARENA_GAMES_PLAYED]+" MATCHES";
				case 3002:	
					forcedNextStat  = 3003;
					int accuracy = 0;
					if(statistics[PLAYER_PUNCHES] > 0){
						// Multiplies as float first, e.g. 30 landed of 40 punches gives 3000f / 40
						// = 75; the zero check avoids dividing by zero.
						accuracy = (int)(100f * statistics[PLAYER_PUNCHES_LANDED]/statistics[PLAYER_PUNCHES]);
					}
					return "PUNCH ACCURACY IS "+accuracy+"%";
				case 3003:	
					forcedNextStat = -1;
					int averageKnockoutsPerGame = 0;
					if(statistics[ARENA_GAMES_PLAYED] > 0){
						// Integer division truncates, e.g. 17 knockouts over 5 games shows 3.
						averageKnockoutsPerGame = statistics[TOTAL_ENEMY_KNOCKOUTS]/statistics[ARENA_GAMES_PLAYED];
					}
					return "AVERAGE OF "+averageKnockoutsPerGame+" ENEMIES KNOCKED OUT PER GAME";
				}
				break;
		}
		// Reached when the topic has no line for the current mode; tries again with the history
		// already updated.
		return GetStatisticsInfo();
	}
}
