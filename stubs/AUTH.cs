// Stand-in for the suite's fingerprint verification module (namespace TrueSuite.AUTH). A swipe on the
// simulated sensor of TrueSuite.OAE.Stub matches when the user has an enrolled finger; a closed sensor
// takes no swipe.
using System;
using TrueSuite.ENRL;
using TrueSuite.OAE.Stub;

namespace TrueSuite.AUTH
{
    /// <summary>
    /// code: 1 verified, -1 rejected, -2 no swipe taken (the sensor is closed).
    /// </summary>
    public delegate void VerificationForFPRDelegate(int code);
    public delegate void VerificationForLockDelegate(int code);
    public delegate void CheckSensorForFPRDelegate(bool connected);

    public class CAuthenticationModule
    {
        private static readonly CAuthenticationModule m_instance = new CAuthenticationModule();
        private volatile bool m_bVerifying;

        public event VerificationForFPRDelegate VerificationUpdateForFPR;
        public event VerificationForLockDelegate VerificationUpdateForLock;
        public event CheckSensorForFPRDelegate CheckSensorForFPR;

        public static CAuthenticationModule GetInstance()
        {
            return m_instance;
        }

        internal bool IsVerifying
        {
            get { return m_bVerifying; }
            set { m_bVerifying = value; }
        }

        /// <summary>
        /// Raises the result before returning.
        /// </summary>
        public void VerifyUserForFPR(string user, string domain)
        {
            int code = Verify(user, domain);
            VerificationForFPRDelegate handler = VerificationUpdateForFPR;
            if (handler != null)
            {
                handler(code);
            }
        }

        public void VerifyUserForLock(string user, string domain)
        {
            int code = Verify(user, domain);
            VerificationForLockDelegate handler = VerificationUpdateForLock;
            if (handler != null)
            {
                handler(code);
            }
        }

        private int Verify(string user, string domain)
        {
            m_bVerifying = true;
            int[] ids;
            int code = !CEnrollmentModule.GetInstance().IsSensorConnected() ? -2
                : (CEnrollmentModule.GetInstance().GetEnrolledFingerIDs(user, domain, out ids) > 0) ? 1 : -1;
            m_bVerifying = false;
            return code;
        }

        /// <summary>
        /// On: reports the sensor's state now and whenever it changes; off: stops that.
        /// </summary>
        public void ListenSensorEvent(bool on)
        {
            COAEStub.GetInstance().SensorStateChanged -= ReportSensorState;
            if (on)
            {
                COAEStub.GetInstance().SensorStateChanged += ReportSensorState;
                ReportSensorState(CEnrollmentModule.GetInstance().IsSensorConnected());
            }
        }

        private void ReportSensorState(bool connected)
        {
            CheckSensorForFPRDelegate handler = CheckSensorForFPR;
            if (handler != null)
            {
                handler(connected);
            }
        }
    }
}
