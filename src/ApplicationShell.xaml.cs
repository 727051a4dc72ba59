/*
 * Runs the main window: it restores a per-user size from an INI file, gets the shared sensor stub
 * and registers with the application controller. On load it shows either the discovery path or the
 * enrollment controls, depending on whether the controller reports an enrolled user. When the SDK
 * is WBF, session lock and disconnect messages close the WBF system during an enrollment, and the
 * matching unlock or connect message reopens it. After LaunchFPR runs, mouse and key input restart
 * the AutoLock timer. When that timer fires, LockOffTimer_Event marshals LockApp onto the UI
 * thread. LockApp closes open dialogs, hides the shell and keeps it open only if the user verifies
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Principal;
using System.Threading;
using NLog;
using TrueSuite.SharedResources;
using TrueSuite.TBAUtilities;
using TrueSuite.OAE.Stub;
using TrueSuite.OAE.Domain;
using Microsoft.Win32;
using System.Timers;
using System.Security.AccessControl;


namespace TrueSuite.FPR
{
    /// <summary>
    /// Interaction logic for ApplicationShell.xaml
    /// </summary>
    public partial class ApplicationShell : Window, IApplicationShell
    {
        /// <summary>
        /// Win32 imports: LockApp finds other top-level windows by title or by class and posts
        /// WM_CLOSE to them, and the help handler reads the user's UI language to pick a localized
        /// help folder.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr window);
        [DllImport("User32.dll")]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        [DllImport("User32.dll")]
        internal static extern bool PostMessage(IntPtr hWnd, UInt32 Msg, int wParam, int lParam);
        /// <summary>
        /// Standard close message; PostMessage queues it for the target window and returns without
        /// waiting for the window to close.
        /// </summary>
        const int WM_CLOSE = 0x10;
        [DllImport("Kernel32.dll")]
        internal static extern int GetUserDefaultUILanguage();

        /// <summary>
        /// Static, so it is shared by every instance; it is set in the constructor and used for the
        /// SDK-type check, transaction queries, WBF close and reinitialize, and aborting
        /// authentication.
        /// </summary>
        private static IOAEStub m_isensorStub = null;

        /// <summary>
        /// Set to ApplicationController.Current in the constructor; the Loaded handler reads
        /// EnrolledUser from it and ApplicationShellClosedPre aborts enrollment through it.
        /// </summary>
        IApplicationController controller;

        /// <summary>
        /// Non-null only while the About dialog is open, because BtnClickAbout clears it after
        /// ShowDialog returns; LockApp closes the dialog through this field.
        /// </summary>
        private AboutYourReaderPanel m_objAboutReaderPanel = null;
        private CRegistryServices m_RegistryServices = new CRegistryServices();
        private TrueSuite.TBAUtilities.CLoginUserUtilities m_CLoginUserUtilities = new TrueSuite.TBAUtilities.CLoginUserUtilities();
        /// <summary>
        /// File name appended to the localized help folder path in ImageHelpBtn_Click.
        /// </summary>
        private String m_strHelpSection = "TrueSuite.Help.chm";

        InitialSetup m_initializeSetup = new InitialSetup();

        /// <summary>
        /// When non-null, LockApp closes this WinForms form and clears the field before hiding the
        /// shell.
        /// </summary>
        public System.Windows.Forms.Form m_ParentWindow = null;

        /// <summary>
        /// When true, LockApp searches for a Print dialog to close and then resets the flag;
        /// bIsInMainFrame is set by LaunchFPR and checked when the shell closes.
        /// </summary>
        public bool bIsInPrinting = false;
        public bool bIsInMainFrame = false;

        /// <summary>
        /// Null if LogManager.GetLogger threw in the constructor, so most uses check for null
        /// first.
        /// </summary>
        private NLog.Logger m_objLogger;

        /// <summary>
        /// One help viewer process, reused on every help click instead of starting a new Process
        /// object each time.
        /// </summary>
        Process m_psHelp = null;

        /// <summary>
        /// The handler exists only when the SDK is WBF; m_bIsWBFSystemClosed records that a lock or
        /// disconnect closed the WBF system, so exactly one later unlock or connect reopens it.
        /// </summary>
        WindowsSessionMessageHandler m_objmessageHandler = null;
        private bool m_bIsWBFSystemClosed = false;

        public ApplicationShell()
        {
            // Logger setup has its own try, so a logging failure leaves m_objLogger null without
            // stopping the window from being built.
            try
            {
                m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
                m_objLogger.Trace("Application Shell");
            }
            catch (Exception e)
            {
                m_objLogger = null;
            }

            try
            {
                InitializeComponent();

                // Width and height stay 0 when nothing is saved or the read fails, and then the
                // XAML size is kept; for example, Width 1024, Height 768 and WindowState Maximized
                // give a 1024x768 window that opens maximized.
                double width, height; bool bNormal;
                InitApplicationSize(out width, out height, out bNormal);

                if ( (0 != width) && (0 != height) )
                {
                    this.Height = height;
                    this.Width = width;

                    if (bNormal)
                        this.WindowState = WindowState.Normal;
                    else
                        this.WindowState = WindowState.Maximized;
                }

                // The stub must exist before the GetSDKType check below and before any session or
                // lock event can reach the handlers that use it.
                m_isensorStub = COAEStub.GetInstance();

                m_ActiveUser.Content = TrueSuite.TBAUtilities.Mui.GetString(134); //"Active User:";
                m_Data.Content = Environment.UserName;

                // The shell registers with the controller before Loaded fires, because the Loaded
                // handler reads controller.EnrolledUser.
                controller = ApplicationController.Current;
                controller.InitializeShell(this);

                if (m_isensorStub.GetSDKType() == eSDKType.eWBFSDK)
                {
                    // If the SDK is WBF, then hook up the window messages
                    m_objmessageHandler = new WindowsSessionMessageHandler();
                    m_objmessageHandler.WindowsSessionMessageRecieved += new WindowsSessionMessageDelegate(m_messageHandler_WindowsSessionMessageRecieved);
                }

                // The first Closing handler removes this subscription; a new delegate for the same
                // method and target compares equal, so the removal matches the one added here.
                AutoLock.LockUpdates += new AutoLock.LockEventHandler(LockOffTimer_Event);
                // WPF raises Closing before Closed, and the Closing handlers run in the order they
                // were added: AutoLock is detached, then ApplicationShellClosing runs, and after
                // the window closes ApplicationShellClosedPre aborts enrollment.
                Closed += (e,i) => ApplicationShellClosedPre();
                Closing += (e,i) =>
                               {
                                   AutoLock.LockUpdates -= new AutoLock.LockEventHandler(LockOffTimer_Event);
                               };
                Closing += (e,i) => ApplicationShellClosing();
                // FindSensorControl.shell is assigned before the discovery panel is requested, so
                // that control can reach this window; enrolled users go straight to the enrollment
                // controls.
                Loaded += (e,i) =>
                              {
                                  if (!controller.EnrolledUser)
                                  {
                                      FindSensorControl.shell = this;
                                      ShowDiscoveryFlipPanel();
                                  }
                                  else
                                      ShowEnrollment();
                              };

                // Reads the CustomId DWORD under Software\TrueSuite through CRegistryServices; the
                // switch below branches on its value.
                int custType = m_RegistryServices.GetValue(0, "Software\\TrueSuite", "CustomId", RegistryValueKind.DWord);

                String strUserGroup = "Administrator";

                switch (custType)
                {
                    case 1:
                        {
                            if (m_CLoginUserUtilities.GetCurrentUserGroup() != strUserGroup)
                            {
                            }
                            break;
                        }
                    case 253:
                        {
                            if (m_CLoginUserUtilities.GetCurrentUserGroup() != strUserGroup)
                            {
                            }
                            break;
                        }
                    case 2:
                        {
                            break;
                        }
                    default:
                        break;
                }

                // Called only for its side effect; the returned instance is not kept.
                CApplicationLauncher.GetInstance();
            }
            catch (Exception e)
            {
                // Any failure during setup is logged when logging is available, and the window
                // then closes itself.
                if (m_objLogger != null)
                {
                    m_objLogger.Error(e.Message);
                }
                this.Close();
            }
            finally
            {
                System.GC.Collect();
                System.GC.Collect();
                // Placed in finally, so App.wh.Set runs both after a successful build and after
                // the catch has closed the window.
                App.wh.Set();
            }

        }

        public bool InitApplicationSize(out double width, out double height, out bool bNormal)
        {
            width = height = 0;
            bNormal = true;
            bool ret = false;

            try
            {
                String dbDir = "";
                TrueSuite.TBAUtilities.CDBUtilities.GetInstance().GetDataDirPath(ref dbDir);
                CIniManager iniManager = new CIniManager();
                // The file name is appended to dbDir as is, with no separator added between them.
                iniManager.MakeIniFile(dbDir + @"TrueSuite.Size.ini");

                String sWidth = "";
                String sHeight = "";
                String sWindowState = "";
                iniManager.Read(Environment.UserDomainName + @"/" + Environment.UserName, "Width", ref sWidth);
                iniManager.Read(Environment.UserDomainName + @"/" + Environment.UserName, "Height", ref sHeight);
                iniManager.Read(Environment.UserDomainName + @"/" + Environment.UserName, "WindowState", ref sWindowState);
                // Sizes are used only when both strings are non-empty, and any WindowState other
                // than "Maximized", including an empty one, means Normal. If Height fails to
                // convert after Width has been set, height stays 0, so the constructor's check
                // still rejects the pair.
                if ((sWidth != "") && (sHeight != ""))
                {
                    width = Convert.ToDouble(sWidth);
                    height = Convert.ToDouble(sHeight);
                    if (sWindowState == "Maximized")
                        bNormal = false;
                }

                ret = true;
            }
            catch (System.Exception ex)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Error(ex.ToString());
                }
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Same steps as ShowEnrollment, plus trace logging, but IsNavigationStatus is left
        /// unchanged. Collapsed removes the discovery panel from layout entirely, and its resources
        /// are cleared before a forced collection.
        /// </summary>
        public void ShowEnrollmentControls()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering ---");
            }
            {
                m_ItemsCtrl.Resources.Clear();
                DiscoveryFlipPanel.Visibility = Visibility.Collapsed;
                DiscoveryFlipPanel.Resources.Clear();
                System.GC.Collect();
                EnrollmentControls.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only clears the controller's IsNavigationStatus flag; no panel visibility changes here.
        /// </summary>
        public void ShowDiscoveryFlipPanel()
        {
            ApplicationController.Current.IsNavigationStatus = false;
        }

        public void ShowEnrollment()
        {
            ApplicationController.Current.IsNavigationStatus = false;

            m_ItemsCtrl.Resources.Clear();

            DiscoveryFlipPanel.Visibility = Visibility.Collapsed;
            DiscoveryFlipPanel.Resources.Clear();
            System.GC.Collect();
            EnrollmentControls.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears the navigation status and shows the enrollment controls; the visibility of
        /// DiscoveryFlipPanel is left as it is.
        /// </summary>
        public void ShowTrueSuiteManager(int PageIndex)
        {
            ApplicationController.Current.IsNavigationStatus = false;
            EnrollmentControls.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hidden keeps both panels' layout space while they are invisible, unlike the Collapsed
        /// state set in ShowEnrollment.
        /// </summary>
        public void ShowExploreFeaturesPanel()
        {
            DiscoveryFlipPanel.Visibility = Visibility.Hidden;
            EnrollmentControls.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on the finalizer thread and detaches the session handler when the SDK is WBF. Every
        /// exception is caught and logged, because an exception escaping a finalizer would end the
        /// process.
        /// </summary>
        ~ApplicationShell()
        {
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Enter ~ApplicationShell() Destructor");
                }
                
                if (m_isensorStub.GetSDKType() == eSDKType.eWBFSDK)
                {
                    if (m_objmessageHandler != null)
                    {
                        m_objmessageHandler.WindowsSessionMessageRecieved -= new WindowsSessionMessageDelegate(m_messageHandler_WindowsSessionMessageRecieved);
                    }
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Error("Exception Occured in ~ApplicationShell() Destructor(): " + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting ~ApplicationShell() Destructor");
                }
            }
        }



        /// <summary>
        /// Marks the main frame as entered and wires input events that restart the AutoLock timer,
        /// so any click, mouse move or key release postpones the auto-lock. The added Closing
        /// handler detaches all four events when the window closes.
        /// </summary>
        public void LaunchFPR()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering");
            }

            bIsInMainFrame = true;

            MouseLeftButtonDown += MouseLeftButtonDown_Event;
            MouseMove += MouseMove_Event;
            MouseRightButtonDown += MouseRightButtonDown_Event;
            KeyUp += App_KeyUp;
            Closing +=
                (e, i) =>
                    {
                        MouseLeftButtonDown -= MouseLeftButtonDown_Event;
                        MouseMove -= MouseMove_Event;
                        MouseRightButtonDown -= MouseRightButtonDown_Event;
                        KeyUp -= App_KeyUp;
                    };
        }

        /// <summary>
        /// Gets the session user's name and domain and asks InitialSetup whether that user is
        /// enrolled; the returned finger array and count are discarded.
        /// </summary>
        private bool IsUserEnrolled()
        {
            InitialSetup theSetup = new InitialSetup();
            int[] fingerArray;
            int userFingerCount = 0;
            TrueSuite.TBAUtilities.CLoginUserUtilities objLogin = new TrueSuite.TBAUtilities.CLoginUserUtilities();
            string strUserName = "";
            string strDomain = "";
            objLogin.GetSessionUser(ref strUserName, ref strDomain);
            if (theSetup.IsEnrolledUser(strUserName, strDomain, out fingerArray, out userFingerCount))
                return true;

            return false;
        }

        /// <summary>
        /// Returns true without verifying when the session user is not enrolled; otherwise it
        /// returns the result of IsUserVerified for that user and domain.
        /// </summary>
        private bool VerifyLoginUser()
        {
            InitialSetup theSetup = new InitialSetup();
            TrueSuite.TBAUtilities.CLoginUserUtilities objLogin = new TrueSuite.TBAUtilities.CLoginUserUtilities();
            string strUserName = "";
            string strDomain = "";
            objLogin.GetSessionUser(ref strUserName, ref strDomain);
            if (IsUserEnrolled())
            {
                // FP-485 - Garbage collect to clean up resources before verification begins.
                GC.Collect();

                return theSetup.IsUserVerified(strUserName, strDomain);
            }
            return true;
        }

        private void ImageHelpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Maps the UI language ID to a four-digit hex folder name, for example 1031 is 0x0407,
            // so the folder is "0407". Languages not listed fall back to "0409".
            int nCurLangId = GetUserDefaultUILanguage();
            String localeId = "0409";
            switch (nCurLangId)
            {
                case 1028: //Chinese (Traditional)
                    {
                        localeId = "0404";
                        break;
                    }
                case 1029: //Czech
                    {
                        localeId = "0405";
                        break;
                    }
                case 1030: //Danish
                    {
                        localeId = "0406";
                        break;
                    }
                case 1031: //German
                    {
                        localeId = "0407";
                        break;
                    }
                case 1033: //US English
                    {
                        localeId = "0409";
                        break;
                    }
                case 1035: //Finnish
                    {
                        localeId = "040b";
                        break;
                    }
                case 1036: //French
                    {
                        localeId = "040c";
                        break;
                    }
                case 1040: //Italian
                    {
                        localeId = "0410";
                        break;
                    }
                case 1041: //Japanese
                    {
                        localeId = "0411";
                        break;
                    }
                case 1042: //Korean
                    {
                        localeId = "0412";
                        break;
                    }
                case 1043: //Dutch
                    {
                        localeId = "0413";
                        break;
                    }
                case 1044: //Norwegian
                    {
                        localeId = "0414";
                        break;
                    }
                case 1049: //Russian
                    {
                        localeId = "0419";
                        break;
                    }
                case 1053: //Swedish
                    {
                        localeId = "041d";
                        break;
                    }
                case 2052: //Chinese (Simplified)
                    {
                        localeId = "0804";
                        break;
                    }
                case 2070: //Portuguese
                    {
                        localeId = "0816";
                        break;
                    }
                case 1046: //Brazilian Portuguese
                    {
                        localeId = "0416";
                        break;
                    }
                case 3082: //Castilian Spanish
                    {
                        localeId = "0c0a";
                        break;
                    }
                default: //US English
                    {
                        localeId = "0409";
                        break;
                    }
            }

            // Builds an HTML Help URL: the mk:@MSITStore: prefix, the parent of the system
            // directory, \Help\mui\, the locale folder and the help file. For example,
            // C:\Windows\System32 gives C:\Windows\Help\mui\0407\TrueSuite.Help.chm.
            String pre = "mk:@MSITStore:";
            String tmpHelpFile = pre;
            tmpHelpFile += Path.GetDirectoryName(Environment.SystemDirectory);
            tmpHelpFile += @"\Help\mui\";
            tmpHelpFile += localeId;
            tmpHelpFile += @"\";
            tmpHelpFile += m_strHelpSection;

            m_objLogger.Trace(tmpHelpFile);

            // A viewer still running from an earlier click is killed before the same Process
            // object is restarted, so at most one viewer from this window is running at a time.
            if (m_psHelp != null)
            {
                if (!m_psHelp.HasExited)
                {
                    m_psHelp.Kill();

                }
                m_psHelp.StartInfo.Arguments = tmpHelpFile;
                m_psHelp.StartInfo.FileName = "hh";
                m_psHelp.Start();
            }
            else
            {
                m_psHelp = new Process();
                m_psHelp.StartInfo.Arguments = tmpHelpFile;
                m_psHelp.StartInfo.FileName = "hh";
                m_psHelp.Start();
            }

        }
        /// <summary>
        /// ShowDialog blocks until the dialog closes, and the field holds the dialog only for that
        /// time so LockApp can close it during a lock.
        /// </summary>
        private void BtnClickAbout(object sender, RoutedEventArgs e)
        {
            m_objAboutReaderPanel = new AboutYourReaderPanel();
            m_objAboutReaderPanel.Owner = this;
            m_objAboutReaderPanel.ShowDialog();
            m_objAboutReaderPanel = null;
        }

        private void m_psHelp_Exited(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Loads \Themes/&lt;theme&gt;.xaml, so "Blue" loads \Themes/Blue.xaml, and replaces every
        /// merged dictionary with it. Clearing happens before loading, so if LoadComponent throws,
        /// the window keeps no merged dictionaries.
        /// </summary>
        public void SwitchTheme(string theme)
        {
            Uri uri = new Uri(@"\Themes/" + theme + ".xaml", UriKind.Relative);

            if (this.Resources.MergedDictionaries.Count > 0)
            {
                this.Resources.MergedDictionaries.Clear();
            }

            this.Resources.MergedDictionaries.Add(Application.LoadComponent(uri) as ResourceDictionary);


            GC.Collect();
        }

        /// <summary>
        /// Lock and disconnect messages close the WBF system only while an enrollment transaction
        /// is in progress, and they set the flag. Unlock and connect messages reinitialize only
        /// when that flag is set, then clear it. If WBFCloseSystem throws, the flag stays false and
        /// the next unlock does nothing. All other messages are ignored.
        /// </summary>
        private void m_messageHandler_WindowsSessionMessageRecieved(WindowsSessionChangeMessages msg, long data)
        {
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Entering m_messageHandler_WindowsSessionMessageRecieved(): " + msg);
                }

                // If a disconnect or lock request is encountered, close the WBF system
                // if the session is in the middle of an enrollment transaction
                if (msg == WindowsSessionChangeMessages.MSG_WTS_CONSOLE_DISCONNECT ||
                    msg == WindowsSessionChangeMessages.MSG_WTS_REMOTE_DISCONNECT ||
                    msg == WindowsSessionChangeMessages.MSG_WTS_SESSION_LOCK)
                {
                    // Check if it is in the middle of an enrollment transaction and CloseSytem
                    if (m_isensorStub.IsTransactionInProgress() &&
                        m_isensorStub.IsEnrollmentInProgress())
                    {
                        if (m_objLogger != null)
                        {
                            m_objLogger.Trace("Close WBF System when session is lock/disconnect");
                        }
                        m_isensorStub.WBFCloseSystem();
                        m_bIsWBFSystemClosed = true;
                    }
                }
                // if a reconnect or unlock is encountered, reopen the WBF system
                // if the system was previously closed
                else if ((msg == WindowsSessionChangeMessages.MSG_WTS_CONSOLE_CONNECT ||
                    msg == WindowsSessionChangeMessages.MSG_WTS_REMOTE_CONNECT ||
                    msg == WindowsSessionChangeMessages.MSG_WTS_SESSION_UNLOCK))
                {
                    if (m_bIsWBFSystemClosed)
                    {
                        if (m_objLogger != null)
                        {
                            m_objLogger.Trace("Initialize WBF System when session is unlock/connect");
                        }
                        m_isensorStub.WBFInitializeSystem();
                        m_bIsWBFSystemClosed = false;
                    }
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Error("Exception Occured in m_messageHandler_WindowsSessionMessageRecieved(): " + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting m_messageHandler_WindowsSessionMessageRecieved()");
                }
            }

            return;
        }

        /// <summary>
        /// Handles the AutoLock lock event. It stops the timer, marks the application as locking
        /// and aborts any authentication in progress. When called off the UI thread, it runs
        /// LockApp through the dispatcher; when it already runs on the dispatcher thread, LockApp
        /// is not called.
        /// </summary>
        private void LockOffTimer_Event(object source, ElapsedEventArgs e)
        {
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Entering LockOffTimer_Event()");
                }

                AutoLock.StopTimer();
                AutoLock.m_settings.IsLockAppStatus = true;

                if (m_isensorStub.IsTransactionInProgress() && m_isensorStub.IsAuthenticationInProgress())
                {
                    m_objLogger.Trace("Abort Authentication when application is locked");
                    m_isensorStub.AbortAuthenticationTransaction();
                }

                if (this.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
                {
                    if (m_objLogger != null)
                    {
                        m_objLogger.Trace("Start a new thread to Lock Application");
                    }
                    // Invoke is synchronous, so the timer stays stopped and IsLockAppStatus stays
                    // true until LockApp returns, including the user's re-verification.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new DoLockApp(LockApp));
                }
            }
            catch (Exception ex)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Error("Exception Occured in LockOffTimer_Event(): " + ex.Message);
                }
            }
            finally
            {
                // Run in finally, so an exception above does not leave the lock status set and the
                // timer stopped.
                AutoLock.m_settings.IsLockAppStatus = false;
                AutoLock.RestartTimer();
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting LockOffTimer_Event()");
                }
            }
        }

        /// <summary>
        /// Signature for LockApp, needed to pass it to Dispatcher.Invoke.
        /// </summary>
        delegate void DoLockApp();

        /// <summary>
        /// Acts only for an enrolled session user; otherwise nothing changes. It closes the open
        /// dialogs, hides the shell and asks IsUserVerifiedForLock. Success shows the shell again,
        /// and failure closes it, which runs the Closing and Closed handlers.
        /// </summary>
        public void LockApp()
        {
            try
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Entering LockApp()");
                }

                InitialSetup theSetup = new InitialSetup();
                TrueSuite.TBAUtilities.CLoginUserUtilities objLogin = new TrueSuite.TBAUtilities.CLoginUserUtilities();
                int[] fingerArray;
                int userFingerCount = 0;
                string strUserName = "";
                string strDomain = "";
                objLogin.GetSessionUser(ref strUserName, ref strDomain);

                if (theSetup.IsEnrolledUser(strUserName, strDomain, out fingerArray, out userFingerCount))
                {
                    if ( null != m_ParentWindow )
                    {
                        if (m_objLogger != null)
                        {
                            m_objLogger.Trace("Close dialog such as Save as..., browse, open.....");
                        }

                        m_ParentWindow.Close();
                        m_ParentWindow = null;
                    }

                    // A null class name matches any top-level window whose title is exactly this
                    // string, and only the first match is closed.
                    IntPtr hwnd = FindWindow(null, "TrueSuite.SharedResources.TrueSuiteMessageBox");
                    if (hwnd != IntPtr.Zero)
                    {
                        if (m_objLogger != null)
                        {
                            m_objLogger.Trace("Close Truesuite defined windows");
                        }
                        PostMessage(hwnd, WM_CLOSE, 0, 0);
                    }

                    if (null != m_objAboutReaderPanel)
                    {
                        if (m_objLogger != null)
                        {
                            m_objLogger.Trace("Close About dialog");
                        }
                        m_objAboutReaderPanel.Close();
                        m_objAboutReaderPanel = null;
                    }

                    if (bIsInPrinting)
                    {
                        // #32770 is the standard Windows dialog class; a zero parent makes
                        // FindWindowEx search top-level windows for one titled Print.
                        IntPtr PrintWindowHwnd = FindWindowEx(IntPtr.Zero, IntPtr.Zero, @"#32770", @"Print");
                        if (PrintWindowHwnd != IntPtr.Zero)
                        {
                            if (m_objLogger != null)
                            {
                                m_objLogger.Trace("Close Print windows");
                            }
                            PostMessage(PrintWindowHwnd, WM_CLOSE, 0, 0);
                        }
                        // The flag is reset whether or not a Print dialog was found.
                        bIsInPrinting = false;
                    }

                    if (m_objLogger != null)
                    {
                        m_objLogger.Trace("Hide Application");
                    }
                    // The shell is hidden before verification, so its content is not shown until
                    // the user verifies again.
                    Hide();
                    if (theSetup.IsUserVerifiedForLock(strUserName, strDomain))
                    {
                        if (m_objLogger != null)
                        {
                            m_objLogger.Trace("Show Application");
                        }
                        Show();
                    }
                    else
                    {
                        if (m_objLogger != null)
                        {
                            m_objLogger.Trace("Close Application");
                        }
                        Close();
                    }
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Error("Exception Occured in LockApp(): " + e.Message);
                }
                // A failure while hidden is a failed verification: the shell closes, as above.
                if (Visibility != Visibility.Visible)
                {
                    Close();
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting LockApp()");
                }
            }

            return;
        }

        /// <summary>
        /// Only on Windows versions with a major version below 6 does a set PopupAlarm flag get
        /// cleared and a one-button message box shown. Clearing the flag first means each setting
        /// of the flag produces at most one message.
        /// </summary>
        private void ApplicationShellClosing()
        {
            if (Environment.OSVersion.Version.Major < 6)
            {
                if (ApplicationController.Current.PopupAlarm == true)
                {
                    ApplicationController.Current.PopupAlarm = false;
                    TrueSuiteMessageBox myDialog = new TrueSuiteMessageBox();
                    myDialog.ShowMyDialog(Mui.GetString(455), (int)eMessageBoxButtons.OK);
                    myDialog.Close();
                }
            }

        }
        /// <summary>
        /// Aborts enrollment on every close; the trace entry is written only when the shell closes
        /// before LaunchFPR has run.
        /// </summary>
        private void ApplicationShellClosedPre()
        {
            controller.AbortEnrollment();
            if (!bIsInMainFrame && m_objLogger != null)
                m_objLogger.Trace("Closed before the main frame was launched");
        }

        /// <summary>
        /// Each of these input handlers only restarts the AutoLock timer.
        /// </summary>
        private void MouseLeftButtonDown_Event(object sender, MouseButtonEventArgs e)
        {
            AutoLock.RestartTimer();
        }

        private void MouseMove_Event(object sender, MouseEventArgs e)
        {
            AutoLock.RestartTimer();
        }

        private void MouseRightButtonDown_Event(object sender, MouseButtonEventArgs e)
        {
            AutoLock.RestartTimer();
        }

        private void App_KeyUp(Object sender, KeyEventArgs e)
        {
            AutoLock.RestartTimer();
        }

        /// <summary>
        /// Exposes the mainContent DockPanel declared in the XAML to callers.
        /// </summary>
        public DockPanel ContentPanel
        {
            get { return mainContent; }
        }
        // save the size of the window here whenever it is resized



        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Writes the actual size and window state to the same INI section that
            // InitApplicationSize reads, on every resize. When maximized, ActualWidth and
            // ActualHeight give the maximized size, and that becomes the stored size together with
            // "Maximized".
            try
            {
                double width = this.ActualWidth;
                double height = this.ActualHeight;
                WindowState state = this.WindowState;

                CIniManager iniManage = new CIniManager();

                String dbDir = "";
                TrueSuite.TBAUtilities.CDBUtilities.GetInstance().GetDataDirPath(ref dbDir);

                iniManage.MakeIniFile(dbDir + @"TrueSuite.Size.ini");

                //write
                iniManage.Write(Environment.UserDomainName + @"/" + Environment.UserName, "Width", width.ToString());
                iniManage.Write(Environment.UserDomainName + @"/" + Environment.UserName, "Height", height.ToString());
                if (WindowState.Maximized == state)
                    iniManage.Write(Environment.UserDomainName + @"/" + Environment.UserName, "WindowState", "Maximized");
                else
                    iniManage.Write(Environment.UserDomainName + @"/" + Environment.UserName, "WindowState", "Normal");
            }
            catch (System.Exception ex)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Error(ex.ToString());
                }
            }
        }
    }
}
