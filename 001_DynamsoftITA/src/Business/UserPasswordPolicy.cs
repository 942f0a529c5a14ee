/*
 * Caches the single password policy row and writes changes back to it. The constructor reads the
 * row through UserPasswordPolicyAccess.Select and requires exactly one row. Each setter reads that
 * row again, writes through the same access class and commits on the provider passed in, which
 * then replaces the stored provider. Failures are logged with the method name and rethrown, and
 * the setters roll back first. Validation rejects a negative minimum length or history count.
 */
using System;
using System.Reflection;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Represents a user password policy object.
    /// The work of the class includes: 
    /// insert, select, update, delete password related data to or from database through using DataAccess objects.
    /// cache the data for business flow.
    /// check the logic and validity of properties.
    /// </summary>
    public class UserPasswordPolicy
    {
        #region private members

        /// <summary>
        /// Cached policy values, all filled by the constructor. The setters refresh some of them
        /// and not others, as noted at each setter.
        /// </summary>
        int m_iUserPasswordPolicyId;
        bool m_isPasswordComplexityRequired;
        int m_iPasswordMinLength;
        int m_iPasswordMaxDay;
        int m_iPasswordHistoryCount;
        bool m_isEnableSecurity;
        /// <summary>
        /// Provider used for reads and writes. Each setter replaces it with the provider it is
        /// given, so later calls use the newer one.
        /// </summary>
        Framework.DbProvider m_objDbProvider;

        #endregion

        #region Properties

        public int GetUserPasswordPolicyId()
        {
            return m_iUserPasswordPolicyId;
        }


        public bool GetIsPasswordComplexityRequired()
        {
            return m_isPasswordComplexityRequired;
        }


        public int GetPasswordMinLength()
        {
            return m_iPasswordMinLength;
        }


        public int GetPasswordMaxDay()
        {
            return m_iPasswordMaxDay;
        }

        public int GetPasswordHistoryCount()
        {
            return m_iPasswordHistoryCount;
        }


        public bool GetIsEnableSecurity()
        {
            return m_isEnableSecurity;
        }
        public Framework.DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Loads the policy. More than one row fails the uniqueness assert, and zero rows throw
        /// enumUserPasswordPolicyNotExist. Unlike the setters, this method catches every Exception,
        /// not only SystemException.
        /// </summary>
        public UserPasswordPolicy(Framework.DbProvider objDbProvider)
        {
            try
            {
                Framework.AssertHelper.AssertNotNull(objDbProvider, "DbProvider cannot be null");

                m_objDbProvider = objDbProvider;

                Framework.DataResultTable drtUserPasswordPolicy = null;
                DataAccess.UserPasswordPolicyAccess objUserPasswordPolicyAccess =
                    new Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess(objDbProvider);

                drtUserPasswordPolicy = objUserPasswordPolicyAccess.Select();

                Framework.AssertHelper.AssertNotNull(drtUserPasswordPolicy,
                    "DataResultTable drtUserPasswordPolicy");

                Framework.AssertHelper.Assert(drtUserPasswordPolicy.GetRows().Count < 2, "User Password Policy Id should be unique");

                if (drtUserPasswordPolicy == null || (drtUserPasswordPolicy.GetRows().Count == 0))
                {
                    throw new Framework.ITAException(Framework.EnumITAException.enumUserPasswordPolicyNotExist);
                }

                // Every cached field, including the security flag, is filled from this one row.
                Framework.DataResultRow drrUserPasswordPolicy = drtUserPasswordPolicy.GetRow(0);

                m_iUserPasswordPolicyId = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.UserPasswordPolicyId);
                m_isPasswordComplexityRequired = drrUserPasswordPolicy.GetBoolean(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.IsPasswordComplexityRequired);
                m_iPasswordMinLength = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.PasswordMinLength);
                m_iPasswordMaxDay = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.PasswordMaxDay);
                m_iPasswordHistoryCount = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.PasswordHistoryCount);
                m_isEnableSecurity = drrUserPasswordPolicy.GetBoolean(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.IsEnableSecurity);
            }
            catch (Dynamsoft.ITA.Framework.ITAException objITAException)
            {
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),
                    objITAException.Message);

                throw objITAException;
            }
            catch (Exception objException)
            {
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),
                    objException.Message);

                throw objException;
            }

            return;
        }


        /// <param name="isEnableSecurity">is security enabled</param>
        /// <param name="objDbProvider">a DbProvider object</param>
        public void SetUserPasswordPolicyInfo(bool isEnableSecurity,
            Framework.DbProvider objDbProvider)
        {
            // Changes only the security flag. The row is read first to refresh the cached id,
            // complexity, minimum length, maximum days and history count. Update then writes the
            // flag for that id, and the provider commits.
            Framework.DataResultTable drtUserPasswordPolicy = null;

            try
            {
                Framework.AssertHelper.AssertNotNull(objDbProvider, "DbProvider cannot be null");

                m_objDbProvider = objDbProvider;

                DataAccess.UserPasswordPolicyAccess objUserPasswordPolicyAccess =
                    new DataAccess.UserPasswordPolicyAccess(objDbProvider);

                drtUserPasswordPolicy = objUserPasswordPolicyAccess.Select();

                Framework.AssertHelper.AssertNotNull(drtUserPasswordPolicy,
                    "DataResultTable drtUserPasswordPolicy");

                Framework.AssertHelper.Assert(drtUserPasswordPolicy.GetRows().Count < 2, "User Password Policy Id should be unique");

                if (drtUserPasswordPolicy == null || (drtUserPasswordPolicy.GetRows().Count == 0))
                {
                    throw new Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumUserPasswordPolicyNotExist);
                }

                Framework.DataResultRow drrUserPasswordPolicy = drtUserPasswordPolicy.GetRow(0);

                m_iUserPasswordPolicyId = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.UserPasswordPolicyId);
                m_isPasswordComplexityRequired = drrUserPasswordPolicy.GetBoolean(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.IsPasswordComplexityRequired);
                m_iPasswordMinLength = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.PasswordMinLength);
                m_iPasswordMaxDay = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.PasswordMaxDay);
                m_iPasswordHistoryCount = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.PasswordHistoryCount);

                // Update receives only the id and the flag, so the other policy columns are not
                // written by this overload.
                objUserPasswordPolicyAccess.Update(m_iUserPasswordPolicyId, isEnableSecurity);

                m_objDbProvider.CommitTransaction();

                // The cached flag is set only after a successful commit, so after a failure the
                // getter still returns the earlier value.
                m_isEnableSecurity = isEnableSecurity;
            }
            catch (Dynamsoft.ITA.Framework.ITAException objITAException)
            {
                // The rollback runs on the provider just stored, which is the one passed to this
                // call.
                m_objDbProvider.RollbackTransaction();
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),
                    objITAException.Message);

                throw objITAException;
            }
            catch (System.SystemException objSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),
                    objSystemException.Message);

                throw objSystemException;
            }

            return;
        }

        /// <param name="iUserPasswordPolicyId">the user password policy id</param>
        /// <param name="isPasswordComplexityRequired">is password complexity required</param>
        /// <param name="iPasswordMinLength">the min length of password</param>
        /// <param name="iPasswordHistoryCount">the count of password history</param>
        /// <param name="isEnableSecurity">is security enabled</param>
        /// <param name="objDbProvider">a DbProvider object</param>
        public void SetUserPasswordPolicyInfo(int iUserPasswordPolicyId, bool isPasswordComplexityRequired, int iPasswordMinLength,
            int iPasswordHistoryCount, bool isEnableSecurity, Framework.DbProvider objDbProvider)
        {
            // Writes complexity, minimum length, history count and the security flag while keeping
            // the stored maximum days. The id and the maximum days are read from the current row
            // first, so the Update targets that row and leaves the day limit as it was.
            Framework.DataResultTable drtUserPasswordPolicy = null;
            try
            {
                Framework.AssertHelper.AssertNotNull(objDbProvider, "DbProvider cannot be null");

                m_objDbProvider = objDbProvider;

                DataAccess.UserPasswordPolicyAccess objUserPasswordPolicyAccess =
                    new DataAccess.UserPasswordPolicyAccess(objDbProvider);

                drtUserPasswordPolicy = objUserPasswordPolicyAccess.Select();

                Framework.AssertHelper.AssertNotNull(drtUserPasswordPolicy,
                    "DataResultTable drtUserPasswordPolicy");

                Framework.AssertHelper.Assert(drtUserPasswordPolicy.GetRows().Count < 2, "User Password Policy Id should be unique");

                if (drtUserPasswordPolicy == null || (drtUserPasswordPolicy.GetRows().Count == 0))
                {
                    throw new Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumUserPasswordPolicyNotExist);
                }

                Framework.DataResultRow drrUserPasswordPolicy = drtUserPasswordPolicy.GetRow(0);

                m_iUserPasswordPolicyId = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.UserPasswordPolicyId);
                m_iPasswordMaxDay = drrUserPasswordPolicy.GetInt32(Dynamsoft.ITA.DataAccess.UserPasswordPolicyAccess.PasswordMaxDay);
                

                // Validation runs after the read and before any write, so a negative value throws
                // and nothing is updated. Example: a minimum length of 8 with a history count of
                // -1 passes the first check and fails the second with
                // enumPasswordPolicyHistoryCountError.
                ValidateFields(iPasswordMinLength, 
                    iPasswordHistoryCount                   
                    );

                // m_iPasswordMaxDay is the value just read, so this overload cannot change the day
                // limit.
                objUserPasswordPolicyAccess.Update(m_iUserPasswordPolicyId, isPasswordComplexityRequired,
                    iPasswordMinLength, m_iPasswordMaxDay,
                    iPasswordHistoryCount,
                    isEnableSecurity
                    );

                m_objDbProvider.CommitTransaction();

                // Only the security flag is copied into the cache.
                // GetIsPasswordComplexityRequired, GetPasswordMinLength and
                // GetPasswordHistoryCount keep their earlier values until a new instance, or the
                // other overload, reads the row again.
                m_isEnableSecurity = isEnableSecurity;


            }
            catch (Dynamsoft.ITA.Framework.ITAException objITAException)
            {
                m_objDbProvider.RollbackTransaction();
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),
                    objITAException.Message);

                throw objITAException;
            }
            catch (System.SystemException objSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                Framework.LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),
                    objSystemException.Message);

                throw objSystemException;
            }
            return;
        }
                
        /// <summary>
        /// Checks the minimum length first and then the history count; the first negative value
        /// throws, and the second is then not checked.
        /// </summary>
        private void ValidateFields(int iPasswordMinLength,
            int iPasswordHistoryCount            )
        {            
            IsValidPasswordMinLength(iPasswordMinLength);
            IsValidPasswordHistoryCount(iPasswordHistoryCount);
        }

        /// <summary>
        /// Zero is accepted, so a minimum length of 0 passes, while -1 throws
        /// enumPasswordPolicyMinLengthError. No upper bound is applied.
        /// </summary>
        private void IsValidPasswordMinLength(int iPasswordMinLength)
        {
            if (iPasswordMinLength < 0)
            {
                throw new Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumPasswordPolicyMinLengthError);
            }

            return;
        }

        /// <summary>
        /// The same rule applies to a day count: -1 throws enumPasswordPolicyMaxDayError, while 0
        /// and above pass.
        /// </summary>
        private void IsValidPasswordMaxDay(int iPasswordMaxDay)
        {
            if (iPasswordMaxDay < 0)
            {
                throw new Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumPasswordPolicyMaxDayError);
            }

            return;
        }

        /// <summary>
        /// The history count must be zero or more; for example, -3 throws
        /// enumPasswordPolicyHistoryCountError.
        /// </summary>
        private void IsValidPasswordHistoryCount(int iPasswordHistoryCount)
        {
            if (iPasswordHistoryCount < 0)
            {
                throw new Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumPasswordPolicyHistoryCountError);
            }

            return;
        }

        #endregion
    }
}
