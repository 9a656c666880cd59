namespace OfficeToolPlus.Services.Interfaces
{
    public interface ITaskScheduleService
    {
        /// <summary>
        /// Stops every scheduled task.
        /// </summary>
        void DestroyAllTask();
    }
}
