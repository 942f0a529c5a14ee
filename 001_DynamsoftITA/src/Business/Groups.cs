using System;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Operations across all groups: create, list and validate names and descriptions.
	/// </summary>
	public class Groups
	{
		// data to store
		private DbProvider m_objDbProvider;

		#region properties
		public DbProvider GetDbProvider() 
		{
			return this.m_objDbProvider;
		}
		#endregion
		#region constructor

		public Groups(DbProvider m_objDbProvider)
		{
			this.m_objDbProvider = m_objDbProvider;
		}

		#endregion //constructor

		#region data access
		/// <summary>
		/// add a group to db
		/// </summary>
		/// <param name="strGroupName">group name</param>
		/// <param name="strDescription">description</param>
		/// <returns>a new group id</returns>
		public int AddGroup (String strGroupName, String strDescription)
		{
			int iGroupId = 0;
			try
			{
				this.m_objDbProvider.BeginTransaction (IsolationLevel.Serializable);

				Dynamsoft.ITA.DataAccess.GroupAccess objGroupAccess = new Dynamsoft.ITA.DataAccess.GroupAccess (m_objDbProvider);

				// 去除组名的前后空格
				strGroupName = strGroupName.Trim();

				ValidateFields (strGroupName, strDescription);

				iGroupId = objGroupAccess.Insert (strGroupName, strDescription);

				// 触发PagedDataBind.aspx使缓存失效
				UserGroupChange objUserGroupChange = new UserGroupChange(this.m_objDbProvider);
				objUserGroupChange.SetUserGroupChange();

				this.m_objDbProvider.CommitTransaction ();
			}
			catch (ITAException objITAException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				// The error is wrapped with the group name in quotes to give the message context.
				throw new ITAException ("group \"" + strGroupName + "\"", objITAException);
			}
			catch (SystemException objSystemException)
			{
				this.m_objDbProvider.RollbackTransaction ();
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}

			return iGroupId;
		}

		/// <summary>
		/// get all groups in db
		/// </summary>
		/// <returns>an array of groups</returns>
		public GroupArray GetAllGroups ()
		{
			GroupArray arrGroupArray = new GroupArray ();
			try
			{
				Dynamsoft.ITA.DataAccess.GroupAccess objGroupAccess = new Dynamsoft.ITA.DataAccess.GroupAccess (m_objDbProvider);
                DataResultTable drtGroupAccess = objGroupAccess.GetList();

				Group objGroup;
				foreach (DataResultRow drrGroup in drtGroupAccess.GetRows ())
				{
					objGroup = new Group (drrGroup.GetInt32(Dynamsoft.ITA.DataAccess.GroupAccess.GroupId),
						drrGroup.GetString(Dynamsoft.ITA.DataAccess.GroupAccess.Name),
						drrGroup.GetString(Dynamsoft.ITA.DataAccess.GroupAccess.Description),
						m_objDbProvider);
					arrGroupArray.Add (objGroup);
				}
			}
			catch (ITAException objITAException)
			{
				arrGroupArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				arrGroupArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}

			return arrGroupArray;
		}

		/// <summary>
		/// get groups that a user is not in
		/// </summary>
		/// <param name="iUserId">user id, usually gotten from session state</param>
		/// <returns>an array of groups</returns>
		public GroupArray GetGroupsTheUserNotIn (int iUserId)
		{
			GroupArray arrGroupArray = new GroupArray ();
			try
			{
				Dynamsoft.ITA.DataAccess.GroupAccess objGroupAccess = new Dynamsoft.ITA.DataAccess.GroupAccess (m_objDbProvider);
                DataResultTable drtGroupAccess = objGroupAccess.GetGroupListUserNotIn(iUserId);

				Group objGroup;
				foreach (DataResultRow drrGroup in drtGroupAccess.GetRows ())
				{
                    //Everyone 组不允许被添加到用户中去。
                    if (drrGroup.GetString(Dynamsoft.ITA.DataAccess.GroupAccess.Name) != "Everyone")
                    {
					    objGroup = new Group (drrGroup.GetInt32(Dynamsoft.ITA.DataAccess.GroupAccess.GroupId),
						    drrGroup.GetString(Dynamsoft.ITA.DataAccess.GroupAccess.Name),
						    drrGroup.GetString(Dynamsoft.ITA.DataAccess.GroupAccess.Description),
						    m_objDbProvider);
					    arrGroupArray.Add (objGroup);
                    }
				}
				// Sorted by group name ascending for display.
				arrGroupArray.Sort (typeof (Group), "GetName", true);
			}
			catch (ITAException objITAException)
			{
				arrGroupArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objITAException.Message);
				throw (objITAException);
			}
			catch (SystemException objSystemException)
			{
				arrGroupArray = null;
				LogHelper.Write (MethodBase.GetCurrentMethod (), objSystemException.Message);
				throw (objSystemException);
			}

			return arrGroupArray;
		}

		#endregion //data access

		#region common methods
/// <summary>
/// check if group name or description is valid
/// </summary>
/// <param name="strName">group name</param>
/// <param name="strDescription">group description</param>
		private void ValidateFields (String strName, String strDescription)
		{
			IsValidName (strName);
			IsValidDescription (strDescription);
		}
/// <summary>
/// check if group name is valid, throws if not
/// </summary>
/// <param name="strGroupName">group name</param>
		private void IsValidName (String strGroupName)
		{
			// no null or empty
			if (strGroupName==null || strGroupName=="")
			{
				throw new ITAException (EnumITAException.enumGroupNameEmpty);
			}
			// only support chars less or equal to 256
			if (!Common.CheckLenIsNotLargerThan256(strGroupName))
			{
				throw new ITAException(EnumITAException.enumGroupNameLengthError);
			}
			// group name should not same as other group name
			if (IsNameUsedByOther(strGroupName))
			{
				throw new ITAException (EnumITAException.enumGroupNameExist);
			}
			// group name should not same as other user name
			if (IsGroupNameExistInUsers(strGroupName))
			{
				throw new ITAException (EnumITAException.enumGroupNameSameAsUser);
			}
		}

/// <summary>
/// check if name is used by other group
/// </summary>
/// <param name="strGroupName">group name</param>
/// <returns>true if used, false otherwise</returns>
		public Boolean IsNameUsedByOther (String strGroupName)
		{
			Dynamsoft.ITA.DataAccess.GroupAccess objGroupAccess = new Dynamsoft.ITA.DataAccess.GroupAccess (m_objDbProvider);
			DataResultTable drtGroupAccess = objGroupAccess.SelectByName (strGroupName);

			// A null table and an empty table both count as "not used".
			if (drtGroupAccess==null || drtGroupAccess.GetRows().Count <= 0)
			{// not exist
				return false;
			}
			else
			{// exist
				return true;
			}
		}
/// <summary>
/// check if group name is used by user
/// </summary>
/// <param name="strGroupName">group name</param>
/// <returns>true if used, false otherwise</returns>
		private Boolean IsGroupNameExistInUsers (String strGroupName)
		{
			Users objUsers = new Users (this.m_objDbProvider);
			return objUsers.IsNameUsedByOther (strGroupName);
		}

/// <summary>
/// check group description, input must not be longer than 512 characters
/// </summary>
/// <param name="strDescription">group description</param>
		private void IsValidDescription (String strDescription)
		{
			// A null description is passed as it is; whether that passes depends on
			// Common.CheckLenIsNotLargerThan512.
			if (!Common.CheckLenIsNotLargerThan512(strDescription))
			{
				throw new ITAException(EnumITAException.enumGroupDescriptionLengthError);
			}
		}
		#endregion
	}
}
