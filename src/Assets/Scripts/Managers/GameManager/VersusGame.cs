/*
 * Runs a two-player match as a small state machine. A warmup countdown comes first, then a timed
 * fight that ends either when the clock runs out (a tie) or at the first knockout, which scores a
 * point for the knocker. Scores live in a static array, so they carry over between rounds until
 * isNewGame is set. The winner field drives the result text.
 */
using UnityEngine;

//Implements 2 player versus game logic
public class VersusGame : GameManager
{
    enum VersusGameState
    {
        Countdown,
        Fight,
        KnockoutOther,
        KnockoutBoth,
        Tie,
    }

    #region Variables
	/// <summary>
	/// Fight length in seconds; it is only counted down in the Fight state.
	/// </summary>
	float  matchTime      = 90.0f;
	public float  warmupTime    = 3.0f;
    private VersusGameState gameState;
    private int winner = -1;
    public static bool isNewGame
    {
        get;
        set;
    }

    private static int[] persistentScores;
    public int[] scores
    {
        get;
        private set;
    }
    #endregion
    #region Unity
    protected override void Start()
	{
        // A new game gets a fresh zeroed array. Otherwise the previous round's array is reused, so
        // increments made in OnKnockout persist.
        if (isNewGame)
        {
            scores = new int[2];
            persistentScores = scores;
            isNewGame = false;
        }
        else
        {
            scores = persistentScores;
        }
        base.Start();

		gameState = VersusGameState.Countdown;

		//Create player instances
		CreatePlayer(0, GetSpawnpoint(Spawnpoint.SpawnType.Player,0));
		CreatePlayer(1, GetSpawnpoint(Spawnpoint.SpawnType.Player,1));

        hud = Instantiate(hudPrefab);
        hud.gameManager = this;

        StatisticsManager.OnVersusGameStarted();
	}
	protected override void Update()
	{
		switch(gameState)
		{
            case VersusGameState.Countdown:
			{
				//count down
				warmupTime-=Time.deltaTime;
				// Player input turns on only when the warmup reaches zero.
				if(warmupTime <= 0.0f)
				{
                    gameState = VersusGameState.Fight;
                    GameServices.allowPlayerInput = true;
                }
				break;
			}
            case VersusGameState.Fight:
			{
				//count down match
				matchTime-=Time.deltaTime;
				// Running out of time ends the round with winner still at -1, which the result
				// text reports as a tie.
				if(matchTime <= 0.0f)
				{
                    GameServices.allowPlayerInput = false;
                    gameState = VersusGameState.Tie;
                    hud.OnGameOver();
				}
				break;
			}
		}
        base.Update();
	}

	#endregion
	#region Overrides
	public override void OnKnockout(Character knocker, Character knockee)
	{
        // Only knockouts during Fight score. A knockout after the timer has expired changes no
        // score but still ends the round and shows game over again.
        if (gameState == VersusGameState.Fight)
        {
            winner = knocker.stats.playerIndex;
            scores[knocker.stats.playerIndex]++;
            StatisticsManager.OnVersusGameEnded(knocker.stats.playerIndex);
        }

        GameServices.allowPlayerInput = false;
        persistentScores = scores;
        gameState = VersusGameState.KnockoutOther;
        
        hud.OnGameOver();
        
        base.OnKnockout(knocker, knockee);
    }

    public override string GetTimeLeftString()
    {
        if(gameState != VersusGameState.Fight)
        {
            return string.Empty;
        }

        // Above 10 s it shows whole seconds (45.3 → "45"); at 10 s or less it shows one decimal
        // (7.46 → "7.5").
        return matchTime.ToString(matchTime > 10 ? "00" : "0.0");
    }

    public override string GetCombinedScoreString()
    {
        switch(winner) {
            case -1:
                return "TIED!";
            case 0:
                return "PLAYER 1 WINS!";
            case 1:
                return "PLAYER 2 WINS!";
        }
        return string.Empty;
    }
    #endregion
}
