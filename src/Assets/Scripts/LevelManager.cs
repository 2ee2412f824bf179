/*
 * Keeps one persistent manager that places the selected Level prefab at the origin, replaces any
 * previous instance, and rebuilds the level after every scene load.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {

    public static LevelManager instance { get; private set; }

    public Level[] levels;
    public Level currentLevel { get; private set; }
    public int selectedLevel = 0;

    public bool isLevelLoadRequested;
    public string levelToLoad;

    /// <summary>
    /// The first instance survives scene loads; any later copy destroys its own game object at
    /// once.
    /// </summary>
    void Awake() {
        if (instance) {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this);
    }

    void Start() {
        SetPreferredLevel(0, true);
    }

    /// <summary>
    /// A pending request builds the selected level for play; otherwise the level is rebuilt with
    /// force, so the character previews are placed again.
    /// </summary>
    void OnLevelWasLoaded(int id) {
        // If it's the gameplay level
        if (isLevelLoadRequested) {
            CreateLevel();
            isLevelLoadRequested = false;

        } else {
            SetPreferredLevel(selectedLevel, true);
        }
    }

    void CreateLevel() {
        if (currentLevel) {
            DestroyImmediate(currentLevel.gameObject);
        }
        currentLevel = Instantiate(levels[selectedLevel], Vector3.zero, Quaternion.identity);
    }

    public void SetLevel(int index) {
        selectedLevel = index;
        CreateLevel();
    }

    public void SetLevel() {
        CreateLevel();
    }

    /// <summary>
    /// Returns false and changes nothing when index is already selected and force is false;
    /// otherwise builds the level and moves the character previews into it.
    /// </summary>
    public bool SetPreferredLevel(int index, bool force = false) {
        if (index == selectedLevel && !force) {
            return false;
        }

        selectedLevel = index;
        CreateLevel();

        CharacterCustomizer.instance.SetPreviewPositions(currentLevel);

        return true;
    }

}
