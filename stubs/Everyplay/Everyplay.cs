// Stand-in for the Everyplay screen-recording plug-in (not its code): recording start/stop with their callbacks,
// a blank thumbnail, and on stop a small .mp4 file under Application.temporaryCachePath, as the recorder leaves
// one. Nothing is captured. State is kept for a test to read (IsRecording).
using System;
using System.IO;
using UnityEngine;

public static class Everyplay
{
    // The first box of an MP4 file ("ftyp", brand isom): enough for a file that players take for a video.
    private static readonly byte[] Mp4 = { 0, 0, 0, 16, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0 };

    private static Texture2D _thumbnailTarget;
    private static int _sessions;

    public static event Action<bool> ReadyForRecording;

    public static event Action RecordingStarted;

    public static event Action RecordingStopped;

    public static event Action<Texture2D, bool> ThumbnailTextureReady;

    // Stand-in only: false makes IsSupported() report a device that cannot record.
    public static bool Supported { get; set; } = true;

    public static bool IsRecording { get; private set; }


    // Stand-in only: a fresh process (no listeners, nothing recorded).
    public static void Reset()
    {
        ReadyForRecording = null;
        RecordingStarted = null;
        RecordingStopped = null;
        ThumbnailTextureReady = null;
        Supported = true;
        IsRecording = false;
        _thumbnailTarget = null;
    }

    public static bool IsSupported()
    {
        return Supported;
    }

    public static void SetLowMemoryDevice(bool lowMemory)
    {
    }

    public static void SetMotionFactor(int factor)
    {
    }

    public static void SetTargetFPS(int fps)
    {
    }

    public static void Initialize()
    {
        ReadyForRecording?.Invoke(Supported);
    }

    public static void StartRecording()
    {
        if (IsRecording)
        {
            return;
        }
        IsRecording = true;
        RecordingStarted?.Invoke();
    }

    public static void StopRecording()
    {
        if (!IsRecording)
        {
            return;
        }
        IsRecording = false;
        string folder = Path.Combine(Application.temporaryCachePath, "everyplay", "session" + ++_sessions);
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "screens.mp4");
        File.WriteAllBytes(file, Mp4);
        RecordingStopped?.Invoke();
    }

    public static void SetThumbnailTargetTexture(Texture2D texture)
    {
        _thumbnailTarget = texture;
    }

    // The thumbnail goes into the target texture (blank here), reported as portrait.
    public static void TakeThumbnail()
    {
        if (IsRecording && _thumbnailTarget != null)
        {
            ThumbnailTextureReady?.Invoke(_thumbnailTarget, true);
        }
    }
}
