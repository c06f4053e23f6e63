using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;

/// <summary>
/// A frame loop for short routines, ticking on the dispatcher of the thread that first asks for it
/// (the window's): each tick calls the update handler, then steps every running routine once.
/// </summary>
public sealed class ProgressHub
{
    public delegate void ProgressHandler();

    private static ProgressHub instance;
    private ProgressHandler updateHandler;
    private readonly List<Routine> routines = new List<Routine>();
    private readonly DispatcherTimer timer;

    private ProgressHub()
    {
        timer = new DispatcherTimer(TimeSpan.FromMilliseconds(16), DispatcherPriority.Normal, OnTick, Dispatcher.CurrentDispatcher);
        timer.Start();
    }

    public static ProgressHub GetInstance()
    {
        if (instance == null)
        {
            instance = new ProgressHub();
        }
        return instance;
    }

    public ProgressHandler GetUpdateHandler()
    {
        return updateHandler;
    }

    public void SetUpdateHandler(ProgressHandler value)
    {
        updateHandler = value;
    }

    /// <summary>
    /// Runs the routine to its first yield at once; the handle it returns can itself be yielded by
    /// another routine, which then waits until this one has finished.
    /// </summary>
    public Routine StartRoutine(IEnumerator body)
    {
        Routine routine = new Routine(body);
        routine.Step();
        if (!routine.IsFinished)
        {
            routines.Add(routine);
        }
        return routine;
    }

    /// <summary>
    /// Yields once a frame until the summed FrameTimer.FrameDelta() reaches the seconds.
    /// </summary>
    public IEnumerator WaitSeconds(float seconds)
    {
        float elapsed = 0f;
        while (elapsed < seconds)
        {
            yield return null;
            elapsed += FrameTimer.FrameDelta();
        }
    }

    private void OnTick(object sender, EventArgs e)
    {
        if (updateHandler != null)
        {
            updateHandler();
        }
        foreach (Routine routine in routines.ToArray())
        {
            routine.Step();
        }
        routines.RemoveAll(routine => routine.IsFinished);
    }

    public sealed class Routine
    {
        private readonly IEnumerator body;

        internal Routine(IEnumerator body)
        {
            this.body = body;
        }

        public bool IsFinished { get; private set; }

        internal void Step()
        {
            Routine awaited = body.Current as Routine;
            if (awaited == null || awaited.IsFinished)
            {
                IsFinished = !body.MoveNext();
            }
        }
    }
}
