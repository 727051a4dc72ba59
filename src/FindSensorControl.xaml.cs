/*
 * Shows the find-sensor page: a note plus a Yes button that is visible only while a sensor is
 * connected. While loaded, the control subscribes to the authentication module's sensor events and
 * turns listening on, and it undoes both on unload. Each connect event restores the prompt and
 * repeats the flash recovery offer. Pressing Yes checks whether the session user has enrolled
 * fingers; if so, it hides the shell, asks for fingerprint verification, and then either opens the
 * manager or closes the shell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TrueSuite.OAE.Stub;
using TrueSuite.TBAUtilities;
using TrueSuite.AUTH;
using TrueSuite.SharedResources;
 
namespace TrueSuite.FPR
{
    public partial class FindSensorControl : UserControl
    {
        /// <summary>
        /// Static page marker shared by all instances; it is set to 2 when Yes is pressed.
        /// </summary>
        public static int m_intCurrentPage = 1;

        /// <summary>
        /// Static and assigned outside this class; btnButtonYes1 calls Hide, Show and Close on it.
        /// </summary>
        public static ApplicationShell shell;
        public FindSensorControl()
        {
            InitializeComponent();
            try
            {
                this.Loaded += new RoutedEventHandler((object o, RoutedEventArgs e) =>
                {
                    GC.Collect();
                    // Listen to sensor connection events
                    CAuthenticationModule.GetInstance().CheckSensorForFPR += FindSensorControl_CheckSensorForFPR;
                    CAuthenticationModule.GetInstance().ListenSensorEvent(true);                    
                });
                // The removal passes a newly built delegate; this still detaches the handler added
                // on load, because delegate equality compares target and method.
                this.Unloaded += new RoutedEventHandler((object o, RoutedEventArgs e) =>
                {
                    // Cleanup
                    CAuthenticationModule.GetInstance().CheckSensorForFPR -= new CheckSensorForFPRDelegate(FindSensorControl_CheckSensorForFPR);
                    CAuthenticationModule.GetInstance().ListenSensorEvent(false);
                    GC.Collect();
                });
                // Sets the initial state once at construction; later changes arrive through
                // FindSensorControl_CheckSensorForFPR.
                if (!InitialSetup.SensorConnected())
                {
                    TextNote.Text = Mui.GetString(219);
                    button_Yes.Visibility = Visibility.Hidden;
                }
                else
                {
                    CheckSensorFlash();                    
                }                
            }
            catch
            {
            }
        }

        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TBAUtilities.ProjectGlobal.LoadStrings(LayoutRoot);

            Mui.SetString(TextNote, 232);
            Mui.SetString(button_Yes, 503);
        }


        private void btnButtonYes1(object sender, RoutedEventArgs e)
        {
            m_intCurrentPage = 2;
            InitialSetup pInitializeSetup = new InitialSetup();
            int[] lstFingerIds;
            int intEnrolledFingerCount = 0;
            CLoginUserUtilities objLogin = new CLoginUserUtilities();
            String sUserName = "", sDomain = "";
            objLogin.GetSessionUser(ref sUserName, ref sDomain);
            // Updates the shared controller's cached flag, which PopupVerifyWnd reads later.
            ApplicationController.Current.EnrolledUser = pInitializeSetup.IsEnrolledUser(sUserName, sDomain,
                                                          out lstFingerIds, out intEnrolledFingerCount);

            // With no enrolled fingers, nothing more happens beyond the page marker and the flag
            // update.
            if (intEnrolledFingerCount > 0)
            {
                try
                {
                    // The shell stays hidden during verification; exceptions from Hide or Show are
                    // shown in a message box instead of stopping the flow.
                    shell.Hide();
                }
                catch (Exception overHide)
                {
                    MessageBox.Show(overHide.ToString());
                }
                if (pInitializeSetup.IsUserVerified(sUserName, sDomain))
                {
                    try
                    {
                        shell.Show();
                        // Argument 5 selects which tab the manager opens on.
                        ApplicationController.Current.NavigateToTrueSuiteManager(5);
                    }
                    catch (Exception overShow)
                    {
                        MessageBox.Show(overShow.ToString());
                    }
                }
                else
                {
                    // finger scan failed. Exit from the app
                    shell.Close();
                }
            }
        }

        /// <summary>
        /// A connect event uses string 232, the same text Window_Loaded sets. A disconnect event
        /// uses string 219 and hides Yes, matching the constructor's no-sensor state.
        /// </summary>
        private void FindSensorControl_CheckSensorForFPR(bool IsSensorConnected)
        {
            if (IsSensorConnected)
            {
                TextNote.Text = Mui.GetString(232);
                button_Yes.Visibility = Visibility.Visible;                
                CheckSensorFlash();
            }
            else
            {
                TextNote.Text = Mui.GetString(219);
                button_Yes.Visibility = Visibility.Hidden;
            }
            
        }
        /// <summary>
        /// Offers flash recovery only when the sensor query succeeds, the sensor is not in restore
        /// mode, its product ID is one of the two listed, an update tool is available and the
        /// pertinax flag is set. The user may decline.
        /// </summary>
        private void CheckSensorFlash()
        {
            Boolean bIsInRestoreMode = false;
            Boolean bFipsCertifiicatedSensor = false;
            int intSensorProductID = 0;
            Boolean bIsUpdateToolAvailable = false;
            Boolean bPertinaxSensor = false;
            if (COAEStub.GetInstance().GetSensorAllProperty(ref bIsInRestoreMode, ref bFipsCertifiicatedSensor, ref intSensorProductID, ref bIsUpdateToolAvailable, ref bPertinaxSensor))
            {
                if (!bIsInRestoreMode)  // if not in recovery mode, check if recovery update is needed
                {
                    if ((intSensorProductID == 9552) || (intSensorProductID == 5632))  // C7 (9552) or F7 (5632)
                    {
                        if (bIsUpdateToolAvailable)   // is new sensor flash version available
                        {
                            if (bPertinaxSensor)   // is pertinax sensor (not rev B or later)
                            {
                                TrueSuiteMessageBox message = new TrueSuiteMessageBox();
                                string sString = TBAUtilities.Mui.GetString(489);
                                if (message.ShowMyDialog(sString, (int)eMessageBoxButtons.OKCancel))
                                {
                                    COAEStub.GetInstance().RecoverySensorFlash();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
