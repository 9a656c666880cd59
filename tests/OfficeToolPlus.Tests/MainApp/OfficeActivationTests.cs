using OfficeToolPlus.Office;

namespace OfficeToolPlus.Tests.MainApp;

public class OfficeActivationTests
{
    private static (List<string> Progress, bool Finished) Run(Action<OfficeActivation> command)
    {
        var script = Path.Combine(Directory.CreateTempSubdirectory("otp-ospp-").FullName, "ospp.vbs");
        File.WriteAllText(script, string.Empty);
        var activation = new OfficeActivation(script);
        var progress = new List<string>();
        using var finished = new ManualResetEventSlim();
        // The script's full path is replaced by its file name, so the expected text does not
        // depend on the temp folder.
        activation.ProgressChanged += (_, e) => progress.Add(e.ProgressInfo.Replace(script, "ospp.vbs"));
        activation.ProgressFinished += (_, _) => finished.Set();

        command(activation);

        return (progress, finished.Wait(10000));
    }

    [Fact]
    public void RunsTheScriptWithTheSanitizedSwitchThenReportsItsOutputAndFinishes()
    {
        StandIns.PutOnPath();

        var (progress, finished) = Run(activation => activation.InstallKey("AAAAA-BBBBB \"/x"));

        Assert.True(finished);
        // The space and the quote are removed from the key before it goes into the /inpkey switch.
        Assert.Equal("cscript //Nologo ospp.vbs /inpkey:AAAAA-BBBBB/x\n", Assert.Single(progress));
    }

    [Fact]
    public void FinishesWhenTheProgramCannotStart()
    {
        // The cleaning tool ships beside the Windows app only, so it cannot start here.
        var (progress, finished) = Run(activation => activation.CleanKeys());

        Assert.True(finished);
        Assert.Single(progress);
    }
}
