/*
 * Tests the console helper's directory copy by calling it in-process rather than running the
 * helper. Each test builds a fresh source and destination that hold a file of the same name, then
 * checks whether CopyDirectory, with its third argument true, replaces that file or throws. A
 * missing source should raise DirectoryNotFoundException.
 */
using OfficeToolPlus.ConsoleHelper.Functions;

namespace OfficeToolPlus.Tests.ConsoleHelper;

public class DirectoryHelperTests
{
    /// <summary>
    /// A source folder holding the file with "new" in it, and a destination holding it with "old".
    /// </summary>
    private static (string Source, string Destination) FoldersWith(string fileName)
    {
        var folder = ConsoleHelperRun.NewFolder();
        var source = Directory.CreateDirectory(Path.Combine(folder, "src")).FullName;
        var destination = Directory.CreateDirectory(Path.Combine(folder, "dest")).FullName;
        File.WriteAllText(Path.Combine(source, fileName), "new");
        File.WriteAllText(Path.Combine(destination, fileName), "old");
        return (source, destination);
    }

    [Fact]
    public void FilesOnTheOverwriteListReplaceExistingOnes()
    {
        var (source, destination) = FoldersWith("SETUP.EXE");

        // SETUP.EXE already exists in the destination but is replaced, unlike notes.txt in the
        // next test.
        DirectoryHelper.CopyDirectory(source, destination, true);

        Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "SETUP.EXE")));
    }

    [Fact]
    public void AnyOtherExistingFileStopsTheCopy()
    {
        var (source, destination) = FoldersWith("notes.txt");

        // The throw leaves the destination file with its old content, so nothing was written over
        // it.
        Assert.Throws<IOException>(() => DirectoryHelper.CopyDirectory(source, destination, true));
        Assert.Equal("old", File.ReadAllText(Path.Combine(destination, "notes.txt")));
    }

    [Fact]
    public void AMissingSourceIsReported()
    {
        // The source is a path under a fresh folder that was never created, so it cannot exist.
        // The destination "dest" is relative.
        Assert.Throws<DirectoryNotFoundException>(() => DirectoryHelper.CopyDirectory(Path.Combine(ConsoleHelperRun.NewFolder(), "none"), "dest"));
    }
}
