/*
 * Backs the main window as a Prism view model. It holds the window's bindable state (direction,
 * topmost, blur, transparency, background image, border) and runs the startup sequence when the
 * window loads. That sequence loads config, sets up analytics, enforces a single instance, checks
 * permissions and the EULA, creates a temp folder, navigates to a page and starts the update
 * check. SettingsUpdatedEvent messages are routed through UpdateSettings, which swaps the merged
 * resource dictionaries for language and theme and rebuilds the background. On application exit,
 * settings are saved and temp folders are removed; Dispose tears down scheduled tasks and the
 * instance mutex.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using Walterlv.Windows.Effects;
using GoogleAnalytics;
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Core.Events.Settings;
using OfficeToolPlus.Core.Notification;
using OfficeToolPlus.Core.Type;
using OfficeToolPlus.Extensions;
using OfficeToolPlus.Functions.Logger;
using OfficeToolPlus.Functions.Server;
using Logger = OfficeToolPlus.Functions.Logger;
using OfficeToolPlus.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace OfficeToolPlus.ViewModels
{
    /// <summary>
    /// Window-level view model that bridges ApplicationSettings, Prism regions, dialogs and the
    /// event aggregator to bindable properties used by the main window.
    /// </summary>
    public class MainWindowViewModel : BindableBase, IDisposable
    {
        [AllowNull] private readonly IRegionManager _regionManager;
        [AllowNull] private readonly IDialogService _dialogService;
        [AllowNull] private readonly IEventAggregator _ea;
        [AllowNull] private readonly ILogger _logger;
        [AllowNull] private readonly ITaskScheduleService _taskScheduleService;
        /// <summary>
        /// Created only in ExecuteWindowLoaded and held for the whole session so the named mutex
        /// stays owned while this instance runs.
        /// </summary>
        [AllowNull] private Mutex _singleInstanceWatcher;
        /// <summary>
        /// Guards Dispose so the teardown below runs at most once.
        /// </summary>
        private bool disposedValue;

        #region IDispose

        /// <summary>
        /// Standard dispose pattern: managed teardown happens only when called with disposing true,
        /// that is from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dispose managed state here.
                    _taskScheduleService.DestroyAllTask();
                    // Null-conditional because the mutex does not exist if the window never
                    // finished loading.
                    _singleInstanceWatcher?.Close();
                }

                // Set even when disposing is false, so a later call with true does nothing.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the GC no finalizer work is left once managed state has been released.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// All services arrive by Prism dependency injection; the constructor only stores them and
        /// hooks the settings event.
        /// </summary>
        public MainWindowViewModel(
            IRegionManager regionManager,
            IDialogService dialogService,
            IEventAggregator ea,
            ILogger logger,
            ITaskScheduleService taskScheduleService)
        {
            _regionManager = regionManager;
            _dialogService = dialogService;
            _ea = ea;
            _logger = logger;
            _taskScheduleService = taskScheduleService;
            // Any publisher of SettingsUpdatedEvent, including ExecuteWindowLoaded itself, reaches
            // UpdateSettings through this subscription.
            _ea?.GetEvent<SettingsUpdatedEvent>().Subscribe(UpdateSettings);
        }

        #region Commands

        [AllowNull] private DelegateCommand<string> _openLinkCommand;

        /// <summary>
        /// Created lazily on first binding access and then reused for every later access.
        /// </summary>
        public DelegateCommand<string> OpenLinkCommand =>
            _openLinkCommand ??= new DelegateCommand<string>(ExecuteOpenLinkCommand);

        /// <summary>
        /// Opens a link or path passed from the view; null or empty parameters are ignored.
        /// </summary>
        private void ExecuteOpenLinkCommand(string parameter)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                try
                {
                    // UseShellExecute lets the shell pick the default handler, so a URL opens in
                    // the browser instead of being run as a program.
                    Process.Start(new ProcessStartInfo(parameter) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    // Any launch failure is reported to the user rather than propagated to the
                    // binding.
                    _dialogService.ShowNotification(AppHelper.GetString("Error"), ex.Message);
                }
            }
        }

        [AllowNull] private DelegateCommand<string> _navigateRightPanelCommand;

        public DelegateCommand<string> NavigateRightPanelCommand =>
            _navigateRightPanelCommand ??= new DelegateCommand<string>(ExecuteNavigateRightPanelCommand);

        private void ExecuteNavigateRightPanelCommand(string parameter)
        {
            // Loads the named view into the side panel region; empty parameters leave the current
            // view in place.
            if (!string.IsNullOrEmpty(parameter))
                _regionManager.RequestNavigate("RightPanelRegion", parameter);
        }

        #endregion

        #region Windows

        private WindowState _windowState;

        /// <summary>
        /// Restored from ApplicationSettings.WindowStates at load and written back to it on exit.
        /// </summary>
        public WindowState CurrentWindowState
        {
            get => _windowState;
            set => SetProperty(ref _windowState, value);
        }

        private FlowDirection _windowFlowDirection;

        /// <summary>
        /// Set to RightToLeft only when the app language is ar-sa, see UpdateSettings.
        /// </summary>
        public FlowDirection WindowFlowDirection
        {
            get => _windowFlowDirection;
            set => SetProperty(ref _windowFlowDirection, value);
        }

        private bool _topmost;

        public bool Topmost
        {
            get => _topmost;
            set => SetProperty(ref _topmost, value);
        }

        private Visibility _backgroundVisibility;

        /// <summary>
        /// Collapsed under plain acrylic so the image layer does not cover the blur; Visible for
        /// every other background choice.
        /// </summary>
        public Visibility BackgroundVisibility
        {
            get => _backgroundVisibility;
            set => SetProperty(ref _backgroundVisibility, value);
        }

        [AllowNull] private BitmapImage _backgroundImageSource;

        /// <summary>
        /// Assigned only on the UI thread through the dispatcher in UpdateSettings, or null when no
        /// image applies.
        /// </summary>
        public BitmapImage BackgroundImageSource
        {
            get => _backgroundImageSource;
            set => SetProperty(ref _backgroundImageSource, value);
        }

        private double _imageBlur;

        /// <summary>
        /// Copied from ApplicationSettings.Blur whenever a WindowConfig update is published.
        /// </summary>
        public double ImageBlur
        {
            get => _imageBlur;
            set => SetProperty(ref _imageBlur, value);
        }

        private double _backgroundTransparency;

        public double BackgroundTransparency
        {
            get => _backgroundTransparency;
            set => SetProperty(ref _backgroundTransparency, value);
        }

        /// <summary>
        /// Stays 0 unless the system has drop shadows turned off, in which case startup sets a
        /// 1-pixel border.
        /// </summary>
        private Thickness _windowThickness = new(0);

        public Thickness WindowThickness
        {
            get => _windowThickness;
            set => SetProperty(ref _windowThickness, value);
        }

        #endregion

        #region Commands

        private DelegateCommand _windowLoaded;
        public DelegateCommand WindowLoaded => _windowLoaded ??= new DelegateCommand(ExecuteWindowLoaded);

        /// <summary>
        /// Startup sequence bound to the window's Loaded event; each step depends on the ones
        /// before it, and the later guards can stop the app early.
        /// </summary>
        private void ExecuteWindowLoaded()
        {
            #region Main events

            // Start initialization
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Application is starting.");

            // Load configs
            ApplicationSettings.LoadConfig();

            // Create new GA tracker
            AnalyticsManager.Current.CreateTracker(AppHelper.GAID);
            // The tracker reuses the stored client ID, so LoadConfig must run before this line.
            AnalyticsManager.Current.DefaultTracker.ClientId = ApplicationSettings.ClientID;
            AnalyticsManager.Current.ReportUncaughtExceptions = true;
            AnalyticsManager.Current.AutoTrackNetworkConnectivity = true;

            // Check system environments
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Checking system environments.");
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                $"OS version: {Environment.OSVersion.VersionString} {(Environment.Is64BitOperatingSystem ? "x64" : "x86")}");
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                $"OS region: {CultureInfo.CurrentCulture.Name}");
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                $"OS language: {CultureInfo.CurrentUICulture.Name}");
            // Without system drop shadows a borderless window has no visible edge, so a 1-pixel
            // border is drawn instead.
            if (SystemParameters.DropShadow == false)
                WindowThickness = new Thickness(1);

            // Load application settings
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Loading application settings.");
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                $"Session ID: {ApplicationSettings.ClientID}");

            if (ApplicationSettings.EnableHardwareAcceleration == false)
            {
                _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Hardware acceleration is disabled.");
                // ProcessRenderMode applies to the whole process, so every window falls back to
                // software rendering.
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            }

            if (!ApplicationSettings.SaveConfigToLocal)
            {
                var themeHelper = new WindowsThemeHelper();
                // When settings are not saved locally, the theme follows Windows dark mode; this
                // must precede the ThemeConfig publish below so the choice takes effect.
                if (themeHelper.DarkModeEnabled) ApplicationSettings.AppTheme = "Dark.Gray";
            }

            // Restores the saved window state before the settings events redraw language, theme,
            // window and background.
            CurrentWindowState = ApplicationSettings.WindowStates;
            // Each publish calls UpdateSettings with one kind, applying the loaded config in the
            // order language, theme, window, background.
            _ea.GetEvent<SettingsUpdatedEvent>().Publish(SettingsKind.LanguageConfig);
            _ea.GetEvent<SettingsUpdatedEvent>().Publish(SettingsKind.ThemeConfig);
            _ea.GetEvent<SettingsUpdatedEvent>().Publish(SettingsKind.WindowConfig);
            _ea.GetEvent<SettingsUpdatedEvent>().Publish(SettingsKind.BackgroundConfig);

            // Check if other instances are running
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Checking if other instances are running.");
            // The mutex is named after the assembly; tryLock is false when another process already
            // owns it, meaning another copy is running.
            _singleInstanceWatcher = new Mutex(true, Assembly.GetExecutingAssembly().GetName().Name, out var tryLock);
            if (!tryLock)
            {
                _dialogService.ShowNotification(AppHelper.GetString("Error"),
                    AppHelper.GetString("ErrRunning"), NMessageIcon.Error);
                // Exits the process immediately with code -2 after telling the user another
                // instance is running.
                Environment.Exit(-2);
                return;
            }
            // Check app permissions
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Checking app permissions.");
            // A non-admin run still continues, but a pop message warns that some features may need
            // elevation.
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Permissions is administrator.");
            }
            else
            {
                _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Permissions is normal.");
                _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage
                {
                    Caption = AppHelper.GetString("Notice"),
                    Message = AppHelper.GetString("InfoPermission"),
                    MessageKind = PopMessageIcon.Information
                });
            }
            // Show EULA content
            if (ApplicationSettings.ShowEULA)
            {
                _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Show EULA content.");
                // The dialog's callback persists acceptance so the EULA is not shown again; any
                // other answer shuts the application down.
                _dialogService.ShowNotification(AppHelper.GetString("Message"),
                    string.Format(AppHelper.GetString("EulaContent"), AppHelper.EULALink, AppHelper.MSEULALink),
                    true, NMessageIcon.Information, NButtons.OkCancel, NNormalButton.OK, result =>
                    {
                        // Only a Yes result counts as acceptance; the OK button is checked against
                        // ButtonResult.Yes.
                        if (result.Result == ButtonResult.Yes)
                        {
                            ApplicationSettings.ShowEULA = false;
                            ApplicationSettings.SaveConfig();
                        }
                        else
                        {
                            Application.Current.Shutdown();
                        }
                    });
            }

           
            // Setting up path
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Setting up path.");
            try
            {
                // The per-session work folder lives under the user's TEMP directory; a missing
                // variable is turned into an exception so the shared failure path below handles
                // it.
                var temp = Environment.GetEnvironmentVariable("TEMP");
                if (string.IsNullOrEmpty(temp))
                {
                    throw new Exception("The path is null or empty.");
                }
                // Next(1000, 9999) gives 1000 to 9998, so a folder looks like TEMP\OTP_4821; the
                // OTP_ prefix is what the exit handler sweeps for.
                ApplicationSettings.TempDirectory =
                    new DirectoryInfo(Path.Combine(temp, $"OTP_{new Random().Next(1000, 9999)}"));
                // Create succeeds without error if the folder already exists.
                ApplicationSettings.TempDirectory.Create();
                _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                    $"Path is set to {ApplicationSettings.TempDirectory.FullName}");
            }
            catch (Exception ex)
            {
                // Reports the failure to analytics, tells the user and shuts down; the return is
                // required because Shutdown does not stop the rest of this method.
                AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateCustomEvent("Initialization",
                    "CreateTempFolder", "Failed").Build());
                _dialogService.ShowNotification(AppHelper.GetString("Error"),
                    $"{AppHelper.GetString("ErrCreateTempPath")}\n\n{ex.Message}", NMessageIcon.Error);
                Application.Current.Shutdown();

                return;
            }

            // Checking app environments
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Checking app environments.");
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                $"Working directory is {Directory.GetCurrentDirectory()}");
            // ISO mode only adds a log line here; it matters again when choosing the first page
            // below.
            if (ApplicationSettings.IsISOMode)
                _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                    "Application is running in ISO mode.");

            // Listening network change
            NetworkChange.NetworkAvailabilityChanged += (obj, args) =>
            {
                // Re-runs the update check each time a network becomes available, in addition to
                // the check at startup.
                if (args.IsAvailable) CheckResource();
            };
            // Close all open resources
            Application.Current.Exit += ApplicationExited;
            // Gives the taskbar button a fixed description for the main window.
            TaskbarInfoApplicator.SetTaskbarItemInfo(Application.Current.MainWindow,
                new TaskbarItemInfo
                {
                    Description = "Office Tool Plus"
                });

            // Redirect 
            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Redirecting to homepage.");
            // Home is always requested first, so a failed or skipped redirect below still leaves a
            // page in the content region.
            _regionManager.RequestNavigate("ContentRegion", "Home");

            // Check loading config mode 
            if (ApplicationSettings.IsISOMode && File.Exists("ConfigForISO.xml"))
            {
                _logger.LogMessage(Logger.LogLevel.Info, "Initialization",
                    "Loading config, redirecting to deploy page.");
                // In ISO mode with ConfigForISO.xml in the working directory, the deploy page is
                // opened with loadISOXml set and the update check is skipped.
                _regionManager.RequestNavigate("ContentRegion", "DeployContent",
                    new NavigationParameters { { "loadISOXml", true } });
            }
            else
            {
                // Runs the update check in the background; this call returns before the check
                // completes.
                CheckResource();
            }

            _logger.LogMessage(Logger.LogLevel.Info, "Initialization", "Done.");

            #endregion
        }

        // Main events
        private void ApplicationExited(object sender, ExitEventArgs e)
        {
            // Everything here is best effort: any exception is swallowed so shutdown is never
            // interrupted.
            try
            {
                // Saves the current window state together with the rest of the config before the
                // temp cleanup starts.
                ApplicationSettings.WindowStates = CurrentWindowState;
                ApplicationSettings.SaveConfig();

                // Closes the analytics tracker only if startup got far enough to create one.
                if (AnalyticsManager.Current.DefaultTracker != null)
                    AnalyticsManager.Current.CloseTracker(AnalyticsManager.Current.DefaultTracker);

                // Removes this session's folder recursively; if this throws, the outer catch also
                // skips the sweep below.
                ApplicationSettings.TempDirectory?.Delete(true);
                var temp = Environment.GetEnvironmentVariable("TEMP");
                if (!string.IsNullOrEmpty(temp))
                {
                    // Also removes OTP_ folders left behind by earlier sessions that did not exit
                    // cleanly.
                    var folderList = Directory.GetDirectories(temp, "OTP_*");
                    foreach (var item in folderList)
                    {
                        // Per-folder catch so one locked folder does not stop deletion of the
                        // rest.
                        try
                        {
                            Directory.Delete(item, true);
                        }
                        catch
                        {
                            // Ignore
                        }
                    }
                }
            }
            catch
            {
                // Nop
            }
        }

        /// <summary>
        /// Applies one category of settings to the running window; called for every
        /// SettingsUpdatedEvent and for the four publishes at startup.
        /// </summary>
        private void UpdateSettings(SettingsKind value)
        {
            switch (value)
            {
                // Update app language
                case SettingsKind.LanguageConfig:
                {
                    // With no saved language, the UI culture is tried first: a de-DE system
                    // becomes de-de, kept only if Languages has that key, otherwise en-us.
                    if (string.IsNullOrEmpty(ApplicationSettings.AppLanguage))
                    {
                        var cultureName = CultureInfo.CurrentUICulture.Name.ToLower();
                        ApplicationSettings.AppLanguage = ApplicationSettings.Languages.ContainsKey(cultureName)
                            ? cultureName
                            : "en-us";
                    }

                    // Only ar-sa flips the layout; the comparison ignores case.
                    if (ApplicationSettings.AppLanguage.Equals("ar-sa", StringComparison.OrdinalIgnoreCase))
                        WindowFlowDirection = FlowDirection.RightToLeft;
                    else WindowFlowDirection = FlowDirection.LeftToRight;

                    // The loaded dictionary's Culture string is compared with the setting, so
                    // resources are reloaded only when the language really changed.
                    if (!AppHelper.GetString("Culture").Equals(ApplicationSettings.AppLanguage))
                        LanguageChanged(ApplicationSettings.AppLanguage);
                    break;
                }

                // Update app theme
                case SettingsKind.ThemeConfig:
                {
                    // An empty theme name leaves the current theme dictionary untouched.
                    if (!string.IsNullOrEmpty(ApplicationSettings.AppTheme))
                    {
                        var resource = new ResourceDictionary
                        {
                            Source = new Uri("Style\\Themes\\" + ApplicationSettings.AppTheme + ".xaml",
                                UriKind.Relative)
                        };
                        // Merged dictionary slot 2 holds the theme, so replacing it restyles the
                        // app; slots 0 and 1 are language and product names, and this index must
                        // stay aligned with them.
                        Application.Current.Resources.MergedDictionaries[2] = resource;
                    }

                    break;
                }

                // Update window state
                case SettingsKind.WindowConfig:
                {
                    // Pushes the window-related settings into bindable properties; the view reacts
                    // through change notifications.
                    Topmost = ApplicationSettings.AlwaysOnTop;
                    ImageBlur = ApplicationSettings.Blur;
                    BackgroundTransparency = ApplicationSettings.Transparency;
                    break;
                }

                // Update backgrounds
                case SettingsKind.BackgroundConfig:
                {
                    // Built with IsEnabled false before any branching, so a previously applied
                    // accent effect is turned off before the new background is chosen.
                    var windowCompositor =
                        new WindowAccentCompositor(Application.Current.MainWindow)
                        {
                            Color = System.Drawing.Color.FromArgb(0, 255, 255, 255),
                            IsEnabled = false
                        };

                    // Acrylic is tried only for the two acrylic kinds; every other kind goes
                    // straight to the image path.
                    if (ApplicationSettings.Background == BackgroundType.Acrylic ||
                        ApplicationSettings.Background == BackgroundType.AcrylicWithImage)
                    {
                        // Acrylic is attempted only when the OS reports version 10.0 or later;
                        // older systems fall through to the image path with the layer visible.
                        if (Environment.OSVersion.Version >= new Version(10, 0))
                        {
                            // IsEnabled is nullable here: true for AcrylicWithImage and null for
                            // plain Acrylic.
                            var acrylicCompositor =
                                new WindowAccentCompositor(Application.Current.MainWindow)
                                {
                                    Color = System.Drawing.Color.FromArgb(0, 255, 255, 255),
                                    IsEnabled = ApplicationSettings.Background ==
                                                BackgroundType.AcrylicWithImage
                                        ? true
                                        : null
                                };


                            // Under plain acrylic the image layer is hidden, and the break skips
                            // the image loading below; AcrylicWithImage goes on to show its image.
                            if (ApplicationSettings.Background == BackgroundType.Acrylic)
                            {
                                BackgroundVisibility = Visibility.Collapsed;
                                break;
                            }
                        }
                    }

                    // Reached for every non-acrylic kind, and for acrylic kinds on systems below
                    // version 10.0.
                    BackgroundVisibility = Visibility.Visible;

                    // When the program first loads, this configuration needs to set the image background
                    Task.Run(() =>
                        {
                            // The wallpaper link is fetched on a worker thread so a slow network
                            // call does not freeze the window.
                            string bingWallpaperLink = null;
                            if (ApplicationSettings.Background == BackgroundType.Bing)
                            {
                                bingWallpaperLink = BingWallpaper.GetWallpaper();
                            }

                            // BitmapImage creation and the property set happen on the UI thread,
                            // because the image and its bindings belong to that thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (ApplicationSettings.Background == BackgroundType.Bing)
                                {
                                    // An empty or missing Bing link clears the image rather than
                                    // throwing on an empty Uri.
                                    BackgroundImageSource = string.IsNullOrEmpty(bingWallpaperLink)
                                        ? null
                                        : new BitmapImage(new Uri(bingWallpaperLink));
                                }
                                else
                                {
                                    // For None the image is cleared; for the other kinds the saved
                                    // picture path is loaded, or the image is cleared if no path
                                    // is stored.
                                    if (ApplicationSettings.Background != BackgroundType.None)
                                        BackgroundImageSource =
                                            string.IsNullOrEmpty(ApplicationSettings.BackgroundPicture)
                                                ? null
                                                : new BitmapImage(new Uri(ApplicationSettings.BackgroundPicture));
                                    else BackgroundImageSource = null;
                                }
                            });
                        }
                    ).ContinueWith(t =>
                    {
                        // Runs only when the task faults; it unwraps the AggregateException and
                        // logs the inner message.
                        _logger.LogMessage(Logger.LogLevel.Danger, "SetBackgroundImage", (t.Exception?.InnerException ?? t.Exception)?.Message);
                    }, TaskContinuationOptions.OnlyOnFaulted);

                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the language dictionary in slot 0 and the product-name dictionary in slot 1 for
        /// the given language key.
        /// </summary>
        private void LanguageChanged(string language)
        {
            // Removes the first merged dictionary that has no Source, such as one built in memory
            // by an earlier call.
            foreach (ResourceDictionary d in Application.Current.Resources.MergedDictionaries)
            {
                if (d.Source == null)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(d);
                    // Stopping after one removal is required because changing MergedDictionaries
                    // during the foreach would throw on the next iteration.
                    break;
                }
            }

            // A dotted key such as a.b loads a.xaml as the base and overlays every key defined in
            // b.xaml; any parts after the second are ignored.
            if (language.Contains("."))
            {
                var languages = language.Split('.');

                var baseResource = new ResourceDictionary
                {
                    Source = new Uri("Style\\Languages\\" + languages[0] + ".xaml", UriKind.Relative)
                };
                var resource = new ResourceDictionary
                {
                    Source = new Uri("Style\\Languages\\" + languages[1] + ".xaml", UriKind.Relative)
                };

                // Copying key by key lets the second file override only the strings it defines,
                // while the base keeps the rest.
                foreach (var key in resource.Keys)
                {
                    baseResource[key] = resource[key];
                }

                // The merged base gets no Source, so it is the dictionary the removal loop above
                // finds on the next language change.
                Application.Current.Resources.MergedDictionaries[0] = baseResource;
            }
            else
            {
                // A plain key loads the whole file Style\Languages\<key>.xaml into slot 0.
                Application.Current.Resources.MergedDictionaries[0] = new ResourceDictionary
                {
                    Source = new Uri("Style\\Languages\\" + language + ".xaml", UriKind.Relative)
                };
            }

            // Product names are chosen by the Culture string of the new slot 0 dictionary, so this
            // must come after slot 0 is replaced.
            try
            {
                Application.Current.Resources.MergedDictionaries[1] = new ResourceDictionary
                {
                    Source = new Uri(
                        $"Style\\Languages\\ProductsName\\{AppHelper.GetString("Culture")}.xaml",
                        UriKind.Relative)
                };
            }
            catch
            {
                // If no product-name file exists for that culture, loading throws and the en-us
                // file is used instead.
                Application.Current.Resources.MergedDictionaries[1] = new ResourceDictionary
                {
                    Source = new Uri("Style\\Languages\\ProductsName\\en-us.xaml", UriKind.Relative)
                };
            }
        }
        
        [AllowNull] private DelegateCommand<string> _navigateToPage;
        /// <summary>
        /// Lazily created command that navigates the main content region.
        /// </summary>
        public DelegateCommand<string> NavigateToPage => _navigateToPage ??= new DelegateCommand<string>(ExecuteNavigateToPage);

        /// <summary>
        /// Navigates the content region to the named view; empty parameters are ignored.
        /// </summary>
        private void ExecuteNavigateToPage(string parameter)
        {
            if (!string.IsNullOrEmpty(parameter))
                _regionManager.RequestNavigate("ContentRegion", parameter);
        }
        
        /// <summary>
        /// Runs the update check, download and apply on a worker thread; failures surface as a log
        /// entry, an analytics event and an error pop message.
        /// </summary>
        private void CheckResource()
        {
            Task.Run(() =>
            {
                // The using declaration disposes AppUpdate when the lambda ends, whether or not an
                // update was found.
                using var appUpdate = new AppUpdate();
                if (appUpdate.CheckUpdate())
                {
                    // Starts as true, so forced updates, or ones with ShowLog false, are applied
                    // without asking the user.
                    var isUpdate = true;
                    appUpdate.DownloadUpdate();
                    if (appUpdate.ShowLog)
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Forced updates skip the dialog, leaving isUpdate true.
                            if (appUpdate.IsForced) return;
                            _dialogService.ShowNotification(AppHelper.GetString("Message"),
                                appUpdate.UpdateLog, true,
                                NMessageIcon.Question, NButtons.OkCancel, NNormalButton.OK,
                                result =>
                                {
                                    // Any answer other than Yes declines the update and is
                                    // recorded in analytics as Cancelled.
                                    if (result.Result != ButtonResult.Yes)
                                    {
                                        isUpdate = false;
                                        AnalyticsManager.Current.DefaultTracker.Send(HitBuilder
                                            .CreateCustomEvent("Update", "AutoUpdate", "Cancelled").Build());
                                    }
                                    else
                                    {
                                        AnalyticsManager.Current.DefaultTracker.Send(HitBuilder
                                            .CreateCustomEvent("Update", "AutoUpdate", "Confirmed").Build());
                                    }
                                });
                            
                        });
                    // Passes the user's choice, or the default true, to the apply step after any
                    // dialog has been handled.
                    appUpdate.ApplyUpdate(isUpdate);
                }
            }).ContinueWith(t =>
            {
                // Faults only, with the AggregateException unwrapped to its first inner exception
                // for a readable message.
                _logger.LogMessage(Logger.LogLevel.Danger, "Update", (t.Exception?.InnerException ?? t.Exception)?.Message);

                AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateCustomEvent("Update",
                    "AutoUpdate", "Failed").Build());

                // Tells the user the automatic update failed without interrupting the rest of the
                // app.
                _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage
                {
                    Caption = AppHelper.GetString("Error"),
                    Message = AppHelper.GetString("ErrAutoUpdate"),
                    MessageKind = PopMessageIcon.Error
                });
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
        #endregion
    }
}
