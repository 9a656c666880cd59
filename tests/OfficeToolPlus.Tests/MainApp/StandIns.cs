namespace OfficeToolPlus.Tests.MainApp;

/// <summary>
/// Puts the repository's stubs/ folder (setup.exe, cscript) first on PATH, for the programs the
/// main app's code starts.
/// </summary>
internal static class StandIns
{
    private static readonly Lazy<string> Folder = new(() =>
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory.FullName, "stubs", "setup.exe"))) directory = directory.Parent!;
        var stubs = Path.Combine(directory.FullName, "stubs");
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        return stubs;
    });

    internal static void PutOnPath() => _ = Folder.Value;
}
