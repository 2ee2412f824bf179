// Stand-in for the Everyplay replay-recording SDK (class Everyplay). The recording and sharing service is
// not rebuilt: it keeps whether it is ready, recording or paused and the metadata it was given, and
// prints what it would show.
using System;
using System.Collections.Generic;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);

    static ReadyForRecordingDelegate readyHandlers;
    public static bool IsReady { get; private set; }
    public static bool IsRecording { get; private set; }
    public static bool IsPaused { get; private set; }
    public static bool DisableSingleCoreDevices { get; private set; }
    public static bool LowMemoryDevice { get; private set; }
    public static Dictionary<string, object> Metadata { get; private set; } = new Dictionary<string, object>();

    // A handler added once it is ready hears at once that recording is ready.
    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add { readyHandlers += value; if (IsReady) value(true); }
        remove { readyHandlers -= value; }
    }

    public static void SetDisableSingleCoreDevices(bool disable) => DisableSingleCoreDevices = disable;
    public static void SetLowMemoryDevice(bool lowMemory) => LowMemoryDevice = lowMemory;

    public static void Initialize()
    {
        if (IsReady) return;
        IsReady = true;
        readyHandlers?.Invoke(true);
    }

    public static void StartRecording() { IsRecording = true; IsPaused = false; }
    public static void StopRecording() { IsRecording = false; IsPaused = false; }
    public static void PauseRecording() { if (IsRecording) IsPaused = true; }
    public static void ResumeRecording() { IsPaused = false; }
    public static void SetMetadata(Dictionary<string, object> data)
    {
        foreach (var kv in data) Metadata[kv.Key] = kv.Value;
    }
    /// <summary>
    /// Both only print a line here, whereas the Everyplay SDK opens its own video player and
    /// sharing view.
    /// </summary>
    public static void PlayLastRecording() => Console.WriteLine("Everyplay: playing the last recording");
    public static void ShowSharingModal() => Console.WriteLine("Everyplay: sharing the last recording");

    // Forgets its state, for a fresh start of the game.
    public static void Reset()
    {
        readyHandlers = null;
        IsReady = IsRecording = IsPaused = false;
        Metadata = new Dictionary<string, object>();
    }
}
