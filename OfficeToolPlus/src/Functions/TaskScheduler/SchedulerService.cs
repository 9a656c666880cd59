using System;
using System.Collections.Generic;
using System.Threading;
using OfficeToolPlus.Services.Interfaces;

namespace OfficeToolPlus.Functions.TaskScheduler
{
    /// <summary>
    /// Runs tasks repeatedly on timer threads, each at its own interval, until they are destroyed.
    /// </summary>
    public class SchedulerService : ITaskScheduleService
    {
        public static SchedulerService Instance { get; } = new();

        private readonly List<Timer> timers = new();

        private SchedulerService()
        {
        }

        public void ScheduleTask(double interval, Action task)
        {
            var period = TimeSpan.FromMilliseconds(interval);
            // The first run comes one full period after scheduling. The list keeps the timer
            // referenced so it is not collected.
            lock (timers) timers.Add(new Timer(_ => task(), null, period, period));
        }

        public void DestroyTask()
        {
            lock (timers)
            {
                // This stops every scheduled task at once. A callback already running can still
                // finish after Dispose.
                timers.ForEach(timer => timer.Dispose());
                timers.Clear();
            }
        }

        public void DestroyAllTask() => DestroyTask();
    }
}
