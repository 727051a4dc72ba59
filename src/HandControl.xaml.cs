/*
 * Presents a two-hand layout of ten FingerControl entries (Finger1–Finger10), each paired with a
 * button BtnFinger1–BtnFinger10, and keeps their enrolled flags in step with the session user's
 * stored enrollment. The parameterless constructor loads localized tooltips and assigns each entry
 * its finger type. It subscribes to the authentication module's sensor event while loaded, then
 * fetches the enrolled finger list and redraws through HighlightFingerForEnrolledFinger, which
 * clears every flag before setting the listed ones. A connected-sensor event may offer flash
 * recovery and then repeats that lookup, while a disconnected one clears every flag. Clicking a
 * button for an unenrolled finger asks ApplicationController.Current to begin enrollment for that
 * finger's type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NLog;
using TrueSuite.AUTH;
using TrueSuite.SharedResources;
using TrueSuite.TBAUtilities;
using TrueSuite.OAE.Stub;

namespace TrueSuite.FPR
{
    public partial class HandControl : UserControl
    {
        /// <summary>
        /// Set only by the constructor that takes a controller; the parameterless constructor
        /// leaves it null.
        /// </summary>
        private IApplicationController controller;
        /// <summary>
        /// Holds the button whose enrollment last started successfully. Every recognized click
        /// re-focuses it, even when the clicked finger was already enrolled.
        /// </summary>
        Button m_btnCurrentFinger;
        /// <summary>
        /// Null when GetLogger throws; every use in this class checks for null first.
        /// </summary>
        Logger m_objLogger;
        public HandControl()
        {
            InitializeComponent();
            try
            {
                m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception)
            {
                m_objLogger = null;
            }

            try
            {
                // Tooltips come from string resources by numeric ID. Any failure here is
                // swallowed, so type assignment and the enrollment lookup below still run.
                ProjectGlobal.LoadStrings(LayoutRoot);
                BtnFinger1.ToolTip = Mui.GetString(258); 
                BtnFinger2.ToolTip = Mui.GetString(254); 
                BtnFinger3.ToolTip = Mui.GetString(255); 
                BtnFinger4.ToolTip = Mui.GetString(257); 
                BtnFinger5.ToolTip = Mui.GetString(256); 

                BtnFinger6.ToolTip = Mui.GetString(347); 
                BtnFinger7.ToolTip = Mui.GetString(343); 
                BtnFinger8.ToolTip = Mui.GetString(344); 
                BtnFinger9.ToolTip = Mui.GetString(346); 
                BtnFinger10.ToolTip = Mui.GetString(345); 
            }
            catch (Exception)
            {
            }

             try
            {
                // Assigns each FingerControl its type, which btnFinger_Click passes to
                // BeginEnrollment and DeleteFinger passes to RemoveFinger.
                SetFingerTypeProperty();

                // Sensor notifications are attached on Loaded and detached on Unloaded. Detaching
                // with a fresh delegate works because delegate equality compares target and
                // method.
                Loaded += delegate(object e, RoutedEventArgs i)
                {
                    GC.Collect();
                    CAuthenticationModule.GetInstance().CheckSensorForFPR += new CheckSensorForFPRDelegate(HandControl_CheckSensorForFPR);
                    CAuthenticationModule.GetInstance().ListenSensorEvent(true);
                };
                Unloaded += delegate(object e, RoutedEventArgs i)
                {
                    CAuthenticationModule.GetInstance().CheckSensorForFPR -= new CheckSensorForFPRDelegate(HandControl_CheckSensorForFPR);
                    CAuthenticationModule.GetInstance().ListenSensorEvent(false);
                    GC.Collect();
                };

                // Reads the session user and domain and asks InitialSetup whether that user is
                // enrolled. The boolean result goes to ApplicationController.Current, and the out
                // array lists the enrolled finger type values used for highlighting.
                InitialSetup initialSetup = new InitialSetup();
                int[] EnrolledFinger;
                int intEnrolledFingerCount = 0;

                CLoginUserUtilities objLogin = new CLoginUserUtilities();
                string strUser = "";
                string strDomain = "";

                objLogin.GetSessionUser(ref strUser, ref strDomain);

                ApplicationController.Current.EnrolledUser = initialSetup.IsEnrolledUser(strUser, strDomain, out EnrolledFinger, out intEnrolledFingerCount);

                if (m_objLogger != null)
                {
                    m_objLogger.Trace("intEnrolledFingerCount = " + intEnrolledFingerCount);
                }
                //to high light the enrolled finger
                HighlightFingerForEnrolledFinger(EnrolledFinger, intEnrolledFingerCount);
            }
            catch (Exception ex)
            {
                // Any failure during setup, including the enrollment lookup, is only logged, and
                // the control is still constructed in whatever state was reached.
                if (m_objLogger != null)
                {
                    m_objLogger.Error(ex.ToString());
                }
            }
        }
        /// <summary>
        /// When the sensor reports connected, flash recovery may be offered first, and then the
        /// constructor's lookup and redraw are repeated. When it reports disconnected, every finger
        /// is cleared without a lookup. This path has no try/catch, so an exception from the lookup
        /// reaches the module that raised the event.
        /// </summary>
        private void HandControl_CheckSensorForFPR(bool IsSensorConnected)
        {
            if (IsSensorConnected)
            {
                CheckSensorFlash();

                InitialSetup initialSetup = new InitialSetup();
                int[] EnrolledFinger;
                int intEnrolledFingerCount = 0;
                CLoginUserUtilities objLogin = new CLoginUserUtilities();
                string strUser = "";
                string strDomain = "";

                objLogin.GetSessionUser(ref strUser, ref strDomain);

                ApplicationController.Current.EnrolledUser = initialSetup.IsEnrolledUser(strUser, strDomain, out EnrolledFinger, out intEnrolledFingerCount);

                if (m_objLogger != null)
                {
                    m_objLogger.Trace("intEnrolledFingerCount = " + intEnrolledFingerCount);
                }
                //to high light the enrolled finger
                HighlightFingerForEnrolledFinger(EnrolledFinger, intEnrolledFingerCount);
        }
            else
            {
                InitializeFingerEnrollProperty();
            }
        }
        /// <summary>
        /// Offers recovery only if all of these hold: the property query returns true, the first
        /// flag is false, uVID equals one of the two listed values, and both firmware-presence
        /// flags are true. For example, uVID 0x1600 with both flags true shows the dialog, while
        /// uVID 0x1600 with bIsBackUPUCBBExist false shows nothing.
        /// </summary>
        private void CheckSensorFlash()
        {
            bool bIsNitgenSensor = false;
            bool bIsSensorInBootMode = false;
            Int32 uVID = 0;
            bool bIsUCFWExist = false;
            bool bIsBackUPUCBBExist = false;
            if (COAEStub.GetInstance().GetSensorAllProperty(ref bIsNitgenSensor, ref bIsSensorInBootMode, ref uVID, ref bIsUCFWExist, ref bIsBackUPUCBBExist))
            {
                if (!bIsNitgenSensor)
                {
                    if ((uVID == 0x2544) || (uVID == 0x1600))
                    {
                        if (bIsUCFWExist)
                        {
                            if (bIsBackUPUCBBExist)
                            {
                                TrueSuiteMessageBox objTrueSuiteMessageBox = new TrueSuiteMessageBox();
                                // RecoverySensorFlash runs only when the Yes/No dialog returns
                                // true.
                                if (objTrueSuiteMessageBox.ShowMyDialog(Mui.GetString(489), (int)TrueSuiteMessageBoxButton.YesNo))
                                {
                                    COAEStub.GetInstance().RecoverySensorFlash();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reloads localized strings into LayoutRoot.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ProjectGlobal.LoadStrings(LayoutRoot);
        }
        /// <summary>
        /// Takes an injected controller. This constructor skips tooltips, sensor subscription and
        /// the enrollment lookup, and instead refreshes the lstFeaturesStatus and PwdProtected data
        /// providers on each Loaded.
        /// </summary>
        public HandControl(IApplicationController controller)
        {
            InitializeComponent();

            try
            {
                m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception)
            {
                m_objLogger = null;
            }
            this.controller = controller;
            SetFingerTypeProperty();
            // Resolved once here and captured by the Loaded handler, while PwdProtected is looked
            // up on every load. FindResource throws when a key is missing, and nothing in this
            // constructor catches it.
            ObjectDataProvider objObjectDataProvider = (ObjectDataProvider)this.FindResource("lstFeaturesStatus");
            this.Loaded += delegate(object e, RoutedEventArgs i)
            {
                objObjectDataProvider.Refresh();
                ObjectDataProvider objPwd = (ObjectDataProvider)this.FindResource("PwdProtected");
                objPwd.Refresh();
            };

            Unloaded += delegate(object e, RoutedEventArgs i)
            {
                UpdateData();
                GC.Collect();
            };
        }
        //Update Date grid values
        public void UpdateData()
        { 
        }

        /// <summary>
        /// This function set the finger type property in finger control which are used in finger grid
        /// </summary>
        private void SetFingerTypeProperty()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("entering");
            }

            // Finger1–Finger5 are the left index, little, middle, ring and thumb, and
            // Finger6–Finger10 follow the same order on the right. SetEnrollPropertyAndHighlight
            // and SetFingerEnrolled use the same pairing.
            Finger1.FingerType = (int)Finger.FingerTypes.LeftIndex;
            Finger2.FingerType = (int)Finger.FingerTypes.LeftLittle;
            Finger3.FingerType = (int)Finger.FingerTypes.LeftMiddle;
            Finger4.FingerType = (int)Finger.FingerTypes.LeftRing;
            Finger5.FingerType = (int)Finger.FingerTypes.LeftThumb;
            Finger6.FingerType = (int)Finger.FingerTypes.RightIndex;
            Finger7.FingerType = (int)Finger.FingerTypes.RightLittle;
            Finger8.FingerType = (int)Finger.FingerTypes.RightMiddle;
            Finger9.FingerType = (int)Finger.FingerTypes.RightRing;
            Finger10.FingerType = (int)Finger.FingerTypes.RightThumb;

            if (m_objLogger != null)
            {
                m_objLogger.Trace("exiting");
            }
        }

        /// <summary>
        /// This function Set Enroll property for enrolled finger and also highlights the finger in hand layout for enrolled fingers
        /// </summary>
        /// <param name="lstEnrolledFinger"></param>
        private void SetEnrollPropertyAndHighlight(int[] lstEnrolledFinger)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("entering");
            }

            // Only sets flags to true, and values matching none of the ten types are ignored. For
            // example, {LeftThumb, RightIndex} enrolls Finger5 and Finger6 and leaves the rest
            // untouched. A null array throws at the foreach.
            foreach (int intFinger in lstEnrolledFinger)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Inside" + intFinger);
                }

                switch (intFinger)
                {
                    case (int)Finger.FingerTypes.LeftIndex:
                        {
                            Finger1.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.LeftLittle:
                        {
                            Finger2.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.LeftMiddle:
                        {
                            Finger3.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.LeftRing:
                        {
                            Finger4.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.LeftThumb:
                        {
                            Finger5.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.RightIndex:
                        {
                            Finger6.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.RightLittle:
                        {
                            Finger7.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.RightMiddle:
                        {
                            Finger8.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.RightRing:
                        {
                            Finger9.FingerEnroll = true;
                            break;
                        }
                    case (int)Finger.FingerTypes.RightThumb:
                        {
                            Finger10.FingerEnroll = true;
                            break;
                        }
                }
            }

            if (m_objLogger != null)
            {
                m_objLogger.Trace("exiting");
            }
        }

        /// <summary>
        /// Clearing each flag also hides that finger's context menu and disables its list through
        /// the FingerEnroll setter.
        /// </summary>
        private void InitializeFingerEnrollProperty()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("entering");
            }

            Finger1.FingerEnroll = false;
            Finger2.FingerEnroll = false;
            Finger3.FingerEnroll = false;
            Finger4.FingerEnroll = false;
            Finger5.FingerEnroll = false;
            Finger6.FingerEnroll = false;
            Finger7.FingerEnroll = false;
            Finger8.FingerEnroll = false;
            Finger9.FingerEnroll = false;
            Finger10.FingerEnroll = false;

            if (m_objLogger != null)
            {
                m_objLogger.Trace("exiting");
            }
        }

        /// <summary>
        /// Resetting first matters because SetEnrollPropertyAndHighlight never sets a flag to
        /// false, so a finger removed since the last call would otherwise stay highlighted. The
        /// result therefore reflects exactly the given array.
        /// </summary>
        public void HighlightFingerForEnrolledFinger(int[] lstEnrolledFinger, int intEnrolledFingerCount)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("entering");
            }

            InitializeFingerEnrollProperty();
            SetEnrollPropertyAndHighlight(lstEnrolledFinger);

            if (m_objLogger != null)
            {
                m_objLogger.Trace("exiting");
            }
        }

        /// <summary>
        /// Maps the clicked button's name to its FingerControl. An unknown name returns at once,
        /// without the exit trace.
        /// </summary>
        private void btnFinger_Click(object sender, RoutedEventArgs e)
        {           
            if (m_objLogger != null)
            {
                m_objLogger.Trace("entering");
            }

            FingerControl objFingerControl = null;

            switch (((Button)sender).Name)
            {
                case "BtnFinger1":
                    {
                        objFingerControl = Finger1;
                        break;
                    }
                case "BtnFinger2":
                    {
                        objFingerControl = Finger2;
                        break;
                    }
                case "BtnFinger3":
                    {
                        objFingerControl = Finger3;
                        break;
                    }
                case "BtnFinger4":
                    {
                        objFingerControl = Finger4;
                        break;
                    }
                case "BtnFinger5":
                    {
                        objFingerControl = Finger5;
                        break;
                    }
                case "BtnFinger6":
                    {
                        objFingerControl = Finger6;
                        break;
                    }
                case "BtnFinger7":
                    {
                        objFingerControl = Finger7;
                        break;
                    }
                case "BtnFinger8":
                    {
                        objFingerControl = Finger8;
                        break;
                    }
                case "BtnFinger9":
                    {
                        objFingerControl = Finger9;
                        break;
                    }
                case "BtnFinger10":
                    {
                        objFingerControl = Finger10;
                        break;
                    }
                default:
                    {
                        return;
                    }
            }

            // Clicking an already enrolled finger starts nothing. The remembered button is
            // replaced only when BeginEnrollment returns true, so a refused request keeps the
            // previous one.
            if (false == objFingerControl.FingerEnroll)
            {
                if (ApplicationController.Current.BeginEnrollment(objFingerControl.FingerType))
                {
                    m_btnCurrentFinger = (Button)sender;
                }
            }

            // For example, after BtnFinger3 started enrollment, clicking an enrolled BtnFinger6
            // moves focus back to BtnFinger3.
            if (null != m_btnCurrentFinger)
            {
                m_btnCurrentFinger.Focus();
            }
            if (m_objLogger != null)
            {
                m_objLogger.Trace("exiting");
            }            
        }

        /// <summary>
        /// Marks one finger as enrolled by type using the same pairing as SetFingerTypeProperty.
        /// Unknown values do nothing, and no other finger's flag is cleared.
        /// </summary>
        public void SetFingerEnrolled(int EnrolledFinger)
        {
            switch (EnrolledFinger)
            {
                case (int)Finger.FingerTypes.LeftIndex:
                    {
                        Finger1.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.LeftLittle:
                    {
                        Finger2.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.LeftMiddle:
                    {
                        Finger3.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.LeftRing:
                    {
                        Finger4.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.LeftThumb:
                    {
                        Finger5.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.RightIndex:
                    {
                        Finger6.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.RightLittle:
                    {
                        Finger7.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.RightMiddle:
                    {
                        Finger8.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.RightRing:
                    {
                        Finger9.FingerEnroll = true;
                        break;
                    }
                case (int)Finger.FingerTypes.RightThumb:
                    {
                        Finger10.FingerEnroll = true;
                        break;
                    }
            }
        }
    }
}
