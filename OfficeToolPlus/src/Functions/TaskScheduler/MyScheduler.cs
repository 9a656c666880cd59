/*
 * Passes an interval in milliseconds and an action, or a teardown request, to the shared
 * SchedulerService instance.
 */
using System;

namespace OfficeToolPlus.Functions.TaskScheduler
{
    public static class MyScheduler
    {
        public static void TaskInMilliseconds(double interval, Action task)
        {
            SchedulerService.Instance.ScheduleTask(interval, task);
        }

        public static void DestroyTask()
        {
            SchedulerService.Instance.DestroyTask();
        }
    }
}
