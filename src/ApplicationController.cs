/*
 * Coordinates fingerprint enrollment for the signed-in Windows user through one shared instance,
 * Current. At construction it records whether the session user already has enrolled fingers.
 * InitializeShell must be called next so the shell, its content panel and an EnrollmentPresenter
 * exist before any enrollment or navigation call. BeginEnrollment runs a gate: logon policy check,
 * then sensor check with an optional flash recovery offer, then LaunchPasswordDialog to obtain the
 * Windows password, which is kept in m_strLoginPassword and handed to the presenter. RemoveFinger
 * and AbortEnrollment act through the same presenter, and the navigation methods forward to the
 * ApplicationShell.
 */
using System;
using System.Windows.Controls;
using TrueSuite.SharedResources;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using TrueSuite.OAE.Stub;
using TrueSuite.TBAUtilities;
using NLog;
using TrueSuite.ENRL;


namespace TrueSuite.FPR
{
    public class ApplicationController : IApplicationController
    {
        /// <summary>
        /// Created when the type is first used, so Initialize queries the enrollment module at that
        /// moment, before any shell exists.
        /// </summary>
        public static readonly IApplicationController Current = new ApplicationController();

        private DockPanel panel;
        private IApplicationShell shell;
        /// <summary>
        /// Shared helper for enrollment lookups; both Initialize and LaunchPasswordDialog call
        /// IsEnrolledUser on it.
        /// </summary>
        private InitialSetup m_initializeSetup = new InitialSetup();
        private Boolean m_bEnrolledUser;
        /// <summary>
        /// Windows password for the session user. It is set either by the password dialog callback
        /// or by LaunchPasswordDialog's stored-password lookup, and is passed to the presenter's
        /// BeginEnrollment and RestartEnrollment.
        /// </summary>
        private String m_strLoginPassword;
        private Boolean m_bCorrectPassword;
        private EnrollmentPresenter m_Presenter;
        private Logger m_objLogger;
        private Boolean m_bInNavigationStatus;
        /// <summary>
        /// Finger type from the last successful start or restart; a repeat request for the same
        /// finger returns at once.
        /// </summary>
        private int m_currentFinger;
        private Boolean m_bPopupAlarm;

        public ApplicationController()
        {
            try
            {
                this.m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
                // An exception here also discards the logger, so a failed enrollment query leaves
                // the controller without logging and with m_bEnrolledUser at its default false.
                this.Initialize();
            }
            catch (Exception)
            {
                this.m_objLogger = null;
            }
        }

        public void InitializeShell(IApplicationShell shell)
        {
            this.shell = shell;
            this.panel = this.shell.ContentPanel;
            // The cast means only the concrete ApplicationShell works here; its m_EnrollmentPanel
            // becomes the view of the first presenter.
            this.m_Presenter = new EnrollmentPresenter(((ApplicationShell)this.shell).m_EnrollmentPanel);
        }

        private void Initialize()
        {
            int intEnrolledFingerCount = 0;
            int[] lstFingerIds;
            CLoginUserUtilities objLogin = new CLoginUserUtilities();
            String sUserName = "";
            String sDomain = "";

            objLogin.GetSessionUser(ref sUserName, ref sDomain);
            // The finger IDs and count are discarded; only the yes/no result is kept.
            this.m_bEnrolledUser = this.m_initializeSetup.IsEnrolledUser(sUserName, sDomain, out lstFingerIds, out intEnrolledFingerCount);

        }

        public bool EnrolledUser
        {
            get
            {
                return this.m_bEnrolledUser;
            }
            set
            {
                this.m_bEnrolledUser = value;
            }
        }

        public Boolean PopupAlarm
        {
            get
            {
                return (this.m_bPopupAlarm);
            }
            set
            {
                this.m_bPopupAlarm = value;
            }
        }

        public Boolean IsNavigationStatus
        {
            get
            {
                return (this.m_bInNavigationStatus);
            }
            set
            {
                this.m_bInNavigationStatus = value;
            }
        }

        /// <summary>
        /// Returns true when an enrollment is already running or was started for fingerType.
        /// Example: finger 3 is being enrolled and finger 3 is requested again, so the call returns
        /// true with no side effects. If finger 5 is requested instead, the running presenter
        /// restarts on finger 5 with the stored password and m_currentFinger becomes 5.
        /// </summary>
        public Boolean BeginEnrollment(int fingerType)
        {
            if (EnrollmentPresenter.IsInEnrollment)
            {
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Another enrollment is in process");
                }

                if (this.m_currentFinger == fingerType)
                {
                    return true;
                }
                else
                {
                    if (this.m_Presenter != null && EnrollmentPresenter.IsInEnrollment)
                    {
                        this.m_Presenter.RestartEnrollment(fingerType, this.m_strLoginPassword);
                        this.m_currentFinger = fingerType;
                        return true;
                    }
                    else
                        return false;
                }
            }
            else
            {
                //Choose last user log in credential policy first
                if (!VerifyCredentialEnabled())
                {
                    return false;
                }

                    //Check sensor connection and offer a flash update if it is not in recovery and update tool enabled
                try
                {
                    // When no sensor is attached, it tells the user and returns false without
                    // touching the presenter.
                    if (!InitialSetup.SensorConnected())
                    {
                        TrueSuiteMessageBox message = new TrueSuiteMessageBox();
                        message.ShowMyDialog(Mui.GetString(219), (int)eMessageBoxButtons.OK);
                        return false;
                    }
                    else
                    {       
                        Boolean bIsInRestoreMode = false;
                        Boolean bFIPSCertified = false;
                        int intSensorProductID = 0;
                        Boolean bIsUpdateToolAvailable = false;
                        Boolean bIsPertinaxAndNewFlash = false;
                        if (COAEStub.GetInstance().GetSensorAllProperty(ref bIsInRestoreMode, ref bFIPSCertified, ref intSensorProductID, ref bIsUpdateToolAvailable, ref bIsPertinaxAndNewFlash))
                        {
                            if (bIsInRestoreMode == false)
                            {
                                // The recovery offer applies only to product IDs 9552 and 5632,
                                // outside restore mode, with an update tool present. Whether the
                                // user accepts or declines, the flow continues to the password
                                // step.
                                if (((intSensorProductID == 9552) || (intSensorProductID == 5632)) && (bIsUpdateToolAvailable))
                                {
                                    if (bIsPertinaxAndNewFlash)
                                    {
                                        TrueSuiteMessageBox message = new TrueSuiteMessageBox();
                                        if (message.ShowMyDialog(Mui.GetString(489), (int)eMessageBoxButtons.OKCancel))
                                        {
                                            COAEStub.GetInstance().RecoverySensorFlash();
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    // Any exception from the sensor queries or the recovery call ends the request
                    // with false.
                    if (this.m_objLogger != null)
                    {
                        this.m_objLogger.Trace("Test Sensor Connected: "+ e.Message);
                    }
                    return false;
                }

                if (this.LaunchPasswordDialog())
                {
                    // Each new enrollment gets a new presenter on the same panel, replacing the
                    // one created in InitializeShell.
                    this.m_Presenter = new EnrollmentPresenter(((ApplicationShell)this.shell).m_EnrollmentPanel);
                    this.m_Presenter.BeginEnrollment(fingerType, this.m_strLoginPassword);
                    this.m_currentFinger = fingerType;
                    return true;
                }
            }

           
            return false;
        }

        /// <summary>
        /// Aborts any running enrollment and clears the shared in-enrollment flag before removal,
        /// so a later BeginEnrollment takes the full start path rather than the restart path. It
        /// needs a presenter, so InitializeShell must have run.
        /// </summary>
        public Boolean RemoveFinger(int fingerType)
        {
            this.AbortEnrollment();
            EnrollmentPresenter.IsInEnrollment = false;
            return this.m_Presenter.RemoveFinger(fingerType);
        }

        public void AbortEnrollment()
        {
            try
            {
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Enrollment Aborted");
                }
                if (this.m_Presenter != null)
                {
                    this.m_Presenter.AbortEnrollment(0);
                }
            }
            catch (Exception e)
            {
                if (this.m_objLogger != null)
                {
                    // Logs the inner exception's message when there is one; the exception is not
                    // rethrown.
                    this.m_objLogger.Error((e.InnerException ?? e).Message);
                }
            }
        }

        /// <summary>
        /// Returns whether the controller holds a password to enroll with. Users with no enrolled
        /// fingers must type it in a modal dialog. Enrolled users have it fetched from the sensor
        /// payload, a blob or the enrollment datastore without a prompt, and that path always
        /// returns true.
        /// </summary>
        private Boolean LaunchPasswordDialog()
        {
            if (this.m_objLogger != null)
            {
                this.m_objLogger.Trace("Entering");
            }
            // Check if Enrolled User
            int intEnrolledFingerCount = 0;
            int[] lstFingerIds;
            CLoginUserUtilities objLogin = new CLoginUserUtilities();
            String sUserName = "";
            String sDomain = "";

            objLogin.GetSessionUser(ref sUserName, ref sDomain);
            // Refreshes m_bEnrolledUser, so the EnrolledUser property reflects the state at the
            // latest enrollment attempt.
            this.m_bEnrolledUser = this.m_initializeSetup.IsEnrolledUser(sUserName, sDomain, out lstFingerIds, out intEnrolledFingerCount);

            if ((!this.m_bEnrolledUser)||(intEnrolledFingerCount==0))
            {
                Password pwdDialog = new Password();
                pwdDialog.Owner = (ApplicationShell)this.shell;
                // The dialog reports through m_status; pwdDialog_m_status stores the outcome and
                // password in fields that are read after ShowDialog returns.
                pwdDialog.m_status += new PasswordStatus(pwdDialog_m_status);
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Before show password dialog");
                }
                // ShowDialog blocks until the dialog closes, so m_bCorrectPassword has been set by
                // the callback by then if the callback fired.
                pwdDialog.ShowDialog();


                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("After show password dialog");
                    this.m_objLogger.Trace("Exiting");
                }
                return (this.m_bCorrectPassword);
            }
            // Get User Password from either payload, blob or datastore
            Boolean bSensorConnected = false;
            Boolean bSensorValid = false;
            CEnrollmentModule.GetInstance().GetSensorProperty(ref bSensorConnected, ref bSensorValid);
            // A connected and valid sensor supplies the password from its payload; otherwise the
            // source depends on the sensor ID and the custom ID.
            if (bSensorConnected == true && bSensorValid != false)
            {
                CEnrollmentModule.GetInstance().GetPasswordFromPayload(sUserName, sDomain, ref this.m_strLoginPassword);
            }
            else
            {
                //C7, F7 different
                if ((CEnrollmentModule.GetInstance().GetSensorID() == 9552) || (CEnrollmentModule.GetInstance().GetSensorID() == 5632))
                {
                    // For the two listed sensor IDs, custom ID 1 reads the password from the blob.
                    // Every other case, including all other sensors, reads the user record from
                    // the enrollment datastore.
                    if (InstallationUtilities.GetCustomID() == 1)
                    {
                        CEnrollmentModule.GetInstance().GetPasswordFromBlob(sUserName, sDomain, ref this.m_strLoginPassword);
                    }
                    else
                    {
                        TrueSuite.EDS.EDSUser objUser = null;
                        TrueSuite.EDS.CEnrollmentDatastore.GetInstance().GetUser(sUserName, sDomain, out objUser);
                        this.m_strLoginPassword = objUser.Password;
                    }
                }
                else
                {
                    TrueSuite.EDS.EDSUser objUser = null;
                    TrueSuite.EDS.CEnrollmentDatastore.GetInstance().GetUser(sUserName, sDomain, out objUser);
                    this.m_strLoginPassword = objUser.Password;
                }
            }

            if (this.m_objLogger != null)
            {
                this.m_objLogger.Trace("Exiting");
            }
            return (true);
        }

        /// <summary>
        /// Checks that Windows fingerprint logon is enabled for the account type. For domain users
        /// who have it off, it returns false, using string 611 (the Group Policy wording) when
        /// result is 2 and string 610 otherwise. Each localized string falls back to the English
        /// text shown when it is null or empty. Any exception returns false.
        /// </summary>
        private Boolean VerifyCredentialEnabled()
        {
             try
              {
                 if (this.m_objLogger != null)
                 {
                     this.m_objLogger.Trace("Entering");
                 }
                CLoginUserUtilities objLogin = new CLoginUserUtilities();
                String sUserName = "";
                String sDomain = "";

                objLogin.GetSessionUser(ref sUserName, ref sDomain);
                if (objLogin.IsUserInDomain(sUserName, sDomain))
                {
                    Boolean bTest;
                    uint result;
                    COAEStub.GetInstance().GetWinBioDomainLoginEnabled(out bTest, out result);
                    if (bTest != true)
                    {
                        TrueSuiteMessageBox dialog = new TrueSuiteMessageBox();
                        string sString = "";
                        if (result != 2u)
                        {
                            sString = TBAUtilities.Mui.GetString(610);
                            if (sString == null || sString == "")
                                sString = "Domain user log on to windows with fingerprints is disabled. Enrollment failed.";
                        }
                        else
                        {
                            sString = TBAUtilities.Mui.GetString(611);
                            if (sString == null || sString == "")
                                sString = "Domain user log on to windows with fingerprints is disabled by Group Policy. Enrollment failed.\r\nTo enable it, contact your system administrator.";

                        }

                        dialog.ShowMyDialog(sString, (int)eMessageBoxButtons.OK);
                        dialog.Close();
                        return false;
                    }
                }
                else
                {
                   Boolean bTest;
                   uint uiResult;
                   COAEStub.GetInstance().GetWinBioLoginEnabled(out bTest, out uiResult);
                   if (bTest != true)
                   {
                       TrueSuiteMessageBox dialog = new TrueSuiteMessageBox();
                       string s = TBAUtilities.Mui.GetString(609);
                       if (s == null || s == "")
                           s = "Fingerprint log on to windows with fingerprints is disabled.\r\nTo enable it, change biometric settings in Biometric Devices";

                       dialog.ShowMyDialog(s, (int)eMessageBoxButtons.OK);
                       dialog.Close();
                       // Unlike the domain branch, the local-account branch returns true after
                       // showing string 609, so BeginEnrollment carries on after the notice.
                       return true;
                   }
                }
             }
             catch (Exception e)
             {
                 if (this.m_objLogger != null)
                 {
                     this.m_objLogger.Error(e.Message);
                 }
                 return false;
             }

             return true;
        }

        /// <summary>
        /// True when no fingerprint check is needed because the cached EnrolledUser is false, or
        /// when the session user passes verification. The || short-circuits, so unenrolled users
        /// are never asked to scan.
        /// </summary>
        public Boolean PopupVerifyWnd()
        {
            InitialSetup pInitializeSetup = new InitialSetup();
            CLoginUserUtilities objLogin = new CLoginUserUtilities();
            String sUserName = "", sDomain = "";
            objLogin.GetSessionUser(ref sUserName, ref sDomain);
            return (false == this.EnrolledUser || pInitializeSetup.IsUserVerified(sUserName, sDomain));
        }

        /// <summary>
        /// Handler for the password dialog's m_status event; it stores both values for
        /// LaunchPasswordDialog and for later enrollment calls.
        /// </summary>
        private void pwdDialog_m_status(Boolean status, string password)
        {
            this.m_bCorrectPassword = status;
            this.m_strLoginPassword = password;
        }

        public void NavigateToExploreFeaturesPanel()
        {
            ((ApplicationShell)this.shell).ShowExploreFeaturesPanel();
        }

        public void NavigateToTrueSuiteManager(Int32 nSelectTabItem)
        {
            ((ApplicationShell)this.shell).ShowTrueSuiteManager(nSelectTabItem);
        }

        /// <summary>
        /// Replaces everything in the content panel with content, so only one view shows at a time.
        /// content must be a UIElement or the cast throws InvalidCastException.
        /// </summary>
        public void ShowInContentPanel(IView content)
        {
            this.panel.Children.Clear();
            this.panel.Children.Add((UIElement)content);
        }
    }
}
