using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using OfficeToolPlus.Functions;
using OfficeToolPlus.Functions.Logger;
using OfficeToolPlus.Office;

namespace OfficeToolPlus.Core.Helper
{
    /// <summary>
    /// Carries out the command-line modes that the console helper forwards (its help text lists
    /// every switch): deploy, ospp and toolbox, and /UpdateFile, which AppUpdate starts a
    /// downloaded new version with. While a mode runs, each log line goes to standard output.
    /// </summary>
    public class CMDHelper
    {
        private static readonly string[] Modes = { "deploy", "ospp", "toolbox" };

        private readonly ILogger logger = new StringLogger();

        private readonly CommandLine commands = new(true);

        private string? mode;

        /// <summary>
        /// Takes the program's command line, its own path first. A mode word may follow; then each
        /// "/name" switch, with the next token as its value unless that is a switch too.
        /// </summary>
        public void ParseCommands(string[] args)
        {
            var start = 1;
            if (args.Length > 1 && Modes.Contains(args[1], StringComparer.OrdinalIgnoreCase))
            {
                mode = args[1].ToLower();
                start = 2;
            }

            for (var i = start; i < args.Length; i++)
            {
                if (!args[i].StartsWith('/')) continue;
                var name = args[i][1..].ToLower();
                var value = i + 1 < args.Length && !args[i + 1].StartsWith('/') ? args[++i] : string.Empty;
                commands.AddCommand(name, value);
            }
        }

        /// <summary>
        /// Returns true when no mode was asked for, so the main window opens; otherwise carries
        /// the mode out and returns false, so the app closes.
        /// </summary>
        public bool ExecuteCommand()
        {
            var isUpdate = Has("updatefile");
            if (mode == null && !isUpdate) return true;

            StringLogger.WriteToConsole = true;
            ApplicationSettings.TempDirectory = Directory.CreateTempSubdirectory("OTP_");
            try
            {
                if (isUpdate) ReplaceOldVersion();
                else if (mode == "deploy") Deploy(CreateConfiguration(), message => logger.LogMessage(LogLevel.Info, "deploy", message));
                else if (mode == "ospp") RunOSPP();
                else RunToolbox();
                logger.LogMessage(LogLevel.Info, mode ?? "update", "Done.");
            }
            catch (Exception ex)
            {
                logger.LogMessage(LogLevel.Error, mode ?? "update", ex.Message);
            }
            finally
            {
                ApplicationSettings.TempDirectory.Delete(true);
                StringLogger.WriteToConsole = false;
            }

            return false;
        }

        /// <summary>
        /// Deploys a configuration with the deployment tool, setup.exe from the app's folder, when
        /// it supports every product to add; otherwise with the installed Click-to-Run client.
        /// Each line the program prints goes to <paramref name="progress"/>.
        /// </summary>
        public static void Deploy(XMLConfiguration configuration, Action<string> progress)
        {
            if (configuration.GetProductsToAdd().All(product => ProductsList.IsODTSupported(product.ProductID)))
            {
                configuration.CreateXMLFile(AppData.TempInfo.FullName, "Configuration.xml");
                RunProgram("setup.exe", $"/configure \"{AppData.TempInfo.FullName}\\Configuration.xml\"", progress);
            }
            else
            {
                RunProgram(new OfficeConfiguration().ClickToRunPath + @"\OfficeClickToRun.exe",
                    "scenario=install " + configuration.GetInstallArgument(), progress);
            }
        }

        private static void RunProgram(string fileName, string arguments, Action<string> progress)
        {
            using var process = new Process
            {
                StartInfo = new ProcessStartInfo(fileName, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
            };
            process.OutputDataReceived += (_, e) =>
            {
                if (!string.IsNullOrEmpty(e.Data)) progress(e.Data);
            };
            process.Start();
            process.BeginOutputReadLine();
            process.WaitForExit();
        }

        private bool Has(string name) => commands.GetKeys().Contains(name);

        private static List<string> Split(string value, char separator) =>
            value.Split(separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

        /// <summary>
        /// "ID_lang1,lang2" gives the product ID and its languages; the languages may be left out.
        /// </summary>
        private static ProductData ParseProduct(string product)
        {
            var parts = product.Split('_', 2);
            return new ProductData { ProductID = parts[0], LanguageID = parts.Length > 1 ? Split(parts[1], ',') : new List<string>() };
        }

        private XMLConfiguration CreateConfiguration()
        {
            var configuration = new XMLConfiguration();
            foreach (var product in Split(commands.GetValue("add"), '|').Select(ParseProduct))
            {
                product.ExcludeApps = Split(commands.GetValue(product.ProductID.ToLower() + ".exclapps"), ',');
                configuration.AddProduct(product);
            }

            Split(commands.GetValue("rm"), '|').Select(ParseProduct).ToList().ForEach(configuration.RemoveProduct);
            if (Has("rmall"))
            {
                configuration.RemoveAllOffice = true;
                new OfficeConfiguration().InstalledProductsList.ForEach(configuration.RemoveProduct);
            }

            configuration.Channel = commands.GetValue("channel");
            if (Has("edition")) configuration.OfficeClientEdition = commands.GetValue("edition");
            configuration.MigrateArch = Has("migratearch");
            configuration.Version = commands.GetValue("ver");
            configuration.SourcePath = commands.GetValue("srcpath");
            configuration.DisplayLevel = commands.GetValue("display").Equals("false", StringComparison.OrdinalIgnoreCase);
            configuration.AcceptEULA = Has("acpteula");
            return configuration;
        }

        /// <summary>
        /// Runs the ospp switches in the order given, each after the one before has finished.
        /// </summary>
        private void RunOSPP()
        {
            var activation = new OfficeActivation();
            using var finished = new AutoResetEvent(false);
            activation.ProgressChanged += (_, e) => logger.LogMessage(LogLevel.Info, "ospp", e.ProgressInfo);
            activation.ProgressFinished += (_, _) => finished.Set();
            foreach (var name in commands.GetKeys())
            {
                var value = commands.GetValue(name);
                var steps = name switch
                {
                    "unkeys" => new Action[] { activation.CleanKeys },
                    "unlics" => new Action[] { activation.CleanLicenses },
                    "inslicid" => Split(value, ',').Select(id => (Action)(() => activation.InstallLicenses(GetLicenseFiles(id), KeyList.GetKey(id)))).ToArray(),
                    "inpkey" => new Action[] { () => activation.InstallKey(value) },
                    "unpkey" => new Action[] { () => activation.UninstallKey(value) },
                    "sethst" => new Action[] { () => activation.SetKMSHost(value) },
                    "setprt" => new Action[] { () => activation.SetKMSPort(string.IsNullOrEmpty(value) ? 1688 : int.Parse(value)) },
                    "act" => new Action[] { () => activation.RunCommand(string.IsNullOrEmpty(value) ? "/act" : "/act:" + value) },
                    "actcid" => new Action[] { () => activation.InstallConfirmationID(value) },
                    "dstatus" => new Action[] { () => activation.RunCommand("/dstatus") },
                    "dinstid" => new Action[] { () => activation.RunCommand("/dinstid") },
                    _ => throw new ArgumentException("Unknown command: /" + name)
                };
                foreach (var step in steps)
                {
                    step();
                    finished.WaitOne();
                }
            }
        }

        /// <summary>
        /// A product's licence files in the Office install, e.g. ProPlus2021VL_*.xrm-ms for
        /// ProPlus2021Volume and ProPlus2021R_*.xrm-ms for ProPlus2021Retail.
        /// </summary>
        private static FileInfo[] GetLicenseFiles(string productID)
        {
            var folder = new DirectoryInfo(new OfficeConfiguration().InstallPath + @"\root\Licenses16");
            return folder.GetFiles(productID.Replace("Volume", "VL").Replace("Retail", "R") + "_*.xrm-ms");
        }

        private void RunToolbox()
        {
            foreach (var name in commands.GetKeys())
            {
                if (name == "rmoffice")
                {
                    var remover = new OfficeRemover();
                    remover.ProgressChanged += (_, e) => logger.LogMessage(LogLevel.Info, "toolbox", e.ProgressInfo);
                    remover.RemoveStoreOffice();
                    remover.RemoveAllOffice();
                }
                else if (name == "rstsppsvc")
                {
                    OfficeRepair.RepairActivation();
                }
                else
                {
                    throw new ArgumentException("Unknown command: /" + name);
                }
            }
        }

        /// <summary>
        /// This program is the downloaded new version: once the old one has ended and let go of
        /// its file, it copies itself over it and starts it in its folder.
        /// </summary>
        private void ReplaceOldVersion()
        {
            var oldVersion = commands.GetValue("updatefile");
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    File.Copy(Environment.ProcessPath!, oldVersion, true);
                    break;
                }
                catch (IOException) when (attempt < 30)
                {
                    Thread.Sleep(1000);
                }
            }

            Process.Start(new ProcessStartInfo(oldVersion) { WorkingDirectory = commands.GetValue("updatepath") });
        }
    }
}
