/*
 * Runs nested ProgressHub routines on a WPF dispatcher to check their order and that a 0.2 s wait
 * covers at least 0.2 s of summed frame deltas.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Xunit;

public class ProgressHubTests
{
    [Fact]
    public void RoutinesRunToTheirFirstYieldThenWaitOnTheHubsTicks()
    {
        FrameTimer.Start();
        ProgressHub hub = ProgressHub.GetInstance();
        double summed = 0;
        // Each hub tick adds that tick's FrameDelta to summed, so elapsed routine time can be
        // measured.
        hub.SetUpdateHandler(hub.GetUpdateHandler() + (() => summed += FrameTimer.FrameDelta()));
        Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        List<string> steps = new List<string>();
        double waited = 0;

        IEnumerator Child()
        {
            steps.Add("child start");
            double start = summed;
            yield return hub.StartRoutine(hub.WaitSeconds(0.2f));
            waited = summed - start;
            steps.Add("child end");
        }

        IEnumerator Parent()
        {
            steps.Add("parent start");
            yield return null;
            yield return hub.StartRoutine(Child());
            steps.Add("parent end");
            dispatcher.InvokeShutdown();
        }

        hub.StartRoutine(Parent());
        // StartRoutine runs the routine synchronously up to its first yield.
        Assert.Equal(new[] { "parent start" }, steps);

        // This timer shuts the dispatcher down after 10 s if Parent never reaches its own shutdown
        // call.
        using (new Timer(state => dispatcher.InvokeShutdown(), null, 10000, Timeout.Infinite))
        {
            Dispatcher.Run();
        }

        Assert.Equal(new[] { "parent start", "child start", "child end", "parent end" }, steps);
        // The 1 ms tolerance allows for rounding in the float wait.
        Assert.True(waited >= 0.199, "resumed after " + waited + " s of ticks");
        Assert.True(FrameTimer.FrameDelta() > 0f);
    }
}
