namespace OfficeToolPlus.Functions.Server
{
    /// <summary>
    /// One program offered by the server's info document.
    /// </summary>
    public class AppLauncher
    {
        public string AppName { get; set; } = string.Empty;

        public string AppIcon { get; set; } = string.Empty;

        public string AppToolTip { get; set; } = string.Empty;

        public string AppCommand { get; set; } = string.Empty;

        public string AppUrl { get; set; } = string.Empty;
    }
}
