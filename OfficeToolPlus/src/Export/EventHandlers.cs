namespace OfficeToolPlus.Export
{
    /// <summary>
    /// Raised with each progress message of a long-running Office task.
    /// </summary>
    public delegate void ProgressChangedEventHandler(object sender, ProcessingEventArgs e);

    /// <summary>
    /// Raised once when a long-running Office task has finished.
    /// </summary>
    public delegate void FinishedEventHandler(object sender, FinishedEventArgs e);
}
