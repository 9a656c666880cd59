using OfficeToolPlus.ConsoleHelper.Functions;

namespace OfficeToolPlus.Tests.ConsoleHelper;

public class DirectoryHelperTests
{
    [Fact]
    public void FilesOnTheOverwriteListReplaceExistingOnes()
    {
        var folder = ConsoleHelperRun.NewFolder();
        var source = Directory.CreateDirectory(Path.Combine(folder, "src")).FullName;
        var destination = Directory.CreateDirectory(Path.Combine(folder, "dest")).FullName;
        File.WriteAllText(Path.Combine(source, "SETUP.EXE"), "new");
        File.WriteAllText(Path.Combine(destination, "SETUP.EXE"), "old");

        DirectoryHelper.CopyDirectory(source, destination, true);

        Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "SETUP.EXE")));
    }

    [Fact]
    public void AnyOtherExistingFileStopsTheCopy()
    {
        var folder = ConsoleHelperRun.NewFolder();
        var source = Directory.CreateDirectory(Path.Combine(folder, "src")).FullName;
        var destination = Directory.CreateDirectory(Path.Combine(folder, "dest")).FullName;
        File.WriteAllText(Path.Combine(source, "notes.txt"), "new");
        File.WriteAllText(Path.Combine(destination, "notes.txt"), "old");

        Assert.Throws<IOException>(() => DirectoryHelper.CopyDirectory(source, destination, true));
        Assert.Equal("old", File.ReadAllText(Path.Combine(destination, "notes.txt")));
    }

    [Fact]
    public void AMissingSourceIsReported()
    {
        Assert.Throws<DirectoryNotFoundException>(() => DirectoryHelper.CopyDirectory(Path.Combine(ConsoleHelperRun.NewFolder(), "none"), "dest"));
    }
}
