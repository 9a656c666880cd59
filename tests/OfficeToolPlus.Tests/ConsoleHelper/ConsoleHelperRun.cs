using System.Diagnostics;

namespace OfficeToolPlus.Tests.ConsoleHelper;

/// <summary>
/// Runs the built console helper as its users do, in a working folder of the test's own.
/// </summary>
internal static class ConsoleHelperRun
{
    internal static (int ExitCode, string Output) Run(string workingDirectory, IDictionary<string, string>? environment, params string[] args)
    {
        var startInfo = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = workingDirectory,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Office Tool Plus.Console.dll"));
        foreach (var arg in args) startInfo.ArgumentList.Add(arg);
        foreach (var pair in environment ?? new Dictionary<string, string>()) startInfo.Environment[pair.Key] = pair.Value;

        using var process = Process.Start(startInfo)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output + error.Result);
    }

    internal static string NewFolder()
    {
        var folder = Directory.CreateTempSubdirectory("otp-test-").FullName;
        return folder;
    }

    /// <summary>
    /// The lines in which the script below reported its tokens; the helper's relay may put blank
    /// lines between them.
    /// </summary>
    internal static string[] TokenLines(string output) => output.Split('\n').Where(line => line.StartsWith("arg")).ToArray();

    /// <summary>
    /// Places a script under the main app's name that prints each token it receives, then one
    /// line in the logger's four-field format.
    /// </summary>
    internal static void PlaceMainAppScript(string folder)
    {
        var script = Path.Combine(folder, "Office Tool Plus.exe");
        File.WriteAllText(script, "#!/bin/sh\nfor a in \"$@\"; do echo \"arg:$a\"; done\necho \"argc:$#\"\nprintf '2026-01-01T00:00:00\\tWarning\\tTest\\trelayed\\n'\n");
        File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }
}
