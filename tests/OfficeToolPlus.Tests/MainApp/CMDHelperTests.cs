using OfficeToolPlus.Core.Helper;
using OfficeToolPlus.Functions.Logger;

namespace OfficeToolPlus.Tests.MainApp;

public class CMDHelperTests
{
    [Fact]
    public void WithoutAModeTheMainWindowOpens()
    {
        var helper = new CMDHelper();
        // The first element is the executable name, as in a raw command line, and /lang names no
        // mode.
        helper.ParseCommands(["Office Tool Plus.exe", "/lang", "en-us"]);

        Assert.True(helper.ExecuteCommand());
    }

    [Fact]
    public void DeployWritesTheConfigurationAndRunsTheDeploymentToolWithIt()
    {
        StandIns.PutOnPath();
        var helper = new CMDHelper();
        helper.ParseCommands(["Office Tool Plus.exe", "deploy", "/add", "ProPlus2021Volume_en-us,fr-fr|VisioPro2021Volume_en-us",
            "/ProPlus2021Volume.exclapps", "Access,OneNote", "/channel", "PerpetualVL2021", "/display", "false", "/acpteula"]);

        Assert.False(helper.ExecuteCommand());

        // Each line the stand-in setup.exe printed is a log line: its arguments, then the file.
        var logs = new StringLogger().GetLogs();
        // LastIndexOf picks the most recent deploy run, because the logger's text may also hold
        // earlier ones.
        var start = logs.LastIndexOf("\tdeploy\tsetup.exe /configure ", StringComparison.Ordinal);
        Assert.True(start >= 0, logs);
        // Keeps the lines before the one ending in Done. and takes only the last tab-separated
        // field of each, so timestamps and levels drop out.
        var run = string.Join("\n", logs[start..].Split('\n').TakeWhile(line => !line.EndsWith("\tDone.")).Select(line => line.Split('\t').Last().Trim()));
        Assert.Contains("Configuration.xml\n<Configuration>\n<Add OfficeClientEdition=\"32\" Channel=\"PerpetualVL2021\">\n" +
                        "<Product ID=\"ProPlus2021Volume\">\n<Language ID=\"en-us\" />\n<Language ID=\"fr-fr\" />\n" +
                        "<ExcludeApp ID=\"Access\" />\n<ExcludeApp ID=\"OneNote\" />\n</Product>\n" +
                        "<Product ID=\"VisioPro2021Volume\">\n<Language ID=\"en-us\" />\n</Product>\n</Add>\n" +
                        "<Display Level=\"None\" AcceptEULA=\"True\" />\n</Configuration>", run);
        // Deletes the configuration files matching this pattern from the temp folder.
        foreach (var file in Directory.GetFiles(Path.GetTempPath(), "OTP_*Configuration.xml")) File.Delete(file);
    }
}
