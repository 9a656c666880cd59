/*
 * Runs the built console helper as a separate dotnet process in a fresh temporary folder and
 * checks its exit code and combined output. The help and info tests read only the helper's own
 * text, and the copy test checks files on disk. The last three tests place a shell script under
 * the main app's name, so the tokens it echoes back show how the helper forwards its arguments.
 */
namespace OfficeToolPlus.Tests.ConsoleHelper;

public class ProgramTests
{
    [Theory]
    [InlineData]
    [InlineData("/help")]
    public void PrintsHelpWithoutArgumentsOrWithHelpSwitch(params string[] args)
    {
        var (exitCode, output) = ConsoleHelperRun.Run(ConsoleHelperRun.NewFolder(), null, args);

        Assert.Equal(0, exitCode);
        Assert.Contains("Deploy commands", output);
        Assert.Contains("/rstsppsvc", output);
    }

    [Fact]
    public void InfoPrintsSystemLinesAndTheAppVersionBesideTheMainApp()
    {
        var folder = ConsoleHelperRun.NewFolder();
        // Any managed assembly carries a version; the helper's own stands in for the main app.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Office Tool Plus.Console.dll"), Path.Combine(folder, "Office Tool Plus.exe"));
        // Both variables are given known values so the listing can be checked. The last assertion
        // expects two tabs between a variable's name and its value.
        var environment = new Dictionary<string, string> { ["ProgramW6432"] = @"C:\Program Files", ["CommonProgramW6432"] = @"C:\Program Files\Common Files" };

        var (exitCode, output) = ConsoleHelperRun.Run(folder, environment, "/info");

        Assert.Equal(0, exitCode);
        Assert.Contains("OS version: ", output);
        Assert.Contains("Runtime version: .NET", output);
        Assert.Contains("App version: 1.0.0", output);
        Assert.Contains("%CommonProgramW6432%\t\tC:\\Program Files\\Common Files", output);
    }

    [Fact]
    public void CopiesTheWholeTreeWithProgress()
    {
        var folder = ConsoleHelperRun.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "src", "sub"));
        File.WriteAllText(Path.Combine(folder, "src", "a.txt"), "a");
        File.WriteAllText(Path.Combine(folder, "src", "sub", "b.txt"), "b");

        var (exitCode, output) = ConsoleHelperRun.Run(folder, null, "/cpdir", "src", "/todir", "dest");

        Assert.Equal(0, exitCode);
        // The progress line reaches 100.00 % when the copy completes, and the nested b.txt shows
        // that the copy recurses into subfolders.
        Assert.Contains("100.00 %", output);
        Assert.Equal("b", File.ReadAllText(Path.Combine(folder, "dest", "sub", "b.txt")));
        Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "dest", "a.txt")));
    }

    [Fact]
    public void ForwardsModeCommandsWithTheSameTokensAndRelaysOutput()
    {
        var folder = ConsoleHelperRun.NewFolder();
        ConsoleHelperRun.PlaceMainAppScript(folder);

        var (_, output) = ConsoleHelperRun.Run(folder, null, "deploy", "/add", "ProPlus2021Volume_en-us|VisioPro2021Volume_en-us", "/srcpath", @"D:\Office Files");

        // The pipe-separated product list and the path containing a space each arrive as a single
        // token, and argc:5 shows that no token was split or added.
        Assert.Equal(["arg:deploy", "arg:/add", "arg:ProPlus2021Volume_en-us|VisioPro2021Volume_en-us", "arg:/srcpath", @"arg:D:\Office Files", "argc:5"],
            ConsoleHelperRun.TokenLines(output));
        Assert.Contains("2026-01-01T00:00:00\tWarning\tTest\trelayed", output);
    }

    [Fact]
    public void StartLaunchesTheMainAppWithoutArguments()
    {
        var folder = ConsoleHelperRun.NewFolder();
        ConsoleHelperRun.PlaceMainAppScript(folder);

        var (_, output) = ConsoleHelperRun.Run(folder, null, "/start", "/log", "/lang", "en-us");

        // The script sees zero tokens even though /log and /lang follow /start.
        Assert.Equal(["argc:0"], ConsoleHelperRun.TokenLines(output));
    }

    [Fact]
    public void OtherSwitchesAreForwardedAsKeyValueWithoutTheLogSwitch()
    {
        var folder = ConsoleHelperRun.NewFolder();
        ConsoleHelperRun.PlaceMainAppScript(folder);

        var (_, output) = ConsoleHelperRun.Run(folder, null, "/log", "/Lang", "en us");

        // The switch name arrives lowercased (/Lang becomes /lang), /log is dropped, and the value
        // with a space stays one token.
        Assert.Equal(["arg:/lang", "arg:en us", "argc:2"], ConsoleHelperRun.TokenLines(output));
    }
}
