/*
 * Drives a fingerprint enrollment screen. BeginEnrollment (or RestartEnrollment) records the
 * session user, finger and password, resets the swipe counter, and asks the CEnrollmentModule
 * singleton to start. From then on, the module's EnrollmentUpdateEvent feeds result codes into
 * EnrollmentUpdateHandler, which routes each code to one of the enrollmentTask_ methods. Those
 * methods update the EnrollmentPanel through Invoke and, for terminal codes, detach the handler.
 * Cancel requests from the view and the view's Unloaded event both end in AbortEnrollment. The
 * static m_bInEnrollment flag is shared by every instance and is read by the success timer and
 * through IsInEnrollment.
 */
using System;
using TrueSuite.ENRL;
using TrueSuite.EDS;
using TrueSuite.SharedResources;
using TrueSuite.TBAUtilities;
using System.Windows;
using NLog;

namespace TrueSuite.FPR
{
    /// <summary>
    /// Most handler and public methods catch and trace their own exceptions, so a failure shows up
    /// only as a skipped step, a false result from RemoveFinger or a zero from GetFingerCount.
    /// DeleteUserData is the one method that rethrows.
    /// </summary>
    public class EnrollmentPresenter : PresenterBase
    {
        private readonly EnrollmentPanel view;
        /// <summary>
        /// Finger chosen in the last BeginEnrollment or RestartEnrollment call, reused by the
        /// sensor-not-found retry.
        /// </summary>
        private int m_intFingerType;
        /// <summary>
        /// Static, so one flag covers all instances. It is set true when an enrollment starts and
        /// false on completion, failure, unplug or unload.
        /// </summary>
        private static bool m_bInEnrollment;
        /// <summary>
        /// Which swipe the view is waiting for, starting at 1. Good swipes raise it, and a
        /// duplicated swipe and each start reset it to 1. A value of 4 or more means three good
        /// swipes have been counted.
        /// </summary>
        private int waitingOnSwipeNumber = 1;
        /// <summary>
        /// Kept only to pass to StartEnrollment again when the sensor-not-found retry is accepted.
        /// </summary>
        private string m_strPassword;
        /// <summary>
        /// Starts as an empty string, so the ref call and the datastore see a non-null value if
        /// GetSessionUser leaves it unchanged.
        /// </summary>
        private string m_strUserName = "";
        private string m_strDomain = "";

        /// <summary>
        /// Static, reassigned by each constructor, and null when LogManager.GetLogger throws. That
        /// is why every trace call in the class is guarded by a null check.
        /// </summary>
        private static Logger m_objLogger;

        public EnrollmentPresenter(EnrollmentPanel view)
            : base(view)
        {
            CLoginUserUtilities objUtil;

            try
            {
                m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception)
            {
                m_objLogger = null;
            }
            this.view = view;
            
            // Fills user and domain for calls such as RemoveFinger and GetFingerCount, which can
            // run before any enrollment has started.
            objUtil = new CLoginUserUtilities();
            objUtil.GetSessionUser(ref m_strUserName, ref m_strDomain);
            // Leaving the view aborts any running enrollment and detaches from the module, so the
            // module stops calling back into this presenter.
            this.view.Unloaded += (e, i) =>
            {
                EnrollmentPresenterUnloaded();
            };
        }

        /// <summary>
        /// Status 0 unsubscribes EnrollmentUpdateHandler before aborting. The shared flag is
        /// cleared afterward, so the success timer and IsInEnrollment see no enrollment.
        /// </summary>
        private void EnrollmentPresenterUnloaded()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering EnrollmentPresenterUnloaded()");
            }

            try
            {
                AbortEnrollment(0);
                EnrollmentPresenter.m_bInEnrollment = false;
                System.GC.Collect();
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting EnrollmentPresenterUnloaded()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting EnrollmentPresenterUnloaded()");
                }
            }
        }

        /// <summary>
        /// Handles result code 4. The counter is raised before the checks: the first good swipe
        /// moves it from 1 to 2 and shows the second-swipe state, and the second moves it to 3. The
        /// third moves it to 4, after which every further good swipe repeats the fourth-swipe state
        /// without a success message.
        /// </summary>
        private void enrollmentTask_GoodSwipe()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_GoodSwipe()");
            }

            try
            {
                waitingOnSwipeNumber++;

                if (waitingOnSwipeNumber == 2)
                {
                    Invoke(new NoArgDelegate(view.ShowWaitingForSecondSwipe));
                    Invoke(new OneArgDelegate(view.ShowSuccessPanelMessage), Mui.GetString(315));
                }

                if (waitingOnSwipeNumber == 3)
                {
                    Invoke(new NoArgDelegate(view.ShowWaitingForThirdSwipe));
                    Invoke(new OneArgDelegate(view.ShowSuccessPanelMessage), Mui.GetString(315));
                }

                if (waitingOnSwipeNumber >= 4)
                {
                    Invoke(new NoArgDelegate(view.ShowWaitingForFourSwipe));
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_GoodSwipe()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_GoodSwipe()");
                }
            }
        }

        /// <summary>
        /// Handles result code 2. It acts only after three good swipes have been counted (counter 4
        /// or above), and below that it only traces. Status 1 aborts in the module but leaves
        /// EnrollmentUpdateHandler subscribed, so any later update from the module still reaches
        /// this presenter.
        /// </summary>
        private void enrollmentTask_MoreGoodSwipe()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_MoreGoodSwipe()");
            }

            try
            {
                if (waitingOnSwipeNumber >= 4)
                {
                    if (m_objLogger != null)
                    {
                        m_objLogger.Trace("Three Good Swip but not Success. Abort current enrollment");
                    }

                    AbortEnrollment(1);
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_MoreGoodSwipe()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_MoreGoodSwipe()");
                }
            }        
        }

        /// <summary>
        /// Handles result code 5, with the module's custom data as the feedback code. The counter
        /// is not changed, so the same swipe is asked for again. The indicator for swipe 1, 2 or 3
        /// is marked bad; with a counter of 4 or more, only the message is shown.
        /// </summary>
        private void enrollmentTask_BadSwipe(int intUsageFeedback)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_BadSwipe()");
            }

            try
            {
                if (waitingOnSwipeNumber == 1)
                {
                    Invoke(new NoArgDelegate(view.ShowBadSwipe1));
                }
                if (waitingOnSwipeNumber == 2)
                {
                    Invoke(new NoArgDelegate(view.ShowBadSwipe2));
                }
                if (waitingOnSwipeNumber == 3)
                {
                    Invoke(new NoArgDelegate(view.ShowBadSwipe3));
                }

                Invoke(new OneArgDelegate(view.ShowBadSwipeMessage), GetBadSwipeMessage(intUsageFeedback));
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_BadSwipe()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_BadSwipe()");
                }
            }        
        }

        /// <summary>
        /// Handles result code 3 by sending the view and counter back to the first swipe, so the
        /// whole sequence is repeated. For example, after two good swipes (counter 3) a duplicate
        /// sets it to 1, and the next good swipe shows the second-swipe state again.
        /// </summary>
        private void enrollmentTask_DuplicatedSwipe(int intUsageFeedback)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_DuplicatedSwipe()");
            }

            try
            {
                Invoke(new NoArgDelegate(view.ShowWaitingForFirstSwipe));
                Invoke(new OneArgDelegate(view.ShowBadSwipeMessage), GetBadSwipeMessage(intUsageFeedback));

                waitingOnSwipeNumber = 1;
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_DuplicatedSwipe()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_DuplicatedSwipe()");
                }
            }
        }

        /// <summary>
        /// Runs after EnrollmentUpdateHandler has already unsubscribed for code 1. It marks the
        /// user as enrolled in ApplicationController. Only when IsNavigationStatus is set does it
        /// start a one-second timer whose handler resets the view's feedback.
        /// </summary>
        private void enrollmentTask_EnrollmentCompleted()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_EnrollmentCompleted()");
            }

            try
            {
                Invoke(new NoArgDelegate(view.ShowEnrollmentSuccessful));
                Invoke(new OneArgDelegate(view.ShowSuccessPanelMessage), Mui.GetString(395));
                Invoke(new NoArgDelegate(view.ShowGoBtn));

                m_bInEnrollment = false;
                ApplicationController.Current.EnrolledUser = true;

                if (ApplicationController.Current.IsNavigationStatus)
                {
                    m_SuccEnrlTimer = new System.Timers.Timer();
                    // The interval is in milliseconds. The handler disposes the timer on its first
                    // tick, so it fires once.
                    m_SuccEnrlTimer.Interval = 1000;
                    m_SuccEnrlTimer.Elapsed += new System.Timers.ElapsedEventHandler(SuccessEnrollmentTimerHandler);
                    m_SuccEnrlTimer.Start();
                    m_SuccEnrlTimer.Enabled = true;
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_EnrollmentCompleted()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_EnrollmentCompleted()");
                }
            }
        }

        /// <summary>
        /// Held in a field so the Elapsed handler can detach, stop and dispose it. Null once that
        /// handler has run.
        /// </summary>
        private System.Timers.Timer m_SuccEnrlTimer;
        /// <summary>
        /// Runs on a thread-pool thread, since System.Timers.Timer raises Elapsed there. The view
        /// reset goes through Invoke like the other view updates.
        /// </summary>
        private void SuccessEnrollmentTimerHandler(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            m_SuccEnrlTimer.Elapsed -= new System.Timers.ElapsedEventHandler(SuccessEnrollmentTimerHandler);

            m_SuccEnrlTimer.Stop();
            m_SuccEnrlTimer.Dispose();
            m_SuccEnrlTimer = null;

            // Skips the reset when a new enrollment began within that second, so its fresh
            // first-swipe state is not wiped.
            if (!m_bInEnrollment)
            {
                Invoke(new NoArgDelegate(view.ResetUserFeedBack));
            }
        }

        /// <summary>
        /// Reached for result codes 0, 8 and -1 after the handler is detached. It only updates the
        /// view and clears the flag, without telling the module to abort.
        /// </summary>
        private void enrollmentTask_EnrollmentFailure()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_EnrollmentFailure()");
            }

            try
            {
                Invoke(new NoArgDelegate(view.ShowEnrollmentFailure));

                EnrollmentPresenter.m_bInEnrollment = false;
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_EnrollmentFailure()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_EnrollmentFailure()");
                }
            }
        }

        /// <summary>
        /// Reached for code 6 after the handler is detached. Unlike a plain failure, it also tells
        /// the module to abort.
        /// </summary>
        private void enrollmentTask_SensorUnPlugged()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_SensorUnPlugged()");
            }

            try
            {
                Invoke(new NoArgDelegate(view.ShowEnrollmentFailure));
                CEnrollmentModule.GetInstance().AbortEnrollment();

                EnrollmentPresenter.m_bInEnrollment = false;
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_SensorUnPlugged()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_SensorUnPlugged()");
                }
            }
        }

        /// <summary>
        /// Handles code 7. The update handler is removed before the modal prompt, so no update is
        /// handled while it is open, and re-added just before the retry so the retry's updates are
        /// handled again. The retry reuses the user, domain, finger and password stored by the last
        /// start. A false dialog result navigates away through the view instead.
        /// </summary>
        private void enrollmentTask_SensorNotFound()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering enrollmentTask_SensorNotFound()");
            }

            try
            {
                CEnrollmentModule.GetInstance().EnrollmentUpdateEvent -= new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);

                TrueSuiteMessageBox objMsgBox = new TrueSuiteMessageBox();
                bool result = objMsgBox.ShowMyDialog(Mui.GetString(372), (int)eMessageBoxButtons.OKCancel);
                if (result == true)
                {
                    CEnrollmentModule.GetInstance().EnrollmentUpdateEvent += new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);
                    CEnrollmentModule.GetInstance().StartEnrollment(m_strUserName, m_strDomain, m_intFingerType, m_strPassword);
                }
                else
                {
                    Invoke(new NoArgDelegate(view.NavigateOnCancel));
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_SensorNotFound()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting enrollmentTask_SensorNotFound()");
                }
            }        
        }

        /// <summary>
        /// Order matters here. The counter and flag are reset before the view shows the first-swipe
        /// state, and the update handler is attached before the module is told to abort and then
        /// start. SetTouchToLaunchStatus runs with the user and domain already stored, before they
        /// are re-read from the session below.
        /// </summary>
        public void BeginEnrollment(int fingerType, string strPassword)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering BeginEnrollment()");
            }

            try
            {
                // Each call subscribes EnrollmentUpdateHandler again; a call without a matching
                // unsubscribe leaves duplicate handlers that run once per subscription.
                // EnrollmentCancelHadler is removed first, so it is subscribed once.
                waitingOnSwipeNumber = 1;
                m_bInEnrollment = true;
                CEnrollmentDatastore.GetInstance().SetTouchToLaunchStatus(m_strUserName, m_strDomain, 1);
                view.m_guiStatus -= new GUIStatus(EnrollmentCancelHadler);
                view.m_guiStatus += new GUIStatus(EnrollmentCancelHadler);
                view.ShowFingerImage(fingerType);
                view.ShowWaitingForFirstSwipe();

                CLoginUserUtilities objUtil;
                string strUserName = "";
                string strDomain = "";
                objUtil = new CLoginUserUtilities();
                // Re-reads the session user on each start and stores it, so later callbacks,
                // RemoveFinger and the sensor-not-found retry use the current user.
                objUtil.GetSessionUser(ref strUserName, ref strDomain);
                m_strUserName = strUserName;
                m_strDomain = strDomain;

                m_intFingerType = fingerType;
                m_strPassword = strPassword;

                CEnrollmentModule.GetInstance().EnrollmentUpdateEvent += new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);

                CEnrollmentModule.GetInstance().AbortEnrollment();

                CEnrollmentModule.GetInstance().StartEnrollment(strUserName, strDomain, fingerType, strPassword);
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting BeginEnrollment()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting BeginEnrollment()");
                }
            }        
        }

        /// <summary>
        /// Static accessor over m_bInEnrollment, so other code can read or force the shared flag
        /// without an instance.
        /// </summary>
        public static bool IsInEnrollment
        {
            set
            {
                m_bInEnrollment = value;
            }
            get
            {
                return m_bInEnrollment;
            }
        }

        /// <summary>
        /// Resets the same state as BeginEnrollment and calls the module's RestartEnrollment. It
        /// does not subscribe EnrollmentUpdateHandler or attach the cancel handler, so updates
        /// reach this presenter only through a subscription still in place from BeginEnrollment or
        /// the sensor-not-found retry.
        /// </summary>
        public void RestartEnrollment(int fingerType, string strPassword)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering RestartEnrollment()");
            }

            try
            {
                m_bInEnrollment = true;
                CEnrollmentDatastore.GetInstance().SetTouchToLaunchStatus(m_strUserName, m_strDomain, 1);
                view.ShowFingerImage(fingerType);
                view.ShowWaitingForFirstSwipe();
                waitingOnSwipeNumber = 1;

                CLoginUserUtilities objUtil;
                string strUserName = "";
                string strDomain = "";
                objUtil = new CLoginUserUtilities();
                objUtil.GetSessionUser(ref strUserName, ref strDomain);
                m_strUserName = strUserName;
                m_strDomain = strDomain;

                m_intFingerType = fingerType;
                m_strPassword = strPassword;
                CEnrollmentModule.GetInstance().RestartEnrollment(strUserName, strDomain, fingerType, strPassword);
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting RestartEnrollment()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting RestartEnrollment()");
                }
            }        
        }

        /// <summary>
        /// Returns true when the finger was removed. With exactly one enrolled finger of the same
        /// type, the whole user record is deleted, the touch-to-launch and show-start-window flags
        /// are set to 0, and EnrolledUser becomes false. With one finger of another type, nothing
        /// is done and false is returned. Any other count, including 0, goes to
        /// DeleteEnrolledFinger, whose result is returned.
        /// </summary>
        public bool RemoveFinger(int fingerType)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering RemoveFinger()");
            }

            bool bSuccess = false;
            try
            {
                int[] intFingerIDs;
                int intFingerCount = CEnrollmentModule.GetInstance().GetEnrolledFingerIDs(m_strUserName, m_strDomain, out intFingerIDs);
                if (intFingerCount == 1)
                {
                    if (intFingerIDs[0] == fingerType)
                    {
                        // DeleteUserData rethrows, so on failure bSuccess stays false, the flags
                        // below are left unchanged, and the catch here absorbs the exception.
                        DeleteUserData();
                        bSuccess = true;
                        CEnrollmentDatastore.GetInstance().SetTouchToLaunchStatus(m_strUserName, m_strDomain, 0);
                        CEnrollmentDatastore.GetInstance().SetShowStartWindowAgainStatus(m_strUserName, m_strDomain, 0);
                        ApplicationController.Current.EnrolledUser = false;
                    }
                }
                else
                {
                    if (CEnrollmentModule.GetInstance().DeleteEnrolledFinger(m_strUserName, m_strDomain, fingerType))
                    {
                        bSuccess = true;
                    }
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Error("Exiting RemoveFinger()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting RemoveFinger()");
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Deletes the stored session user's enrollment through DeleteEnrolledUser. Unlike the
        /// other methods, it rethrows after tracing, leaving the caller to handle a failure.
        /// </summary>
        public void DeleteUserData()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering DeleteUserData()");
            }
            try
            {
                CEnrollmentModule.GetInstance().DeleteEnrolledUser(m_strUserName, m_strDomain);

            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting DeleteUserData()" + e.Message);
                }
                throw;
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting DeleteUserData()");
                }
            }        
        }

        /// <summary>
        /// Returns the count reported by GetEnrolledFingerIDs for the stored user and discards the
        /// IDs. Returns 0 if the call throws.
        /// </summary>
        public int GetFingerCount()
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering GetFingerCount()");
            }

            int intFingerCount = 0;
            try
            {
                int[] intFingerIDs;
                intFingerCount = CEnrollmentModule.GetInstance().GetEnrolledFingerIDs(m_strUserName, m_strDomain, out intFingerIDs);
                
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting GetFingerCount()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting GetFingerCount()");
                }
            }        
            return intFingerCount;
        }

        /// <summary>
        /// Maps the feedback code carried by a bad or duplicated swipe update to a localized Mui
        /// string. Codes 2 to 6, 12 and 16 each have their own entry, any other code gets the
        /// default string, and an exception leaves the empty string.
        /// </summary>
        string GetBadSwipeMessage(int intUsageFeedback)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering GetFingerCount()");
            }

            string strMsg = "";
            try
            {
                switch (intUsageFeedback)
                {
                    case 4:
                        strMsg = Mui.GetString(415);
                        break;
                    case 5:
                        strMsg = Mui.GetString(417);
                        break;
                    case 6:
                        strMsg = Mui.GetString(416);
                        break;
                    case 2:
                        strMsg = Mui.GetString(413);
                        break;
                    case 3:
                        strMsg = Mui.GetString(414);
                        break;
                    case 16:
                        strMsg = Mui.GetString(202);
                        break;
                    case 12:
                        strMsg = Mui.GetString(375);
                        break;
                    default:
                        strMsg = Mui.GetString(154);
                        break;
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting GetFingerCount()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting GetFingerCount()");
                }
            }        
    
            return strMsg;
        }

        /// <summary>
        /// Attached to the view's m_guiStatus in BeginEnrollment. The view's status value goes
        /// straight to AbortEnrollment: 0 detaches and aborts, 1 only aborts, and any other value
        /// does nothing.
        /// </summary>
        void EnrollmentCancelHadler(int intStatus)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering EnrollmentCancelHadler()");
            }

            try
            {
                AbortEnrollment(intStatus);
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting EnrollmentCancelHadler()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting EnrollmentCancelHadler()");
                }
            }        
        }

        /// <summary>
        /// Subscribed to the module's EnrollmentUpdateEvent. Terminal codes (1 for completion; 0, 8
        /// and -1 for failure; 6 for unplug) detach this handler before acting, so this
        /// subscription processes no later update. Progress codes 2, 3, 4 and 5 keep it attached,
        /// and 7 manages its own detach and reattach. Unlisted codes only move focus to the cancel
        /// button.
        /// </summary>
        void EnrollmentUpdateHandler(int intResultCode, string strDescription, int intCustomData, string strCustomData)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering EnrollmentUpdateHandler()");
            }

            try
            {
                Invoke(new NoArgDelegate(view.SetFocusOnCancel));

                switch (intResultCode)
                {
                    case 1:
                        {
                            // Removing through a new delegate works because delegates compare
                            // equal when target and method match, so this removes this instance's
                            // subscription.
                            CEnrollmentModule.GetInstance().EnrollmentUpdateEvent -= new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);
                            enrollmentTask_EnrollmentCompleted();
                            break;
                        }
                    case 0:
                        {
                            CEnrollmentModule.GetInstance().EnrollmentUpdateEvent -= new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);
                            enrollmentTask_EnrollmentFailure();
                            break;
                        }
                    case 8:
                        {
                            CEnrollmentModule.GetInstance().EnrollmentUpdateEvent -= new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);
                            enrollmentTask_EnrollmentFailure();
                            break;
                        }
                    case -1:
                        {
                            CEnrollmentModule.GetInstance().EnrollmentUpdateEvent -= new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);
                            enrollmentTask_EnrollmentFailure();
                            break;
                        }
                    case 2:
                        {
                            enrollmentTask_MoreGoodSwipe();
                            break;
                        }
                    case 4:
                        {
                            enrollmentTask_GoodSwipe();
                            break;
                        }
                    case 5:
                        {
                            enrollmentTask_BadSwipe(intCustomData);
                            break;
                        }
                    case 3:
                        {
                            enrollmentTask_DuplicatedSwipe(intCustomData);
                            break;
                        }
                    case 7:
                        {
                            enrollmentTask_SensorNotFound();
                            break;
                        }
                    case 6:
                        {
                            CEnrollmentModule.GetInstance().EnrollmentUpdateEvent -= new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);
                            enrollmentTask_SensorUnPlugged();
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting EnrollmentUpdateHandler()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting EnrollmentUpdateHandler()");
                }
            }       
        }      

        /// <summary>
        /// Status 0 detaches EnrollmentUpdateHandler and aborts the module, which is the path used
        /// on unload. Status 1 aborts but keeps the subscription, which is the path used after
        /// extra good swipes. Any other value is ignored.
        /// </summary>
        public void AbortEnrollment(int intStatus)
        {
            if (m_objLogger != null)
            {
                m_objLogger.Trace("Entering AbortEnrollment()");
            }

            try
            {
                switch (intStatus)
                {
                    case 0:
                        CEnrollmentModule.GetInstance().EnrollmentUpdateEvent -= new CEnrollmentModule.EnrollmentUpdateDelegate(EnrollmentUpdateHandler);
                        CEnrollmentModule.GetInstance().AbortEnrollment();
                        break;
                    case 1:
                        CEnrollmentModule.GetInstance().AbortEnrollment();
                        break;
                }
            }
            catch (Exception e)
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting AbortEnrollment()" + e.Message);
                }
            }
            finally
            {
                if (m_objLogger != null)
                {
                    m_objLogger.Trace("Exiting AbortEnrollment()");
                }
            }            
        }
    }
}
