using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// This class is the Business Entity - User.
	/// </summary>
	public class User
	{
		private int m_iUserId;
		private string m_strUserName;
		private string m_strPassword;
		private string m_strEmail;
		private string m_strAddress;
		private string m_strTelephone;
		private string m_strCellphone;
		private string m_strDescription;
		private bool m_isActive;
		private string m_strLastTreePath;
		private int m_iCurrentProjectId;
		private bool m_isAdmin;
		private DateTime m_dtPasswordLastModifiedDate;
		private DbProvider m_objDbProvider;


		public void SetUserId(int iUserId)
		{
			m_iUserId = iUserId;
		}

		public int GetUserId()
		{
			return m_iUserId;
		}

		public string GetUserName()
		{
			return m_strUserName;
		}

		public string GetPassword()
		{
			return m_strPassword;
		}
		
		public string GetEmail()
		{
			return m_strEmail;
		}

		public string GetAddress()
		{
			return m_strAddress;
		}

		public string GetTelephone()
		{
			return m_strTelephone;
		}

		public string GetCellphone()
		{
			return m_strCellphone;
		}

		public string GetDescription()
		{
			return m_strDescription;
		}

		public bool GetIsActive()
		{
			return m_isActive;
		}

		public DateTime GetPasswordLastModifiedDate()
		{
			return m_dtPasswordLastModifiedDate;		
		}

		public bool GetIsAdmin()
		{
			//directly return false if the user is not marked as admin
			if(!m_isAdmin)
			{
				return false;
			}

			try
			{
				//Select Admin Id
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);
				DataResultTable drtAdmin = oUserAccess.GetAdminList();
				AssertHelper.AssertNotNull(drtAdmin, "DataResultTable drtAdmin");
				AssertHelper.Assert(1 == drtAdmin.GetRows().Count, "Admin selection fail!");

				DataResultRow drAdmin = drtAdmin.GetRow(0);
				if(m_iUserId == drAdmin.GetInt32(UserAccess.UserId))
				{
					return true;
				}
				else
				{
					return false;
				}				
				
			}
			catch(ITAException aITAExce)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);
				throw aITAExce;
			}
			catch(SystemException aSys)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aSys.Message);	
				throw aSys;			
			}
		}

		public string GetLastTreePath()
		{
			return m_strLastTreePath;
		}

		public int GetCurrentProjectId()
		{
			return m_iCurrentProjectId;
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}


		/// <summary>
		/// Return an valid user instance if the user name and the password is valid.
		/// </summary>
		public User(string  strUserName, string strPassword, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				AssertHelper.Assert(strUserName != "", "User Name cannot be empty.");	

				m_objDbProvider = objDbProvider;

				DataResultTable drtUser = null;
                
				//load data from database
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);
				
				drtUser = oUserAccess.SelectByUserNameAndPassword(strUserName, Cryption.MD5Encrypt(strPassword) );

				if(drtUser == null || drtUser.GetRows().Count <= 0)
				{
					throw new ITAException(EnumITAException.enumUserNameOrPasswordInvalidAtLogin);
				}

				AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Name should be unique.");	
				
				DataResultRow drUser = drtUser.GetRow(0);
				
				m_iUserId = drUser.GetInt32(UserAccess.UserId);
				m_strUserName = drUser.GetString(UserAccess.UserName);
				m_strPassword = drUser.GetString(UserAccess.Password);
				m_strEmail = drUser.GetString(UserAccess.Email);

				m_strAddress = drUser.GetString(UserAccess.Address);

				m_strTelephone = drUser.GetString(UserAccess.Telephone);

				m_strCellphone = drUser.GetString(UserAccess.Cellphone);

				m_strDescription = drUser.GetString(UserAccess.Description);

				m_isActive = drUser.GetBoolean(UserAccess.IsActive);

				m_strLastTreePath = drUser.GetString(UserAccess.LastTreePath);

				m_iCurrentProjectId = drUser.GetInt32(UserAccess.CurrentProjectId);

				m_isAdmin = drUser.GetBoolean(UserAccess.IsAdmin);		
				m_dtPasswordLastModifiedDate = DateTimeHelper.ToDate(drUser.GetInt64(UserAccess.PasswordLastModifiedDate));
				
			}
			catch( ITAException aITAExce)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);				
				throw aITAExce;
			}
			catch(System.SystemException aSys)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);				
				throw aSys;
			}
		}


		/// <summary>
		/// Return an valid user instance if the user name is valid.
		/// </summary>
		public User(string  strUserName, DbProvider objDbProvider)
		{
			try
			{

				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				AssertHelper.Assert(strUserName != "", "User Name cannot be empty.");	

				m_objDbProvider = objDbProvider;

				DataResultTable drtUser = null;							

				//load data from database			
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);				

				drtUser = oUserAccess.SelectByUserName(strUserName);

				if(drtUser == null || drtUser.GetRows().Count <= 0)
				{
					throw new ITAException(EnumITAException.enumUserNotExist);
				}

				AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Name should be unique.");	
				
				DataResultRow drUser = drtUser.GetRow(0);
				
				m_iUserId = drUser.GetInt32(UserAccess.UserId);
				m_strUserName = drUser.GetString(UserAccess.UserName);
				m_strPassword = drUser.GetString(UserAccess.Password);
				m_strEmail = drUser.GetString(UserAccess.Email);

				m_strAddress = drUser.GetString(UserAccess.Address);

				m_strTelephone = drUser.GetString(UserAccess.Telephone);

				m_strCellphone = drUser.GetString(UserAccess.Cellphone);

				m_strDescription = drUser.GetString(UserAccess.Description);

				m_isActive = drUser.GetBoolean(UserAccess.IsActive);

				m_strLastTreePath = drUser.GetString(UserAccess.LastTreePath);

				m_iCurrentProjectId = drUser.GetInt32(UserAccess.CurrentProjectId);

				m_isAdmin = drUser.GetBoolean(UserAccess.IsAdmin);				
				m_dtPasswordLastModifiedDate = DateTimeHelper.ToDate(drUser.GetInt64(UserAccess.PasswordLastModifiedDate));
			}
			catch( ITAException aITAExce)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);				
				throw aITAExce;
			}
			catch(System.SystemException aSys)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);				
				throw aSys;
			}
		}


		public User(int iUserId, DbProvider objDbProvider)
		{
			try
			{	
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

				m_objDbProvider = objDbProvider;

				DataResultTable drtUser = null;
							
			
				//load data from database
				
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);

				drtUser = oUserAccess.SelectById(iUserId);

				AssertHelper.AssertNotNull(drtUser, "DataResultTable drtUser");
				AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Id should be unique.");	

				if(drtUser.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumUserNotExist);
				}

				DataResultRow drUser = drtUser.GetRow(0);
				
				m_iUserId = drUser.GetInt32(UserAccess.UserId);
				m_strUserName = drUser.GetString(UserAccess.UserName);
				m_strPassword = drUser.GetString(UserAccess.Password);
				m_strEmail = drUser.GetString(UserAccess.Email);

				m_strAddress = drUser.GetString(UserAccess.Address);

				m_strTelephone = drUser.GetString(UserAccess.Telephone);

				m_strCellphone = drUser.GetString(UserAccess.Cellphone);

				m_strDescription = drUser.GetString(UserAccess.Description);

				m_isActive = drUser.GetBoolean(UserAccess.IsActive);

				m_strLastTreePath = drUser.GetString(UserAccess.LastTreePath);

				m_iCurrentProjectId = drUser.GetInt32(UserAccess.CurrentProjectId);

				m_isAdmin = drUser.GetBoolean(UserAccess.IsAdmin);
				m_dtPasswordLastModifiedDate = DateTimeHelper.ToDate(drUser.GetInt64(UserAccess.PasswordLastModifiedDate));
			}
			catch( ITAException aITAExce)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);				
				throw aITAExce;
			}
			catch(System.SystemException aSys)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);				
				throw aSys;
			}
		}

		/// <summary>
		/// Return an valid user instance if the user id is valid.
		/// </summary>
		/// <param name="iUserId"></param>
		/// <param name="objDbProvider"></param>
		/// <param name="isContainDeletedUser">if true, deleted users are found as well</param>
		public User(int iUserId, DbProvider objDbProvider, bool isContainDeletedUser)
		{
			try
			{	
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

				m_objDbProvider = objDbProvider;

				DataResultTable drtUser = null;
							
			
				//load data from database
				
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);

				if (isContainDeletedUser)
				{
					drtUser = oUserAccess.SelectById(iUserId);
				}
				else
				{
					drtUser = oUserAccess.SelectByIdNotDeleted(iUserId);
				}

				AssertHelper.AssertNotNull(drtUser, "DataResultTable drtUser");
				AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Id should be unique.");	

				if(drtUser.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumUserNotExist);
				}

				DataResultRow drUser = drtUser.GetRow(0);
				
				m_iUserId = drUser.GetInt32(UserAccess.UserId);
				m_strUserName = drUser.GetString(UserAccess.UserName);
				m_strPassword = drUser.GetString(UserAccess.Password);
				m_strEmail = drUser.GetString(UserAccess.Email);

				m_strAddress = drUser.GetString(UserAccess.Address);

				m_strTelephone = drUser.GetString(UserAccess.Telephone);

				m_strCellphone = drUser.GetString(UserAccess.Cellphone);

				m_strDescription = drUser.GetString(UserAccess.Description);

				m_isActive = drUser.GetBoolean(UserAccess.IsActive);

				m_strLastTreePath = drUser.GetString(UserAccess.LastTreePath);

				m_iCurrentProjectId = drUser.GetInt32(UserAccess.CurrentProjectId);

				m_isAdmin = drUser.GetBoolean(UserAccess.IsAdmin);
				m_dtPasswordLastModifiedDate = DateTimeHelper.ToDate(drUser.GetInt64(UserAccess.PasswordLastModifiedDate));
			}
			catch( ITAException aITAExce)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);				
				throw aITAExce;
			}
			catch(System.SystemException aSys)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);				
				throw aSys;
			}
		}

		public User(int iUserId, 
			string strUserName, 
			string strPassword, 
			string strEmail, 
			string strAddress,
			string strTelephone,
			string strCellphone,
			string strDescription,
			bool isActive,
			string strLastTreePath,
			int iCurrentProjectId,
			bool isAdmin,
			DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
			AssertHelper.Assert(strUserName != "", "User Name cannot be empty.");


			m_objDbProvider = objDbProvider;


			m_iUserId = iUserId;
			m_strUserName = strUserName;
			m_strPassword = strPassword;
			m_strEmail = strEmail;
			m_strAddress = strAddress;
			m_strTelephone = strTelephone;
			m_strCellphone = strCellphone;
			m_strDescription = strDescription;
			m_isActive = isActive;
			m_strLastTreePath = strLastTreePath;
			m_iCurrentProjectId = iCurrentProjectId;
			m_isAdmin = isAdmin;
		}

		public User(int iUserId, 
			string strUserName, 
			string strPassword, 
			string strEmail, 
			string strAddress,
			string strTelephone,
			string strCellphone,
			string strDescription,
			DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
			AssertHelper.Assert(strUserName != "", "User Name cannot be empty.");


			m_objDbProvider = objDbProvider;


			m_iUserId = iUserId;
			m_strUserName = strUserName;
			m_strPassword = strPassword;
			m_strEmail = strEmail;
			m_strAddress = strAddress;
			m_strTelephone = strTelephone;
			m_strCellphone = strCellphone;
			m_strDescription = strDescription;
		}


        #region set property methods

		/// <summary>
		/// Sets the user IsActive
		/// </summary>
		/// <exception cref= "">If user is not exist, throw EnumITAException.enumUserNotExist</exception> 	
		public void SetUserIsActive(bool isActive)
		{
			DataResultTable drtUser = null;
		
			try
			{
			
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);
					
				//load data from database
				
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);

				drtUser = oUserAccess.SelectByIdNotDeleted(m_iUserId);

				AssertHelper.AssertNotNull(drtUser, "DataResultTable drtUser");
				AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Id should be unique!");	

				if(drtUser.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumUserNotExist);
				}

				DataResultRow drUser = drtUser.GetRow(0);
								
				//store the data into database
				oUserAccess.UpdateIsActive(m_iUserId, isActive);

				m_objDbProvider.CommitTransaction();


				m_isActive = isActive;
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);

			}
			catch(System.SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);

				//Rethrow
				throw aSys;
			}			
		}

		/// <summary>
		/// Update the user information
		/// </summary>
		public void SetUserInfo(string strUserName, 
			string strEmail, 
			string strAddress,
			string strTelephone,
			string strCellphone,
			string strDescription,
			bool isActive)
		{
			DataResultTable drtUser = null;
		
			try
			{		
				//@@ if Admin
				if(m_isAdmin && strUserName != "Admin")
				{
					throw new ITAException(EnumITAException.enumUserAdminUpdateNameFail);
				}


				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				//trim
				strUserName = strUserName.Trim();
				strEmail = strEmail.Trim();
								
				ValidateFields(strUserName,
					strEmail,
					strAddress,
					strTelephone,
					strCellphone,
					strDescription);

				//Check the user is exist 
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);

				drtUser = oUserAccess.SelectByIdNotDeleted(m_iUserId);

				AssertHelper.AssertNotNull(drtUser, "DataResultTable drtUser");
				AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Id should be unique!");	

				if(drtUser.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumUserNotExist);
				}

				DataResultRow drUser = drtUser.GetRow(0);

				//verify if the name is changed

				bool isUserNameChanged = strUserName != drUser.GetString(UserAccess.UserName);

				//verify if the status is changed from false to true
				bool isUserActiveChangedFromFalseToTrue = (isActive && ( isActive != drUser.GetBoolean(UserAccess.IsActive)));
				
				oUserAccess.Update(m_iUserId, strUserName, strEmail, strAddress, strTelephone, strCellphone, strDescription, isActive);

				//if the user becomes active, check if the license is enough
				if (isUserActiveChangedFromFalseToTrue)
				{
					Licenses oLicenses = new Licenses(m_objDbProvider);
					oLicenses.CheckLicenses();
				}

				//@@Change the issues who are still using the user name
				if (isUserNameChanged)
				{
					Issues oIssues = new Issues(m_objDbProvider);
					oIssues.SetUserOrGroupName(drUser.GetString(UserAccess.UserName), strUserName);
				}

				//@@Change the last checking data
				UserGroupChange oUserGroupChange = new UserGroupChange(m_objDbProvider);
				oUserGroupChange.SetUserGroupChange();
				
				m_objDbProvider.CommitTransaction();


				m_strUserName = strUserName;
				m_strEmail = strEmail;
				m_strAddress = strAddress;
				m_strTelephone = strTelephone;
				m_strCellphone = strCellphone;
				m_strDescription = strDescription;

				m_isActive = isActive;
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);

			}
			catch(System.SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);

				//Rethrow
				throw aSys;
			}
		}


		/// <summary>
		/// Sets the last tree path.
		/// </summary>
		/// <param name="strLastTreePath">The last tree path of the user.</param>
		public void SetLastTreePath(string strLastTreePath)
		{
			try
			{
				m_objDbProvider.BeginTransaction();

				UserAccess oUserAccess = new UserAccess(m_objDbProvider);

				oUserAccess.UpdateLastTreePath(m_iUserId, strLastTreePath);
				
				m_objDbProvider.CommitTransaction();

				m_strLastTreePath = strLastTreePath;
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);

			}
			catch(System.SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);

				//Rethrow
				throw aSys;
			}
		}


		public void SetPasswordLastModifiedDate(DateTime dtPasswordLastModifiedDate)
		{
			try
			{
				m_objDbProvider.BeginTransaction();

				UserAccess oUserAccess = new UserAccess(m_objDbProvider);				

				oUserAccess.UpdatePasswordLastModifiedDate(m_iUserId, dtPasswordLastModifiedDate);

				m_objDbProvider.CommitTransaction();

				m_dtPasswordLastModifiedDate = dtPasswordLastModifiedDate;
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);

			}
			catch(SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);

				//Rethrow
				throw aSys;
			}		
		}

		public void SetCurrentProjectId(int iCurrentProjectId)
		{
			try
			{
				m_objDbProvider.BeginTransaction();

				UserAccess oUserAccess = new UserAccess(m_objDbProvider);

				oUserAccess.UpdateCurrentProjectId(m_iUserId, iCurrentProjectId);

				m_objDbProvider.CommitTransaction();

				m_iCurrentProjectId = iCurrentProjectId;
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);

			}
			catch(SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), aSys.Message);

				//Rethrow
				throw aSys;
			}		
		}

		#endregion

		/// <summary>
		 /// Recovers the deleted the user.
		 /// </summary>
		 /// <exception cref= "EnumITAException.enumUserNameExist"
		 /// >If the user name is used by another user, throw ITAException</exception>
		 /// <exception cref= "EnumITAException.enumUserNameSameAsGroup"
		 /// >If the user name is used by a group, throw ITAException</exception>
		public void RecoverDeletedUser()
		{		
        

			//1. check if user name is already used by other user
			if (this.IsNameUsedByOther(m_iUserId, m_strUserName))
			{
				throw new ITAException(EnumITAException.enumUserNameExist);				
			}

			//2. check if user name is already used by groups            
			if (this.IsUserNameExistInGroups(m_strUserName))
			{
				throw new ITAException(EnumITAException.enumUserNameSameAsGroup);
			}

			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				UserAccess oUserAccess = new UserAccess(m_objDbProvider);

				//Change the IsDelete status
				oUserAccess.RecoverDeletedUser(m_iUserId);

				UserPasswordHistorys oUserPasswordHistorys = new UserPasswordHistorys(m_objDbProvider);
				oUserPasswordHistorys.AddUserPasswordHistory(m_iUserId, m_strPassword);

				DateTime dtNow = DateTimeHelper.GetSystemNow();
				this.SetPasswordLastModifiedDate(dtNow);


				//@@Change the last update time
				UserGroupChange oUserGroupChange = new UserGroupChange(m_objDbProvider);
				oUserGroupChange.SetUserGroupChange();
				
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("User \"" + m_strUserName + "\"", aITAExce);
			}
			catch(SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aSys.Message);

				//Rethrow
				throw aSys;
			}

		}


		/// <summary>
		/// Deletes this User.
		/// </summary>
		/// <exception cref= "EnumITAException.enumUserDeleteAdminFail"
		/// >If admin is deleted, throw ITAException</exception>
		public void Delete()
		{
			try
			{
				
				//delete admin fail
				if (m_isAdmin)
				{
					throw new ITAException(EnumITAException.enumUserDeleteAdminFail);
				}


				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
		
				//Remove from the ITA_GlobalPermission
				GlobalPermissions oGlobalPermissions = new GlobalPermissions(m_objDbProvider);
				oGlobalPermissions.DeleteTheUserInGlobalPermission(m_iUserId);

				//Remove the user who member of the projects
				Projects oProjects = new Projects(m_objDbProvider);
				oProjects.DeleteTheUserInProjects(m_iUserId);

				//Remove the user who member of the projecttemplate
				ProjectTemplates oProjectTemplates = new ProjectTemplates(m_objDbProvider);
				oProjectTemplates.DeleteTheUserInProjectTemplates(m_iUserId);

				
				//Remove the user in UserInGroup
				UserInGroupAccess oUserInGroupAccess = new UserInGroupAccess(m_objDbProvider);
				oUserInGroupAccess.DeleteTheUserInAllGroups(m_iUserId);


				//do finally operation
				UserPasswordHistorys oUserPasswordHistorys = new UserPasswordHistorys(m_objDbProvider);
				oUserPasswordHistorys.DeleteUserPasswordHistorys(m_iUserId);

				UserAccess oUserAccess = new UserAccess(m_objDbProvider);
				oUserAccess.Delete(m_iUserId);

				//@@Change the last checking data
				UserGroupChange oUserGroupChange = new UserGroupChange(m_objDbProvider);
				oUserGroupChange.SetUserGroupChange();

				m_objDbProvider.CommitTransaction();				
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);
			}
			catch(SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aSys.Message);

				//Rethrow
				throw aSys;
			}
		}


		/// <summary>
		/// Sets the password.
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserPasswordLengthError"
		/// >If password length error, throw ITAException</exception> 		
		public void SetPassword(string strNewPassword)
		{
			if (!Common.CheckLenIsNotLargerThan32(strNewPassword))
			{
				throw new ITAException(EnumITAException.enumUserPasswordLengthError);
			}

			try
			{
				m_objDbProvider.BeginTransaction();

				//validate password, throw exception.
				UserPasswordPolicy oUserPasswordPolicy = new UserPasswordPolicy(m_objDbProvider);

				this.ValidateUserPasswordSatisfyPolicy(strNewPassword,oUserPasswordPolicy);

				string strPassword = Cryption.MD5Encrypt(strNewPassword);

				//Update user password in ITA_User table
				UserAccess oUserAccess = new UserAccess(m_objDbProvider);
				oUserAccess.UpdateUserPassword(m_iUserId, strPassword);

				//update password history
				UserPasswordHistorys oUserPasswordHistorys = new UserPasswordHistorys(m_objDbProvider);
				oUserPasswordHistorys.AddUserPasswordHistory(m_iUserId, strPassword);

				//@@Change the last update time
				UserGroupChange oUserGroupChange = new UserGroupChange(m_objDbProvider);
				oUserGroupChange.SetUserGroupChange();
				
				m_objDbProvider.CommitTransaction();

				//set value
				m_strPassword = strPassword;
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);
			}
			catch(SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aSys.Message);

				//Rethrow
				throw aSys;
			}
		}


		/// <summary>
		/// Sets the password.
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserPasswordLengthError"
		/// >If password length error, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserPasswordWrong"
		/// >Prompts the user "Old password is wrong", throw ITAException"
		/// </exception> 	
		public void SetPassword(string strOldPassword, string strNewPassword)
		{
			try
			{
				if (!Common.CheckLenIsNotLargerThan32(strNewPassword))
				{
					throw new ITAException(EnumITAException.enumUserPasswordLengthError);
				}

				m_objDbProvider.BeginTransaction();

				//Determine old password is right.
				if (GetPassword().Trim() == Cryption.MD5Encrypt(strOldPassword))
				{
					//validate password, throw exception.
					UserPasswordPolicy oUserPasswordPolicy = new UserPasswordPolicy(m_objDbProvider);

					this.ValidateUserPasswordSatisfyPolicy(strNewPassword,oUserPasswordPolicy);

					string strPassword = Cryption.MD5Encrypt(strNewPassword);

					//Update user password in ITA_User table
					UserAccess oUserAccess = new UserAccess(m_objDbProvider);
					oUserAccess.UpdateUserPassword(m_iUserId, strPassword);
		
					//update password history
					UserPasswordHistorys oUserPasswordHistorys = new UserPasswordHistorys(m_objDbProvider);
					oUserPasswordHistorys.AddUserPasswordHistory(m_iUserId, strPassword);

					//@@Change the last update time
					UserGroupChange oUserGroupChange = new UserGroupChange(m_objDbProvider);
					oUserGroupChange.SetUserGroupChange();
					
					m_objDbProvider.CommitTransaction();

					//set value
					m_strPassword = strPassword;

				}
				else
				{
					throw new ITAException(EnumITAException.enumUserPasswordWrong);
				}
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);
			}
			catch(SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aSys.Message);

				//Rethrow
				throw aSys;
			}
		}


		/// <summary>
		/// Gets the groups the user in.
		/// </summary>
		public GroupArray GetGroupsTheUserIn()
		{
			GroupArray aGroup = new GroupArray();
			
			try
			{						
				//@@Select all of the groups the user in.
				UserInGroupAccess oUserInGroupAccess = new UserInGroupAccess(m_objDbProvider);

				DataResultTable drtUserInGroup = oUserInGroupAccess.GetAllGroupsUserIn(GetUserId());
				AssertHelper.AssertNotNull(drtUserInGroup, "drtUserInGroup");

				foreach (DataResultRow drUserInGroup in drtUserInGroup.GetRows())
				{										
					Group aGroupSigle = new Group(drUserInGroup.GetInt32(UserInGroupAccess.ParentGroupId), m_objDbProvider);
					aGroup.Add(aGroupSigle);
				}

				//@@Add the default group Everyone into the return group array 
				Group aGroupEveryOne = new Group("Everyone", m_objDbProvider);
				aGroup.Add(aGroupEveryOne);

				//sort the Group list by name
				aGroup.Sort(typeof(Group), "GetName", true);
			}
			catch(ITAException aITAExce)
			{
				aGroup = null;

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw aITAExce;
			}
			catch(SystemException aSys)
			{
				aGroup = null;

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aSys.Message);

				//Rethrow
				throw aSys;
			}

			return aGroup;
		}

		/// <summary>
		/// Gets the groups the user not in.
		/// </summary>
		public GroupArray GetGroupsTheUserNotIn()
		{
			return new Groups(m_objDbProvider).GetGroupsTheUserNotIn(m_iUserId);
		}


		/// <summary>
		/// Check the Global Permission
		/// </summary>
		public void CheckGlobalPermission(EnumGlobalPermissionType enumGlobalPermissionType)
		{
			GlobalPermissions aGlobalPermissions = new GlobalPermissions(m_objDbProvider);
			aGlobalPermissions.CheckGlobalPermission(m_iUserId, enumGlobalPermissionType);
		}


		/// <summary>
		/// Gets the global permission list.
		/// </summary>
		public EnumGlobalPermissionTypeArray GetGlobalPermissionList()
		{
			return new GlobalPermissions(m_objDbProvider).GetGlobalPermissionList(m_iUserId);			
		}


		/// <summary>
		/// Sets the last issue type used by the user before.
		/// </summary>
		public void SetLastIssueType(int iProjectId, int iIssueTypeId)
		{
			try
			{			
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);
				//@@If issue type if deleted,return
				IssueType aIssueType = null;

				try
				{
					aIssueType = new IssueType(iIssueTypeId, m_objDbProvider);
				}
				catch (ITAException oITAException)
				{
					if(EnumITAException.enumIssueTypeNotExist != oITAException.GetExceptionEnum())
					{
						throw oITAException;
					}
				}

				if (null != aIssueType)
				{
					//@@check if there is record in ITA_UserIssueType table
					UserIssueTypeAccess oUserIssueTypeAccess = new UserIssueTypeAccess(m_objDbProvider);
					DataResultTable drtIssueTypes = oUserIssueTypeAccess.SelectByUserIdAndProjectId(m_iUserId
						                                                                              ,iProjectId);
			
					if (null == drtIssueTypes || drtIssueTypes.GetRows().Count < 1)
					{
						oUserIssueTypeAccess.Insert(m_iUserId
													,iProjectId
													,iIssueTypeId
													,0
													,0);
					}
					else if (drtIssueTypes.GetRows().Count > 1)
					{
						//this should not happen
						AssertHelper.Assert(false,"the relation between user and project in the table ITA_UserIssueType should be unique.");
					}
					else
					{
						DataResultRow drIssueTypes =  drtIssueTypes.GetRow(0);
						int[] aLastIssueTypes = new int[3] {iIssueTypeId,0,0};

						int[] aIssueTypeId = new int[3] {drIssueTypes.GetInt32(UserIssueTypeAccess.IssueTypeId1)
														,drIssueTypes.GetInt32(UserIssueTypeAccess.IssueTypeId2)
														,drIssueTypes.GetInt32(UserIssueTypeAccess.IssueTypeId3)};
						int iNum = 0;
						for (int i = 0; i< 3;i ++)
						{
							IssueType oIssueType = null;
							try
							{
								oIssueType = new IssueType(aIssueTypeId[i], m_objDbProvider);
							}
							catch (ITAException oITAException)
							{
								if(EnumITAException.enumIssueTypeNotExist != oITAException.GetExceptionEnum())
								{
									throw oITAException;
								}
							}

							//@@If IssueTypeId are the same or the IssueType is deleted
							if(aIssueTypeId[i] == iIssueTypeId || null == oIssueType)
							{
								continue;
							}

							aLastIssueTypes[1] = aIssueTypeId[i];
							iNum = i;
							break;
						}

						for (int i = (iNum+1); i< 3;i ++)
						{
							IssueType oIssueType = null;
							try
							{
								oIssueType = new IssueType(aIssueTypeId[i], m_objDbProvider);
							}
							catch (ITAException oITAException)
							{
								if(EnumITAException.enumIssueTypeNotExist != oITAException.GetExceptionEnum())
								{
									throw oITAException;
								}
							}

							//@@If IssueTypeId are the same or the IssueType is deleted
							if(aIssueTypeId[i] == iIssueTypeId || null == oIssueType)
							{
								continue;
							}

							aLastIssueTypes[2] = aIssueTypeId[i];
							break;
						}             

						//Update 
						oUserIssueTypeAccess.Update(m_iUserId
													,iProjectId
													,aLastIssueTypes[0]
													,aLastIssueTypes[1]
													,aLastIssueTypes[2]);
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException aITAExce)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aITAExce.Message);

				//Rethrow
				throw new ITAException("user \"" + m_strUserName + "\"", aITAExce);
			}
			catch(SystemException aSys)
			{
				m_objDbProvider.RollbackTransaction();

				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),aSys.Message);

				//Rethrow
				throw aSys;
			}
		}


		/// <summary>
		/// Gets the issue type last used by the user.
		/// </summary>
		public IssueTypeArray GetLastIssueTypes(int iProjectId)
		{

			IssueTypeArray aIssueTypeArray = new IssueTypeArray();

			try
			{

				// @@Select the last used issue types in the table ITA_UserIssueType
				UserIssueTypeAccess oUserIssueTypeAccess = new UserIssueTypeAccess(m_objDbProvider);
				DataResultTable drtIssueTypes = oUserIssueTypeAccess.SelectByUserIdAndProjectId(m_iUserId, iProjectId);

				AssertHelper.AssertNotNull(drtIssueTypes, "drtIssueTypes");

				if (drtIssueTypes.GetRows().Count <= 0)
				{
					return null;
				}

				if (drtIssueTypes.GetRows().Count > 1)
				{
					//this should not happen
					AssertHelper.Assert(false, "the relation between user and project in the Tabel ITA_UserIssueType should be unique.");
					return null;
				}

				DataResultRow drIssueTypes = drtIssueTypes.GetRow(0);

				int[] aLastIssueTypeIds = new int[3]{drIssueTypes.GetInt32(UserIssueTypeAccess.IssueTypeId1)
													,drIssueTypes.GetInt32(UserIssueTypeAccess.IssueTypeId2)
													,drIssueTypes.GetInt32(UserIssueTypeAccess.IssueTypeId3)};

				// @@Select the last used issue types by issue type id
				// and add into issueTypeArray

				for (int i = 0; i< 3;i ++)
				{
					IssueType oIssueType = null;
					try
					{
						oIssueType = new IssueType(aLastIssueTypeIds[i], m_objDbProvider);
					}
					catch (ITAException oITAException)
					{
						if(EnumITAException.enumIssueTypeNotExist != oITAException.GetExceptionEnum())
						{
							throw oITAException;
						}
					}

					if (null != oIssueType)
					{
						aIssueTypeArray.Add(oIssueType);
					}
				}				
			}			
			catch(ITAException oITAExce)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),oITAExce.Message);
						
				//Rethrow
				throw oITAExce;
			}
			catch(SystemException oSys)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(),oSys.Message);

				//Rethrow
				throw oSys;
			}
 			return aIssueTypeArray;
		}

		/// <summary>
		/// Gets the My Projects.
		/// </summary>
		public ProjectArray GetMyProjects()
		{
			return new Projects(m_objDbProvider).GetMyAllProjects(m_iUserId);
		}

		/// <summary>
		/// Gets the My Can Edit Projects.
		/// </summary>
		public ProjectArray GetMyCanEditProjecs()
		{
			return new Projects(m_objDbProvider).GetMyAllCanEditProjects(m_iUserId);
		}

		/// <summary>
		/// Gets the My Can View Projects.
		/// </summary>
		public ProjectArray GetMyCanViewProjecs()
		{
			return new Projects(m_objDbProvider).GetMyAllCanViewProjects(m_iUserId);
		}

		/// <summary>
		/// Gets the My Favorites.
		/// </summary>
		public MyFavoritesArray GetMyFavorites()
		{
		    return new MyFavorites(m_iUserId, m_objDbProvider).GetMyFavorites();
		}
		

		/// <summary>
		/// Validate inputs
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserNameEmpty"
		/// >user name is empty, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserNameLengthError"
		/// >user name length error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserNameExist"
		/// >user name exists, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserNameSameAsGroup"
		/// >user name is same as some existing group name, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserEmailEmpty"
		/// >email is empty, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserEmailLengthError"
		/// >email length error, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserEmailFormatError"
		/// >email format error, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserEmailExist"
		/// >email exists, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserAddressLengthError"
		/// >address length error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserTelephoneLengthError"
		/// >telephone length error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserTelephoneFormatError"
		/// >telephone format error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserCellPhoneLengthError"
		/// >cell phone length error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserCellPhoneFormatError"
		/// >cell phone format error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserDescriptionLengthError"
		/// >description length error, throw ITAException</exception>	
		private void ValidateFields(string strUserName, 
			string strEmail, 
			string strAddress,
			string strTelephone,
			string strCellphone,
			string strDescription)
		{
			//check user name
			IsValidUserName(m_iUserId, strUserName);

			//check email
			IsValidEmail(m_iUserId, strEmail);

			//check address
			IsValidAddress(strAddress);

			//check telephone
			IsValidTelephone(strTelephone);

			//check cellphone			
			IsValidCellphone(strCellphone);

			//check description
			IsValidDescription(strDescription);

		}


		/// <summary>
		/// Validate the UserName inputs
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserNameEmpty"
		/// >user name is empty, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserNameLengthError"
		/// >user name length error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserNameExist"
		/// >user name exists, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserNameSameAsGroup"
		/// >user name is same as some existing group name, throw ITAException</exception> 	
		private void IsValidUserName(int iUserId, string strUserName)
		{
			//check user name
			if (strUserName == null || strUserName == "")
			{
				throw new ITAException(EnumITAException.enumUserNameEmpty);
			}

			if (!Common.CheckLenIsNotLargerThan256(strUserName))
			{
				throw new ITAException(EnumITAException.enumUserNameLengthError);				
			}

			if (this.IsNameUsedByOther(iUserId, strUserName))
			{
				throw new ITAException(EnumITAException.enumUserNameExist);				
			}

			if (this.IsUserNameExistInGroups(strUserName))
			{
				throw new ITAException(EnumITAException.enumUserNameSameAsGroup);
			}
			
		}

		/// <summary>
		/// Validate the Email inputs
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserEmailEmpty"
		/// >email is empty, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserEmailLengthError"
		/// >email length error, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserEmailFormatError"
		/// >email format error, throw ITAException</exception> 	
		/// <exception cref=  "EnumITAException.enumUserEmailExist"
		/// >email exists, throw ITAException</exception> 	
		private void IsValidEmail(int iUserId, string strEmail)
		{

			//check email
			if (strEmail == null || strEmail == "")
			{
				throw new ITAException(EnumITAException.enumUserEmailEmpty);
			}

			if (!Common.CheckLenIsNotLargerThan256(strEmail))
			{
				throw new ITAException(EnumITAException.enumUserEmailLengthError);
			}

			if (!Common.IsValidEmail(strEmail))
			{
				throw new ITAException(EnumITAException.enumUserEmailFormatError);
			}

			if (this.IsEmailUsedByOther(iUserId, strEmail))
			{
				throw new ITAException(EnumITAException.enumUserEmailExist);
			}			
		}

		/// <summary>
		/// Validate the Address inputs
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserAddressLengthError"
		/// >address length error, throw ITAException</exception> 
		private void IsValidAddress(string strAddress)
		{
			//check address
			if (!Common.CheckLenIsNotLargerThan512(strAddress))
			{
				throw new ITAException(EnumITAException.enumUserAddressLengthError);
			}

		}


		/// <summary>
		/// Validate the Telephone inputs
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserTelephoneLengthError"
		/// >telephone length error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserTelephoneFormatError"
		/// >telephone format error, throw ITAException</exception> 
		private void IsValidTelephone(string strTelephone)
		{
			//Telephone length check
			if (!Common.CheckLenIsNotLargerThan256(strTelephone))
			{
				throw new ITAException(EnumITAException.enumUserTelephoneLengthError);
			}

			//Telephone format check
			if (!Common.IsValidPhone(strTelephone))
			{
				throw new ITAException(EnumITAException.enumUserTelephoneFormatError);				
			}
		}


		/// <summary>
		/// Validate the CellPhone inputs
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserCellPhoneLengthError"
		/// >cell phone length error, throw ITAException</exception> 
		/// <exception cref=  "EnumITAException.enumUserCellPhoneFormatError"
		/// >cell phone format error, throw ITAException</exception> 
		private void IsValidCellphone(string strCellphone)
		{
			//Cellphone length check
			if (!Common.CheckLenIsNotLargerThan256(strCellphone))
			{
				throw new ITAException(EnumITAException.enumUserCellPhoneLengthError);
			}

			//Cellphone format check
			if (!Common.IsValidPhone(strCellphone))
			{
				throw new ITAException(EnumITAException.enumUserCellPhoneFormatError);
			}
		}

		/// <summary>
		/// Validate the Description inputs
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserDescriptionLengthError"
		/// >description length error, throw ITAException</exception>
		private void IsValidDescription(string strDescription)
		{
			//Description length check
			if (!Common.CheckLenIsNotLargerThan512(strDescription))
			{
				throw new ITAException(EnumITAException.enumUserDescriptionLengthError);
			}
		}


        /// <summary>
		/// Determines whether [is name used by other] [the specified i user id].
		/// </summary>
		/// <param name="iUserId">The i user id.</param>
		/// <param name="strUserName">Name of the Users.</param>
		/// <returns>
		/// 	<c>true</c> if [is name used by other] [the specified i user id]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsNameUsedByOther(int iUserId, string strUserName)
		{
			UserAccess oUserAccess = new UserAccess(m_objDbProvider);
			DataResultTable drtUsers = oUserAccess.SelectByUserName(strUserName);	
			if(drtUsers == null || drtUsers.GetRows().Count <= 0)
			{
				return false;
			}
			
			foreach(DataResultRow drUser in drtUsers.GetRows())
			{
				if(drUser.GetInt32(UserAccess.UserId) != iUserId)
				{
					return true;
				}
			}

			return false;
		}



		private bool IsUserNameExistInGroups(string strUserName)
		{
			return new Groups(m_objDbProvider).IsNameUsedByOther(strUserName);
		}



		private bool IsEmailUsedByOther(int iUserId, string strEmail)
		{
			UserAccess oUserAccess = new UserAccess(m_objDbProvider);
			DataResultTable drtUsers = oUserAccess.SelectByEmail(strEmail);
			if(drtUsers == null || drtUsers.GetRows().Count <= 0)
			{
				return false;
			}

			foreach(DataResultRow drUser in drtUsers.GetRows())
			{
				if(drUser.GetInt32(UserAccess.UserId) != iUserId)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Design and Validate Password.
		/// </summary>
		/// <exception cref=  "EnumITAException.enumUserPasswordLengthNotEnough"
		/// >Password Length Not Enough, throw ITAException</exception> 		
		/// <exception cref=  "EnumITAException.enumUserPasswordSameAsHistory"
		/// >Password Same As History</exception> 			
		/// <exception cref=  "EnumITAException.enumUserPasswordNotComplex" 
		/// >Password Not Complex</exception> 		
		private void ValidateUserPasswordSatisfyPolicy(string strPassword, UserPasswordPolicy objUserPasswordPolicy)
		{
			try
			{
				objUserPasswordPolicy.GetUserPasswordPolicyId();

				bool bIsPasswordComplexityRequired = objUserPasswordPolicy.GetIsPasswordComplexityRequired();

				int iPasswordMinLength = objUserPasswordPolicy.GetPasswordMinLength();

				int iPasswordMaxDay = objUserPasswordPolicy.GetPasswordMaxDay();

				int iPasswordHistoryCount = objUserPasswordPolicy.GetPasswordHistoryCount();

				bool bIsEnableSecurity = objUserPasswordPolicy.GetIsEnableSecurity();


				if(bIsEnableSecurity)
				{
					//Password Complexity
					if (bIsPasswordComplexityRequired)
					{
						ValidateUserPasswordComplexity(strPassword);
					}

					//Password Length
					if ((iPasswordMinLength > 0) && (strPassword.Length < iPasswordMinLength))
					{
						throw new ITAException(EnumITAException.enumUserPasswordLengthNotEnough);
					}

					//ValidateUserPasswordNotSameAsHistory
					if(iPasswordHistoryCount > 0)
					{
						ValidateUserPasswordNotSameAsHistory(strPassword, iPasswordHistoryCount);
					}
				}			

			}
			catch (ITAException oITAException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oITAException.Message);

				//Rethrow
				throw oITAException;
			}
			catch (SystemException oSystemException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oSystemException.Message);

				//Rethrow
				throw oSystemException;
			}
		}
		
		public void ValidateUserPasswordSatisfyPolicyWithoutDate(string strPassword, UserPasswordPolicy objUserPasswordPolicy)
		{
			try
			{
				objUserPasswordPolicy.GetUserPasswordPolicyId();

				bool bIsPasswordComplexityRequired = objUserPasswordPolicy.GetIsPasswordComplexityRequired();

				int iPasswordMinLength = objUserPasswordPolicy.GetPasswordMinLength();

				int iPasswordMaxDay = objUserPasswordPolicy.GetPasswordMaxDay();

				int iPasswordHistoryCount = objUserPasswordPolicy.GetPasswordHistoryCount();

				bool bIsEnableSecurity = objUserPasswordPolicy.GetIsEnableSecurity();


				if(bIsEnableSecurity)
				{
					//Password Complexity
					if (bIsPasswordComplexityRequired)
					{
						ValidateUserPasswordComplexity(strPassword);
					}

					//Password Length
					if ((iPasswordMinLength > 0) && (strPassword.Length < iPasswordMinLength))
					{
						throw new ITAException(EnumITAException.enumUserPasswordLengthNotEnough);
					}

					//ValidateUserPasswordNotSameAsHistory
					if(iPasswordHistoryCount > 0)
					{
						ValidateUserPasswordNotSameAsHistory(strPassword, iPasswordHistoryCount);
					}
				}			

			}
			catch (ITAException oITAException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oITAException.Message);

				//Rethrow
				throw oITAException;
			}
			catch (SystemException oSystemException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oSystemException.Message);

				//Rethrow
				throw oSystemException;
			}
		}
		/// <summary>
		/// Validates the user password complexity.
		/// </summary>
		/// <param name="strPassword">The STR password.</param>
		private void ValidateUserPasswordComplexity(string strPassword)
		{
			int iPasswordValidComplexity = 0;

			try
			{
				if(Common.IsContainUpperCaseCharacters(strPassword))
				{
					iPasswordValidComplexity = iPasswordValidComplexity + 1 ;
				}

				if(Common.IsContainLowercaseCharacters(strPassword))
				{
					iPasswordValidComplexity = iPasswordValidComplexity + 1 ;
				}
            
				if(Common.IsContainDigit(strPassword))
				{
					iPasswordValidComplexity = iPasswordValidComplexity + 1 ;
				}

				if(Common.IsContainNonAlphabeticOrDigit(strPassword))
				{
					iPasswordValidComplexity = iPasswordValidComplexity + 1 ;
				}
				
				if(iPasswordValidComplexity < 3)
				{
					throw new ITAException(EnumITAException.enumUserPasswordNotComplex);
				}
			}
			catch (ITAException oITAException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oITAException.Message);

				//Rethrow
				throw oITAException;
			}
			catch (SystemException oSystemException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oSystemException.Message);

				//Rethrow
				throw oSystemException;
			}	
		}

		/// <summary>
		/// Validates the user password is not expired.
		/// </summary>
		/// <param name="strPassword">The STR password.</param>
		/// <param name="iMaxDay">The maximum age of the password in days.</param>
		private void ValidateUserPasswordNotExpired(string strPassword, int iMaxDay)
		{
			try
			{
				DateTime dtLastModifiedDate = GetPasswordLastModifiedDate();
				DateTime dtNow = DateTimeHelper.GetSystemNow();
				TimeSpan tsMaxDay = new TimeSpan(0, iMaxDay*24, 0, 0, 0);

				if((dtNow.Ticks - dtLastModifiedDate.Ticks) > tsMaxDay.Ticks)
				{
					throw new ITAException(EnumITAException.enumUserPasswordIsExpired);				
				}
			}
			catch (ITAException oITAException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oITAException.Message);

				//Rethrow
				throw oITAException;
			}
			catch (SystemException oSystemException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oSystemException.Message);

				//Rethrow
				throw oSystemException;
			}
		}

		/// <summary>
		/// Validates the user password is not same as history.
		/// </summary>
		/// <param name="strPassword">The STR password.</param>
		/// <param name="iPasswordHistoryCount">iPasswordHistoryCount</param>
		private void ValidateUserPasswordNotSameAsHistory(string strPassword, int iPasswordHistoryCount)
		{
			try
			{
				UserPasswordHistorys oUserPasswordHistorys = new UserPasswordHistorys(m_objDbProvider);

				UserPasswordHistoryArray oUserPasswordHistoryArray = oUserPasswordHistorys.GetUserPasswordHistoryListByUserId(this.GetUserId(), iPasswordHistoryCount);

				foreach (UserPasswordHistory oUserPasswordHistory in oUserPasswordHistoryArray)
				{
					if(oUserPasswordHistory.GetPassword() == Cryption.MD5Encrypt(strPassword))
					{
						throw new ITAException(EnumITAException.enumUserPasswordSameAsHistory);
					}
				}
			}
			catch (ITAException oITAException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oITAException.Message);

				//Rethrow
				throw oITAException;
			}
			catch (SystemException oSystemException)
			{
				//Log
				LogHelper.Write(MethodInfo.GetCurrentMethod(), oSystemException.Message);

				//Rethrow
				throw oSystemException;
			}			
		}

	}
}
