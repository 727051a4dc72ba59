/*
 * Runs InitialSetup's enrollment and verification queries end to end. Each test builds a unique
 * user name from a new GUID. It enrolls a finger through the enrollment module's singleton,
 * waiting on the module's update event, and then checks InitialSetup's answers. The user is
 * deleted in a finally block, so a failed assertion still removes it. The verification test also
 * closes the COAEStub system partway through and reopens it in finally, so later tests find it
 * initialized again.
 */
using System;
using System.Threading;
using TrueSuite.ENRL;
using TrueSuite.OAE.Stub;
using Xunit;

namespace TrueSuite.FPR.Tests
{
    /// <summary>
    /// InitialSetup as the program calls it, over the enrollment and verification modules. Each test
    /// has a made-up user of its own and removes it at the end.
    /// </summary>
    public class InitialSetupTests
    {
        /// <summary>
        /// Every test user shares this domain, so only the GUID in each user name keeps one test's
        /// records apart from another's.
        /// </summary>
        private const string Domain = "TESTDOMAIN";

        /// <summary>
        /// Enrolls finger for user on the simulated sensor and waits for the module's completion.
        /// </summary>
        private static void Enroll(string user, int finger)
        {
            CEnrollmentModule module = CEnrollmentModule.GetInstance();
            using (ManualResetEvent completed = new ManualResetEvent(false))
            {
                // The handler ignores every code except 1, and only code 1 releases the wait.
                CEnrollmentModule.EnrollmentUpdateDelegate handler = (code, description, data, text) =>
                {
                    if (code == 1)
                    {
                        completed.Set();
                    }
                };
                // The handler is attached before StartEnrollment so that an early completion is
                // not missed. It is detached in finally so that later enrollments cannot call Set
                // on the event once the using block has disposed it.
                module.EnrollmentUpdateEvent += handler;
                try
                {
                    module.StartEnrollment(user, Domain, finger, "secret");
                    // WaitOne returns false if no code 1 arrives within 20 seconds, which fails
                    // the test with this message instead of hanging it.
                    Assert.True(completed.WaitOne(TimeSpan.FromSeconds(20)), "enrollment did not complete");
                }
                finally
                {
                    module.EnrollmentUpdateEvent -= handler;
                }
            }
        }

        [Fact]
        public void IsEnrolledUser_FollowsEnrollment()
        {
            string user = "fpr-test-enrolled-" + Guid.NewGuid().ToString("N");
            InitialSetup setup = new InitialSetup();
            int[] ids;
            int count;
            try
            {
                // Before enrollment the test expects false, a count of 0 and an empty id array
                // that is not null.
                Assert.False(setup.IsEnrolledUser(user, Domain, out ids, out count));
                Assert.Equal(0, count);
                Assert.Empty(ids);

                Enroll(user, (int)Finger.FingerTypes.RightIndex);

                // With one finger enrolled, the test expects count 1 and ids holding exactly that
                // finger's value. Any-user enrollment must then report true, because this user now
                // has a finger.
                Assert.True(setup.IsEnrolledUser(user, Domain, out ids, out count));
                Assert.Equal(1, count);
                Assert.Equal(new[] { (int)Finger.FingerTypes.RightIndex }, ids);
                Assert.True(setup.IsAnyUserEnrolledInTrueSuite());
            }
            finally
            {
                CEnrollmentModule.GetInstance().DeleteEnrolledUser(user, Domain);
            }
        }

        [Fact]
        public void IsUserVerified_OnlyForEnrolledUser()
        {
            string enrolled = "fpr-test-verified-" + Guid.NewGuid().ToString("N");
            string stranger = "fpr-test-stranger-" + Guid.NewGuid().ToString("N");
            try
            {
                Enroll(enrolled, (int)Finger.FingerTypes.LeftThumb);

                Assert.True(new InitialSetup().IsUserVerified(enrolled, Domain));
                Assert.True(new InitialSetup().IsUserVerifiedForLock(enrolled, Domain));
                // The stranger was never enrolled, so both checks must answer false.
                Assert.False(new InitialSetup().IsUserVerified(stranger, Domain));
                Assert.False(new InitialSetup().IsUserVerifiedForLock(stranger, Domain));

                // A verification that takes no swipe fails, even after an earlier one passed.
                InitialSetup setup = new InitialSetup();
                Assert.True(setup.IsUserVerified(enrolled, Domain));
                Assert.True(setup.IsUserVerifiedForLock(enrolled, Domain));
                COAEStub.GetInstance().WBFCloseSystem();
                // The same instance passed just before this, so these false results show the
                // answer is not carried over from an earlier call.
                Assert.False(setup.IsUserVerified(enrolled, Domain));
                Assert.False(setup.IsUserVerifiedForLock(enrolled, Domain));
            }
            finally
            {
                // The system is reinitialized before the user is deleted, so tests that run
                // afterwards find it open.
                COAEStub.GetInstance().WBFInitializeSystem();
                CEnrollmentModule.GetInstance().DeleteEnrolledUser(enrolled, Domain);
            }
        }
    }
}
