/*
 * Drives the on-screen side of a fingerprint enrollment as an IEnrollmentView: a hand control with
 * ten selectable fingers, three swipe check marks with labels, a feedback line, and one button
 * that switches between selecting a finger and cancelling. An outside controller calls the Show
 * methods in a fixed order: ShowFingerImage records the finger, ShowWaitingForFirstSwipe shows the
 * unchecked marks and switches to cancel mode, the second, third and fourth swipe calls tick the
 * marks, and ShowEnrollmentSuccessful marks the finger on the hand before ShowGoBtn shows
 * Continue. Failure and bad-swipe calls form the other paths. Hover handlers on the fingers swap
 * txtUserFeedback for a hint and restore it from strUserFeedback on leave. Every method that sets
 * a lasting message updates strUserFeedback as well. m_BtStatus decides what the shared button
 * does when clicked.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using TrueSuite.SharedResources;
using TrueSuite.TBAUtilities;
using NLog;
using TrueSuite.OAE.Interface;
using TrueSuite.OAE.Stub;

namespace TrueSuite.FPR
{
    public partial class EnrollmentPanel : System.Windows.Controls.UserControl , IEnrollmentView
    {
        #region Variable Declarations

        /// <summary>
        /// Index of the finger being enrolled, matched against 1 to 10 in the hover handlers. It is
        /// set only by ShowFingerImage and is passed to Hand.SetFingerEnrolled on success.
        /// </summary>
        int m_EnrolledFinger;
        /// <summary>
        /// Mode of the select-finger/cancel button. ShowWaitingForFirstSwipe sets Cancel and
        /// ResetUserFeedBack sets SelectFinger. btnCancelSetup_Click branches on it.
        /// </summary>
        BTSTATUS m_BtStatus = BTSTATUS.BtStatus_SelectFinger;
        /// <summary>
        /// Text restored to txtUserFeedback when the pointer leaves a finger. It is saved when a
        /// hover starts and also overwritten by each method that sets a new lasting message, so
        /// leaving a finger brings back the latest message.
        /// </summary>
        public string strUserFeedback = string.Empty;  //track user feedback help
        /// <summary>
        /// Its Elapsed handler, timer_ElapsedSuccess, stops it after one run.
        /// </summary>
        System.Timers.Timer timerSuccessEnrl;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor, captured there.
        /// </summary>
        Dispatcher m_dispatcher;

        /// <summary>
        /// Backing field for ParentWindow; stays null until a caller assigns it.
        /// </summary>
        Window m_ParentWindow = null;
        public System.Windows.Window ParentWindow
        {
            get { return m_ParentWindow; }
            set { m_ParentWindow = value; }
        }

        /// <summary>
        /// Per-finger hover flags, true between a finger's MouseEnter and MouseLeave. The enter
        /// handler saves the feedback text only while its flag is false, so a second enter without
        /// a leave cannot save the hover hint as the text to restore. The leave handler restores
        /// the text only if the flag is set.
        /// </summary>
        public bool b_Finger1Mouseover = false;
        public bool b_Finger2Mouseover = false;
        public bool b_Finger3Mouseover = false;
        public bool b_Finger4Mouseover = false;
        public bool b_Finger5Mouseover = false;
        public bool b_Finger6Mouseover = false;
        public bool b_Finger7Mouseover = false;
        public bool b_Finger8Mouseover = false;
        public bool b_Finger9Mouseover = false;
        public bool b_Finger10Mouseover = false;

        #endregion

        #region Logging

        /// <summary>
        /// Stays null if GetLogger throws in the constructor, which is why every use in PopupAlarm
        /// checks for null first.
        /// </summary>
        private NLog.Logger m_logger;

        #endregion

        #region Event Declaration

        /// <summary>
        /// Raised only by btnCancelSetup_Click, with CMD_ENROLL_BACK, while the button is in cancel
        /// mode. It is not raised when no one has subscribed.
        /// </summary>
        public event GUIStatus m_guiStatus;

        #endregion

        #region EnrollmentPanel Constructor

        /// <summary>
        /// Starts in select-finger mode. Mouse wiring is left to the Loaded handler, and Continue
        /// starts enabled only for an already enrolled user.
        /// </summary>
        public EnrollmentPanel()
        {
            InitializeComponent();
            // A logger failure is swallowed here, leaving m_logger null.
            try
            {
                m_logger = NLog.LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception m){}
            
            // On Loaded the control attaches the finger hover handlers. On Unloaded it aborts any
            // enrollment in progress.
            this.Loaded += new RoutedEventHandler((System.Object e, RoutedEventArgs i) => EnrollmentPanelLoaded());
            this.Unloaded += new RoutedEventHandler((System.Object e, RoutedEventArgs i) => EnrollmentPanelUnloaded());

            // Initial keyboard focus goes to the shared select-finger/cancel button, the same
            // target as SetFocusOnCancel.
            m_EnrollmentPanelSelectFinger.Focus();

            // Get dispatcher for 'this thread'
            m_dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // Set enrollpanel status as waiting select cancel button. 
            m_BtStatus = BTSTATUS.BtStatus_SelectFinger;

            // A user with no enrolled finger cannot continue until ShowGoBtn enables the button
            // after a successful enrollment.
            if (ApplicationController.Current.EnrolledUser)
            {
                btnContinue.IsEnabled = true;
            }
            else
            {
                btnContinue.IsEnabled = false;
            }
        }
        #endregion

        #region IEnrollmentView Implementation
        /// <summary>
        /// Hides only the three marks and their labels, so no swipe progress shows before
        /// enrollment starts. Unlike ResetUserFeedBack, it leaves the text and the button mode
        /// alone.
        /// </summary>
        public void ResetFeedText()
        {
            checkMark1.Visibility = Visibility.Hidden;
            checkMark2.Visibility = Visibility.Hidden;
            checkMark3.Visibility = Visibility.Hidden;
            m_Label1.Visibility = Visibility.Hidden;
            m_Label2.Visibility = Visibility.Hidden;
            m_Label3.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Runs on each Loaded event and attaches MouseEnter and MouseLeave handlers to all ten
        /// finger controls of Hand. Any exception is caught and ignored.
        /// </summary>
        void EnrollmentPanelLoaded()
        {
            try
            {
                ResetFeedText();
                GC.Collect();
              
                // Register to mouse events for finger controls
                Hand.Finger1.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger1MouseOver());
                // Each lambda discards sender and args and calls the per-finger method with the
                // same number; Finger1 is wired on the line above.
                Hand.Finger2.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger2MouseOver());
                Hand.Finger3.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger3MouseOver());
                Hand.Finger4.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger4MouseOver());
                Hand.Finger5.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger5MouseOver());
                Hand.Finger6.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger6MouseOver());
                Hand.Finger7.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger7MouseOver());
                Hand.Finger8.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger8MouseOver());
                Hand.Finger9.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger9MouseOver());
                Hand.Finger10.MouseEnter += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger10MouseOver());
               
                // Reset user feed back to previous text if mouse is not there
                Hand.Finger1.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger1MouseLeave());
                Hand.Finger2.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger2MouseLeave());
                Hand.Finger3.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger3MouseLeave());
                Hand.Finger4.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger4MouseLeave());
                Hand.Finger5.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger5MouseLeave());
                Hand.Finger6.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger6MouseLeave());
                Hand.Finger7.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger7MouseLeave());
                Hand.Finger8.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger8MouseLeave());
                Hand.Finger9.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger9MouseLeave());
                Hand.Finger10.MouseLeave += new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger10MouseLeave());
            }
            catch (System.Exception m)
            {
            }
        }
        /// <summary>
        /// Hover hint for finger 1; fingers 2 to 10 repeat it with their own flag and index. Step
        /// one runs only on a fresh entry and saves the text to restore. If the panel shows failure
        /// text 186, it saves 361 instead, so leaving the finger after a failure brings back the
        /// select prompt. Step two shows 605 for an enrolled finger, keeps swipe prompt 418 when
        /// this is the finger being enrolled, and otherwise shows 361.
        /// </summary>
        public void Finger1MouseOver()
        {
            if (!(b_Finger1Mouseover))
            {
                // The comparison uses the current localized string, so it matches only text that
                // was set from Mui string 186.
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }

            // The flag is set after the save, so moving within the same finger never overwrites
            // the saved text with the hint shown below.
            b_Finger1Mouseover = true;

            // The enrolled check comes first, so an already enrolled finger shows 605 even during
            // a swipe. Example: while finger 1 is enrolling and 418 is shown, hovering finger 1
            // keeps 418, hovering unenrolled finger 2 shows 361, and leaving finger 2 restores
            // 418.
            if (this.Hand.Finger1.FingerEnroll)
                this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 1)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger2Mouseover, Hand.Finger2 and index 2.
        /// </summary>
        public void Finger2MouseOver()
        {
            if (!(b_Finger2Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }

            b_Finger2Mouseover = true;

            if (this.Hand.Finger2.FingerEnroll)
                this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 2)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger3Mouseover, Hand.Finger3 and index 3.
        /// </summary>
        public void Finger3MouseOver()
        {
            if (!(b_Finger3Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }
            
            b_Finger3Mouseover = true;

			if (this.Hand.Finger3.FingerEnroll)
				this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
			else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 3)
			{
				// DO NOT update the user feedback
			}
			else
				this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger4Mouseover, Hand.Finger4 and index 4.
        /// </summary>
        public void Finger4MouseOver()
        {
            if (!(b_Finger4Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }
            
            b_Finger4Mouseover = true;

            if (this.Hand.Finger4.FingerEnroll)
				this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
			else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 4)
			{
				// DO NOT update the user feedback
			}
			else
				this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver for finger 5. Example: after a failure the text is 186.
        /// Hovering finger 5 saves 361 and shows 361, or 605 if finger 5 is enrolled. Leaving
        /// restores 361, not the failure text.
        /// </summary>
        public void Finger5MouseOver()
        {
            if (!(b_Finger5Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }

            b_Finger5Mouseover = true;

            if (this.Hand.Finger5.FingerEnroll)
               this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 5)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger6Mouseover, Hand.Finger6 and index 6.
        /// </summary>
        public void Finger6MouseOver()
        {
            if (!(b_Finger6Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }
            
            b_Finger6Mouseover = true;

            if (this.Hand.Finger6.FingerEnroll)
				this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 6)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger7Mouseover, Hand.Finger7 and index 7.
        /// </summary>
        public void Finger7MouseOver()
        {
            if (!(b_Finger7Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }

            b_Finger7Mouseover = true;

            if (this.Hand.Finger7.FingerEnroll)
				this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 7)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger8Mouseover, Hand.Finger8 and index 8.
        /// </summary>
        public void Finger8MouseOver()
        {
            if (!(b_Finger8Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }

            b_Finger8Mouseover = true;

            if (this.Hand.Finger8.FingerEnroll)
                this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll."
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 8)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger9Mouseover, Hand.Finger9 and index 9.
        /// </summary>
        public void Finger9MouseOver()
        {
            if (!(b_Finger9Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }

            b_Finger9Mouseover = true;

            if (this.Hand.Finger9.FingerEnroll)
				this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 9)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Same logic as Finger1MouseOver, using b_Finger10Mouseover, Hand.Finger10 and index 10.
        /// </summary>
        public void Finger10MouseOver()
        {
            if (!(b_Finger10Mouseover))
            {
                if (this.txtUserFeedback.Text == (Mui.GetString(186)))
                {
                    strUserFeedback = Mui.GetString(361);
                }
                else
                {
                    strUserFeedback = this.txtUserFeedback.Text;
                }
            }

            b_Finger10Mouseover = true;

            if (this.Hand.Finger10.FingerEnroll)
                this.txtUserFeedback.Text = Mui.GetString(605); //"Finger already enrolled. Please select another finger to enroll.";
            else if (this.txtUserFeedback.Text == Mui.GetString(418) && m_EnrolledFinger == 10)
            {
                // DO NOT update the user feedback
            }
            else
                this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll.";
        }

        /// <summary>
        /// Restores the saved text only if the matching enter handler ran, then clears the flag.
        /// strUserFeedback is one field shared by all ten fingers, so what comes back is whatever
        /// was saved or set last. Fingers 2 to 10 repeat this with their own flag.
        /// </summary>
        public void Finger1MouseLeave()
        {
            if (b_Finger1Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger1Mouseover = false;
        }

        public void Finger2MouseLeave()
        {
            if (b_Finger2Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger2Mouseover = false;
        }

        public void Finger3MouseLeave()
        {
            if (b_Finger3Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger3Mouseover = false;
        }

        public void Finger4MouseLeave()
        {
            if (b_Finger4Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger4Mouseover = false;
        }

        public void Finger5MouseLeave()
        {
            if (b_Finger5Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger5Mouseover = false;
        }

        public void Finger6MouseLeave()
        {
            if (b_Finger6Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger6Mouseover = false;
        }

        public void Finger7MouseLeave()
        {
            if (b_Finger7Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger7Mouseover = false;
        }

        public void Finger8MouseLeave()
        {
            if (b_Finger8Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger8Mouseover = false;
        }

        public void Finger9MouseLeave()
        {
            if (b_Finger9Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger9Mouseover = false;
        }

        public void Finger10MouseLeave()
        {
            if (b_Finger10Mouseover)
            {
                this.txtUserFeedback.Text = strUserFeedback;
            }

            b_Finger10Mouseover = false;
        }

        void EnrollmentPanelUnloaded()
        {
            try
            {
                // The abort runs first inside the try, so the controller is told to end enrollment
                // even if a later step throws.
                ApplicationController.Current.AbortEnrollment();
                // Unregister mouse events for finger controls
                Hand.Finger1.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger1MouseOver());
                Hand.Finger2.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger2MouseOver());
                Hand.Finger3.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger3MouseOver());
                Hand.Finger4.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger4MouseOver());
                Hand.Finger5.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger5MouseOver());
                Hand.Finger6.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger6MouseOver());
                Hand.Finger7.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger7MouseOver());
                Hand.Finger8.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger8MouseOver());
                Hand.Finger9.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger9MouseOver());
                Hand.Finger10.MouseEnter -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger10MouseOver());
                // Reset user feed back to previous text if mouse is not there
                Hand.Finger1.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger1MouseLeave());
                Hand.Finger2.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger2MouseLeave());
                Hand.Finger3.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger3MouseLeave());
                Hand.Finger4.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger4MouseLeave());
                Hand.Finger5.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger5MouseLeave());
                Hand.Finger6.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger6MouseLeave());
                Hand.Finger7.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger7MouseLeave());
                Hand.Finger8.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger8MouseLeave());
                Hand.Finger9.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger9MouseLeave());
                Hand.Finger10.MouseLeave -= new System.Windows.Input.MouseEventHandler((System.Object e, System.Windows.Input.MouseEventArgs i) => Finger10MouseLeave());
                GC.Collect();

            }
            catch (System.Exception m)
            {
            }
        }

        public void SetToInitial()
        {
        }

        /// <summary>
        /// Loads localized text for the whole layout root, then sets each named element to a
        /// specific string id. These run after the bulk pass, so the ids below are the final values
        /// for those elements.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ProjectGlobal.LoadStrings(this.LayoutRoot); 

			Mui.SetString( txtUserFeedback, 361 ); //"Please select a finger to enroll.";
			Mui.SetString( txtMsgFailure, 186 ); //"Your last enrollment attempt failed.";
			Mui.SetString( badSwipeMessage, 409 ); //"Sample rejected, please try again.";
			Mui.SetString( m_EnrlPanel_ImageCaptured, 242 ); //"Enrolled";
			Mui.SetString( txtMsgSuccess, 378 ); //"Enrollment complete.";
			Mui.SetString( m_EnrollmentPanelSelectFinger, 367 ); //"Select new finger";
			Mui.SetString( btnContinue, 230 ); //"Continue...>>";

        }
        /// <summary>
        /// Set the focus to Cancel button
        /// </summary>
        public void SetFocusOnCancel()
        {
            m_EnrollmentPanelSelectFinger.Focus();
        }
        /// <summary>
        /// Show which finger image
        /// </summary>
        /// <param name="fingerType"></param>
        public void ShowFingerImage(int fingerType)
        {
            // Only records the finger; nothing is drawn. It has to be called before
            // ShowEnrollmentSuccessful, which marks this index on the hand. The hover handlers
            // also compare against it to keep the swipe prompt visible.
            m_EnrolledFinger = fingerType;
        }

        public void ShowDemoAnimation()
        {
           
        }
        /// <summary>
        /// Show the Waiting for first swipe to user
        /// </summary>
        public void ShowWaitingForFirstSwipe()
        {
            // Starts from a full reset, then shows all three labels and unchecked marks. It also
            // saves the swipe prompt as the restore text so that leaving a finger returns to it.
            // SetBtnStatusCancel has to come after ResetUserFeedBack, because the reset sets
            // m_BtStatus back to SelectFinger.
            ResetUserFeedBack();
            m_Label1.Visibility = System.Windows.Visibility.Visible;
            m_Label2.Visibility = System.Windows.Visibility.Visible;
            m_Label3.Visibility = System.Windows.Visibility.Visible;
            checkMark1.Visibility = Visibility.Visible;
            checkMark2.Visibility = Visibility.Visible;
            checkMark3.Visibility = Visibility.Visible;
            checkMark1.ShowUnchecked();
            checkMark2.ShowUnchecked();
            checkMark3.ShowUnchecked();
            this.txtUserFeedback.Text = Mui.GetString(418); //"Swipe TruePass device";
            strUserFeedback = this.txtUserFeedback.Text;
            SetBtnStatusCancel();
        }

        /// <summary>
        /// Puts the shared button into cancel mode and hides Continue while swiping is under way.
        /// Continue is shown again by ShowGoBtn.
        /// </summary>
        private void SetBtnStatusCancel()
        {
            m_BtStatus = BTSTATUS.BtStatus_Cancel;
            m_EnrollmentPanelSelectFinger.Content = Mui.GetString(158); //"Cancel";
            btnContinue.Visibility = Visibility.Hidden;
        }
        
        /// <summary>
        /// Returns the panel to its pre-enrollment state: labels hidden, marks unchecked and
        /// hidden, select prompt shown, and the button enabled in select-finger mode. It changes
        /// neither strUserFeedback nor Continue, so a hover leave afterwards restores whatever was
        /// saved last.
        /// </summary>
        public void ResetUserFeedBack()
        {
            //Set all green check marks to hidden
            m_Label1.Visibility = System.Windows.Visibility.Hidden;
            m_Label2.Visibility = System.Windows.Visibility.Hidden;
            m_Label3.Visibility = System.Windows.Visibility.Hidden;
            checkMark1.ShowUnchecked();
            checkMark2.ShowUnchecked();
            checkMark3.ShowUnchecked();
            checkMark1.Visibility = Visibility.Hidden;
            checkMark2.Visibility = Visibility.Hidden;
            checkMark3.Visibility = Visibility.Hidden;
            this.txtUserFeedback.Text = Mui.GetString(361); //"Please select a finger to enroll";
            m_BtStatus = BTSTATUS.BtStatus_SelectFinger;
			m_EnrollmentPanelSelectFinger.IsEnabled = true;
            m_EnrollmentPanelSelectFinger.Content = Mui.GetString(503); //"Select New Finger";
        }

        /// <summary>
        /// Show the waiting for second swipe to user
        /// </summary>
        public void ShowWaitingForSecondSwipe()
        {  
            // Swipe progress moves one step per call: the second-swipe call ticks mark 1, the
            // third ticks mark 2, and the fourth ticks mark 3, each hiding the label beside its
            // mark.
            m_Label1.Visibility = System.Windows.Visibility.Hidden;            
            checkMark1.ShowChecked();
            txtUserFeedback.Text = Mui.GetString(242); //"Enrolled";
        }

        /// <summary>
        /// Timer to do the action after the specified time interval
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_ElapsedSuccess(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stores the new prompt as the restore text too, then stops the timer so this fires
            // only once.
            txtUserFeedback.Text =Mui.GetString(363); //"Select continue or enroll another finger.";
            strUserFeedback = this.txtUserFeedback.Text;
            timerSuccessEnrl.Stop();
        }

        /// <summary>
        /// Show the waiting for third swipe to user
        /// </summary>
        public void ShowWaitingForThirdSwipe()
        {
            m_Label2.Visibility = System.Windows.Visibility.Hidden;
            checkMark2.ShowChecked();
            txtUserFeedback.Text = Mui.GetString(242); //"Enrolled";
        }
        /// <summary>
        /// Show the waiting for Four swipe to user
        /// </summary>
        public void ShowWaitingForFourSwipe()
        {
            // Unlike the second and third swipe calls, this one leaves the feedback text
            // unchanged.
            m_Label3.Visibility = System.Windows.Visibility.Hidden;
            checkMark3.ShowChecked();
        }
        /// <summary>
        /// Show the enrollment successful message to user
        /// </summary>
        public void ShowEnrollmentSuccessful()
        {
            // Ticks the last mark as ShowWaitingForFourSwipe does, then finishes the enrollment.
            m_Label3.Visibility = System.Windows.Visibility.Hidden;
            checkMark3.ShowChecked();
            // Disabling the button stops the user from cancelling a finished enrollment.
            // ResetUserFeedBack and ShowEnrollmentFailure enable it again.
            m_EnrollmentPanelSelectFinger.IsEnabled = false;
			// Uses the index stored by ShowFingerImage; if that was never called, the field still
			// holds its default of 0.
			Hand.SetFingerEnrolled(m_EnrolledFinger);
			this.Hand.BtnFinger.Focus();
            checkMark1.Visibility = Visibility.Hidden;
            checkMark2.Visibility = Visibility.Hidden;
            checkMark3.Visibility = Visibility.Hidden;
        }
          
        /// <summary>
        /// Show the Continue..> button to User
        /// </summary>
        public void ShowGoBtn()
        {
            // Continue is shown and enabled only outside navigation status. Otherwise it is hidden
            // and its enabled state is left as is. OnEnrollPanel_VisibleChanged applies the same
            // rule.
            if (!(ApplicationController.Current.IsNavigationStatus))
            {
                checkMark1.Visibility = Visibility.Hidden;
                checkMark2.Visibility = Visibility.Hidden;
                checkMark3.Visibility = Visibility.Hidden;
                btnContinue.Visibility = Visibility.Visible;
                btnContinue.IsEnabled = true;
            }
            else
            {
                btnContinue.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Show the enrollment failure messge to user
        /// </summary>
        public void ShowEnrollmentFailure()
        {
            // Shows failure text 186 and saves it as the restore text. The hover handlers
            // recognise 186 and save 361 in its place, so after the first hover the failure text
            // is not brought back. m_BtStatus is not changed here, so if swiping had started, a
            // click still raises CMD_ENROLL_BACK before resetting.
            badSwipeMessage.Text = "";
            txtUserFeedback.Text = Mui.GetString(186); //"Your last enrollment attempt failed.";
            strUserFeedback = this.txtUserFeedback.Text;
			Hand.BtnFinger.Focus();
            btnContinue.IsEnabled = false;
            m_EnrollmentPanelSelectFinger.IsEnabled = true;
            m_EnrollmentPanelSelectFinger.Content = Mui.GetString(151); //"Try Another Finger";
            //Set all green check marks to hidden
            
            m_Label1.Visibility = System.Windows.Visibility.Hidden;
            m_Label2.Visibility = System.Windows.Visibility.Hidden;
            m_Label3.Visibility = System.Windows.Visibility.Hidden;
            checkMark1.ShowUnchecked();
            checkMark2.ShowUnchecked();
            checkMark3.ShowUnchecked();
            checkMark1.Visibility = Visibility.Hidden;
            checkMark2.Visibility = Visibility.Hidden;
            checkMark3.Visibility = Visibility.Hidden;
        }

        public void NavigateOnCancel()
        {
        }

        /// <summary>
        /// Each bad-swipe call marks only its own check mark. The message text arrives separately
        /// through ShowBadSwipeMessage.
        /// </summary>
        public void ShowBadSwipe1()
        {  
            checkMark1.ShowBadSwipe();
        }

        public void ShowBadSwipe2()
        {
            checkMark2.ShowBadSwipe();
        }
        public void ShowBadSwipe3()
        {
            checkMark3.ShowBadSwipe();
        }

        /// <summary>
        /// The message goes to both text blocks, but the restore text becomes the select prompt, so
        /// leaving a finger replaces the success message with 361.
        /// </summary>
        public void ShowSuccessPanelMessage(string message)
        {
            this.txtMsgSuccess.Text = message;
            this.txtUserFeedback.Text = message;
            strUserFeedback = Mui.GetString(361); //"Please select a finger to enroll";
        }

        /// <summary>
        /// strUserFeedback is not updated, so a hover leave brings back the previously saved text,
        /// such as the swipe prompt saved at the first swipe.
        /// </summary>
        public void ShowBadSwipeMessage(string message)
        {
            badSwipeMessage.Text = message;
            this.txtMsgFailure.Visibility = Visibility.Hidden;
            this.txtUserFeedback.Text = message;
        }

        #endregion

        #region Internal Navigate To ExploreFeatures Panel

        /// <summary>
        /// Navigation itself is done entirely by ApplicationController.
        /// </summary>
        public void NavigateToExploreFeaturesPanel()
        {
            ApplicationController.Current.NavigateToExploreFeaturesPanel();
        }
        #endregion

        #region Internal Show Panel

        private void ShowPanel(System.Windows.Controls.Border panel)
        {

        }
        private delegate void ShowPanelDelegate(System.Windows.Controls.Border panel);
        #endregion

        #region Navigate to() TrueSuite Manager
        private delegate void ShowPanelFinish(int finger);
        #endregion
        #region Events Capture Button Clik, Cancel Button Click

        /// <summary>
        /// The alarm check runs before navigation. Because PopupAlarm catches its own exceptions,
        /// navigation with argument 1 proceeds even if the popup fails.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            PopupAlarm();
            ApplicationController.Current.NavigateToTrueSuiteManager(1);
        }

        /// <summary>
        /// Display popup advising user to disable active alarm. This applies to all alarms in the system
        /// and not only those from TrueSuite
        /// </summary>
        private void PopupAlarm()
        {
            // Shows the alarm notice only on systems whose major OS version is below 6, and only
            // while ApplicationController.PopupAlarm is true. The flag is cleared before the
            // dialog is built, so the notice appears at most once per time the flag is set, even
            // if showing it throws. Exceptions are written to the trace log and not rethrown.
            if (m_logger != null)
            {
                m_logger.Trace("Entering EnableGina()");
            }

            try
            {
                // Example: a version 5.x system passes this test, while 6.0 and later skip the
                // popup entirely.
                if (Environment.OSVersion.Version.Major < 6)
                {
                    if (ApplicationController.Current.PopupAlarm)
                    {
                        ApplicationController.Current.PopupAlarm = false;
                        TrueSuiteMessageBox popup = new TrueSuiteMessageBox();
                        popup.ShowMyDialog(Mui.GetString(455), (int)eMessageBoxButtons.OK); //Please ensure that you disable your active alarm and close any application it triggers (e.g. Outlook). Your alarm will sound at the time you have previously indicated. 
                        popup.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                if (m_logger != null)
                {
                    m_logger.Trace("Exception Occured in EnableGina(): " + ex.Message);
                }
            }
            finally
            {
                if (m_logger != null)
                {
                    m_logger.Trace("Exiting EnableGina()");
                }
            }
        }

        /// <summary>
        /// The button's effect depends on its mode. In cancel mode it notifies any subscribers with
        /// CMD_ENROLL_BACK and resets. In select-finger mode it shows the hand and resets. Both
        /// branches call ResetUserFeedBack, which sets SelectFinger, so after one cancel click the
        /// next click takes the second branch.
        /// </summary>
        private void btnCancelSetup_Click(object sender, EventArgs e)
        {
            if (m_BtStatus == BTSTATUS.BtStatus_Cancel)
            {
                if (m_guiStatus != null)
                {
                    m_guiStatus(GUI_Command.CMD_ENROLL_BACK);
                }
                ResetUserFeedBack();
            }
            else if (m_BtStatus == BTSTATUS.BtStatus_SelectFinger)
            {
                Hand.Visibility = System.Windows.Visibility.Visible;
                ResetUserFeedBack();
            }
        }
        #endregion Events Capture Button Clik, Cancel Button Click

        /// <summary>
        /// Re-evaluates button states whenever visibility changes. Continue is hidden during
        /// navigation status. The select button is enabled only while the hand is hidden, so once
        /// btnCancelSetup_Click has shown the hand, this handler disables the button the next time
        /// it runs.
        /// </summary>
        private void OnEnrollPanel_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ApplicationController.Current.IsNavigationStatus)
            {
                btnContinue.IsEnabled = false;
                btnContinue.Visibility = Visibility.Hidden;
            }

            if (Hand.Visibility == System.Windows.Visibility.Hidden)
            {
                m_EnrollmentPanelSelectFinger.IsEnabled = true;
            }
            else
            {
                m_EnrollmentPanelSelectFinger.IsEnabled = false;
            }
        }

        private void togglePrefs_Checked(object sender, RoutedEventArgs e)
        {
            // Playback is stopped and resources cleared before the relative source is set, so the
            // video starts fresh from Media\enrollment.wmv in place of the still image.
            m_VideoInEnroll.myMediaElement.Stop();
            m_VideoInEnroll.myMediaElement.Resources.Clear();
            m_VideoInEnroll.myMediaElement.Source = new System.Uri("Media\\enrollment.wmv", UriKind.Relative);
            m_VideoInEnroll.myImage.Visibility = Visibility.Hidden;
            m_VideoInEnroll.myMediaElement.Visibility = Visibility.Visible;
            m_VideoInEnroll.myMediaElement.Play();
        }

        private void togglePrefs_Unchecked(object sender, RoutedEventArgs e)
        {
            // Reverses the checked handler: the image reappears and the media is stopped and
            // hidden. Source stays set, but the checked handler assigns it again on its next run
            // anyway.
            m_VideoInEnroll.myImage.Visibility = Visibility.Visible;
            m_VideoInEnroll.myMediaElement.Stop();
            m_VideoInEnroll.myMediaElement.Resources.Clear();
            m_VideoInEnroll.myMediaElement.Visibility = Visibility.Hidden;
        }
    }
}
