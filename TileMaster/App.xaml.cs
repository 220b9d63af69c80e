using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Diagnostics;
using System.IO;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using Microsoft.Phone.Tasks;
using System.Threading;
using TilesLib;
using GalaSoft.MvvmLight.Threading;
using Resources;

namespace TileMaster
{
    /// <summary>
    /// Provides application functionality.
    /// </summary>
    public partial class App : Application
    {
        public const string TilesStreamKey = "TilesStream";
        public const string OpenedTileKey = "OpenedTile";
        public const string StartedFromSecondaryTileKey = "StartedFromSecondaryTile";

        /// <summary>
        /// This is created lazily by ViewModel, or rebuilt directly in Application_Activated after
        /// a tombstone.
        /// </summary>
        static MainViewModel mainViewModel = null;
        static bool closing;
        bool friendlyStart = false;
        bool phoneApplicationInitialized = false;

        static Statistics statistics;

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Reading the guard runs MainViewModel's static setup before the view model or any
            // page uses it.
            Mutex g = MainViewModel.IsoGuard;

            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            Statistics = new Statistics();

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        internal static Statistics Statistics { get { return statistics; } set { statistics = value; } }
        public static bool Closing { get { return closing; } set { closing = value; } }

        public static MainViewModel ViewModel
        {
            get
            {
                // Delay creation of the view model until necessary
                if (mainViewModel == null)
                {
                    // Setting the decoupler must come before construction and Load.
                    MainViewModel.Decoupler = new BackAgentDecoupling.Decoupler();
                    mainViewModel = new MainViewModel();
                    mainViewModel.Load();
                }

                return mainViewModel;
            }
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        private void RootFrame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The handler removes itself, so only the first navigation after launch sets
            // friendlyStart.
            RootFrame.Navigated -= RootFrame_Navigated;

            // friendlyStart is true when the first page's URI does not end with resource string
            // 998.
            friendlyStart = !RootFrame.Source.OriginalString.EndsWith(ResourceStrings.GetStringResource(998));
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Statistics.ReportUsage();

            // Hooked here, so it runs only for a fresh launch and not on reactivation.
            RootFrame.Navigated += RootFrame_Navigated;

            DispatcherHelper.Initialize();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // A false value means the process was tombstoned and the static view model is gone. It
            // is rebuilt from the bytes and IDs saved in Application_Deactivated.
            if (!e.IsApplicationInstancePreserved)
            {
                // Launching does not run when the app comes back from a tombstone, so the
                // dispatcher helper is initialized again here.
                DispatcherHelper.Initialize();

                // The decoupler is set before the view model is created, in the same order as the
                // lazy getter.
                MainViewModel.Decoupler = new BackAgentDecoupling.Decoupler();
                mainViewModel = new MainViewModel();
                // All three keys are always written in Application_Deactivated. That is why this
                // indexer and cast can rely on them being present after a tombstoned resume.
                MainViewModel.StartSource = (StartSource)PhoneApplicationService.Current.State[App.StartedFromSecondaryTileKey];
                mainViewModel.Load(PhoneApplicationService.Current.State[App.TilesStreamKey] as byte[]);

                if (PhoneApplicationService.Current.State[App.OpenedTileKey] != null)
                {
                    mainViewModel.OpenedTile = mainViewModel.GetTile((Guid)PhoneApplicationService.Current.State[App.OpenedTileKey]);
                    mainViewModel.SelectEditor(mainViewModel.OpenedTile);
                }
            }

            // On a preserved instance this uses the existing view model. After a tombstone it uses
            // the one rebuilt above.
            ViewModel.CheckLicence();
            ViewModel.CheckStartTiles();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Dictionary.Add throws on a duplicate key, and deactivation can happen more than once
            // in a single instance, so old entries are removed before the new ones are added.
            if (PhoneApplicationService.Current.State.ContainsKey(TilesStreamKey)) PhoneApplicationService.Current.State.Remove(TilesStreamKey);
            if (PhoneApplicationService.Current.State.ContainsKey(OpenedTileKey)) PhoneApplicationService.Current.State.Remove(OpenedTileKey);
            if (PhoneApplicationService.Current.State.ContainsKey(StartedFromSecondaryTileKey)) PhoneApplicationService.Current.State.Remove(StartedFromSecondaryTileKey);

            MemoryStream stream = new MemoryStream();
            mainViewModel.SaveTiles(stream);
            // ToArray copies the buffer, so the stream can be closed afterwards.
            PhoneApplicationService.Current.State.Add(TilesStreamKey, stream.ToArray());
            stream.Close();
            // A null is stored when no tile is open. Activated checks for this before casting to
            // Guid.
            PhoneApplicationService.Current.State.Add(App.OpenedTileKey, mainViewModel.OpenedTile != null ? (object)mainViewModel.OpenedTile.Guid : null);
            // A true friendlyStart is saved as Navigate and a false one as Secondary.
            PhoneApplicationService.Current.State.Add(App.StartedFromSecondaryTileKey, friendlyStart ? StartSource.Navigate : StartSource.Secondary);
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // WaitOne(0) tries to take the guard without blocking. Only when it succeeds is the
            // guard released, disposed and cleared; a guard held elsewhere is left as it is.
            if (MainViewModel.IsoGuard.WaitOne(0))
            {
                MainViewModel.IsoGuard.ReleaseMutex();
                MainViewModel.IsoGuard.Dispose();
                MainViewModel.IsoGuard = null;
            }
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
            else
            {
                if (MessageBox.Show(ResourceStrings.GetStringResource(1118), ResourceStrings.GetStringResource(1342), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    string appVersion = string.Empty;
                    string appName = string.Empty;

                    try
                    {
                        //Get the WMAppManifest
                        var xmlData = System.Xml.Linq.XDocument.Load(ResourceStrings.GetStringResource(1365));

                        //Get the root Element
                        if (xmlData != null)
                        {
                            using (var reader = xmlData.CreateReader())
                            {
                                reader.ReadToDescendant(ResourceStrings.GetStringResource(1400)); // Name of the first tag

                                if (reader.IsStartElement())
                                {
                                    appVersion = reader.GetAttribute(ResourceStrings.GetStringResource(1407));
                                    appName = reader.GetAttribute(ResourceStrings.GetStringResource(1418));
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If the manifest cannot be read, fixed resource strings are used as the
                        // version and name.
                        appVersion = ResourceStrings.GetStringResource(1433);

                        appName = ResourceStrings.GetStringResource(1456);
                    }

                    var email = new EmailComposeTask()
                    {
                        Subject = appVersion + ResourceStrings.GetStringResource(1459) + appName + ResourceStrings.GetStringResource(1462),
                        To = ResourceStrings.GetStringResource(1493),
                    };

                    // get exception message and inner exception messages
                    string message = e.ExceptionObject.Message;
                    // Each inner exception's message is appended, outermost first. An exception
                    // with two nested inners produces three messages.
                    for (Exception inner = e.ExceptionObject.InnerException; inner != null; inner = inner.InnerException)
                    {
                        message = message + ResourceStrings.GetStringResource(1532) + inner.Message;
                    }

                    email.Body = message
                        + ResourceStrings.GetStringResource(1537)
                        // stack trace
                        + e.ExceptionObject.StackTrace
                        + ResourceStrings.GetStringResource(1546)
                        + Convert.ToBase64String((byte[])Microsoft.Phone.Info.DeviceExtendedProperties.GetValue(ResourceStrings.GetStringResource(1563)));

                    email.Show();

                    // The event is never set, so this blocks the thread for the full 5000 ms
                    // before the handler returns.
                    new System.Threading.ManualResetEvent(false).WaitOne(5000);
                }
            }
        }

        private void InitializePhoneApplication()
        {
            // This guard keeps a second call from creating another frame and adding the handlers
            // twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is set only on the first navigation, so the splash screen stays until a
            // page is ready.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
