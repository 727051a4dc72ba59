// Stand-in for the suite's enrollment module (namespace TrueSuite.ENRL). It enrolls on the simulated
// sensor of TrueSuite.OAE.Stub, which gives one good swipe a second, and keeps enrolled fingers and
// passwords in the datastore of TrueSuite.EDS.
using System.Timers;
using TrueSuite.EDS;
using TrueSuite.OAE.Stub;

namespace TrueSuite.ENRL
{
    public class CEnrollmentModule
    {
        /// <summary>
        /// Result codes: 4 good swipe, 5 bad swipe, 3 duplicate, 2 more swipes needed,
        /// 1 completed, 0 failed or aborted, 8 and -1 failed, 6 sensor unplugged, 7 sensor not found.
        /// </summary>
        public delegate void EnrollmentUpdateDelegate(int resultCode, string description, int customData, string customText);
        public event EnrollmentUpdateDelegate EnrollmentUpdateEvent;

        private const int SWIPES_NEEDED = 3;
        private static readonly CEnrollmentModule m_instance = new CEnrollmentModule();
        private readonly object m_lock = new object();
        private Timer m_session;
        private int m_intSwipes;
        private string m_strUserName;
        private string m_strDomain;
        private int m_intFinger;
        private string m_strPassword;

        public static CEnrollmentModule GetInstance()
        {
            return m_instance;
        }

        internal bool IsInSession
        {
            get { lock (m_lock) { return m_session != null; } }
        }

        public void StartEnrollment(string user, string domain, int finger, string password)
        {
            if (!IsSensorConnected())
            {
                Raise(7);
                return;
            }
            lock (m_lock)
            {
                EndSession();
                m_strUserName = user;
                m_strDomain = domain;
                m_intFinger = finger;
                m_strPassword = password;
                m_intSwipes = 0;
                m_session = new Timer(1000);
                m_session.Elapsed += OnSwipe;
                m_session.Start();
            }
        }

        public void RestartEnrollment(string user, string domain, int finger, string password)
        {
            StartEnrollment(user, domain, finger, password);
        }

        /// <summary>
        /// Ends a running session at its caller's request, and reports it as failed (0).
        /// </summary>
        public void AbortEnrollment()
        {
            EndSessionAndReport(0);
        }

        /// <summary>
        /// Ends a running session because the sensor went away, and reports it as failed (-1).
        /// </summary>
        internal void FailSession()
        {
            EndSessionAndReport(-1);
        }

        /// <summary>
        /// Ends a running session and raises resultCode outside the lock; with none running, raises nothing.
        /// </summary>
        private void EndSessionAndReport(int resultCode)
        {
            bool bRunning;
            lock (m_lock)
            {
                bRunning = EndSession();
            }
            if (bRunning)
            {
                Raise(resultCode);
            }
        }

        private bool EndSession()
        {
            if (m_session == null)
            {
                return false;
            }
            m_session.Stop();
            m_session.Dispose();
            m_session = null;
            return true;
        }

        /// <summary>
        /// One swipe of the simulated sensor; the last one stores the finger and ends the session.
        /// </summary>
        private void OnSwipe(object source, ElapsedEventArgs e)
        {
            bool bCompleted;
            lock (m_lock)
            {
                // A tick already queued when its session ended is dropped.
                if (source != m_session)
                {
                    return;
                }
                m_intSwipes++;
                bCompleted = (m_intSwipes == SWIPES_NEEDED);
                if (bCompleted)
                {
                    CEnrollmentDatastore.GetInstance().AddFinger(m_strUserName, m_strDomain, m_intFinger, m_strPassword);
                    EndSession();
                }
            }
            Raise(4);
            if (bCompleted)
            {
                Raise(1);
            }
        }

        private void Raise(int resultCode)
        {
            EnrollmentUpdateDelegate handler = EnrollmentUpdateEvent;
            if (handler != null)
            {
                handler(resultCode, "", 0, "");
            }
        }

        /// <summary>
        /// The number of the user's enrolled fingers; ids is empty, never null, when there are none.
        /// </summary>
        public int GetEnrolledFingerIDs(string user, string domain, out int[] ids)
        {
            EDSUser objUser;
            CEnrollmentDatastore.GetInstance().GetUser(user, domain, out objUser);
            ids = (objUser == null) ? new int[0] : objUser.Fingers.ToArray();
            return ids.Length;
        }

        public bool DeleteEnrolledFinger(string user, string domain, int finger)
        {
            return CEnrollmentDatastore.GetInstance().RemoveFinger(user, domain, finger);
        }

        public void DeleteEnrolledUser(string user, string domain)
        {
            CEnrollmentDatastore.GetInstance().DeleteUser(user, domain);
        }

        public bool IsSensorConnected()
        {
            return COAEStub.GetInstance().IsSystemOpen;
        }

        public void GetSensorProperty(ref bool connected, ref bool valid)
        {
            connected = IsSensorConnected();
            valid = true;
        }

        /// <summary>
        /// The simulated sensor's product id.
        /// </summary>
        public int GetSensorID()
        {
            return 0;
        }

        /// <summary>
        /// The password stored with the user's enrollment; unchanged when the user has none.
        /// </summary>
        public void GetPasswordFromPayload(string user, string domain, ref string password)
        {
            EDSUser objUser;
            CEnrollmentDatastore.GetInstance().GetUser(user, domain, out objUser);
            if (objUser != null)
            {
                password = objUser.Password;
            }
        }

        public void GetPasswordFromBlob(string user, string domain, ref string password)
        {
            GetPasswordFromPayload(user, domain, ref password);
        }
    }
}
