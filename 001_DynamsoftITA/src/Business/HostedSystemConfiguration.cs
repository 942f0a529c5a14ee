/*
 * Reads the hosted system's account lockout settings once, at construction, from the first row
 * returned by HostedSystemConfigurationAccess. It exposes them through getters only, with no
 * setters.
 */
using System;
using System.Reflection;

namespace Dynamsoft.ITA.Business
{
    public class HostedSystemConfiguration
    {
        #region private members
        /// <summary>
        /// Number of failed log-ins that locks an account, copied from the row without any range
        /// check.
        /// </summary>
        int m_iHowManyFailedLogInTimesWillLockAccount;
        int m_iLockTime;
        Framework.DbProvider m_objDbProvider;
        #endregion

        #region properties
        public int GetHowManyFailedLogInTimesWillLockAccount()
        {
            return m_iHowManyFailedLogInTimesWillLockAccount;
        }
        public int GetLockTime()
        {
            return m_iLockTime;
        }
        #endregion

        /// <summary>
        /// Asserts the provider, loads the configuration table and copies the failed-login
        /// threshold and the lock time from row 0. Only SystemException is caught; it is logged
        /// with the method name and rethrown.
        /// </summary>
        public HostedSystemConfiguration(Framework.DbProvider objDbProvider)
        {
            try
            {
                Framework.AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataAccess.HostedSystemConfigurationAccess objHostedSystemConfigurationAccess = 
                    new Dynamsoft.ITA.DataAccess.HostedSystemConfigurationAccess(m_objDbProvider);

                Framework.DataResultTable drtSystemConfiguration =
                    objHostedSystemConfigurationAccess.SelectSystemConfiguration();

                Framework.AssertHelper.AssertNotNull(drtSystemConfiguration,
                                                     "DataResultTable drtSystemConfiguration");

                Framework.DataResultRow drrSystemConfiguration = drtSystemConfiguration.GetRow(0);

                m_iHowManyFailedLogInTimesWillLockAccount =
                    drrSystemConfiguration.GetInt32(DataAccess.HostedSystemConfigurationAccess.HowManyFailedLogInTimesWillLockAccount);

                int iLockTime = drrSystemConfiguration.GetInt32(DataAccess.HostedSystemConfigurationAccess.LockTime);

                // A negative lock time is clamped to zero: -5 becomes 0 and 30 stays 30. Because
                // of this, GetLockTime never returns a negative value.
                if (iLockTime < 0)
                {
                    m_iLockTime = 0;
                }
                else
                {
                    m_iLockTime =
                    drrSystemConfiguration.GetInt32(DataAccess.HostedSystemConfigurationAccess.LockTime);
                }
            }
            catch (System.SystemException objSystemException)
            {
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),
                    objSystemException.Message);

                throw objSystemException;
            }

            return;
        }
       
    }
}
