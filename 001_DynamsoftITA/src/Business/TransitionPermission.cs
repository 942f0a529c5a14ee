/*
 * Represents one row that grants a workflow transition to either a user or a group, and can delete
 * that row through TransitionPermissionAccess. It is built either by reading the row by id from
 * the database, which throws when no row matches, or directly from values the caller already
 * holds. Delete runs the removal inside a serializable transaction. DeleteTheUser and
 * DeleteTheGroup open their own transaction, check that the grantee matches, and only then call
 * Delete, which begins and commits a transaction on the same DbProvider. Failures are logged,
 * rolled back and rethrown.
 */
using System;
using System.Data;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class TransitionPermission
	{
		private int m_iTransitionPermissionId;
		private int m_iTransitionId;
		/// <summary>
		/// True when m_iUserOrGroupId holds a user id, false when it holds a group id;
		/// DeleteTheUser and DeleteTheGroup rely on this split.
		/// </summary>
		private bool m_isUser;
		private int m_iUserOrGroupId;
		/// <summary>
		/// Kept after construction because Delete and the conditional deletes reuse it to open
		/// their transactions.
		/// </summary>
		private DbProvider m_objDbProvider = null;

		/// <summary>
		/// Get transition permission id.
		/// </summary>
		/// <returns></returns>
		public int GetTransitionPermissionId()
		{
			return this.m_iTransitionPermissionId;
		}

		/// <summary>
		/// Get transition id.
		/// </summary>
		/// <returns></returns>
		public int GetTransitionId()
		{
			return this.m_iTransitionId;
		}

		/// <summary>
		/// Judge whether it is a user.
		/// </summary>
		/// <returns></returns>
		public bool GetIsUser()
		{
			return this.m_isUser;
		}

		/// <summary>
		/// Get user or group id.
		/// </summary>
		/// <returns></returns>
		public int GetUserOrGroupId()
		{
			return this.m_iUserOrGroupId;
		}

		/// <summary>
		/// Get dp provider.
		/// </summary>
		/// <returns></returns>
		public DbProvider GetDbProvider()
		{
			return this.m_objDbProvider;
		}

		/// <summary>
		/// Constructor. Loads the transition permission; throws if it does not exist.
		/// </summary>
		/// <param name="iTransitionPermissionId"></param>
		/// <param name="objDbProvider"></param>
		public TransitionPermission(int iTransitionPermissionId, DbProvider objDbProvider)
		{
			try
			{
				// Checked first because the access object below and every later Delete use this
				// provider.
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				this.m_objDbProvider = objDbProvider;

				DataResultTable drtTransitionPermission = null;
				TransitionPermissionAccess tpmsnacc = new TransitionPermissionAccess(this.m_objDbProvider);
				drtTransitionPermission = tpmsnacc.SelectById(iTransitionPermissionId);

				AssertHelper.AssertNotNull(drtTransitionPermission, "DataResultTable drtTransitionPermission cannot be null.");
				// Two or more rows for one id fail this assertion; zero rows pass it and are
				// turned into the not-exist exception just below.
				AssertHelper.Assert(drtTransitionPermission.GetRows().Count < 2, "Transition permission in issue type should be unique.");

				if (drtTransitionPermission.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumTransitionPermissionNotExist);
				}

				// After the checks above the table holds exactly one row, so row 0 is the
				// permission.
				DataResultRow drwTransitionPermission = drtTransitionPermission.GetRow(0);
				m_iTransitionPermissionId = drwTransitionPermission.GetInt32(TransitionPermissionAccess.TransitionPermissionId);
				m_iTransitionId =
					drwTransitionPermission.GetInt32(TransitionPermissionAccess.TransitionId);
				m_isUser = drwTransitionPermission.GetBoolean(TransitionPermissionAccess.IsUser);
				m_iUserOrGroupId = drwTransitionPermission.GetInt32(TransitionPermissionAccess.UserOrGroupId);
			}
			catch (ITAException e)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (SystemException e)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Builds the object from known values without reading the database, so nothing checks that
		/// the id exists; Delete later removes whatever row has this id.
		/// </summary>
		public TransitionPermission(int iTransitionPermissionId, int iTransitionId, bool isUser, int iUserOrGroupId, DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
			this.m_objDbProvider = objDbProvider;

			this.m_iTransitionPermissionId = iTransitionPermissionId;
			this.m_iTransitionId = iTransitionId;
			this.m_isUser = isUser;
			this.m_iUserOrGroupId = iUserOrGroupId;
		}

		public void Delete()
		{
			try
			{
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				TransitionPermissionAccess tpmsnacc = new TransitionPermissionAccess(this.m_objDbProvider);
				tpmsnacc.Delete(this.m_iTransitionPermissionId);

				this.m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
				// An ITAException is wrapped in a new ITAException with the original as its inner
				// exception, while a SystemException is rethrown as it is; both are rolled back
				// first.
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw new ITAException(" transition permission", e);
			}
			catch (SystemException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Delete the transition permission if it is granted to the specified user.
		/// </summary>
		/// <param name="iUserId"></param>
		public void DeleteTheUser(int iUserId)
		{
			try
			{
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				// Both conditions must hold. A group grant whose id happens to equal iUserId, for
				// example group 5 checked against user 5, is left alone because m_isUser is false.
				if (GetIsUser() && GetUserOrGroupId() == iUserId)
				{
					Delete();
				}

				// Commits even when nothing was deleted, so a non-matching call still opens and
				// closes a transaction.
				this.m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw new ITAException(" transition permission", e);
			}
			catch (SystemException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Delete the transition permission if it is granted to the specified group.
		/// </summary>
		/// <param name="iGroupId"></param>
		public void DeleteTheGroup(int iGroupId)
		{
			try
			{
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				// Mirror of DeleteTheUser: only a group grant with the same id is removed, and a
				// user grant with an equal number is kept.
				if (!GetIsUser() && GetUserOrGroupId() == iGroupId)
				{
					Delete();
				}

				this.m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw new ITAException(" transition permission", e);
			}
			catch (SystemException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}
	}
}
