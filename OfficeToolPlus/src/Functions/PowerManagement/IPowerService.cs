namespace OfficeToolPlus.Functions.PowerManagement
{
    /// <summary>
    /// The three session and machine power actions, one method each.
    /// </summary>
    public interface IPowerService
    {
        void LogOff();

        void Reboot();

        void Shutdown();
    }
}
