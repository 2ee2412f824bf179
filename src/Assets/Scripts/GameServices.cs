using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class GameServices : MonoBehaviour {

    public static GameServices instance { get; private set; }

    public bool destroyAllSavedData = false;
    public bool useTouchscreenControls;
    public Material weaponPickupHighlightMaterial;

    public bool disableAds = false;
    public string androidAdvertisementAppID;
    public string iosAdvertisementAppID;
    public bool advertisementTestMode = false;
    public bool alwaysShowAds = false;

    [Range(30, 666)]
    public int targetFrameRate = 60;

    private void Awake() {
        if (instance) {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this);

        if (destroyAllSavedData) {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            destroyAllSavedData = false;
        }
 
        Everyplay.SetDisableSingleCoreDevices(false);
        Everyplay.SetLowMemoryDevice(SystemInfo.systemMemorySize < 1024);
        Everyplay.Initialize();

        InitAds();
        Application.targetFrameRate = targetFrameRate;
    }

    void Start() {
        Everyplay.ReadyForRecording += OnReadyForRecording;
    }

    void Update() {
        if (destroyAllSavedData) {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            destroyAllSavedData = false;
        }
    }

    public static bool isEveryplayReady { get; private set; }
    public static bool allowPlayerInput { get; set; }
    public static bool player1FirstGame {
        get {
            int playCount = PlayerPrefs.GetInt("LANRATO_P1_PLAYCOUNT", 0);
            PlayerPrefs.SetInt("LANRATO_P1_PLAYCOUNT", playCount + 1);
            PlayerPrefs.Save();

            return playCount <= 3;
        }
    }
    public static bool player2FirstGame {
        get {
            int playCount = PlayerPrefs.GetInt("LANRATO_P2_PLAYCOUNT", 0);
            PlayerPrefs.SetInt("LANRATO_P2_PLAYCOUNT", playCount + 1);
            PlayerPrefs.Save();

            return playCount <= 3;
        }
    }

    public void OnReadyForRecording(bool enabled) {
        isEveryplayReady = enabled;
    }

    public void StartRecording() {
        if (isEveryplayReady) { 
            Everyplay.StartRecording();
        }
    }

    public void StopRecording() {
        if (isEveryplayReady) { 
            Everyplay.StopRecording();
        }
    }

    public void PauseRecording() {
        if (isEveryplayReady) { 
            Everyplay.PauseRecording();
        }
    }

    public void ResumeRecording() {
        if (isEveryplayReady) {
            Everyplay.ResumeRecording();
        }
    }

    public void WatchReplay() {
        if (isEveryplayReady) { 
          Everyplay.PlayLastRecording();
        }
    }

    public void ShareReplay() {
        if (isEveryplayReady) {
            Everyplay.ShowSharingModal();
        }
    }

    public void SetReplayMetadata(Dictionary<string, object> data) {
        if (isEveryplayReady) {
            Everyplay.SetMetadata(data);
        }
    }

    void InitAds() {
        if (alwaysShowAds) {
            disableAds = false;
        }

        if (Advertisement.isSupported && !disableAds) {
            #if UNITY_ANDROID
            Advertisement.Initialize(androidAdvertisementAppID, advertisementTestMode);
            #elif UNITY_IOS
            Advertisement.Initialize(iosAdvertisementAppID, advertisementTestMode);
            #endif
        }
    }

    public void ShowAD() {
        if (disableAds) {
            return;
        }       

        var options = new ShowOptions();
        options.resultCallback = delegate(ShowResult result) {
            Debug.Log(result.ToString());
        };

        Advertisement.Show(null, options);
    }

}
