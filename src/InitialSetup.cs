/*
 * Wraps the enrollment, authentication and datastore singletons for the FPR screens: counting a
 * user's enrolled fingers, checking sensor presence, and running fingerprint verification for the
 * FPR and lock flows. Each verification resets its flag, subscribes a handler, calls the module,
 * then reads the flag. The handler removes itself on its first callback and sets the flag true
 * only for code 1. The flags belong to each instance, and the callers shown each create a new
 * InitialSetup.
 */
using System;
using TrueSuite.AUTH;
using TrueSuite.ENRL;
using TrueSuite.TBAUtilities;
using NLog;

namespace TrueSuite.FPR
{
    internal class InitialSetup
    {
        private Boolean m_UserVerified;
        private Boolean m_UserLockVerified;
        private Logger m_objLogger;

        public string m_strPassword = string.Empty; 

        public InitialSetup()
        {
            try
            {
                this.m_objLogger = LogManager.GetLogger("TrueSuite.FPR.log");
            }
            catch (Exception)
            {
                this.m_objLogger = null;
            }

        }

        /// <summary>
        /// A user counts as enrolled when at least one finger ID is recorded. Both out values come
        /// straight from GetEnrolledFingerIDs, so callers get the IDs and count even when this
        /// returns false. Example: a count of 0 returns false, and a count of 2 returns true.
        /// </summary>
        public Boolean IsEnrolledUser(String strUserName,String strDomainName,out int[] lstFingerIDs,out int intEnrolledFingerCount)
        {
            if (this.m_objLogger != null)
            {
                this.m_objLogger.Trace("Inside IsEnrolledUser, before calling CEnrollmentModule.GetInstance().GetEnrolledFingerIDs ");
            }

            intEnrolledFingerCount = CEnrollmentModule.GetInstance().GetEnrolledFingerIDs(strUserName, strDomainName, out lstFingerIDs);
            if (intEnrolledFingerCount > 0)
            {
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Inside IsEnrolledUser, Login user is a enrolled user ");
                }
                return true;
            }

            if (this.m_objLogger != null)
            {
                this.m_objLogger.Trace("Inside IsEnrolledUser, not enrolled user ");
            }

            return (false);
        }

        /// <summary>
        /// Static, so callers can test the sensor without building an instance or a logger.
        /// </summary>
        public static Boolean SensorConnected()
        {
            return (CEnrollmentModule.GetInstance().IsSensorConnected());
        }

        public Boolean IsUserVerified(String strUserName, String strDomainName)
        {
            if (this.m_objLogger != null)
            {
                this.m_objLogger.Trace("Inside IsUserVerified, before calling CAuthenticationModule.GetInstance().VerifyUserForFPR ");
            }

            this.m_UserVerified = false;
            // The handler is attached before the call so that a result raised during
            // VerifyUserForFPR is caught.
            CAuthenticationModule.GetInstance().VerificationUpdateForFPR+=new VerificationForFPRDelegate(VerificationForFPREventHandler);
            CAuthenticationModule.GetInstance().VerifyUserForFPR(strUserName, strDomainName);
                // m_UserVerified is reset above, so only this call's callback can make it true.
                if (this.m_UserVerified)
                {
                    return (true);
                }
            

            return (false);
        }

        /// <summary>
        /// Same pattern as IsUserVerified, using the lock event, the lock handler and
        /// m_UserLockVerified; only code 1 makes it return true.
        /// </summary>
        public Boolean IsUserVerifiedForLock(String strUserName, String strDomainName)
        {
            if (this.m_objLogger != null)
            {
                this.m_objLogger.Trace("Inside IsUserVerified, before calling CAuthenticationModule.GetInstance().VerifyUserForLock ");
            }

            this.m_UserLockVerified = false;
            CAuthenticationModule.GetInstance().VerificationUpdateForLock += new VerificationForLockDelegate(VerificationForLockEventHandler);
            CAuthenticationModule.GetInstance().VerifyUserForLock(strUserName, strDomainName);
            if (this.m_UserLockVerified)
            {
                return (true);
            }


            return (false);
        }

        /// <summary>
        /// Code 1 verifies and -1 rejects; -2 and other codes leave the flag as the caller reset it,
        /// false.
        /// </summary>
        private void VerificationForFPREventHandler(int intAuthenticationCode)
        {
            // Unsubscribing first means one subscription handles at most one callback, so handlers
            // do not pile up across answered verifications.
            CAuthenticationModule.GetInstance().VerificationUpdateForFPR -= new VerificationForFPRDelegate(VerificationForFPREventHandler);
            if (intAuthenticationCode == 1)
            {
                this.m_UserVerified = true;
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Inside VerificationForFPREventHandler, intAuthenticationCode == 1 ");
                }
            }
            else if (intAuthenticationCode == -1)
            {
                this.m_UserVerified = false;
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Inside VerificationForFPREventHandler, intAuthenticationCode == -1 ");
                }
            }
            else if (intAuthenticationCode == -2)
            {
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Inside VerificationForFPREventHandler, intAuthenticationCode == -2 ");
                }
            }
        }

        /// <summary>
        /// Mirrors VerificationForFPREventHandler for the lock flow: it detaches itself, sets
        /// m_UserLockVerified for code 1, clears it for -1, and only logs -2.
        /// </summary>
        private void VerificationForLockEventHandler(int intAuthenticationCode)
        {
            CAuthenticationModule.GetInstance().VerificationUpdateForLock -= new VerificationForLockDelegate(VerificationForLockEventHandler);
            if (intAuthenticationCode == 1)
            {
                this.m_UserLockVerified = true;
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Inside VerificationForLockEventHandler, intAuthenticationCode == 1 ");
                }
            }
            else if (intAuthenticationCode == -1)
            {
                this.m_UserLockVerified = false;
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Inside VerificationForLockEventHandler, intAuthenticationCode == -1 ");
                }
            }
            else if (intAuthenticationCode == -2)
            {
                if (this.m_objLogger != null)
                {
                    this.m_objLogger.Trace("Inside VerificationForLockEventHandler, intAuthenticationCode == -2 ");
                }
            }
        }

        /// <summary>
        /// Only a datastore return of exactly 1 counts as true; any other value returns false.
        /// </summary>
        public Boolean IsAnyUserEnrolledInTrueSuite()
        {
            if (EDS.CEnrollmentDatastore.GetInstance().IsEnrollmentExistsForAnyUser() == 1)
            {
                return (true);
            }
            return (false);
        }
    }
}
