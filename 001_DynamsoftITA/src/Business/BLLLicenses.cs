/*
 * Manages the stored product licenses. It loads license rows through LicenseAccess, keeps only
 * those whose serial number passes LicenseHelper's format check, and answers which license types
 * are present. AddLicense runs the admission rules for a new serial number inside one database
 * transaction, consulting IsAddLicenseValid, IsStarterExist, IsUseTrialLicense and
 * IsSerialNumberExist before inserting. CheckLicenses compares the licensed user limit with the
 * active user count; the limit comes from LicenseBatcher totals, or from the general configuration
 * when hosted. Each query reloads the whole license list from the database, and all work goes
 * through the one DbProvider given to the constructor.
 */
using System;
using System.Collections;
using System.Data; 

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;


namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// License class. 
    /// </summary> 
    public class Licenses
    {
        /// <summary>
        /// Passed to every LicenseAccess, License, Users and GeneralConfiguration object created
        /// here, so the reads made during AddLicense run inside the transaction begun on it.
        /// </summary>
        private DbProvider m_objDbProvider;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="objDbProvider"> DataBase Provider.</param>
        public Licenses(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Get all of the licenses.
        /// </summary>
        /// <returns>All of the licenses.</returns>
        public ArrayList GetAllLicenses()
        {
            // Only ITAException and SystemException are logged before being rethrown; other
            // exception types pass up unlogged.
            try
            {
                ArrayList aryLicense = new ArrayList();

                LicenseAccess objLicenseAccess = new LicenseAccess(m_objDbProvider);
                DataTable dtLicense = objLicenseAccess.GetList();

                // A null or empty table yields an empty list, not null.
                if (null != dtLicense && 0 != dtLicense.Rows.Count)
                {
                    foreach (DataRow drLicense in dtLicense.Rows)
                    {
                        // Any failure on one row, such as a non-numeric id in column 0, is
                        // swallowed and that row is left out, so one bad record does not stop the
                        // rest from loading.
                        try
                        {
                            // Columns are read by position: column 0 is the license id and column
                            // 1 the serial number.
                            int iLicenseId = Convert.ToInt32(drLicense[0].ToString());
                            string strSerialNumber = drLicense[1].ToString();

                            byte[] byteSerialNumber = new byte[64];
                            // The serial number is checked as its UTF-16 bytes; rows whose serial
                            // fails the check are skipped without any error being reported.
                            byteSerialNumber = System.Text.Encoding.Unicode.GetBytes(strSerialNumber);
                            if ( LicenseHelper.IsSerialNumberValid( byteSerialNumber ) )
                            {
                                License objLicense = new License( iLicenseId, strSerialNumber, m_objDbProvider);
                                aryLicense.Add(objLicense);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                return aryLicense;
            }
            catch (ITAException ex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Is the license type list contains one certain license type.
        /// </summary>
        /// <param name="enumLicenseType">License type.</param>
        /// <returns>True, if the list contains one certain license type. Or, false.</returns>
        public bool IsLicenseTypeExist(EnumLicense enumLicenseType)
        {
            bool isProductLicense = false;

            try
            {
                // Works on the filtered list, so a license with an invalid serial never counts
                // toward any type.
                ArrayList aryLicense = GetAllLicenses();

                if (null != aryLicense && aryLicense.Count > 0)
                {
                    foreach (License objLicense in aryLicense)
                    {
                        // A license whose type cannot be read is treated as a non-match; the loop
                        // returns at the first match.
                        try
                        {
                            if (objLicense.GetLicenseType() == enumLicenseType)
                            {
                                isProductLicense = true;
                                return isProductLicense;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return isProductLicense;
            }
            catch (ITAException ex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Is there a starter named user license in the list.
        /// </summary>
        /// <returns>True, if the list contains a starter named user license. Or, false.</returns>
        public bool IsStarterExist()
        {
            bool isProductLicense = false;

            try
            {
                ArrayList aryLicense = GetAllLicenses();

                if (null != aryLicense && aryLicense.Count > 0)
                {
                    foreach (License objLicense in aryLicense)
                    {
                        try
                        {
                            // Returns true at the first starter named user license; errors raised
                            // by an individual license are ignored.
                            if (objLicense.IsStarterNamedUser())
                            {
                                isProductLicense = true;
                                return isProductLicense;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return isProductLicense;
            }
            catch (ITAException ex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Add a new license.
        /// </summary>
        /// <param name="strSerialNumber">Serial number.</param>
        /// <returns>Id of the new license.</returns>
        public int AddLicense( string strSerialNumber )
        {
            try
            {
                // The transaction opens before validation, so every rejection below, as well as an
                // insert failure, ends in RollbackTransaction in the catch blocks.
                m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.ReadCommitted );

                // Format and trial expiry are checked first, before any database lookup.
                if (!IsAddLicenseValid(strSerialNumber))
                {
                    throw new ITAException(EnumITAException.enumSerialNumberInvalid);
                }

                LicenseHelper objLicenseHelper = new LicenseHelper( strSerialNumber );
                
                //  If the license is a trial License, validate.
                if ( objLicenseHelper.GetLicenseType() == EnumLicense.enumTrial )
                {
                    // A trial serial is refused when a starter named user license is already
                    // stored. It is also refused when any named user, site or customer user
                    // license exists, because IsUseTrialLicense then returns false.
                    if ( IsStarterExist() )
                    {
                        throw new ITAException( EnumITAException.enumLicenseStarterNamedUserExist );
                    }

                    if ( !IsUseTrialLicense() )
                    {
                        throw new ITAException( EnumITAException.enumSerialNumberInvalid );
                    }
                }
                else
                {
                    // A non-trial serial with a nonzero starter pack value is refused only if a
                    // starter named user license is already present; other paid licenses may be
                    // added alongside existing ones.
                    if ( objLicenseHelper.GetStarterPack() != 0 
                        && IsStarterExist() )
                    {
                        throw new ITAException( EnumITAException.enumLicenseStarterNamedUserExist );
                    }
                }

                //  Serial number exists?
                if (IsSerialNumberExist(strSerialNumber))
                {
                    // The duplicate check runs last, so a serial that also breaks a type rule
                    // reports the type error instead.
                    throw new ITAException(EnumITAException.enumSerialNumberExist);
                }               
              
                //  New a License and add it in database.
                LicenseAccess objLicenseAccess = new LicenseAccess( m_objDbProvider );
                // Insert returns the new license id, which is handed back only after the commit
                // succeeds.
                int iResult = objLicenseAccess.Insert( strSerialNumber );               
				
                m_objDbProvider.CommitTransaction();

                return iResult;


            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), ex.Message );
                // Rethrows as a new ITAException that names the serial number and passes the
                // original exception along.
                throw new ITAException("serial number \"" + strSerialNumber + "\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            } 
        }

        /// <summary>
        /// Is serial number existed.
        /// </summary>
        /// <param name="strSerialNumber">Serial number.</param>
        /// <returns>Is serial number existed.</returns>
        public bool IsSerialNumberExist(string strSerialNumber)
        {
            // Matches the raw string against stored rows, including rows that GetAllLicenses would
            // drop for an invalid serial.
            LicenseAccess objLicenseAccess = new LicenseAccess(m_objDbProvider);

            DataRow drLicense = objLicenseAccess.SelectBySerialNumber(strSerialNumber);

            if ( null != drLicense )
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get the total count of User license and Customer license.
        /// </summary>
        /// <param name="iUserCount">Count of user.</param>
        /// <param name="iCustomerCount">Count of customer.</param>
        public void GetLicenseCount( ref int iUserCount, ref int iCustomerCount )
        {
            //  Get all of the Licenses.
            ArrayList aryLicense = GetAllLicenses();

            LicenseBatcher objLicenseBatcher = new LicenseBatcher();

            // Trial mode is decided once and passed to both counts so they agree: in trial mode
            // only trial licenses supply users, and the customer count is 0.
            bool isUseTrialLicense = IsUseTrialLicense();

            //  Get user count and customer count.
            iUserCount = objLicenseBatcher.GetUserCount(aryLicense, isUseTrialLicense);
            iCustomerCount = objLicenseBatcher.GetCustomerCount(aryLicense, isUseTrialLicense);            
        }

        /// <summary>
        /// Reports whether any entry occurs more than once in the loaded list by comparing its
        /// first and last positions; these differ only when the list's equality test matches two
        /// entries. There is no logging wrapper here, so exceptions from GetAllLicenses pass
        /// straight out.
        /// </summary>
        public bool IsSameLicenseExist()
        {
            ArrayList aryLicense = GetAllLicenses();

            if ( null != aryLicense && 0 != aryLicense.Count )
            {
                foreach ( License objLicense in aryLicense )
                {
                    try
                    {
                        if ( aryLicense.IndexOf( objLicense ) != aryLicense.LastIndexOf( objLicense ) )
                        {
                            return true;
                        }
                    }
                    catch ( Exception )
                    {
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Needs no database. It returns false when the serial fails the byte-format check, or when
        /// it is a trial whose expiry, compared in ticks, falls before the start of today; a trial
        /// expiring today still passes.
        /// </summary>
        public static bool IsAddLicenseValid( string strSerialNumber )
        {
            byte[] byteSerialNumber = new byte[64];
            byteSerialNumber = System.Text.Encoding.Unicode.GetBytes(strSerialNumber);
            if ( !LicenseHelper.IsSerialNumberValid( byteSerialNumber ) )
            {
                return false;
            }

            LicenseHelper objLicenseHelper = new LicenseHelper( strSerialNumber );
            if ( objLicenseHelper.GetLicenseType() == EnumLicense.enumTrial )
            {
                if ( objLicenseHelper.GetExpireDate() < System.DateTime.Today.Ticks )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check the version's max user constraint.
        /// </summary>
        public void CheckLicenses()
        {
            int iUserCount = 0;
            int iCustomerCount = 0;
            
            //  on hosted
            if ( CommonHosted.CheckIsHosted() )
            {
                // When hosted, the limits come from the general configuration. If reading it
                // fails, both counts stay 0, so any active user makes the check below throw.
                try
                {
                    GeneralConfiguration objGC = new GeneralConfiguration( m_objDbProvider );

                    iUserCount = objGC.GetInternalUserCount();
                    iCustomerCount = objGC.GetCustomerCount();
                }
                catch
                {

                }

            }
            else
            {
                //  Hold on if there's site license here.
                if (IsLicenseTypeExist(EnumLicense.enumSite))
                {
                    // A site license exempts the installation from the user limit entirely.
                    return;
                }

                //  Get license Count.
                GetLicenseCount(ref iUserCount, ref iCustomerCount);
            }
          
            int iMaxUserCount = iUserCount;

            //  Get active user Count.
            Users objUser = new Users( m_objDbProvider );
            int iActiveUserCount = objUser.GetActiveUserCount();

            //  First limitation.
            if ( iMaxUserCount < iActiveUserCount )
            {
                // Only the user limit is enforced here. Example: licenses totalling 10 users with
                // 12 active users throws enumLicenseCountError, while 10 active users passes.
                throw new ITAException( EnumITAException.enumLicenseCountError );
            }
        }

        public bool IsUseTrialLicense()
        {
            // Trial mode holds only when no named user, site or customer user license is present,
            // so trial licenses stop counting once any of these exists. Each IsLicenseTypeExist
            // call reloads the license list, which makes up to three reads.
            if ( IsLicenseTypeExist( EnumLicense.enumNamedUser )
                || IsLicenseTypeExist( EnumLicense.enumSite )
                || IsLicenseTypeExist ( EnumLicense.enumCustomerUser ))
            {
                return false;
            }
            
            return true;
        }
    }

    /// <summary>
    /// License batcher.
    /// </summary>
    public class LicenseBatcher
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseBatcher()
        {
        }

        /// <summary>
        /// Get limited user count by a license array.
        /// </summary>
        /// <param name="aryLicense">License array.</param>
        /// <returns>Limited user count.</returns>
        public int GetUserCount(ArrayList aryLicense, bool isUseTrialLicense)
        {
            // Sums GetCount over the licenses that supply user seats. In trial mode only trial
            // licenses count; otherwise every license except trial and customer user counts, with
            // starter named user licenses added only once in total. Example: a 10-seat named user
            // license plus two 5-seat starter licenses gives 10 + 5 = 15. A license that throws
            // while being read is skipped.
            int iUserCount = 0;

			// Set when the first starter license is added, so later starter licenses add nothing.
			bool isStarterCounted = false;

            if (null != aryLicense && 0 != aryLicense.Count)
            {
                foreach (License objLicense in aryLicense)
                {
                    try
                    {
                        if (isUseTrialLicense)
                        {
                            if (objLicense.GetLicenseType() == EnumLicense.enumTrial)
                            {
                                iUserCount = iUserCount + objLicense.GetCount();
                            }
                        }
                        else
                        {
                            if (objLicense.GetLicenseType() != EnumLicense.enumTrial && objLicense.GetLicenseType() != EnumLicense.enumCustomerUser)
                            {
								if ( !objLicense.IsStarterNamedUser() )
								{
									iUserCount = iUserCount + objLicense.GetCount();
								}
								else if ( !isStarterCounted )
								{
									iUserCount = iUserCount + objLicense.GetCount();
									isStarterCounted = true;
								}
							}
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return iUserCount;
        }

        /// <summary>
        /// Get limited customer count by a license array.
        /// </summary>
        /// <param name="aryLicense">License array.</param>
        /// <returns>Limited customer count.</returns>
        public int GetCustomerCount(ArrayList aryLicense, bool isUseTrialLicense)
        {
            int iCustomerCount = 0;

            if (null != aryLicense && 0 != aryLicense.Count)
            {
                // In trial mode no customer seats are granted, whatever licenses are in the list.
                // Otherwise customer user license counts are summed; for example, 20 and 30 give
                // 50. A null or empty list gives 0.
                if (isUseTrialLicense)
                {
                    iCustomerCount = 0;
                }
                else
                {
                    foreach (License objLicense in aryLicense)
                    {
                        try
                        {
                            if (objLicense.GetLicenseType() == EnumLicense.enumCustomerUser)
                            {
                                iCustomerCount = iCustomerCount + objLicense.GetCount();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return iCustomerCount;
        }
    }
}
