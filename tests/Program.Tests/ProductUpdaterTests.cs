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
        ConcurrentDictionary<int, bool> stages = new ConcurrentDictionary<int, bool>();
        ManualResetEventSlim completed = new ManualResetEventSlim();
        UpdateSettings.Set_Result(UpdateSettings.UpdateResult.NULL);
        ProductUpdater updater = new ProductUpdater();
        updater.AddProgressListener((sender, e) => stages[e.ProgressPercentage] = true);
        updater.AddCompletedListener((sender, e) => completed.Set());

        updater.StartWorker();

        Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
        Assert.Equal(UpdateSettings.UpdateResult.ERROR_MANUFACTURER, UpdateSettings.Get_Result());
        SpinWait.SpinUntil(() => stages.Count >= 2, TimeSpan.FromSeconds(5));
        Assert.Equal(new[] { 1, 2 }, stages.Keys.OrderBy(stage => stage));
    }
}
