/*
 * Copies a directory tree file by file while drawing a one-line text progress bar on the console.
 * The public CopyDirectory checks the source, resets the shared counters and counts every file
 * below the source. It then hands off to the private recursive overload, which copies each level
 * and advances the bar once per file. Only files whose names are in the overwrite list replace
 * existing copies; any other file already at the destination makes File.Copy throw, and the
 * exception propagates to the caller.
 */
namespace OfficeToolPlus.ConsoleHelper.Functions;

internal class DirectoryHelper
{
    // These files are overwritten when they already exist in the destination folder.
    private static readonly string[] _fileCanBeOverwrite = [
        "Office Tool Plus.exe","Office Tool Plus.Console.exe","hostfxr.dll"
        ,"setup.exe"
        ,"settings-access-de.json", "settings-excel-de.json", "settings-office-de.json", "settings-onent-de.json", "settings-outlk-de.json", "settings-ppt-de.json", "settings-proj-de.json", "settings-pub-de.json", "settings-visio-de.json", "settings-word-de.json"
        ,"settings-access-en.json", "settings-excel-en.json", "settings-office-en.json", "settings-onent-en.json", "settings-outlk-en.json", "settings-ppt-en.json", "settings-proj-en.json", "settings-pub-en.json", "settings-visio-en.json", "settings-word-en.json"
        ,"settings-access-es.json", "settings-excel-es.json", "settings-office-es.json", "settings-onent-es.json", "settings-outlk-es.json", "settings-ppt-es.json", "settings-proj-es.json", "settings-pub-es.json", "settings-visio-es.json", "settings-word-es.json"
        ,"settings-access-fr.json", "settings-excel-fr.json", "settings-office-fr.json", "settings-onent-fr.json", "settings-outlk-fr.json", "settings-ppt-fr.json", "settings-proj-fr.json", "settings-pub-fr.json", "settings-visio-fr.json", "settings-word-fr.json"
        ,"settings-access-it.json", "settings-excel-it.json", "settings-office-it.json", "settings-onent-it.json", "settings-outlk-it.json", "settings-ppt-it.json", "settings-proj-it.json", "settings-pub-it.json", "settings-visio-it.json", "settings-word-it.json"
        ,"settings-access-ja.json", "settings-excel-ja.json", "settings-office-ja.json", "settings-onent-ja.json", "settings-outlk-ja.json", "settings-ppt-ja.json", "settings-proj-ja.json", "settings-pub-ja.json", "settings-visio-ja.json", "settings-word-ja.json"
        ,"settings-access-ko.json", "settings-excel-ko.json", "settings-office-ko.json", "settings-onent-ko.json", "settings-outlk-ko.json", "settings-ppt-ko.json", "settings-proj-ko.json", "settings-pub-ko.json", "settings-visio-ko.json", "settings-word-ko.json"
        ,"settings-access-nl.json", "settings-excel-nl.json", "settings-office-nl.json", "settings-onent-nl.json", "settings-outlk-nl.json", "settings-ppt-nl.json", "settings-proj-nl.json", "settings-pub-nl.json", "settings-visio-nl.json", "settings-word-nl.json"
        ,"settings-access-pt.json", "settings-excel-pt.json", "settings-office-pt.json", "settings-onent-pt.json", "settings-outlk-pt.json", "settings-ppt-pt.json", "settings-proj-pt.json", "settings-pub-pt.json", "settings-visio-pt.json", "settings-word-pt.json"
        ,"settings-access-ru.json", "settings-excel-ru.json", "settings-office-ru.json", "settings-onent-ru.json", "settings-outlk-ru.json", "settings-ppt-ru.json", "settings-proj-ru.json", "settings-pub-ru.json", "settings-visio-ru.json", "settings-word-ru.json"
        ,"settings-access-zh-cn.json", "settings-excel-zh-cn.json", "settings-office-zh-cn.json", "settings-onent-zh-cn.json", "settings-outlk-zh-cn.json", "settings-ppt-zh-cn.json", "settings-proj-zh-cn.json", "settings-pub-zh-cn.json", "settings-visio-zh-cn.json", "settings-word-zh-cn.json"
        ,"settings-access-zh-tw.json", "settings-excel-zh-tw.json", "settings-office-zh-tw.json", "settings-onent-zh-tw.json", "settings-outlk-zh-tw.json", "settings-ppt-zh-tw.json", "settings-proj-zh-tw.json", "settings-pub-zh-tw.json", "settings-visio-zh-tw.json", "settings-word-zh-tw.json"
        ,"atl71.dll","dl_peer_id.dll","download_engine.dll","MiniThunderPlatform.exe","msvcp71.dll","msvcr71.dll","xldl.dll","zlib1.dll"
        ];

    /// <summary>
    /// The static counters are reset here, so two copies must not run at the same time. Files
    /// copied before an exception stay where they are.
    /// </summary>
    internal static void CopyDirectory(string sourceDir, string destinationDir, bool copySubDirs = false)
    {
        var dir = new DirectoryInfo(sourceDir);
        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException($"Source directory '{sourceDir}' does not exist.");
        }

        Console.WriteLine("Calculating...");
        _currentIndex = 0;
        // AllDirectories counts every nested file. When copySubDirs is true, the recursive pass
        // visits the same files, so the bar ends at 100 percent.
        _totalCount = Directory.EnumerateFiles(sourceDir, "*", SearchOption.AllDirectories).Count();
        CopyDirectory(sourceDir, destinationDir, copySubDirs, "*");
        Console.WriteLine("\nCompleted.");
    }

    /// <summary>
    /// Shared progress state: every recursion level increments _currentIndex against the single
    /// _totalCount taken beforehand.
    /// </summary>
    private static int _currentIndex = 0;
    private static int _totalCount = 0;
    private static void CopyDirectory(string sourceDir, string destinationDir, bool copySubDirs = false, string searchPattern = "*")
    {
        // Each level creates its destination folder before copying, so nested targets exist before
        // their files arrive.
        if (!Directory.Exists(destinationDir))
        {
            _ = Directory.CreateDirectory(destinationDir);
        }

        foreach (var file in Directory.EnumerateFiles(sourceDir, searchPattern))
        {
            // Matching uses only the file name, ignoring case and the folder it sits in, so a
            // listed name is overwritten at any depth.
            if (_fileCanBeOverwrite.Contains(Path.GetFileName(file), StringComparer.OrdinalIgnoreCase))
            {
                File.Copy(file, Path.Combine(destinationDir, Path.GetFileName(file)), true);
            }
            else
            {
                File.Copy(file, Path.Combine(destinationDir, Path.GetFileName(file)));
            }
            PaintProgressBar(++_currentIndex, _totalCount);
        }

        if (copySubDirs)
        {
            foreach (var sourceSubDir in Directory.EnumerateDirectories(sourceDir))
            {
                // The subfolder keeps its source name, because Path.GetFileName on a directory
                // path returns its last segment; for example, src\lang maps to dest\lang.
                CopyDirectory(sourceSubDir, Path.Combine(destinationDir, Path.GetFileName(sourceSubDir)), true, searchPattern);
            }
        }
    }

    private static void PaintProgressBar(double current, double maximum)
    {
        // Returns early on a zero total, so the division never yields infinity or NaN.
        if (maximum <= 0) return;
        var chartLength = 20;
        // Example: 5 of 8 files gives 5 / 8 * 20 = 12.5, truncated to 12 '=' and 8 '-' marks, with
        // 0.625 shown in the current culture's percent format.
        var progressLength = (int)(current / maximum * chartLength);
        // The carriage return rewrites the same console line, and padding to the window width
        // blanks any longer text left from an earlier write.
        Console.Write($"\rProgress: {new string('=', progressLength)}{new string('-', chartLength - progressLength)}  {(current / maximum).ToString("P")}".PadRight(Console.WindowWidth));
    }
}
