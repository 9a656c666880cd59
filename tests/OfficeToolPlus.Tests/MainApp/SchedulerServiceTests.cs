/*
 * Checks that a task on the shared scheduler runs at least twice within five seconds and stops
 * running once all tasks are destroyed.
 */
using OfficeToolPlus.Functions.TaskScheduler;

namespace OfficeToolPlus.Tests.MainApp;

public class SchedulerServiceTests
{
    [Fact]
    public void TasksRepeatUntilAllAreDestroyed()
    {
        var runs = 0;
        SchedulerService.Instance.ScheduleTask(20, () => Interlocked.Increment(ref runs));
        Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref runs) >= 2, 5000));

        SchedulerService.Instance.DestroyAllTask();
        // A run already handed to the thread pool may still finish.
        Thread.Sleep(250);
        var stopped = Volatile.Read(ref runs);
        // A further 200 ms with no new run shows that no timer is still firing.
        Thread.Sleep(200);

        Assert.Equal(stopped, Volatile.Read(ref runs));
    }
}
