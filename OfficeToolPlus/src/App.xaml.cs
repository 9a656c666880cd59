/*
 * Starts the Prism application on DryIoc. Prism calls RegisterTypes and ConfigureModuleCatalog
 * before CreateShell, so the MainWindow that CreateShell resolves can depend on the logger,
 * scheduler and dialog window registered here. CreateShell first makes relative paths resolve
 * against the executable's folder and keeps tooltips open. It then hands the command line to
 * CMDHelper and shows the main window only when ExecuteCommand returns true; otherwise it shuts
 * the application down without a window.
 */
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Helper;
using OfficeToolPlus.Functions.Logger;
using OfficeToolPlus.Functions.TaskScheduler;
using OfficeToolPlus.Modules.AboutPage;
using OfficeToolPlus.Modules.Activate;
using OfficeToolPlus.Modules.Deploy;
using OfficeToolPlus.Modules.Downloader;
using OfficeToolPlus.Modules.DocumentConverter;
using OfficeToolPlus.Modules.Header;
using OfficeToolPlus.Modules.Homepage;
using OfficeToolPlus.Modules.Notification;
using OfficeToolPlus.Modules.PopInputDialog;
using OfficeToolPlus.Modules.PreferenceEditor;
using OfficeToolPlus.Modules.SettingsPage;
using OfficeToolPlus.Modules.Task;
using OfficeToolPlus.Modules.Tools;
using OfficeToolPlus.Services.Interfaces;
using OfficeToolPlus.Views;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
namespace OfficeToolPlus
{
    public partial class App: PrismApplication
    {
        protected override Window CreateShell()
        {
            // MainModule can be null, and then GetDirectoryName returns null, which the next check
            // skips.
            string executingDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule?.FileName);
            if (!string.IsNullOrEmpty(executingDirectory))
            {
                // Makes relative file paths resolve next to the executable, whatever folder the
                // program was started from.
                Directory.SetCurrentDirectory(executingDirectory);
            }
            // Overriding the metadata on DependencyObject changes the default for every element:
            // tooltips stay open for int.MaxValue milliseconds, about 24.8 days.
            ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(int.MaxValue));
            CMDHelper cmdHelper = new CMDHelper();
            cmdHelper.ParseCommands(Environment.GetCommandLineArgs());
            if (cmdHelper.ExecuteCommand())
            {
                try
                {
                    // UNC paths are excluded because DriveInfo rejects them. Any other failure
                    // lands in the empty catch and leaves IsISOMode unchanged.
                    if (!Directory.GetCurrentDirectory().StartsWith("\\\\") && new DriveInfo(Directory.GetCurrentDirectory()).DriveType == DriveType.CDRom)
                    {
                        ApplicationSettings.IsISOMode = true;
                    }
                }
                catch
                {
                }
                return Container.Resolve<MainWindow>();
            }
            // A false result from ExecuteCommand ends the application, and the null shell means no
            // window is shown.
            Application.Current.Shutdown();
            return null;
        }
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is transient, so each resolve of ILogger creates a new StringLogger.
            containerRegistry.Register<ILogger, StringLogger>();
            // One shared scheduler instance is handed to every consumer.
            containerRegistry.RegisterInstance<ITaskScheduleService>(SchedulerService.Instance);
            // Sets the window that Prism's dialog service uses to host dialogs.
            containerRegistry.RegisterDialogWindow<DialogWindow>();
        }
        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            // WhenAvailable modules are initialized automatically at startup, once the shell
            // exists.
            moduleCatalog.AddModule<HeaderModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<HomepageModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<DownloaderModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<DeployModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<PreferenceEditorModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<ActivateModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<ToolsModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<DocumentConverterModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<TaskModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<NotificationModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<PopInputDialogModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<SettingsPageModule>(InitializationMode.WhenAvailable);
            moduleCatalog.AddModule<AboutPageModule>(InitializationMode.WhenAvailable);
        }
    }
}
