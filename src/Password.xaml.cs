/*
 * A dialog asks for the Windows password twice and checks it against the current session's
 * account, locally or against the domain. Results go out through the m_status event. On load it
 * merges the session user's theme. btnOk_Click runs IsPasswordMatch, then the empty-entry check,
 * then IsPasswordIncorrect, and switches on the code that comes back. On close PasswordUnloaded
 * clears resources and, unless m_bOk was set by a verified OK, reports failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NLog;
using TrueSuite.EDS;
using TrueSuite.TBAUtilities;

namespace TrueSuite.FPR
{
    public partial class Password : Window
    {
        /// <summary>
        /// Backing delegate for the m_status event; btnOk_Click, btnCancel_Click and
        /// PasswordUnloaded invoke it directly.
        /// </summary>
        private PasswordStatus m_passwordStatus;
        /// <summary>
        /// Assigned in btnOk_Click and left null if the lookup throws, so every trace call checks
        /// it first; IsPasswordIncorrect uses whatever btnOk_Click set.
        /// </summary>
        private NLog.Logger m_objLogger;

        #region initialize
        /// <summary>
        /// Becomes true only on a verified OK, and PasswordUnloaded reads it to decide whether
        /// subscribers still need a failure result.
        /// </summary>
        private bool m_bOk;
        public Password()
        {
            InitializeComponent();
            txtPassword.Focus();

            // Theme merging waits for Loaded, and teardown runs from Closed.
            Loaded += (e, i) =>
            {
                PasswordLoaded();
            };
            Closed += (e, i) =>
            {
                PasswordUnloaded();
            };

        }
        /// <summary>
        /// Handles the window's load event from markup: localizes the layout, then sets the text of
        /// the buttons and labels from string IDs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            #region MUI strings initilaze

            ProjectGlobal.LoadStrings(LayoutRoot);
            Mui.SetString(btnOK, (int)MUIStringList.IDS_OK);
            Mui.SetString(btnCancel, (int)MUIStringList.IDS_CANCEL);
            Mui.SetString(m_PasswordDialog_Para1, (int)MUIStringList.IDS_PASSWORD_DIALOG_PARA1);
            Mui.SetString(m_lblPassword, (int)MUIStringList.IDS_PASSWORD);
            Mui.SetString(lblConfirmPassword, (int)MUIStringList.IDS_CONFIRM_PASSWORD);

            #endregion

        }

        /// <summary>
        /// Merges the session user's theme dictionary, falling back to RenviNia when the stored theme
        /// name is empty. Any failure is swallowed, and the dialog keeps its default styles.
        /// </summary>
        private void PasswordLoaded()
        {
            try
            {
                GC.Collect();
                // Attached here and detached in PasswordUnloaded, so the handler lives only as
                // long as the window is open.
                this.KeyDown += new KeyEventHandler(window_KeyDown);
                string user = "";
                string domain = "";
                CLoginUserUtilities objLoginUtilities = new CLoginUserUtilities();
                // GetSessionUser fills user and domain by reference, and the datastore uses the
                // pair to look up the stored theme name.
                objLoginUtilities.GetSessionUser(ref user, ref domain);
                string strTheme = CEnrollmentDatastore.GetInstance().GetTheme(user, domain);
                if (strTheme=="")
                {
                    strTheme = "RenviNia";
                }
                Uri rURLDialogPass = new Uri(@"\Themes/" + strTheme + ".xaml", UriKind.Relative);
                this.Resources.MergedDictionaries.Add(Application.LoadComponent(rURLDialogPass) as ResourceDictionary);
                
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Runs on Closed: detaches the key handler, clears the resource dictionaries of the named
        /// controls, the layout root and the window, and forces collections between the steps.
        /// </summary>
        private void PasswordUnloaded()
        {
            try
            {
                this.KeyDown -= new KeyEventHandler(window_KeyDown);

                btnOK.Resources.Clear();
                btnCancel.Resources.Clear();
                m_PasswordDialog_Para1.Resources.Clear();
                m_lblPassword.Resources.Clear();
                lblConfirmPassword.Resources.Clear();
                GC.Collect();
                LayoutRoot.Resources.Clear();
                this.Resources.Clear();
                GC.Collect();
                // A close that did not come through a verified OK still reports (false, "") to
                // subscribers here.
                if (!m_bOk)
                {
                    m_passwordStatus(false, "");
                    Close();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// SystemKey holds the key only when it comes as a system key, with Alt held, so this marks
        /// Alt+Space handled and later handlers skip it.
        /// </summary>
        private void window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.SystemKey.ToString().Equals("Space"))
                e.Handled = true;
        }
        #endregion
        
        #region events
        /// <summary>
        /// Custom accessors add and remove subscribers on m_passwordStatus, which the dialog then
        /// invokes itself.
        /// </summary>
        public event PasswordStatus m_status {
            add { m_passwordStatus += value; }
            remove { m_passwordStatus -= value; }
        }
        private void btnOk_Click(object sender, EventArgs e)
        {

            try
            {
                m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception)
            {
                this.m_objLogger = null;
            }
            if (m_objLogger != null)
                m_objLogger.Trace("Inside btnOk_Click");
            int retval = -1;
            // On a mismatch both boxes are cleared and focus returns to the first, so the user
            // must type both again.
            if (IsPasswordMatch() == false)
            {
                if (m_objLogger != null) m_objLogger.Trace("mismatched password");
                lblError.Text = Mui.GetString((int)MUIStringList.IDS_PASSWORD_MISMATCH);
                txtPassword.Password = "";
                txtConfirmpassword.Password = "";
                txtPassword.Focus();
                return;
            }
            else if (txtPassword.Password == "" && txtConfirmpassword.Password == "")
            {
                // Reached only when both entries match and are empty, so an empty entry never goes
                // to verification.
                lblError.Text = Mui.GetString((int)MUIStringList.IDS_NEW_PASS_REQUIRED);
                return;
            }
            else
            {
                // The int is compared against enmPasswordVerificationCode values; any code other
                // than success or lockout shows the incorrect-password message.
                retval = IsPasswordIncorrect();
                if (m_objLogger != null)
                    m_objLogger.Trace("After IsPasswordIncorrect: retVal = " + retval);
                switch (retval)
                {
                    case (int)enmPasswordVerificationCode.enm_PASSWORD_VERIFICATION_SUCCESS:
                        {
                            if (m_objLogger != null)
                                m_objLogger.Trace("Authentication Success");
                            if (txtPassword.Password == "")
                            {
                                if (m_objLogger != null)
                                    m_objLogger.Trace("provided password is null string");
                                lblError.Text = Mui.GetString((int)MUIStringList.IDS_BLANK_PASSWORD_NO_LONGER_SUPPORTED);
                                txtPassword.Password = "";
                                txtConfirmpassword.Password = "";
                                txtPassword.Focus();
                                break;
                            }
                            else
                            {
                                // Subscribers get the entered password. m_bOk is set before Close
                                // so PasswordUnloaded does not also send a failure result.
                                m_passwordStatus(true, txtPassword.Password);
                                m_bOk = true;
                                this.Close();
                            }
                            break;
                        }
                    case (int)enmPasswordVerificationCode.enm_PASSWORD_VERIFICATION_ACCOUNT_LOCKED_OUT:
                        lblError.Text = Mui.GetString((int)MUIStringList.IDS_ACCOUNTLOCKEDOUT);
                        if (m_objLogger != null)
                            this.m_objLogger.Trace("Account Locked out");
                        break;
                    default:
                        {
                            //failure
                            lblError.Text = Mui.GetString((int)MUIStringList.IDS_INCORRECT_PASSWORD);
                            if (m_objLogger != null)
                                this.m_objLogger.Trace("Authentication Failure");
                            break;
                        }
                }//switch
                // Every outcome of the switch, success included, ends by clearing both boxes and
                // refocusing the first.
                txtPassword.Password = "";
                txtConfirmpassword.Password = "";
                txtPassword.Focus();
            }
        }

        /// <summary>
        /// String.Equals here is ordinal and case-sensitive; two empty boxes count as a match.
        /// </summary>
        private bool IsPasswordMatch()
        {
            if (txtPassword.Password.Equals(txtConfirmpassword.Password))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the verification code cast to int. It picks local or domain verification by
        /// comparing the session domain with the machine name, ignoring case.
        /// </summary>
        private int IsPasswordIncorrect()
        {
            enmPasswordVerificationCode ret = enmPasswordVerificationCode.enm_PASSWORD_VERIFICATION_FAILED;
            CLoginUserUtilities objLoginUtilities = new CLoginUserUtilities();
            string user = "";
            string domain = "";
            //get user
            objLoginUtilities.GetSessionUser(ref user, ref domain);
            if (m_objLogger != null) 
                m_objLogger.Trace("Entering IsPasswordIncorrect()");
            // For example, machine name "ws1" and session domain "WS1" both become "WS1", so the
            // local account check runs; any other domain goes to the domain check.
            if (objLoginUtilities.GetMachineName().ToUpper().Equals(domain.ToUpper()))
            {
                //Domain name is same as that local machine name, then it is local logging in
                if (m_objLogger != null)
                {
                    this.m_objLogger.Trace("CASE 1: LOCAL AUTHENTICATION; Domain Name is same as machine Name; Trying to Authenticate");
                    m_objLogger.Trace("Before VerifyLocalWinUserPassword");
                }
                ret = objLoginUtilities.VerifyLocalWinUserPassword(user, txtPassword.Password);
                if (m_objLogger != null) m_objLogger.Trace("After VerifyLocalWinUserPassword");
            }
            else
            {
                //Domain name is different from that local machine name, then it is domain logging in
                if (m_objLogger != null)
                    this.m_objLogger.Trace("CASE 2: CASE 2: DOMAIN AUTHENTICATION; Domain Name is Different from machine Name; Trying to Authenticate");
                if (m_objLogger != null) this.m_objLogger.Trace("Before VerifyDomainUserPassword");
                
                ret = objLoginUtilities.VerifyDomainUserPassword(user, txtPassword.Password, domain);
                if (m_objLogger != null) this.m_objLogger.Trace("After VerifyDomainUserPassword");
            }
            return (int)ret;
        }
        /// <summary>
        /// Sends a failure result to subscribers before closing; m_bOk stays false.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_passwordStatus(false, "");
            this.Close();
        }
        #endregion
    }
}
