using System;
using System.Xml;

namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// Hosted-mode state is held in static fields and shared by every request in the application
    /// domain. Only the per-user database config is stored in session.
    /// </summary>
    public class CommonHosted
    {
        private static bool m_isHosted = false;
        private static DbConfig m_objHostedDbConfig;
        private static string ITADB_SESSION = "_ITADB_SESSION";
        private static string ITADB_CONST = "_ITADB_CONST";
        private static string ITASERVERIP_CONST = "_ITASERVERIP_CONST";
        private static DbConfig m_objITADbConfig;
        private static string m_strITAConn;

        private CommonHosted()
        {
        }

        /// <summary>
        /// Whether this version ITA is in hosted mode
        /// </summary>
        /// <returns>True, if in hosted mode; false, if not in hosted mode</returns>
        public static bool CheckIsHosted()
        {
            return m_isHosted;
        }

        /// <summary>
        /// This method is to get Hosted DB Config, dbServerIP, dbConnectionString, dbType
        /// </summary>
        /// <returns>Hosted DB Config</returns>
        public static DbConfig GetHostedDBConfig()
        {
            return m_objHostedDbConfig;
        }

        /// <summary>
        /// Set ITA Database Config, just dbServerIP, dbConnection string, other parameters is from xml config file.
        /// </summary>
        /// <param name="strDBServerIP"></param>
        /// <param name="strDBName"></param>
        public static void SetITADBConfig(String strDBServerIP, string strDBName)
        {
            //Only the DBServer IP and DB catalog (database name)is hosted.
            //Other settings are same with local mode.
            string strITAConn = m_strITAConn;
            // The stored connection string still holds the placeholder tokens written by
            // InitHostedInfo. The tokens are replaced in a local copy, so the template stays
            // reusable for the next call.
            strITAConn = strITAConn.Replace(ITASERVERIP_CONST, strDBServerIP);
            strITAConn = strITAConn.Replace(ITADB_CONST, strDBName);

            // Each session gets its own config object built from the shared template, so
            // sessions do not overwrite each other's values.
            DbConfig objSessionDbConfig = new DbConfig();
            objSessionDbConfig.dbType.Value = m_objITADbConfig.dbType.Value;
            objSessionDbConfig.dbConnectionString.Value = strITAConn;
            objSessionDbConfig.dbServerIP.Value = strDBServerIP;

            System.Web.HttpContext.Current.Session[ITADB_SESSION] = objSessionDbConfig;
        }

        /// <summary>
        /// Get ITA set Database.
        /// </summary>
        /// <returns></returns>
        public static DbConfig GetITADBConfig()
        {
            // Returns null when SetITADBConfig has not run in this session. It requires a current
            // HttpContext with session state enabled.
            return (DbConfig)(System.Web.HttpContext.Current.Session[ITADB_SESSION]);
        }

        /// <summary>
        /// Read setting from Hosted.xml to get server config info
        /// </summary>
        public static void InitHostedInfo()
        {
            try
            {
                // Hosted mode is switched on only when the setting is exactly "true". Any other
                // case or spelling leaves it off.
                if (System.Configuration.ConfigurationSettings.AppSettings["IsHosted"] != null
                        && System.Configuration.ConfigurationSettings.AppSettings["IsHosted"] == "true")
                {
                    m_isHosted = true;
                    // Hosted.xml is read from the application base directory. A missing file or
                    // node makes the catch below switch hosted mode back off.
                    string strHostedFilePath = AppDomain.CurrentDomain.BaseDirectory + "Hosted.xml";
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(strHostedFilePath);
                    XmlNode hostedNode = xmlDoc.SelectSingleNode("HostedSetting");

                    //Get Hosted DB settings, only DB server IP for ITA database IP setting and hosted DB. 
                    DbConfig objHostedDBConfig = new DbConfig();
                    XmlNodeList HostedDB = hostedNode.SelectSingleNode("HostedDB").ChildNodes;
                    foreach (XmlNode xmlNode in HostedDB)
                    {
                        // Every child is cast to XmlElement, so a comment or text node inside
                        // HostedDB throws and drops the whole hosted setup.
                        XmlElement element = (XmlElement)xmlNode;
                        if (element.Name == "dbType")
                        {
                            objHostedDBConfig.dbType.Value = element.InnerText;
                        }
                        else if (element.Name == "dbServerIP")
                        {
                            objHostedDBConfig.dbServerIP.Value = element.InnerText;
                        }
                        else if (element.Name == "dbConnectionString")
                        {
                            objHostedDBConfig.dbConnectionString.Value = element.InnerText;
                        }
                    }

                    m_objHostedDbConfig = objHostedDBConfig;

                    //ITA DB
                    DbConfig objITADBConfig = new DbConfig();
                    XmlNodeList ITADBNodes = hostedNode.SelectSingleNode("ITADB").ChildNodes;
                    string strDBConn = "";
                    bool bIsIntegratedSecurity = false;
                    String strUserId = "";
                    String strPassword = "";
                    String strPooling = "";
                    foreach (XmlNode xmlNode in ITADBNodes)
                    {
                        XmlElement element = (XmlElement)xmlNode;
                        if (element.Name == "dbType")
                        {
                            objITADBConfig.dbType.Value = element.InnerText;
                        }
                        else if (element.Name == "IsIntegratedSecurity")
                        {
                            // Convert.ToBoolean accepts only "true" or "false" in any case. Any
                            // other text throws and ends initialization.
                            bIsIntegratedSecurity = Convert.ToBoolean(element.InnerText);
                        }
                        else if (element.Name == "UserId")
                        {
                            strUserId = element.InnerText;
                        }
                        else if (element.Name == "Password")
                        {
                            strPassword = element.InnerText;
                        }
                        else if (element.Name == "Pooling")
                        {
                            strPooling = element.InnerText.ToLower();
                        }
                    }
                    // Server and database are written as placeholder tokens and filled per session
                    // by SetITADBConfig. Pooling is lower-cased; when it is missing, the result is
                    // "pooling=".
                    if (bIsIntegratedSecurity)
                    {
                        strDBConn = string.Format("Data Source={0};Database={1};Trusted_Connection=true;pooling={2}", ITASERVERIP_CONST, ITADB_CONST, strPooling);
                    }
                    else
                    {
                        strDBConn = string.Format("Data Source={0};Database={1};Trusted_Connection=no;User ID={2};Password={3};pooling={4}", ITASERVERIP_CONST, ITADB_CONST, strUserId, strPassword, strPooling);
                    }
                    objITADBConfig.dbConnectionString.Value = strDBConn;

                    m_strITAConn = strDBConn;
                    m_objITADbConfig = objITADBConfig;
                }//if
            }
            catch (System.Exception)
            {
                // By this point m_isHosted may already have been set to true, so it is reset here.
                // m_objHostedDbConfig is assigned only after HostedDB parses, so it can still be
                // null when the failure happens earlier.
                m_isHosted = false;
                m_objHostedDbConfig.dbType.Value = "";
                m_objHostedDbConfig.dbServerIP.Value = "";
                m_objHostedDbConfig.dbConnectionString.Value = "";
            }

        }
    }
}
