/*
 * Wraps one global permission assignment for a user or group: it loads the row, decodes the stored
 * integer into a list of permission types, and writes changes or deletes back through
 * GlobalPermissionAccess. The stored value is a bit set of seven flags. One method turns the
 * integer into the list and another turns the list back into the integer before saving. Edits and
 * deletes first block the group named "Administrators", then run inside a transaction on the
 * shared DbProvider. They re-read the row to confirm it still exists before changing it.
 */
using System;
using System.Reflection;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for GlobalPermission.
	/// </summary>
	public class GlobalPermission
	{	
		#region members

		/// <summary>
		/// Primary key of the assignment row. It is used to re-select, update and delete that row.
		/// </summary>
		private int m_iGlobalPermissionId;
		/// <summary>
		/// Decoded form of the stored bit value. It is replaced only after a successful commit in
		/// SetGlobalPermissionInfo.
		/// </summary>
		private EnumGlobalPermissionTypeArray m_aryGlobalPermissionTypeList;
		private bool m_isUser;
		private int m_iUserOrGroupId;

		/// <summary>
		/// Provider used for every read and transaction of this object, and also by the Group
		/// lookups in the Administrators checks.
		/// </summary>
		private DbProvider m_objDbProvider;

		#endregion

		#region interface

		public int GetGlobalPermissionAssignmentId()
		{
			return m_iGlobalPermissionId;
		}

		public EnumGlobalPermissionTypeArray GetGlobalPermissionTypeList()
		{
			return m_aryGlobalPermissionTypeList;
		}

		public bool GetIsUser()
		{
			return m_isUser;
		}

		public int GetUserOrGroupId()
		{
			return m_iUserOrGroupId;
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Loads the assignment from the database. The query may return at most one row; an empty
		/// result throws enumGlobalPermissionAssignmentNotExist. Any ITAException or
		/// SystemException is logged and rethrown.
		/// </summary>
		public GlobalPermission(int iGlobalPermissionId, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider != null ,"DbProvider cannot be null.");
				m_objDbProvider = objDbProvider;

				int iGlobalPermission;

				DataResultTable drtGlobalPermission = null;
				GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);
				drtGlobalPermission = objGlobalPermissionAccess.SelectByGlobalPermissionAssignmentId(iGlobalPermissionId);
				AssertHelper.AssertNotNull(drtGlobalPermission, "DataResultTable drtGlobalPermission");
				AssertHelper.Assert(drtGlobalPermission.GetRows().Count < 2, "GlobalPermission Id should be unique.");
				if(drtGlobalPermission.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumGlobalPermissionAssignmentNotExist);
				}
				
				DataResultRow objRow = drtGlobalPermission.GetRow(0);

				m_iGlobalPermissionId = objRow.GetInt32(GlobalPermissionAccess.GlobalPermissionAssignmentId);
				m_isUser = objRow.GetBoolean(GlobalPermissionAccess.IsUser);
				m_iUserOrGroupId = objRow.GetInt32(GlobalPermissionAccess.UserOrGroupId);
				iGlobalPermission = objRow.GetInt32(GlobalPermissionAccess.GlobalPermission);
				
				// A stored value of 0 throws here as well, so an object built by this constructor
				// always has at least one decoded permission type.
				m_aryGlobalPermissionTypeList = ChangeGlobalPermissionType(iGlobalPermission);
			}
			catch (ITAException e)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (System.SystemException e)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Builds the object from values already in hand. It does not read the database and does
		/// not check that the list matches an existing row.
		/// </summary>
		public GlobalPermission(int iGlobalPermissionId, bool isUser, int iUserOrGroupId,
								EnumGlobalPermissionTypeArray aryGlobalPermissionTypeList, DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null ,"DbProvider cannot be null.");
			m_objDbProvider = objDbProvider;

			m_iGlobalPermissionId = iGlobalPermissionId;
			m_isUser = isUser;
			m_iUserOrGroupId = iUserOrGroupId;
			m_aryGlobalPermissionTypeList = aryGlobalPermissionTypeList;
		}

		/// <summary>
		/// Replaces the permission set. The order is: encode the list, validate the sum, block
		/// group "Administrators", begin a RepeatableRead transaction, confirm the row exists,
		/// update, commit, then update the in-memory list. On any failure the transaction is rolled
		/// back and the field keeps its old list.
		/// </summary>
		public void SetGlobalPermissionInfo(EnumGlobalPermissionTypeArray aryGlobalPermissionTypeList)
		{
			try
			{
				int iGlobalPermission = ChangeGlobalPermissionType(aryGlobalPermissionTypeList);
				// Validation and the Administrators check run before BeginTransaction, so these
				// rejections throw without starting a transaction.
				IsValidGlobalPermission(iGlobalPermission);
				if(m_isUser == false)
				{
					IsEditAdministrators();
				}

				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);
				
				GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);
				DataResultTable drtGlobalPermission = objGlobalPermissionAccess.SelectByGlobalPermissionAssignmentId(m_iGlobalPermissionId);

				AssertHelper.AssertNotNull(drtGlobalPermission, "DataResultTable drtGlobalPermission");
				AssertHelper.Assert(drtGlobalPermission.GetRows().Count < 2, "GlobalPermission Id should be unique.");
				if(drtGlobalPermission.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumGlobalPermissionAssignmentNotExist);
				}

				objGlobalPermissionAccess.UpdateGlobalPermission(m_iGlobalPermissionId, iGlobalPermission);
			
				m_objDbProvider.CommitTransaction();

				// This is set only after CommitTransaction, so the object never reports a list
				// that was not saved.
				m_aryGlobalPermissionTypeList = aryGlobalPermissionTypeList;
			}
			catch (ITAException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (System.SystemException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Deletes the assignment row inside a Serializable transaction. Group assignments for
		/// "Administrators" are refused before the transaction starts.
		/// </summary>
		public void Delete()
		{
			try
			{
				if(m_isUser == false)
				{
					IsDeleteAdministrators();
				}

				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
				
				GlobalPermissionAccess objGlobalPermissionAccess = new GlobalPermissionAccess(m_objDbProvider);

				DataResultTable drtGlobalPermission = objGlobalPermissionAccess.SelectByGlobalPermissionAssignmentId(m_iGlobalPermissionId);
				AssertHelper.AssertNotNull(drtGlobalPermission, "DataResultTable drtGlobalPermission");
				AssertHelper.Assert(drtGlobalPermission.GetRows().Count < 2, "GlobalPermission Id should be unique.");
				if(drtGlobalPermission.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumGlobalPermissionAssignmentNotExist);
				}
				
				objGlobalPermissionAccess.Delete(m_iGlobalPermissionId);
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (System.SystemException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		#endregion

		#region private

		/// <summary>
		/// Decodes the seven low bits, least significant first, by testing value%2 and halving. For
		/// example, 5 adds ProjectsManagement (5%2=1); then 2 gives no flag; then 1 adds
		/// FieldsManagement. Bits above the seventh are ignored. Zero throws
		/// enumGlobalPermissionAssignmentNotExist.
		/// </summary>
		private EnumGlobalPermissionTypeArray ChangeGlobalPermissionType(int iGlobalPermission)
		{
			EnumGlobalPermissionTypeArray aryGlobalPermissionTypeList = new EnumGlobalPermissionTypeArray();
			
			if(iGlobalPermission == 0)
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionAssignmentNotExist);
			}
			
			if(iGlobalPermission%2 == 1)
			{
				aryGlobalPermissionTypeList.Add(EnumGlobalPermissionType.enumProjectsManagement);
			}
			
			iGlobalPermission = iGlobalPermission/2;
			if(iGlobalPermission%2 == 1)
			{
				aryGlobalPermissionTypeList.Add(EnumGlobalPermissionType.enumUsersGroupsManagement);
			}
			
			iGlobalPermission = iGlobalPermission/2;
			if(iGlobalPermission%2 == 1)
			{
				aryGlobalPermissionTypeList.Add(EnumGlobalPermissionType.enumFieldsManagement);
			}
			
			iGlobalPermission = iGlobalPermission/2;
			if(iGlobalPermission%2 == 1)
			{
				aryGlobalPermissionTypeList.Add(EnumGlobalPermissionType.enumProjectTemplatesManagement);
			}
			
			iGlobalPermission = iGlobalPermission/2;
			if(iGlobalPermission%2 == 1)
			{
				aryGlobalPermissionTypeList.Add(EnumGlobalPermissionType.enumGlobalPermissionManagement);
			}
			
			iGlobalPermission = iGlobalPermission/2;
			if(iGlobalPermission%2 == 1)
			{
				aryGlobalPermissionTypeList.Add(EnumGlobalPermissionType.enumSystemSettingManagement);
			}

			iGlobalPermission = iGlobalPermission/2;
			if(iGlobalPermission%2 == 1)
			{
				aryGlobalPermissionTypeList.Add(EnumGlobalPermissionType.enumTeamQueriesManagement);
			}

			return aryGlobalPermissionTypeList;
		}

		/// <summary>
		/// Sums the integer values of the listed enum members. An empty list gives 0. A duplicate
		/// entry is added twice rather than merged. The sum matches the bit decoding above when
		/// each member's value equals its bit weight.
		/// </summary>
		private int ChangeGlobalPermissionType(EnumGlobalPermissionTypeArray aryGlobalPermissionTypeList)
		{
			int iGlobalPermission = 0;

			for(int i = 0; i < aryGlobalPermissionTypeList.Count; i++)
			{
				EnumGlobalPermissionType enumGlobalPermissionType = aryGlobalPermissionTypeList.Get(i);
				iGlobalPermission += (int)enumGlobalPermissionType;
			}
			
			return iGlobalPermission;
		}

		private void IsValidGlobalPermission(int iGlobalPermission)
		{
			if(iGlobalPermission == 0)
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionEmpty);
			}
			
			// 2^7 = 128 is the first value beyond the seven decoded flags, so the accepted range
			// is 1..127.
			if (iGlobalPermission < 0 || iGlobalPermission >= Math.Pow(2, 7))
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionNotExist);
			}
		}

		/// <summary>
		/// Compares the group's name to "Administrators" with ordinal, case-sensitive equality. It
		/// is called only for group assignments, and it reads the Group from the database each
		/// time.
		/// </summary>
		private void IsDeleteAdministrators()
		{
			Group objGroup = new Group(m_iUserOrGroupId, m_objDbProvider);
			if(objGroup.GetName() == "Administrators")
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionDeleteAdministrators);
			}
		}

		private void IsEditAdministrators()
		{
			Group objGroup = new Group(m_iUserOrGroupId, m_objDbProvider);
			if (objGroup.GetName() == "Administrators")
			{
				throw new ITAException(EnumITAException.enumGlobalPermissionSetAdministrators);
			}
		}
		#endregion
	}

	public class EnumGlobalPermissionTypeArray : CBase
	{
		#region interface
		public EnumGlobalPermissionTypeArray()
		{
		}

		public void Add(EnumGlobalPermissionType enumGlobalPermissionType)
		{
			List.Add(enumGlobalPermissionType);	
		}

		public EnumGlobalPermissionType Get(int index)
		{
			return (EnumGlobalPermissionType) List[index];
		}

		/// <summary>
		/// An index outside 0..Count-1 is ignored silently rather than raising an error.
		/// </summary>
		public void Set(int index, EnumGlobalPermissionType enumGlobalPermissionType)
		{
			if ((index >= 0) && (index < Count))
				List[index] = enumGlobalPermissionType;
		}
		#endregion
	}
}
