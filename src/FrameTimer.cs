/*
 * Measures scaled frame time. Start adds OnFrame to the ProgressHub update delegate and starts a
 * stopwatch. Each hub tick then stores the elapsed seconds times TimeScale and restarts timing.
 */
using System;
using System.Diagnostics;

public static partial class FrameTimer
{
    private static float timeScale;
    private static float frameDelta;
    private static readonly float defaultScale = 1f;
    private static readonly Stopwatch stopwatch = new Stopwatch();

    static FrameTimer()
    {
        // TimeScale starts at 1, so FrameDelta is real seconds until a caller changes it.
        timeScale = defaultScale;
    }

    public static float TimeScale()
    {
        return timeScale;
    }

    public static void TimeScale(float value)
    {
        timeScale = value;
    }

    public static float FrameDelta()
    {
        return frameDelta;
    }

    public static void FrameDelta(float value)
    {
        frameDelta = value;
    }

    public static void Start()
    {
        ProgressHub hub = ProgressHub.GetInstance();
        // Delegate.Combine keeps any handlers already on the hub and adds OnFrame after them.
        hub.SetUpdateHandler((ProgressHub.ProgressHandler)Delegate.Combine(hub.GetUpdateHandler(), new ProgressHub.ProgressHandler(OnFrame)));
        stopwatch.Start();
    }

    /// <summary>
    /// Runs on each hub tick: the scaled time since the previous frame becomes FrameDelta.
    /// </summary>
    private static void OnFrame()
    {
        // For example, 0.02 s elapsed with scale 0.5 gives a FrameDelta of 0.01.
        frameDelta = (float)stopwatch.Elapsed.TotalSeconds * timeScale;
        stopwatch.Restart();
    }
}
