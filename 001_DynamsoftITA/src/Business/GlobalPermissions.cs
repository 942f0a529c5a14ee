/*
 * Manages global permission assignments for users and groups, where each assignment row stores one
 * integer whose low seven bits each grant one EnumGlobalPermissionType. Reads load rows through
 * GlobalPermissionAccess, decode the integer with ChangeGlobalPermissionType(int) and return
 * assignments ordered by user or group name. Writes run inside a serializable transaction on the
 * shared DbProvider and roll back, log and rethrow on any ITAException or SystemException.
 * AddGlobalPermission encodes an enum list back into the integer and validates it through
 * IsValidateField before inserting. GetGlobalPermissionList merges the bits of a user's rows
 * without duplicates, and CheckGlobalPermission throws a type-specific ITAException when no row
 * grants the requested type.
 */
using System;
using System.Data;
using System.Reflection;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// GlobalPermission declaration class 
	/// </summary>
	public class GlobalPermissions : System.Collections.ArrayList // GlobalPermission List
	{

		/// <summary>
		/// DbProvider created by PopulatePublic.EstablishConnection().
		/// </summary>
		private DbProvider m_objDbProvider;


		/// <summary>
		/// Get DbProvider
		/// </summary>
		/// <returns>DbProvider: the value of m_objDbProvider</returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Constructor method to create instance of the class with the given db provider.
		/// </summary>
		/// <param name="objDbProvider">db provider</param>
		public GlobalPermissions(DbProvider objDbProvider)
		{
			// The provider is stored as given, with no null check here; every later method hands
			// it to the data-access and entity classes it creates.
			m_objDbProvider = objDbProvider;
		}


		/// <summary>
		/// Get all user global permissions.
		/// </summary>
		/// <returns>global permission</returns>
		public GlobalPermissionArray GetUserGlobalPermissions()
		{
			GlobalPermissionArray aryGlobalPermission = null;
			try
			{
				aryGlobalPermission = new GlobalPermissionArray();
				GlobalPermissionAccess objGlobalPermission = new GlobalPermissionAccess(m_objDbProvider);
				// Each row of this table is one user assignment, carrying the assignment id, the
				// IsUser flag, the user or group id and the encoded permission integer.
				DataResultTable drtUserGlobalPermissions = objGlobalPermission.GetUserList();
				AssertHelper.AssertNotNull(drtUserGlobalPermissions, "DataResultTable drtUserGlobalPermissions");

				// Two structures are built from the same rows: this list holds [user name,
				// assignment id as string] pairs so they can be sorted by name, and the hashtable
				// maps that id string to the built GlobalPermission so the sorted order can be
				// turned back into objects.
				System.Collections.ArrayList aryUserGlobalPermissionList = new System.Collections.ArrayList();
				System.Collections.Hashtable aryGlobalPermissionTemp = new System.Collections.Hashtable();

				foreach (DataResultRow drr in drtUserGlobalPermissions.GetRows())
				{
					// ChangeGlobalPermissionType throws an ITAException when the stored value is
					// 0, so a single zero row aborts the whole listing and reaches the first catch
					// below.
					EnumGlobalPermissionTypeArray aryGlobalPermissionType = ChangeGlobalPermissionType(drr.GetInt32(GlobalPermissionAccess.GlobalPermission));
					GlobalPermission objGlobalPermissionTemp = new GlobalPermission(drr.GetInt32(GlobalPermissionAccess.GlobalPermissionAssignmentId), drr.GetBoolean(GlobalPermissionAccess.IsUser), drr.GetInt32(GlobalPermissionAccess.UserOrGroupId), aryGlobalPermissionType, m_objDbProvider);
					// Hashtable.Add throws ArgumentException if two rows share an assignment id;
					// that SystemException is logged and rethrown by the second catch.
					aryGlobalPermissionTemp.Add(drr.GetInt32(GlobalPermissionAccess.GlobalPermissionAssignmentId).ToString(), objGlobalPermissionTemp);
					// The User is built only to read its name for the sort key; the
					// GlobalPermission itself was already created above.
					User temp = new User(drr.GetInt32(GlobalPermissionAccess.UserOrGroupId), m_objDbProvider);
					aryUserGlobalPermissionList.Add(new string[] { temp.GetUserName(), drr.GetInt32(GlobalPermissionAccess.GlobalPermissionAssignmentId).ToString() });
				}
				// Column 0 of each pair is the user name, so the result follows ascending user
				// name rather than database row order.
				aryUserGlobalPermissionList = PopulatePublic.SortData(aryUserGlobalPermissionList, 0, EnumSortType.enumAsc); // User name sort asc
				for (int i = 0; i < aryUserGlobalPermissionList.Count; i++)
				{
					string[] aryRow = (string[])aryUserGlobalPermissionList[i];
					string iGlobalPermissionAssignmentId = aryRow[1];
					// Every id in the sorted list was keyed into the hashtable in the loop above,
					// so each pair resolves to its GlobalPermission.
					if (aryGlobalPermissionTemp[iGlobalPermissionAssignmentId] != null)
					{
						GlobalPermission objGlobalPermission_temp = (GlobalPermission)aryGlobalPermissionTemp[iGlobalPermissionAssignmentId];
						aryGlobalPermission.Add(objGlobalPermission_temp);
					}

				}
				return aryGlobalPermission;
			}
			catch (ITAException objITAException)
			{
				aryGlobalPermission = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch (SystemException objSystemException)
			{
				aryGlobalPermission = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}

		/// <summary>
		/// Get all group global permissions.
		/// </summary>
		/// <returns>global permission array</returns>
		public GlobalPermissionArray GetGroupGlobalPermissions()
		{
			GlobalPermissionArray aryGlobalPermission=null;  
			try
			{
				aryGlobalPermission = new GlobalPermissionArray();
				GlobalPermissionAccess objGlobalPermission = new GlobalPermissionAccess(m_objDbProvider);
				// Same flow as GetUserGlobalPermissions, but rows come from the group list and the
				// sort key is the group name from Group.GetName.
				DataResultTable drtGroupGlobalPermissions = objGlobalPermission.GetGroupList();

				System.Collections.ArrayList aryGroupGlobalPermissionList = new System.Collections.ArrayList();
				System.Collections.Hashtable aryGlobalPermissionTemp = new System.Collections.Hashtable();

				foreach (DataResultRow drr in drtGroupGlobalPermissions.GetRows())
				{
					EnumGlobalPermissionTypeArray aryGlobalPermissionType = ChangeGlobalPermissionType(drr.GetInt32(GlobalPermissionAccess.GlobalPermission));
					GlobalPermission objGlobalPermissionTemp = new GlobalPermission(drr.GetInt32(GlobalPermissionAccess.GlobalPermissionAssignmentId), drr.GetBoolean(GlobalPermissionAccess.IsUser), drr.GetInt32(GlobalPermissionAccess.UserOrGroupId), aryGlobalPermissionType, m_objDbProvider);
					aryGlobalPermissionTemp.Add(drr.GetInt32(GlobalPermissionAccess.GlobalPermissionAssignmentId).ToString(), objGlobalPermissionTemp);
					Group objGroup_temp = new Group(drr.GetInt32(GlobalPermissionAccess.UserOrGroupId), m_objDbProvider);
					aryGroupGlobalPermissionList.Add(new string[] { objGroup_temp.GetName(), drr.GetInt32(GlobalPermissionAccess.GlobalPermissionAssignmentId).ToString() });
				}
				aryGroupGlobalPermissionList = PopulatePublic.SortData(aryGroupGlobalPermissionList, 0, EnumSortType.enumAsc); // Group name sort asc  

				for (int i = 0; i < aryGroupGlobalPermissionList.Count; i++)
				{
					string[] aryRow = (string[])aryGroupGlobalPermissionList[i];
					string iGlobalPermissionAssignmentId = aryRow[1];
					if (aryGlobalPermissionTemp[iGlobalPermissionAssignmentId] != null)
					{
						GlobalPermission objGlobalPermission_temp = (GlobalPermission)aryGlobalPermissionTemp[iGlobalPermissionAssignmentId];
						aryGlobalPermission.Add(objGlobalPermission_temp);
					}

				}
				return aryGlobalPermission;
			}
			catch (ITAException objITAException)
			{
				aryGlobalPermission = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch (SystemException objSystemException)
			{
				aryGlobalPermission = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}

		/// <summary>
		/// Add a global permission. Validate fields.
		/// </summary>
		/// <param name="isUser">user flag</param>
		/// <param name="iUserOrGroupId">user or group id</param>
		/// <param name="aryGlobalPermissionTypeList">global permission type enums</param>
		/// <returns>generated global permission id</returns>
		public int AddGlobalPermission(bool isUser, int iUserOrGroupId, EnumGlobalPermissionTypeArray aryGlobalPermissionTypeList)
		{
			int iGlobalPermissionId;
			try
			{
				// The transaction is opened before validation, so the existence and duplicate
				// checks in IsValidateField read inside the same serializable transaction as the
				// Insert that follows.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// The enum values are summed, so the listed types must be distinct to form a
				// proper bitmask; a type listed twice adds its value twice, for example a value of
				// 1 listed twice gives 2, which decodes as the Users and Groups bit.
				int iGlobalPermission = ChangeGlobalPermissionType(aryGlobalPermissionTypeList); // Enum value to the value of power
				IsValidateField(isUser, iUserOrGroupId, iGlobalPermission);
				GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);
				// Insert returns the generated assignment id, which the method hands back only
				// after the commit succeeds.
				iGlobalPermissionId =  objGlobalPermissionAccess.Insert(isUser, iUserOrGroupId, iGlobalPermission);
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch (SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
			return iGlobalPermissionId;
		}

		/// <summary>
		/// delete the user in global permission by the id of user.Check if user is valid.
		/// </summary>
		/// <param name="iUserId">user id</param>
		public void DeleteTheUserInGlobalPermission(int iUserId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);
				// The lookup runs first so that a user without any assignment leads to no delete
				// call; the transaction is still committed in that case.
				DataResultTable drtGlobalPermission = objGlobalPermissionAccess.SelectByUserId(iUserId);
				AssertHelper.AssertNotNull(drtGlobalPermission, "DataResultTable drtGlobalPermission");
				// At most one assignment per user is expected, matching the duplicate rule
				// IsValidUser enforces on add.
				AssertHelper.Assert(drtGlobalPermission.GetRows().Count < 2, "GlobalPermission Id should be unique.");
				if (drtGlobalPermission.GetRows().Count != 0)
				{
					objGlobalPermissionAccess.DeleteUserInGlobalPermission(iUserId);
				}
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch (SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}

		/// <summary>
		/// delete the group in global permission by the id of group.Check if group is valid.
		/// </summary>
		/// <param name="iGroupId">group id</param>
		public void DeleteTheGroupInGlobalPermission(int iGroupId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// The Group is loaded only to read its name; the comparison is an exact,
				// case-sensitive string match, so a group named differently in case is not
				// protected.
				Group objGroup = new Group(iGroupId, m_objDbProvider);   // group administrator of global permissions can not be deleted
				if (objGroup.GetName() == "Administrators") // key word 
				{
					// Throwing inside the try sends control to the ITAException catch, which rolls
					// back the transaction opened above before logging and rethrowing.
					throw new ITAException(EnumITAException.enumGlobalPermissionDeleteAdministrators);
				}
				else
				{
					GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);
					DataResultTable drtGlobalPermission = objGlobalPermissionAccess.SelectByGroupId(iGroupId);
					AssertHelper.AssertNotNull(drtGlobalPermission, "DataResultTable drtGlobalPermission");
					AssertHelper.Assert(drtGlobalPermission.GetRows().Count < 2, "GlobalPermission Id should be unique.");
					// As in DeleteTheUserInGlobalPermission, a group with no assignment is not an
					// error; nothing is deleted and the empty transaction commits.
					if (drtGlobalPermission.GetRows().Count != 0)
					{
						objGlobalPermissionAccess.DeleteGroupInGlobalPermission(iGroupId);
					}
				}
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch (SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}

		/// <summary>
		/// Changes the given value to a value of power power.
		/// </summary>
		/// <param name="iGlobalPermission"></param>
		/// <returns></returns>
		private EnumGlobalPermissionTypeArray ChangeGlobalPermissionType(int iGlobalPermission)
		{
			EnumGlobalPermissionTypeArray aryGlobalPermissionList = new EnumGlobalPermissionTypeArray();
			// Zero is refused because it would decode to an empty list, which callers treat as a
			// missing assignment.
			if (iGlobalPermission == 0)
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionAssignmentNotExist);
			}
			// values of power :Project Management "1" 
			if (iGlobalPermission % 2 == 1)
			{
				aryGlobalPermissionList.Add(EnumGlobalPermissionType.enumProjectsManagement);
			}

			// values of power :Users and Groups Management " 2"
			iGlobalPermission = iGlobalPermission / 2;
			if (iGlobalPermission % 2 == 1)
			{
				aryGlobalPermissionList.Add(EnumGlobalPermissionType.enumUsersGroupsManagement);
			}

			// values of power :Fields Management " 4"
			iGlobalPermission = iGlobalPermission / 2;
			if (iGlobalPermission % 2 == 1)
			{
				aryGlobalPermissionList.Add(EnumGlobalPermissionType.enumFieldsManagement);
			}

			// values of power :Templates Management " 8"
			iGlobalPermission = iGlobalPermission / 2;
			if (iGlobalPermission % 2 == 1)
			{
				aryGlobalPermissionList.Add(EnumGlobalPermissionType.enumProjectTemplatesManagement);
			}

			// values of power :Global Permissions Management " 16"
			iGlobalPermission = iGlobalPermission / 2;
			if (iGlobalPermission % 2 == 1)
			{
				aryGlobalPermissionList.Add(EnumGlobalPermissionType.enumGlobalPermissionManagement);
			}

			// values of power :Setting: System Setting  "32"
			iGlobalPermission = iGlobalPermission / 2;
			if (iGlobalPermission % 2 == 1)
			{
				aryGlobalPermissionList.Add(EnumGlobalPermissionType.enumSystemSettingManagement);
			}

			// values of power :Setting: Team Queries "64"
			iGlobalPermission = iGlobalPermission / 2;
			if (iGlobalPermission % 2 == 1)
			{
				aryGlobalPermissionList.Add(EnumGlobalPermissionType.enumTeamQueriesManagement);
			}
			// Bits above 64 are never tested, so 128 yields an empty list; a negative value also
			// yields an empty list, because in C# a negative odd number modulo 2 is -1, not 1.
			return aryGlobalPermissionList;
		}

		/// <summary>
		/// Changes the value of power  to the given value.
		/// </summary>
		/// <param name="aryGlobalPermissionTypeList"></param>
		/// <returns></returns>
		private int ChangeGlobalPermissionType(EnumGlobalPermissionTypeArray aryGlobalPermissionTypeList)
		{
			// Inverse of the method above only when each listed type appears once and its integer
			// value is one of the seven bits; an empty list gives 0, which IsValidGlobalPermission
			// rejects.
			int iGlobalPermission = 0;
			for (int i = 0; i < aryGlobalPermissionTypeList.Count; i++)
			{
				EnumGlobalPermissionType enumGlobalPermissionType = aryGlobalPermissionTypeList.Get(i);
				iGlobalPermission = iGlobalPermission + (int)enumGlobalPermissionType;
			}
			return iGlobalPermission;
		}

		/// <summary>
		/// Check Has Assigned Global Permission (Group or User)
		/// </summary>
		/// <param name="iUserOrGroupId">user or group id</param>
		/// <param name="isUser">user or group flag</param>
		/// <returns>t or F</returns>
		public bool CheckHasAssignGlobalPermission(int iUserOrGroupId, bool isUser)
		{
			// Unlike the other public methods this one has no try/catch, so data-access exceptions
			// reach the caller unlogged.
			GlobalPermissionAccess objGlobalPermission = new GlobalPermissionAccess(m_objDbProvider);
			DataResultTable drt;
			if (isUser)
			{
			 drt = objGlobalPermission.SelectByUserId(iUserOrGroupId);
			}
			else
			{
				drt = objGlobalPermission.SelectByGroupId(iUserOrGroupId);
			}
			// A null table and an empty table are both treated as having no assignment.
			if (drt == null || drt.GetRows().Count == 0)
			{
				return false;
			}
			else
			{
				return true;
			}

		}

		/// <summary>
		/// get the user global permission list
		/// </summary>
		/// <param name="iUserId">user id</param>
		/// <returns>global permission</returns>
		public EnumGlobalPermissionTypeArray GetGlobalPermissionList(int iUserId)
		{
			EnumGlobalPermissionTypeArray aryGlobalPermissionList = new EnumGlobalPermissionTypeArray();
			int iTempGlobalPermission = 0;
			DataResultTable drtGlobalPermission = null;
			try
			{
				GlobalPermissionAccess objGlobalPermission = new GlobalPermissionAccess(m_objDbProvider);
				// Rows with no assignment produce no iterations, so the method then returns an
				// empty list rather than throwing.
				drtGlobalPermission = objGlobalPermission.GetUserGlobalPermission(iUserId);	// get user and group global permissions

				if (drtGlobalPermission.GetRows().Count != 0)
				{
					// add more global permissions
					foreach (DataResultRow rows in drtGlobalPermission.GetRows())
					{
						// Rows whose value is 0 or negative are skipped, so the zero check inside
						// ChangeGlobalPermissionType never fires from here.
						if (rows.GetInt32(GlobalPermissionAccess.GlobalPermission) > 0)
						{
							iTempGlobalPermission = rows.GetInt32(GlobalPermissionAccess.GlobalPermission);
							// Bits from several rows are merged into one list without duplicates;
							// for example, rows 5 and 6 give [Projects, Fields] and then add only
							// Users and Groups, since Fields is already present.
							aryGlobalPermissionList = AddMoreGlobalPermission(aryGlobalPermissionList, iTempGlobalPermission);
						}																								
					}
				}
			}
			catch (ITAException objITAException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch (SystemException objSystemException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
			return aryGlobalPermissionList;
		}

		/// <summary>
		/// Check if the current user has mustbe global permission; throws if not.
		/// </summary>
		/// <param name="iUserId">user id</param>
		/// <param name="enumGlobalPermissionType">global permission enum for check</param>
		public void CheckGlobalPermission(int iUserId, EnumGlobalPermissionType enumGlobalPermissionType)
		{
			try
			{
				int iGlobalPermission;
				GlobalPermissionAccess objGlobalPermission = new GlobalPermissionAccess(m_objDbProvider);
				iGlobalPermission = (int)enumGlobalPermissionType;
				// The enum's integer value is passed as the bit to look for; which rows come back
				// is decided by the query inside CheckUserGlobalPermission.
				DataResultTable drtGlobalPermission = objGlobalPermission.CheckUserGlobalPermission(iUserId, iGlobalPermission);  // SQL 
				if (drtGlobalPermission.GetRows().Count != 0)
				{
					foreach (DataResultRow rows in drtGlobalPermission.GetRows())
					{
						// Returning on the first row with a positive value means the check passes;
						// any other outcome falls through to the switch that throws.
						if (rows.GetInt32(GlobalPermissionAccess.GlobalPermission) > 0)
							return;
					}
				}
				// Each of the seven types maps to its own ITAException code; a value outside these
				// seven cases reaches the end of the switch and the method returns without
				// throwing.
				switch (enumGlobalPermissionType)
				{
					case EnumGlobalPermissionType.enumFieldsManagement:
						throw new ITAException(EnumITAException.enumGlobalPermissionFieldsManagementNotExist);

					case EnumGlobalPermissionType.enumGlobalPermissionManagement:
						throw new ITAException(EnumITAException.enumGlobalPermissionGlobalPermissionManagementNotExist);

					case EnumGlobalPermissionType.enumProjectsManagement:
						throw new ITAException(EnumITAException.enumGlobalPermissionProjectsManagementNotExist);

					case EnumGlobalPermissionType.enumProjectTemplatesManagement:
						throw new ITAException(EnumITAException.enumGlobalPermissionProjectTemplatesManagementNotExist);

					case EnumGlobalPermissionType.enumSystemSettingManagement:
						throw new ITAException(EnumITAException.enumGlobalPermissionSystemSettingManagementNotExist);

					case EnumGlobalPermissionType.enumTeamQueriesManagement:
						throw new ITAException(EnumITAException.enumGlobalPermissionTeamQueriesManagementNotExist);

					case EnumGlobalPermissionType.enumUsersGroupsManagement:
						throw new ITAException(EnumITAException.enumGlobalPermissionUsersAndGroupsManagementNotExist);

				}

			}
			catch (ITAException objITAException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch (SystemException objSystemException)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}

		/// <summary>
		/// Add the retrieved user global permission into the given array.
		/// </summary>
		/// <param name="aryGlobalPermissionList"></param>
		/// <param name="iGlobalPermission"></param>
		/// <returns></returns>
		private EnumGlobalPermissionTypeArray AddMoreGlobalPermission(EnumGlobalPermissionTypeArray aryGlobalPermissionList, int iGlobalPermission)
		{
			// The given list is changed in place and also returned, so the caller's reference and
			// the result are the same object.
			EnumGlobalPermissionTypeArray temp = ChangeGlobalPermissionType(iGlobalPermission);
			bool isContaine = false;
			// For each decoded type the inner loop scans the current list; isContaine is reset on
			// every non-matching entry and only stays true after a match breaks the loop. When the
			// list is empty the inner loop does not run and isContaine keeps false, so the first
			// type is always added.
			for (int i = 0; i < temp.Count; i++)
			{
				for (int j = 0; j < aryGlobalPermissionList.Count; j++)
				{
					if (temp.Get(i) == aryGlobalPermissionList.Get(j))
					{
						isContaine = true;
						break;
					}
					isContaine = false;
				}
				if (isContaine == false)
				{
					aryGlobalPermissionList.Add(temp.Get(i));
				}
			}
			return aryGlobalPermissionList;

		}

		#region IsValidateFieldAdd() -- Check valid input parameters
		/// <summary>
		/// Check field value before adding or updating global permission.
		/// </summary>
		/// <param name="isUser">user or group flag</param>
		/// <param name="iUserOrGroupId">user or group id number</param>
		/// <param name="iGlobalPermission">combined value of the global permission types</param>
		private void IsValidateField(bool isUser, int iUserOrGroupId, int iGlobalPermission)
		{
			// The permission value is checked before any database lookup, so an out-of-range value
			// fails without querying users or groups.
			IsValidGlobalPermission(iGlobalPermission);
			if (isUser)
			{
				IsValidUser(iUserOrGroupId);
			}
			else
			{
				IsValidGroup(iUserOrGroupId);
			}
		}

		/// <summary>
		/// Requires exactly one matching user from SelectByIdNotDeleted and no existing assignment
		/// for that user, so each user can hold at most one assignment row.
		/// </summary>
		private void IsValidUser(int iUserId)
		{
			DataResultTable drtUser = null;
			UserAccess objUserAccess = new UserAccess(m_objDbProvider);
			drtUser = objUserAccess.SelectByIdNotDeleted(iUserId);
			AssertHelper.AssertNotNull(drtUser, "DataResultTable drtUser");
			AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Id should be unique.");
			if (drtUser.GetRows().Count == 0)
			{
				throw new ITAException(EnumITAException.enumUserNotExist);
			}
			DataResultTable drtGlobalPermssion = null;
			GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);
			drtGlobalPermssion=objGlobalPermissionAccess.SelectByUserId(iUserId);
			// An existing assignment is rejected here rather than merged; changing a user's
			// permissions therefore needs a path other than AddGlobalPermission.
			if (drtGlobalPermssion.GetRows().Count>=1)
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionUserExist);
			}
		}

		/// <summary>
		/// Same two checks as IsValidUser, applied to the group table and the group's existing
		/// assignments.
		/// </summary>
		private void IsValidGroup(int iGroupId)
		{
			DataResultTable drtGroup = null;
			GroupAccess objGroupAccess = new GroupAccess(m_objDbProvider);
			drtGroup = objGroupAccess.SelectByGroupId(iGroupId);
			AssertHelper.AssertNotNull(drtGroup, "DataResultTable drtGroup");
			AssertHelper.Assert(drtGroup.GetRows().Count < 2, "Group Id should be unique!");
			if (drtGroup.GetRows().Count == 0)
			{
				throw new ITAException(EnumITAException.enumGroupNotExist);
			}
			DataResultTable drtGlobalPermssion = null;
			GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);
			drtGlobalPermssion = objGlobalPermissionAccess.SelectByGroupId(iGroupId);
			if (drtGlobalPermssion.GetRows().Count >= 1)
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionGroupExist);
			}
		}

		private void IsValidGlobalPermission(int iGlobalPermission)
		{
			if (iGlobalPermission == 0)
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionEmpty);
			}
			// Math.Pow(2, 7) is 128, so the accepted range is 1 to 127, exactly the seven bits
			// that ChangeGlobalPermissionType(int) decodes.
			if (iGlobalPermission < 0 || iGlobalPermission >= System.Math.Pow(2, 7)) 
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionNotExist);
			}
		}
		#endregion
	}

}
