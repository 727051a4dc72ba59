/*
 * Starts the fingerprint application as a single instance. The constructor sets the thread
 * cultures from a registry language ID and creates a named mutex. OnStartup takes that mutex, runs
 * user verification and sensor checks, then shows the shell as a modal dialog. Because shutdown is
 * explicit, each path out of OnStartup calls Shutdown, and OnExit releases the mutex only when
 * this instance acquired it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using TrueSuite.OAE.Stub;
using TrueSuite.SharedResources;
using TrueSuite.TBAUtilities;
using Microsoft.Win32;
using System.Globalization;

namespace TrueSuite.FPR
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        static Mutex m_Mutex;
        /// <summary>
        /// This flag records ownership so that OnExit never calls ReleaseMutex on a mutex it does
        /// not hold, which would throw.
        /// </summary>
        static bool bIsMutexAcquired;
        private ApplicationShell AppShell;

        public static EventWaitHandle wh = new EventWaitHandle(false, EventResetMode.AutoReset, "RenviNia.App.EventHandleForUI");
        private Dispatcher m_mainDispathch;



        private delegate void CloseAppDelegate();
        private delegate void ShowAppDelegate();

        public App()
        {
            string strUICulture = GetUICulture();
            // Both cultures come from the same registry value, and only the thread running the
            // constructor is changed.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(strUICulture);
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(strUICulture);

            // initiallyOwned is false, so ownership comes only from the WaitOne in OnStartup, and
            // the release in OnExit must happen on that same thread.
            m_Mutex = new Mutex(false, "TrueSuite Application Singleton");

            // allow the app to run without a main window
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
        }

        public static string GetUICulture()
        {
            RegistryKey rKey = Registry.LocalMachine.OpenSubKey("Software\\TrueSuite");
            // A missing LanguageID falls back to English, and any ID not listed below maps to
            // en-US; for example, the French ID gives fr-FR.
            int nLanguageID = (int)rKey.GetValue("LanguageID", (Int32)TrueSuiteStatusCode.AES_HOSTAPI_LANGID_ENGLISH);
            rKey.Close();
            string strUICulture = "";
            switch (nLanguageID)
            {
                case (Int32)TrueSuiteStatusCode.AES_HOSTAPI_LANGID_DEULTSCH:
                    strUICulture = "de-DE";
                    break;
                case (Int32)TrueSuiteStatusCode.AES_HOSTAPI_LANGID_SPANISH:
                    strUICulture = "es-ES";
                    break;
                case (Int32)TrueSuiteStatusCode.AES_HOSTAPI_LANGID_FRENCH:
                    strUICulture = "fr-FR";
                    break;
                default:
                    strUICulture = "en-US";
                    break;
            }
            return strUICulture;
        }

        /// <summary>
        /// The new modifier hides Application.Run instead of overriding it, so this version runs
        /// only through an App reference; an exception from the message loop is swallowed and 0 is
        /// returned.
        /// </summary>
        internal new int Run()
        {
            int nRunResult = 0;
            try
            {
                nRunResult = base.Run();
            }
            catch (Exception) { }

            return nRunResult;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                // Waits at most 100 ms; if another instance holds the mutex, this one shuts down
                // with exit code 0 without showing a window.
                if (m_Mutex.WaitOne(100, false))
                {
                    bIsMutexAcquired = true;
                    m_mainDispathch = this.Dispatcher;

                    // A false result means CloseApp was already called after verification was
                    // refused.
                    if (!ApplicationShellDialogThreadForWin7())
                    {
                        return;
                    }

                    AppShell = new ApplicationShell();
                    this.MainWindow = AppShell;

                    AppShell.LaunchFPR();

                    // ShowDialog blocks until the shell closes, and because shutdown is explicit,
                    // CloseApp is what then ends the application.
                    AppShell.ShowDialog();
                    CloseApp();
                }
                else
                {
                    Shutdown(0);
                }
            }
            catch (Exception ex)
            {
                // An abandoned mutex is still acquired by the wait; OnExit releases it.
                bIsMutexAcquired |= ex is AbandonedMutexException;
                CloseApp();
            }
        }

        private bool IsSensorConnected()
        {
            //Is Sensor Connected
            return InitialSetup.SensorConnected();
        }

        public bool CheckMediaPlay10()
        {
            // Only Windows versions with a major number below 6 are checked; later versions return
            // true at once.
            if (Environment.OSVersion.Version.Major < 6)
            {
                try
                {
                    // Any exception in this block, such as a missing key or a non-numeric major
                    // part, is caught and falls through to the final return true.
                    RegistryKey rKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\MediaPlayer\\PlayerUpgrade");
                    string ver = (string)rKey.GetValue("PlayerVersion");
                    rKey.Close();
                    if (ver != null)
                    {
                        int iIndex = 0;
                        //First Find out version format: "10, 0, 0" or 10.0, 0
                        iIndex = ver.IndexOf(',');
                        // IndexOf returns -1 when there is no comma, so the dot format is tried next.
                        if (iIndex <= 0 || iIndex > (ver.Length - 1))
                        {
                            //Second .format
                            iIndex = ver.IndexOf('.');
                            // A version with neither separator, or one that starts with a
                            // separator, returns false.
                            if (iIndex <= 0 || iIndex > (ver.Length - 1))
                            {
                                return false;
                            }
                            else
                            {
                                // For "9.0.0" there is no comma, so the dot at index 1 gives "9",
                                // which is not above 9, and the result is false.
                                string str = ver.Substring(0, iIndex);
                                if (Convert.ToInt32(str) > 9)
                                    return true;
                                else
                                    return false;
                            }
                        }
                        else
                        {
                            // For "10,0,0" the comma is at index 2, which gives "10", and 10 > 9
                            // returns true.
                            string str = ver.Substring(0, iIndex);
                            if (Convert.ToInt32(str) > 9)
                                return true;
                            else
                                return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                catch { }

            }

            //Already checked version 10 if greater than wont do anything
            return true;
        }

        private void CloseApp()
        {
            // Needed because OnExplicitShutdown keeps the application alive after its windows
            // close.
            Shutdown(0);
        }

        private bool ApplicationShellDialogThreadForWin7()
        {
            // This is queued at Loaded priority, so the splash screen closes only when the
            // dispatcher processes queued work, not before the checks below start.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(delegate(object param)
            {
                CloseSplashScreen();
                return null;
            }), this);

            // Enrolled users must pass verification before any sensor check is made or the shell
            // is created.
            if (ApplicationController.Current.EnrolledUser)
            {
                if (!ApplicationController.Current.PopupVerifyWnd())
                {
                    // Refusing verification shuts down; returning false keeps the sensor checks
                    // from running and the shell from being created.
                    CloseApp();
                    return false;

                }
            }

            bool bSensorConnected = IsSensorConnected();
            if (bSensorConnected)
            {
                bool sensorLocked = false;
                bool sensorFlashInProgress = false;
                int fwVersion = 0;
                bool mshFirmwareCheckStatus = false;
                bool mshSoftwareCheckStatus = false;

                // If reading the properties fails, every sensor check is skipped and the method
                // returns true.
                if (COAEStub.GetInstance().GetSensorAllProperty(ref sensorLocked, ref sensorFlashInProgress, ref fwVersion, ref mshFirmwareCheckStatus, ref mshSoftwareCheckStatus))
                {

                    if (sensorLocked == false)
                    {
                        // Recovery is offered only for an unlocked sensor that reports one of
                        // these two firmware values while both check statuses are false.
                        if (fwVersion == (int)eTrueSuiteVersion.SN9601_Black_FW2 || fwVersion == (int)eTrueSuiteVersion.SN9601_Black_FW2_Disco)
                        {
                            // we are missing the sensor flash and so the sensor is incompatible with the software, need to offer the flash
                            if (mshSoftwareCheckStatus == false)
                            {
                                if (mshFirmwareCheckStatus == false)
                                {
                                    TrueSuiteMessageBox trueSuiteMessageBox = new TrueSuiteMessageBox();
                                    if (trueSuiteMessageBox.ShowMyDialog(Mui.GetString(FingerprintStringResources.IDS_SENSOR_RECOVERY), (int)eMessageBoxButtons.OKCancel) == true)
                                    {
                                        trueSuiteMessageBox.Close();
                                        trueSuiteMessageBox = null;
                                        GC.Collect();
                                        // Choosing OK starts the recovery flash, and startup then
                                        // continues to the shell.
                                        COAEStub.GetInstance().RecoverySensorFlash();
                                    }
                                    else
                                    {
                                        trueSuiteMessageBox.Close();
                                        trueSuiteMessageBox = null;
                                        GC.Collect();
                                        // Choosing Cancel queues the shutdown instead of calling
                                        // it. The method still returns true, so the shell is
                                        // created, and the queued CloseApp runs when the
                                        // dispatcher next processes Normal-priority work.
                                        m_mainDispathch.BeginInvoke(DispatcherPriority.Normal, new CloseAppDelegate(CloseApp));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // The release is tried when WaitOne succeeded or the mutex was abandoned, and any
                // exception is swallowed so that base.OnExit still runs.
                if (bIsMutexAcquired)
                {
                    m_Mutex.ReleaseMutex();
                    bIsMutexAcquired = false;
                }
            }
            catch (Exception) { }
            base.OnExit(e);
        }

        private static void CloseSplashScreen()
        {
            // The named manual-reset event is opened or created, then set, so anything waiting on
            // the same name sees the signal; disposing closes only this handle.
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset, "CloseSplashScreenEvent.TrueSuite.SplashScreenStarter"))
            {
                ew.Set();
            }
        }

        

    }
}
