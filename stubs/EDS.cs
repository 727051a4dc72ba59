// Stand-in for the suite's enrollment datastore (namespace TrueSuite.EDS): one record per user and
// domain, kept in an XML file in the suite's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TrueSuite.TBAUtilities;

namespace TrueSuite.EDS
{
    public class EDSUser
    {
        public string UserName = "";
        public string Domain = "";
        public string Password = "";
        public List<int> Fingers = new List<int>();
        public int TouchToLaunchStatus;
        public int ShowStartWindowAgainStatus;
        public string Theme = "";
    }

    public class CEnrollmentDatastore
    {
        private static readonly CEnrollmentDatastore m_instance = new CEnrollmentDatastore();
        private readonly XmlSerializer m_serializer = new XmlSerializer(typeof(List<EDSUser>));
        private readonly object m_lock = new object();
        private readonly string m_strFile;

        private CEnrollmentDatastore()
        {
            string strDir = "";
            CDBUtilities.GetInstance().GetDataDirPath(ref strDir);
            m_strFile = strDir + "TrueSuite.EDS.xml";
        }

        public static CEnrollmentDatastore GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// The user's record, or null when there is none.
        /// </summary>
        public void GetUser(string user, string domain, out EDSUser objUser)
        {
            lock (m_lock)
            {
                objUser = Find(Load(), user, domain);
            }
        }

        public void SetTouchToLaunchStatus(string user, string domain, int status)
        {
            Update(user, domain, delegate(EDSUser record) { record.TouchToLaunchStatus = status; });
        }

        public void SetShowStartWindowAgainStatus(string user, string domain, int status)
        {
            Update(user, domain, delegate(EDSUser record) { record.ShowStartWindowAgainStatus = status; });
        }

        public string GetTheme(string user, string domain)
        {
            EDSUser objUser;
            GetUser(user, domain, out objUser);
            return (objUser == null) ? "" : objUser.Theme;
        }

        /// <summary>
        /// 1 when some user has an enrolled finger, else 0.
        /// </summary>
        public int IsEnrollmentExistsForAnyUser()
        {
            lock (m_lock)
            {
                return Load().Exists(record => record.Fingers.Count > 0) ? 1 : 0;
            }
        }

        internal void AddFinger(string user, string domain, int finger, string password)
        {
            Update(user, domain, delegate(EDSUser record)
            {
                if (!record.Fingers.Contains(finger))
                {
                    record.Fingers.Add(finger);
                }
                record.Password = password;
            });
        }

        internal bool RemoveFinger(string user, string domain, int finger)
        {
            bool bRemoved = false;
            lock (m_lock)
            {
                List<EDSUser> records = Load();
                EDSUser record = Find(records, user, domain);
                if (record != null && record.Fingers.Remove(finger))
                {
                    Save(records);
                    bRemoved = true;
                }
            }
            return bRemoved;
        }

        internal void DeleteUser(string user, string domain)
        {
            lock (m_lock)
            {
                List<EDSUser> records = Load();
                records.Remove(Find(records, user, domain));
                Save(records);
            }
        }

        /// <summary>
        /// Changes the user's record, making it first when there is none.
        /// </summary>
        private void Update(string user, string domain, Action<EDSUser> change)
        {
            lock (m_lock)
            {
                List<EDSUser> records = Load();
                EDSUser record = Find(records, user, domain);
                if (record == null)
                {
                    record = new EDSUser();
                    record.UserName = user;
                    record.Domain = domain;
                    records.Add(record);
                }
                change(record);
                Save(records);
            }
        }

        private static EDSUser Find(List<EDSUser> records, string user, string domain)
        {
            return records.Find(record => string.Equals(record.UserName, user, StringComparison.OrdinalIgnoreCase)
                                       && string.Equals(record.Domain, domain, StringComparison.OrdinalIgnoreCase));
        }

        private List<EDSUser> Load()
        {
            if (!File.Exists(m_strFile))
            {
                return new List<EDSUser>();
            }
            using (FileStream stream = File.OpenRead(m_strFile))
            {
                return (List<EDSUser>)m_serializer.Deserialize(stream);
            }
        }

        private void Save(List<EDSUser> records)
        {
            using (FileStream stream = File.Create(m_strFile))
            {
                m_serializer.Serialize(stream, records);
            }
        }
    }
}
