// Stand-in for the suite's utility library (namespace TrueSuite.TBAUtilities): the string table,
// the session user and Windows password checks, registry, data folder and ini file helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TrueSuite.TBAUtilities
{
    /// <summary>
    /// Texts of the program's string table, Strings.txt beside the executable: one key=text a line.
    /// </summary>
    public static class Mui
    {
        private static readonly Dictionary<string, string> m_Strings = LoadTable();

        private static Dictionary<string, string> LoadTable()
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            string strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings.txt");
            if (File.Exists(strFile))
            {
                foreach (string strLine in File.ReadAllLines(strFile, Encoding.UTF8))
                {
                    int nPos = strLine.IndexOf('=');
                    if (nPos > 0)
                    {
                        table[strLine.Substring(0, nPos)] = strLine.Substring(nPos + 1);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// The text of key, or "" when the table has none.
        /// </summary>
        internal static string Lookup(string key)
        {
            string strText;
            return m_Strings.TryGetValue(key, out strText) ? strText : "";
        }

        public static string GetString(int id)
        {
            return Lookup(id.ToString());
        }

        public static void SetString(this FrameworkElement element, int id)
        {
            SetText(element, GetString(id));
        }

        internal static void SetText(FrameworkElement element, string text)
        {
            if (element is HeaderedContentControl)
            {
                ((HeaderedContentControl)element).Header = text;
            }
            else if (element is HeaderedItemsControl)
            {
                ((HeaderedItemsControl)element).Header = text;
            }
            else if (element is TextBlock)
            {
                ((TextBlock)element).Text = text;
            }
            else if (element is ContentControl)
            {
                ((ContentControl)element).Content = text;
            }
        }
    }

    public static class ProjectGlobal
    {
        /// <summary>
        /// Gives every named element under root whose name is a key of the string table its text.
        /// </summary>
        public static void LoadStrings(FrameworkElement root)
        {
            string strText = Mui.Lookup(root.Name);
            if (strText != "")
            {
                Mui.SetText(root, strText);
            }
            foreach (object child in LogicalTreeHelper.GetChildren(root))
            {
                if (child is FrameworkElement)
                {
                    LoadStrings((FrameworkElement)child);
                }
            }
        }
    }

    public static class FingerprintStringResources
    {
        public const int IDS_SENSOR_RECOVERY = 1001;
        public const int IDS_HOWTOSWIPEZOOMCONTROLLINGFeedback = 1002;
        public const int IDS_TUTORIALTITLE = 1003;
        public const int IDS_ABOUTREADER_GlobalLabel_Legal = 1004;
        public const int IDS_ABOUTREADERPANEL = 1005;
        public const int IDS_ACTIVATINGBUTONCACEL = 1006;
        public const int IDS_ABOUT_FINGERPRINT_READER_APPLICATION_SOFTWARE = 1007;
        public const int IDS_ABORT = 1008;
        public const int IDS_ABOUT_READER_TXT_VERSION = 1009;
    }

    public enum MUIStringList
    {
        IDS_OK = 1101,
        IDS_CANCEL = 1102,
        IDS_PASSWORD_DIALOG_PARA1 = 1103,
        IDS_PASSWORD = 1104,
        IDS_CONFIRM_PASSWORD = 1105,
        IDS_PASSWORD_MISMATCH = 1106,
        IDS_NEW_PASS_REQUIRED = 1107,
        IDS_BLANK_PASSWORD_NO_LONGER_SUPPORTED = 1108,
        IDS_ACCOUNTLOCKEDOUT = 1109,
        IDS_INCORRECT_PASSWORD = 1110
    }

    public enum ResourcesStringIDs
    {
        DELETE = 1201
    }

    /// <summary>
    /// Win32 results of a password check.
    /// </summary>
    public enum enmPasswordVerificationCode
    {
        enm_PASSWORD_VERIFICATION_SUCCESS = 0,
        enm_PASSWORD_VERIFICATION_FAILED = 1326,
        enm_PASSWORD_VERIFICATION_ACCOUNT_LOCKED_OUT = 1909
    }

    public class CLoginUserUtilities
    {
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        public void GetSessionUser(ref string user, ref string domain)
        {
            user = Environment.UserName;
            domain = Environment.UserDomainName;
        }

        public bool IsUserInDomain(string user, string domain)
        {
            return !GetMachineName().Equals(domain, StringComparison.OrdinalIgnoreCase);
        }

        public string GetMachineName()
        {
            return Environment.MachineName;
        }

        public string GetCurrentUserGroup()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator) ? "Administrator" : "User";
        }

        public enmPasswordVerificationCode VerifyLocalWinUserPassword(string user, string password)
        {
            return VerifyDomainUserPassword(user, password, ".");
        }

        /// <summary>
        /// Logs the user on to check the password: 0 on success, else the Win32 error code.
        /// </summary>
        public enmPasswordVerificationCode VerifyDomainUserPassword(string user, string password, string domain)
        {
            IntPtr token;
            if (LogonUser(user, domain, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
            {
                CloseHandle(token);
                return enmPasswordVerificationCode.enm_PASSWORD_VERIFICATION_SUCCESS;
            }
            return (enmPasswordVerificationCode)Marshal.GetLastWin32Error();
        }
    }

    public class CRegistryServices
    {
        /// <summary>
        /// The DWORD value under hive 0 (HKEY_LOCAL_MACHINE) or 1 (HKEY_CURRENT_USER); 0 when the
        /// key or the value is missing.
        /// </summary>
        public int GetValue(int hive, string subKey, string name, RegistryValueKind kind)
        {
            RegistryKey root = (hive == 0) ? Registry.LocalMachine : Registry.CurrentUser;
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                object value = (key == null) ? null : key.GetValue(name);
                return (value is int) ? (int)value : 0;
            }
        }
    }

    public static class InstallationUtilities
    {
        public static int GetCustomID()
        {
            return new CRegistryServices().GetValue(0, "Software\\TrueSuite", "CustomId", RegistryValueKind.DWord);
        }
    }

    public class CDBUtilities
    {
        private static readonly CDBUtilities m_instance = new CDBUtilities();

        public static CDBUtilities GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// The suite's data folder, created when missing, ending with a separator.
        /// </summary>
        public void GetDataDirPath(ref string dir)
        {
            string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TrueSuite");
            Directory.CreateDirectory(strDir);
            dir = strDir + Path.DirectorySeparatorChar;
        }
    }

    public class CIniManager
    {
        private string m_strFile;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool WritePrivateProfileString(string section, string key, string value, string filePath);

        public void MakeIniFile(string path)
        {
            m_strFile = path;
        }

        public void Read(string section, string key, ref string value)
        {
            StringBuilder sb = new StringBuilder(256);
            GetPrivateProfileString(section, key, "", sb, sb.Capacity, m_strFile);
            value = sb.ToString();
        }

        public void Write(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, m_strFile);
        }
    }
}
