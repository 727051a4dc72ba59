// Stand-in for the sensor access layer (namespace TrueSuite.OAE.Stub). The sensor is a device and is
// simulated: always connected, nothing to flash, and open unless WBFCloseSystem closed it. The
// host's biometric logon settings come from Windows (winbio.dll).
using System;
using System.Runtime.InteropServices;
using TrueSuite.AUTH;
using TrueSuite.ENRL;
using TrueSuite.OAE.Domain;

namespace TrueSuite.OAE.Stub
{
    public interface IOAEStub
    {
        eSDKType GetSDKType();
        bool IsTransactionInProgress();
        bool IsEnrollmentInProgress();
        bool IsAuthenticationInProgress();
        void AbortAuthenticationTransaction();
        void WBFCloseSystem();
        void WBFInitializeSystem();
    }

    public class COAEStub : IOAEStub
    {
        private static readonly COAEStub m_instance = new COAEStub();
        private volatile bool m_bSystemOpen = true;

        /// <summary>
        /// Raised with the new state when the sensor is closed or opened again.
        /// </summary>
        internal event Action<bool> SensorStateChanged;

        [DllImport("winbio.dll")]
        private static extern void WinBioGetLogonSetting([MarshalAs(UnmanagedType.U1)] out bool value, out uint source);

        [DllImport("winbio.dll")]
        private static extern void WinBioGetDomainLogonSetting([MarshalAs(UnmanagedType.U1)] out bool value, out uint source);

        public static COAEStub GetInstance()
        {
            return m_instance;
        }

        internal bool IsSystemOpen
        {
            get { return m_bSystemOpen; }
        }

        /// <summary>
        /// The simulated sensor is not locked, not in restore mode and has no flash pending.
        /// </summary>
        public bool GetSensorAllProperty(ref bool locked, ref bool restoreMode, ref int version, ref bool updateAvailable, ref bool flashPending)
        {
            locked = false;
            restoreMode = false;
            version = 0;
            updateAvailable = false;
            flashPending = false;
            return true;
        }

        /// <summary>
        /// The simulated sensor has no firmware to flash.
        /// </summary>
        public void RecoverySensorFlash()
        {
        }

        public void GetWinBioLoginEnabled(out bool enabled, out uint source)
        {
            WinBioGetLogonSetting(out enabled, out source);
        }

        public void GetWinBioDomainLoginEnabled(out bool enabled, out uint source)
        {
            WinBioGetDomainLogonSetting(out enabled, out source);
        }

        public eSDKType GetSDKType()
        {
            return eSDKType.eWBFSDK;
        }

        public bool IsTransactionInProgress()
        {
            return IsEnrollmentInProgress() || IsAuthenticationInProgress();
        }

        public bool IsEnrollmentInProgress()
        {
            return CEnrollmentModule.GetInstance().IsInSession;
        }

        public bool IsAuthenticationInProgress()
        {
            return CAuthenticationModule.GetInstance().IsVerifying;
        }

        public void AbortAuthenticationTransaction()
        {
            CAuthenticationModule.GetInstance().IsVerifying = false;
        }

        /// <summary>
        /// Closes the sensor; a running enrollment session ends as failed.
        /// </summary>
        public void WBFCloseSystem()
        {
            SetSystemOpen(false);
            CEnrollmentModule.GetInstance().FailSession();
        }

        public void WBFInitializeSystem()
        {
            SetSystemOpen(true);
        }

        private void SetSystemOpen(bool open)
        {
            m_bSystemOpen = open;
            Action<bool> handler = SensorStateChanged;
            if (handler != null)
            {
                handler(open);
            }
        }
    }
}
