/*
 * Acts as a console front end that either prints help or environment details, copies a directory
 * tree, or starts the main executable and relays its output. Arguments that begin with a deploy,
 * ospp or toolbox mode are passed on unparsed. Other arguments go through CommandParser: help,
 * info and the copy pair are handled here, log is consumed as a flag, and the remaining switches
 * are forwarded. On Windows without administrator rights, LaunchProgram relaunches a console
 * executable elevated and ends this process.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using OfficeToolPlus.ConsoleHelper.Functions;

namespace OfficeToolPlus.ConsoleHelper;

internal class Program
{
    private static void Main(string[] args)
    {
        Console.WriteLine("Office Tool Plus Console Helper.");
        Console.WriteLine("Copyright (C) 2016-2026 Zalbevio All Rights Reserved.\n");

        if (args.Length > 0)
        {
            // The joined string serves only the case-insensitive prefix test below.
            var fullCommand = string.Join(' ', args);
            // Command starts with mode name.
            if (fullCommand.StartsWith("deploy", StringComparison.OrdinalIgnoreCase)
                || fullCommand.StartsWith("ospp", StringComparison.OrdinalIgnoreCase)
                || fullCommand.StartsWith("toolbox", StringComparison.OrdinalIgnoreCase))
            {
                LaunchProgram(ConvertCommandBack(args), true);
                return;
            }

            var commands = new CommandParser(args);

            var useOutput = false;
            // Show help text.
            if (commands.Contains("help") || commands.Contains("h") || commands.Contains("?"))
            {
                DisplayHelpText();
                return;
            }
            // Show OS and environment information.
            if (commands.Contains("info"))
            {
                DisplayInfo();
                return;
            }
            if (commands.Contains("cpdir") && commands.Contains("todir"))
            {
                // Contains only proves the switches are present. A bare /todir or /cpdir has a
                // null value, and these throws report it with no catch in Main.
                var destDir = commands.GetValue("todir") ?? throw new Exception("The destination directory is null or empty!");
                Console.WriteLine("Copying files to " + destDir);
                DirectoryHelper.CopyDirectory(commands.GetValue("cpdir") ?? throw new Exception("The source directory is null or empty!"), destDir, true);
                return;
            }
            // Enable log output.
            if (commands.Contains("log"))
            {
                // Removing log keeps it out of the forwarded command line; it only turns on
                // redirection.
                commands.RemoveKey("log");
                useOutput = true;
            }
            if (commands.Contains("start"))
            {
                // /start ignores every other remaining switch and launches with no arguments.
                LaunchProgram(null, useOutput);
                return;
            }
            // Reassembles the remaining switches as "/key value", quoting values that hold a space
            // or a pipe.
            LaunchProgram(commands.ToString(), useOutput);

        }
        else
        {
            DisplayHelpText();
        }
    }

    /// <summary>
    /// Prints fixed text only. The deploy, OSPP and toolbox sections describe switches that Main
    /// forwards unparsed to the launched executable.
    /// </summary>
    private static void DisplayHelpText()
    {
        Console.WriteLine("Commands:");
        Console.WriteLine();
        Console.WriteLine("  /start\tStart Office Tool Plus without commands and wait for exit.");
        Console.WriteLine("  /log\t\tEnable log output.");
        Console.WriteLine("  /info\t\tDisplay information about OS and environments.");
        Console.WriteLine("  /help\t\tDisplay this message.");
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine("====================");
        Console.WriteLine("Deploy commands");
        Console.WriteLine("====================");
        Console.WriteLine("Usage 1: deploy /add ProPlus2021Volume_en-us /ProPlus2021Volume.exclapps Access,OneNote /channel PerpetualVL2021");
        Console.WriteLine("Usage 2: deploy /add \"ProPlus2024Volume_zh-cn,en-us|VisioPro2024Volume_zh-cn,en-us\" /channel PerpetualVL2024");
        Console.WriteLine();
        Console.WriteLine("Commands (parts):");
        Console.WriteLine();
        Console.WriteLine("  /add value\t\t\tAdd a product. Value: productID_languages");
        Console.WriteLine("  /Product_ID.exclapps value\tSet up excluded applications for specific product.");
        Console.WriteLine("\t\t\t\tProduct_ID: product id that added in /add command.");
        Console.WriteLine("\t\t\t\tValue: application IDs, separate each app with a comma.");
        Console.WriteLine("  /rm value\t\t\tUninstall a product.");
        Console.WriteLine("\t\t\t\tValue: productID_languages, languages is optional.");
        Console.WriteLine("  /rmall\t\t\tUninstall all products.");
        Console.WriteLine("  /channel value\t\tSet update channel. Value: channel ID.");
        Console.WriteLine("  /edition value\t\tSet architecture.");
        Console.WriteLine("\t\t\t\tValue: 32 or 64, default value is 32.");
        Console.WriteLine("  /migratearch\t\t\tChange existing Office installation to the specified architecture.");
        Console.WriteLine("  /ver value\t\t\tSet Office version. Value: Office version.");
        Console.WriteLine("  /srcpath value\t\tSet source path. Value: local or SMB path.");
        Console.WriteLine("  /display value\t\tDisplay office installation interface.");
        Console.WriteLine("\t\t\t\tValue: true for visible or false for hidden.");
        Console.WriteLine("  /acpteula\t\t\tAccept EULA for users.");
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine("====================");
        Console.WriteLine("OSPP commands");
        Console.WriteLine("====================");
        Console.WriteLine("Usage: ospp /inslicid ProPlus2024Volume /sethst kms.example.com /act");
        Console.WriteLine();
        Console.WriteLine("Commands:");
        Console.WriteLine();
        Console.WriteLine("  /unkeys\t\tUninstall all Office product keys.");
        Console.WriteLine("  /unlics\t\tUninstall all Office licenses.");
        Console.WriteLine("  /inslicid value\tInstall licenses with user-provided product ID.");
        Console.WriteLine("\t\t\tValue: product IDs.");
        Console.WriteLine("  /inpkey value\t\tInstall a product key. Value: product key.");
        Console.WriteLine("  /unpkey value\t\tUninstall a product key.");
        Console.WriteLine("\t\t\tValue: last 5 characters of product key.");
        Console.WriteLine("  /sethst value\t\tSet a KMS host name. Value: KMS host name.");
        Console.WriteLine("  /setprt value\t\tSet a KMS port.");
        Console.WriteLine("\t\t\tValue: port number, default value is 1688.");
        Console.WriteLine("  /act value\t\tActivate installed Office product keys.");
        Console.WriteLine("\t\t\tValue: SKU ID, optional. If not provided then attempts to activate all keys.");
        Console.WriteLine("  /actcid value\t\tActivate product with user-provided confirmation ID. Value: CID.");
        Console.WriteLine("  /dstatus\t\tDisplay the Office activation info.");
        Console.WriteLine("  /dinstid\t\tDisplay installation ID for offline activation.");
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine("====================");
        Console.WriteLine("Toolbox commands");
        Console.WriteLine("====================");
        Console.WriteLine("Usage: toolbox /rmoffice");
        Console.WriteLine();
        Console.WriteLine("Commands:");
        Console.WriteLine();
        Console.WriteLine("  /rmoffice\t\tForce remove Office related components and registries.");
        Console.WriteLine("\t\t\tYou should only remove Office if it cannot be uninstalled properly.");
        Console.WriteLine("  /rstsppsvc\t\tReset the configuration of Software Protection service.");
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine("For more information please visit: https://docs.example/help/?ref=console");
        Console.WriteLine();
    }

    private static void DisplayInfo()
    {
        Console.WriteLine($"OS version: {RuntimeInformation.OSDescription} {RuntimeInformation.OSArchitecture}");
        Console.WriteLine($"Runtime version: {RuntimeInformation.FrameworkDescription} ({RuntimeInformation.RuntimeIdentifier})");

        // The relative path resolves against the current working directory, so the app version
        // line appears only when the shell runs in the folder holding that file.
        if (File.Exists("Office Tool Plus.exe"))
        {
            var info = FileVersionInfo.GetVersionInfo("Office Tool Plus.exe");
            Console.WriteLine($"App version: {info.ProductVersion} ({RuntimeInformation.ProcessArchitecture})");
        }

        Console.WriteLine();
        Console.WriteLine("System variables");
        Console.WriteLine("=========================");
        Console.WriteLine("%ProgramData%\t\t\t" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        Console.WriteLine("%LocalAppData%\t\t\t" + Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        Console.WriteLine("%AppData%\t\t\t" + Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        Console.WriteLine("%ProgramFiles%\t\t\t" + Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
        Console.WriteLine("%ProgramFiles(x86)%\t\t" + Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
        Console.WriteLine("%CommonProgramFiles%\t\t" + Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
        Console.WriteLine("%CommonProgramFiles(x86)%\t" + Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86));

        string? programFilesX64Value = Environment.GetEnvironmentVariable("ProgramW6432");
        string? commonFilesX64Value = Environment.GetEnvironmentVariable("CommonProgramW6432");
        // When either 64-bit folder variable is missing or empty, the method throws after the
        // earlier lines are already printed, and Main lets the exception escape.
        if (string.IsNullOrEmpty(programFilesX64Value)) throw new ArgumentNullException(nameof(programFilesX64Value), "Value is null, please check your system variables.");
        if (string.IsNullOrEmpty(commonFilesX64Value)) throw new ArgumentNullException(nameof(commonFilesX64Value), "Value is null, please check your system variables.");

        Console.WriteLine("%ProgramW6432%\t\t\t" + programFilesX64Value);
        Console.WriteLine("%CommonProgramW6432%\t\t" + commonFilesX64Value);
        Console.WriteLine();
    }

    /// <summary>
    /// Wraps each item containing a space in double quotes, writing back into the given array, then
    /// joins the items with single spaces. For example, deploy, /srcpath and D:\My Files become
    /// deploy /srcpath "D:\My Files".
    /// </summary>
    private static string ConvertCommandBack(string[] args)
    {
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i].Contains(' '))
            {
                args[i] = $"\"{args[i]}\"";
            }
        }
        return string.Join(' ', args);
    }

    /// <summary>
    /// Blocks until the child exits. An exception from starting or waiting, such as a missing
    /// executable or a declined elevation prompt, is caught and printed in red instead of reaching
    /// Main.
    /// </summary>
    private static void LaunchProgram(string? args = null, bool redirectOutput = false)
    {
        try
        {
            Process process;
            // The platform test comes first, so WindowsIdentity is queried only on Windows. This
            // branch applies to every launch, including /start without log.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("Warning: output cannot be redirected without administrator privileges.");
                Console.WriteLine("To solve the problem, restart the shell with administrator privileges.");
                Console.ResetColor();

                // Element 0 of GetCommandLineArgs is the program path. Removing it leaves the
                // user's original arguments, with log and mode words intact, for the elevated copy
                // to parse again.
                List<string> argsList = new(Environment.GetCommandLineArgs());
                argsList.RemoveAt(0);
                // UseShellExecute with the runas verb asks Windows to run the console executable
                // elevated. Collapsing doubled quotes keeps an item that already carried quotes
                // from ending up wrapped twice.
                process = new()
                {
                    StartInfo = new()
                    {
                        FileName = "Office Tool Plus.Console.exe",
                        UseShellExecute = true,
                        Verb = "runas",
                        Arguments = ConvertCommandBack(argsList.ToArray()).Replace("\"\"", "\"")
                    }
                };
                process.Start();
                // This process exits right after starting the elevated copy, without waiting for
                // it, so the Start and WaitForExit below are never reached on this path.
                Environment.Exit(0);
                return;
            }
            else
            {
                Console.WriteLine("Starting Office Tool Plus...");
                // Redirection needs UseShellExecute set to false. Arguments falls back to an empty
                // string when /start passes null.
                process = new()
                {
                    StartInfo = new()
                    {
                        FileName = "Office Tool Plus.exe",
                        // Although redirected output and interactive mode are mutually exclusive
                        // it is acceptable to enable both here because input is never used.
                        RedirectStandardError = redirectOutput,
                        RedirectStandardOutput = redirectOutput,
                        UseShellExecute = false,
                        Arguments = (args ?? string.Empty).Replace("\"\"", "\"")
                    }
                };
                if (redirectOutput)
                {
                    // The handlers are attached before Start, so no line is missed once reading
                    // begins.
                    process.OutputDataReceived += Process_OutputDataReceived;
                    process.ErrorDataReceived += Process_ErrorDataReceived;
                }
            }

            process.Start();
            if (redirectOutput)
            {
                // Asynchronous line reading can begin only after Start; each completed line raises
                // the matching handler.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            // With output read asynchronously, the parameterless WaitForExit also waits until both
            // streams reach end of file, so the last lines are relayed before returning.
            process.WaitForExit();
        }
        catch (Exception ex)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(ex.Message);
            Console.ResetColor();
        }
    }

    // The two relay handlers run on separate threads; each sets the colour, writes and resets
    // under this lock, so one line's colour never reaches the other's.
    private static readonly object _consoleLock = new();

    private static void Process_OutputDataReceived(object? sender, DataReceivedEventArgs e)
    {
        lock (_consoleLock)
        {
            // A line with exactly four tab-separated fields is coloured by its second field: Error
            // and Fatal print red, Warning prints yellow, and any other value keeps the default.
            // For example, "time\tWarning\tsource\tmessage" prints yellow. Lines of any other
            // shape print unchanged, and the null sent at end of stream prints an empty line.
            if (!string.IsNullOrEmpty(e.Data) && e.Data.Split('\t').Length == 4)
            {
                switch (e.Data.Split('\t')[1])
                {
                    case "Error":
                        Console.ForegroundColor = ConsoleColor.Red;
                        break;
                    case "Fatal":
                        Console.ForegroundColor = ConsoleColor.Red;
                        break;
                    case "Warning":
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        break;
                }
            }

            Console.WriteLine(e.Data);
            // Resetting after every line keeps the colour from carrying into the next write.
            Console.ResetColor();
        }
    }

    private static void Process_ErrorDataReceived(object? sender, DataReceivedEventArgs e)
    {
        lock (_consoleLock)
        {
            // Every standard error line, including the end-of-stream null that prints as an empty
            // line, is written in red.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(e.Data);
            Console.ResetColor();
        }
    }

}
