/*
 * Drives ProductUpdater's background run through its progress and completion listeners, with
 * progress percentages used as stage numbers.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Xunit;

public class ProductUpdaterTests
{
    [Fact]
    public void UpdateRunEndsAtTheManufacturerCheckAfterStagesOneAndTwo()
    {
        // Progress events can arrive on other threads, so a concurrent dictionary records them.
        ConcurrentDictionary<int, bool> stages = new ConcurrentDictionary<int, bool>();
        ManualResetEventSlim completed = new ManualResetEventSlim();
        // UpdateSettings holds the result statically, so it is reset before the run.
        UpdateSettings.Set_Result(UpdateSettings.UpdateResult.NULL);
        ProductUpdater updater = new ProductUpdater();
        updater.AddProgressListener((sender, e) => stages[e.ProgressPercentage] = true);
        updater.AddCompletedListener((sender, e) => completed.Set());

        updater.StartWorker();

        Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
        // The run is expected to end with ERROR_MANUFACTURER.
        Assert.Equal(UpdateSettings.UpdateResult.ERROR_MANUFACTURER, UpdateSettings.Get_Result());
        // Progress reports may still be in flight when completion fires, so this waits up to 5 s
        // for both stages.
        SpinWait.SpinUntil(() => stages.Count >= 2, TimeSpan.FromSeconds(5));
        Assert.Equal(new[] { 1, 2 }, stages.Keys.OrderBy(stage => stage));
    }

    [Fact]
    public void PausedRunHoldsAfterStageOneUntilResumed()
    {
        ManualResetEventSlim stageOne = new ManualResetEventSlim();
        ManualResetEventSlim completed = new ManualResetEventSlim();
        ProductUpdater updater = new ProductUpdater();
        updater.AddProgressListener((sender, e) => { if (e.ProgressPercentage == 1) stageOne.Set(); });
        updater.AddCompletedListener((sender, e) => completed.Set());
        // Pausing before the start is expected to let stage one report and then hold the worker.
        updater.SetPaused(true);

        updater.StartWorker();

        Assert.True(stageOne.Wait(TimeSpan.FromSeconds(30)));
        // Completing within these 3 s would mean the pause was ignored.
        Assert.False(completed.Wait(TimeSpan.FromSeconds(3)));
        updater.SetPaused(false);
        Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
    }
}
