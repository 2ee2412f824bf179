/*
 * Tracks the player's XP and level as a persistent singleton stored in PlayerPrefs. AddXP turns a
 * match result into XP and carries it through as many level-ups as it covers. For each level
 * segment it queues one LevelingInfo, so a UI can animate a bar from leftProgress to
 * rightProgress. showLevelingUI reports, once, that new results are waiting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerLevel : MonoBehaviour {

	public int baseXPLevel = 100;

    // XP given
    public int xpForKnockout = 10;
    public int xpForLandedPunch = 1;

    public int xpForGamePlayed = 1;

    public static PlayerLevel instance { get; private set; }

	/// <summary>
	/// One bar segment: the start and end fractions of a level, and the level reached after filling
	/// it.
	/// </summary>
	public struct LevelingInfo {
		public float leftProgress;
		public float rightProgress;
		public int nextLevel;
	}

	public Queue<LevelingInfo> levelingInfo;
	private bool _showLevelingUI = false;

    void Awake () {
		if (instance){
			Destroy(gameObject);
            return;
		}
        DontDestroyOnLoad(gameObject);
		instance = this;
		levelingInfo = new Queue<LevelingInfo>();
	}

    public static int CurrentLevel {
        get {
            return instance.level;
        }
    }

    public bool levelUpEncountered = false;
    public bool reset;
    public bool unlockAll;

    void Start() {

        // Writes zeroed values that Load then reads straight back.
        if (reset) {
            xp = 0;
            level = 1;
            Save();
        }

        Load();

        // The raised level is kept only in memory until the next AddXP saves it.
        if (unlockAll) {
            level = 115;
        }
    }

	public int levelXPLimits = 0;
    int xp = 0;
    int level = 0;

    

    /// <summary>
    /// Each pass fills the current level up to level times baseXPLevel. Example: baseXPLevel 100,
    /// level 2, xp 150, 20 punches and 3 knockouts give 51. The limit is 200, so 50 fills level 2
    /// and queues 0.75 to 1. The player is now level 3 with xp 0, and the last 1 XP queues 0 to
    /// 1/300. Returns true.
    /// </summary>
    public bool AddXP(int punchesLanded, int knockouts) {
		levelUpEncountered = false;
		levelingInfo = new Queue<LevelingInfo>();

        int wholeAmount = xpForGamePlayed + punchesLanded * xpForLandedPunch + knockouts * xpForKnockout;
		LevelingInfo info = new LevelingInfo();
		info.leftProgress = currentLevelProgress;
		info.rightProgress = currentLevelProgress;
		info.nextLevel = level + 1;
		// With nothing gained, one unchanged segment is still queued so the UI has something to
		// show.
		if (wholeAmount == 0) levelingInfo.Enqueue(info);
        while (wholeAmount > 0) {
            // Get Next limit
            int limit = level * baseXPLevel;
            // Calclate amount left to level
            if (xp + wholeAmount >= limit) {
                // we have the full amount to next level
                int remain = xp; //  already have part of the needed amount
                xp = limit;       // set xp to max limit to 

                wholeAmount -= limit - remain; // remove it from the total amount

				info.rightProgress = currentLevelProgress;

				level++;           // increase player level
                xp = 0;            // start from scratch for new level

				levelingInfo.Enqueue(info);
				info = new LevelingInfo();
				info.leftProgress = 0;
				info.rightProgress = currentLevelProgress;
				info.nextLevel = level + 1;

				levelUpEncountered = true;
            } else {
                // Just add amount and exit
                xp += wholeAmount;
                wholeAmount = 0;

				info.rightProgress = currentLevelProgress;
				levelingInfo.Enqueue(info);
            }
        }

		_showLevelingUI = true;

        Save();   // Save everything

        return levelUpEncountered;
    }

	/// <summary>
	/// Returns true once after each AddXP, then clears the flag.
	/// </summary>
	public bool showLevelingUI {
		get {
			if (_showLevelingUI) {
				_showLevelingUI = false;
				return true;
			}
			return false;
		}
	}

    public int playerLevel {
        get {
            return level;
        }
    }


	/// <summary>
	/// Fraction of the current level filled, clamped to 0 to 1; GetProgress does the same for given
	/// values.
	/// </summary>
	public float currentLevelProgress {
		get {
			return Mathf.Clamp((float)xp / (level * baseXPLevel), 0, 1);
		}
	}

	public float GetProgress(float _xp, int _level) {
		return Mathf.Clamp( _xp / (_level * baseXPLevel), 0, 1);
	}

    void Save() {
        PlayerPrefs.SetInt("LANRATO_PLAYER_XP", xp);
        PlayerPrefs.SetInt("LANRATO_PLAYER_LEVEL", level);
    }

    void Load() {
        // With nothing saved, the player starts at level 1 with no XP.
        xp = PlayerPrefs.GetInt("LANRATO_PLAYER_XP", 0);
        level = PlayerPrefs.GetInt("LANRATO_PLAYER_LEVEL", 1);
    }

}
