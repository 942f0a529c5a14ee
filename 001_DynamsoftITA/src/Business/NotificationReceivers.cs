/*
 * Manages the set of receivers attached to one notification and turns them into a deduplicated
 * list of mail addresses. Every method works on the notification id and database provider given to
 * the constructor, and builds a NotificationReceiverAccess on that provider for each query or
 * change. Writing methods open a Serializable transaction, commit on success, and on an
 * ITAException or SystemException roll back, log and rethrow. AddNotificationReceiver runs
 * ValidateFields and the Is...ExistInReceivers lookups before inserting, so it refuses a user,
 * group, address or role the notification already lists. GetAllEmailReceivers resolves each stored
 * receiver to the addresses of active users and skips receivers whose user or group no longer
 * exists.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;
using OpenSmtp.Mail;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class NotificationReceivers
	{
		/// <summary>
		/// Id of the notification that every query, insert and delete in this class is scoped to.
		/// </summary>
		private int m_iNotificationId;
		/// <summary>
		/// Every access object here is built on this one provider, which also carries the
		/// transactions this class begins, commits and rolls back.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetNotificationId()
		{
			return m_iNotificationId;
		}
		public NotificationReceivers( int iNotificationId, DbProvider objDbProvider )
		{
			m_iNotificationId = iNotificationId;
			m_objDbProvider = objDbProvider;
		}

		/// <summary>
		/// Returns the new receiver id from NotificationReceiverAccess.Insert. On any failure the
		/// exception propagates after the rollback, so the initial 0 is never returned. Validation
		/// and insert share one Serializable transaction, so the duplicate lookups and the write
		/// are isolated together from concurrent writers.
		/// </summary>
		public int AddNotificationReceiver( EnumNotificationReceiverType enumNotificationReceiverType, int iUserOrGroupId, string strEmailAddress )
		{
			int iNotificationReceiverId = 0;
			try
			{
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );
				strEmailAddress = strEmailAddress.Trim();
				
				ValidateFields( enumNotificationReceiverType, iUserOrGroupId, strEmailAddress );
				// Built only for its constructor and then discarded. If that lookup throws, the
				// catches below roll back before anything is inserted.
				new Notification( m_iNotificationId, m_objDbProvider );

				NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
				iNotificationReceiverId = objNRA.Insert( m_iNotificationId, enumNotificationReceiverType, iUserOrGroupId, strEmailAddress );
			
				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException exp )
			{
				// Rollback, then log, then rethrow; the same order recurs in every writing method
				// below.
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
			catch( SystemException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
			return iNotificationReceiverId;
		}

		/// <summary>
		/// Reads every receiver row of the notification and wraps each one in a
		/// NotificationReceiver on the same provider. It begins no transaction of its own. Delete
		/// calls it after Delete's BeginTransaction.
		/// </summary>
		public NotificationReceiverArray GetNotificationReceivers()
		{
			NotificationReceiverArray arrayNotificationReceiver = null;
			try
			{
				arrayNotificationReceiver = new NotificationReceiverArray();
				// As in AddNotificationReceiver, constructed and discarded before the receiver
				// rows are read.
				new Notification( m_iNotificationId, m_objDbProvider );

				NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
				DataResultTable tableNotificationReceiver = objNRA.SelectByNotificationId( m_iNotificationId );
				
				EnumNotificationReceiverType enumNotificationReceiverType;
				NotificationReceiver notificationReceiver;
				foreach( DataResultRow rowNotificationReceiver in tableNotificationReceiver.GetRows() )
				{
					// The stored integer is cast straight to the enum. A value with no matching
					// case reaches the default branch in GetAllEmailReceivers.
					enumNotificationReceiverType = ( EnumNotificationReceiverType )rowNotificationReceiver.GetInt32( NotificationReceiverAccess.ReceiverType );
					notificationReceiver = new NotificationReceiver( rowNotificationReceiver.GetInt32( NotificationReceiverAccess.NotificationReceiverId ), rowNotificationReceiver.GetInt32( NotificationReceiverAccess.NotificationId ),
						enumNotificationReceiverType, rowNotificationReceiver.GetInt32( NotificationReceiverAccess.UserOrGroupId ), rowNotificationReceiver.GetString( NotificationReceiverAccess.EmailAddress ), m_objDbProvider );
					arrayNotificationReceiver.Add( notificationReceiver );
				}

			}
			catch( ITAException exp )
			{
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
			catch( SystemException exp )
			{
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
			// Returns an empty array, never null, when the notification has no receivers, because
			// the array is created before the select.
			return arrayNotificationReceiver;
		}

		/// <summary>
		/// Removes every receiver of this notification one by one through
		/// NotificationReceiver.Delete, under one Serializable transaction. A failure part way
		/// through triggers a rollback here and then a rethrow.
		/// </summary>
		public void Delete()
		{
			try
			{
				// delete all NotificationReceiver which is related with this notification.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );
				
				// The receiver list is read after BeginTransaction, so the read and the deletes
				// both happen after the transaction has started.
				foreach( NotificationReceiver objNotificationReceiver in GetNotificationReceivers() )
				{
					objNotificationReceiver.Delete();
				}

				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
			catch( SystemException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
		}

		/// <summary>
		/// Removes one user's receiver rows from this notification; the true flag marks the id as a
		/// user id, matching IsUserExistInReceivers. Unlike the plain rethrow in most other
		/// methods, an ITAException is wrapped in a new ITAException with the text "notification
		/// receiver", so callers get the wrapper with the original inside.
		/// </summary>
		public void DeleteTheUser( int iUserId )
		{
			try
			{
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
				objNRA.DeleteTheUserOrGroupInTheNotification( iUserId, true, m_iNotificationId );
				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw new ITAException( "notification receiver", exp );
			}
			catch( SystemException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
		}


		/// <summary>
		/// Group counterpart of DeleteTheUser. The false flag marks the id as a group id, and an
		/// ITAException is wrapped the same way.
		/// </summary>
		public void DeleteTheGroup( int iGroupId )
		{
			try
			{
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
				objNRA.DeleteTheUserOrGroupInTheNotification( iGroupId, false, m_iNotificationId );
				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw new ITAException( "notification receiver", exp );
			}
			catch( SystemException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
		}

		/// <summary>
		/// Re-adds each receiver of the source notification to this one through
		/// AddNotificationReceiver, so every copy passes the same validation. A receiver this
		/// notification already has raises enumReceiverExist, which ends the loop and rolls back
		/// here.
		/// </summary>
		public void CopyFromNotificationReceivers( NotificationReceivers objSourceNotificationReceivers )
		{
			try
			{
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );
				// The source list is read in full first; each add then makes its own
				// BeginTransaction and CommitTransaction calls after the transaction started
				// above.
				foreach( NotificationReceiver objNotificationReceiver in objSourceNotificationReceivers.GetNotificationReceivers() )
				{
					AddNotificationReceiver( objNotificationReceiver.GetNotificationReceiverType(), objNotificationReceiver.GetUserOrGroupId(), objNotificationReceiver.GetEmailAddress() );
				}
				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
			catch( SystemException exp )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), exp.Message );
				throw exp;
			}
		}

		/// <summary>
		/// Collects the addresses of everyone this notification reaches, given the names of the
		/// item's assignee and creator. Each address is added once, checked against hashTable by
		/// exact string. List order follows receiver order, then group member order. Example:
		/// receivers User A (a@x), Group G with members A and B (b@x), and address a@x yield [A,
		/// B], since a@x is already in the table when the third receiver comes. Returns null, not
		/// an empty array, when nothing qualifies.
		/// </summary>
		public EmailAddress[] GetAllEmailReceivers( string strAssigneeName, string strCreatorName )
		{
			ArrayList emailArrayList = new ArrayList();
			Hashtable hashTable = new Hashtable();

			// Each receiver has its own try. A receiver whose user or group no longer exists is
			// skipped while the rest are still processed; any other ITAException ends the whole
			// call.
			foreach( NotificationReceiver objNotificationReceiver in this.GetNotificationReceivers() )
			{
				EmailAddress objEmailAddress = null;
				try
				{
					EnumNotificationReceiverType enumNotificationReceiverType = objNotificationReceiver.GetNotificationReceiverType();
					switch( enumNotificationReceiverType )
					{
						// Inactive users are left out and never enter hashTable.
						case EnumNotificationReceiverType.enumUser:
							// Suspend the user email
							User objUser = new User( objNotificationReceiver.GetUserOrGroupId(), m_objDbProvider );
							if ( objUser.GetIsActive() && !hashTable.Contains( objUser.GetEmail() ) )
							{
								objEmailAddress = new EmailAddress( objUser.GetEmail(), objUser.GetUserName() );
								// The table is keyed by the address string and is used only for
								// presence checks.
								hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
								emailArrayList.Add( objEmailAddress );
							}
							break;
						case EnumNotificationReceiverType.enumGroup:
							// Suspend the user email in this group
							Group objGroup = new Group( objNotificationReceiver.GetUserOrGroupId(), m_objDbProvider );
							// Per-member try: a member whose record is gone (enumUserNotExist) is
							// skipped without losing the other members. A missing group escapes to
							// the outer catch and skips the whole receiver.
							foreach( User objMemberUser in objGroup.GetMemberUsers() )
							{
								try
								{
									if ( objMemberUser.GetIsActive() && !hashTable.Contains( objMemberUser.GetEmail() ) )
									{
										objEmailAddress = new EmailAddress( objMemberUser.GetEmail(), objMemberUser.GetUserName() );
										hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
										emailArrayList.Add( objEmailAddress );
									}
								}
								catch( ITAException exp )
								{
									if( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist )
									{
										throw;
									}
								}
							}
							break;
						// The assignee name is first tried as a user name. Only if no such user
						// exists is it tried as a group name, whose active members are then added.
						// A blank name adds nothing.
						case EnumNotificationReceiverType.enumAssignedTo:
							// The trimmed value is written back to the parameter, so later
							// assigned-to receivers see the name already trimmed.
							strAssigneeName = strAssigneeName.Trim();
							if (strAssigneeName != "")
							{								
								bool bNeedAddGroups = false;
								try
								{
									// Suspend the user email
									User objUserAssignee = new User( strAssigneeName, m_objDbProvider );
									if ( objUserAssignee.GetIsActive() && !hashTable.Contains( objUserAssignee.GetEmail() ) )
									{
										objEmailAddress = new EmailAddress( objUserAssignee.GetEmail(), objUserAssignee.GetUserName() );
										hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
										emailArrayList.Add( objEmailAddress );
									}
								}
								catch( ITAException exp )
								{
									// Only a missing user switches to the group lookup; an
									// existing but inactive user does not, and any other error is
									// rethrown.
									if( exp.GetExceptionEnum() == EnumITAException.enumUserNotExist )
									{
										bNeedAddGroups = true;
									}
									else
									{
										throw;
									}
								}

								if ( bNeedAddGroups )
								{
									// Suspend the user email in this group
									Group objGroupAssignee = new Group( strAssigneeName, m_objDbProvider );
									foreach( User objMemberUser in objGroupAssignee.GetMemberUsers() )
									{
										try
										{
											if ( objMemberUser.GetIsActive() && !hashTable.Contains( objMemberUser.GetEmail() ) )
											{
												objEmailAddress = new EmailAddress( objMemberUser.GetEmail(), objMemberUser.GetUserName() );
												hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
												emailArrayList.Add( objEmailAddress );
											}
										}
										catch( ITAException exp )
										{
											if( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist )
											{
												throw;
											}
										}
									}
								}
							}
							break;
						// The creator is looked up only as a user, with no group fallback. A
						// missing creator adds nothing.
						case EnumNotificationReceiverType.enumCreatedBy:
							strCreatorName = strCreatorName.Trim();
							if (strCreatorName != "")
							{
								try
								{
									// Suspend the user email
									User objUserCreator = new User( strCreatorName, m_objDbProvider );
									if ( objUserCreator.GetIsActive() && !hashTable.Contains( objUserCreator.GetEmail() ) )
									{
										objEmailAddress = new EmailAddress( objUserCreator.GetEmail(), objUserCreator.GetUserName() );
										hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
										emailArrayList.Add( objEmailAddress );
									}
								}
								catch( ITAException exp )
								{
									if( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist )
									{
										throw;
									}
								}
							}
							break;
						// A literal address receiver is added with no display name and no activity
						// check.
						case EnumNotificationReceiverType.enumEmailAddress:
							if ( objNotificationReceiver.GetEmailAddress() != "" )
							{
								// Suspend the user email
								string strEmailAddr = objNotificationReceiver.GetEmailAddress();
								if(!hashTable.Contains(strEmailAddr))
								{
									objEmailAddress = new EmailAddress( strEmailAddr );
									hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
									emailArrayList.Add( objEmailAddress );
								}
							}
							break;
						default:
							// Reached by any stored type without a case here, including a watcher
							// receiver, because this overload takes no watcher ids.
							AssertHelper.Assert( false, "EnumNotificationReceiverType do not contain the enum." );
							break;
					}
				}
				catch( ITAException exp )
				{
					if ( ( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist ) && ( exp.GetExceptionEnum() != EnumITAException.enumGroupNotExist ) )
					{
						throw;
					}
				}
			}

			// Copies the collected addresses in insertion order; when none were collected the
			// method returns null.
			EmailAddress[] emailAddresses = null;
			if ( emailArrayList != null && emailArrayList.Count > 0 )
			{
				emailAddresses = new EmailAddress[ emailArrayList.Count ];
				
				emailArrayList.CopyTo( emailAddresses );
			}

			return emailAddresses;
		}

		/// <summary>
		/// Same resolution as the two-name overload, plus a watcher case that adds the users whose
		/// ids the caller passes in aryUserId. A null or empty aryUserId makes the watcher receiver
		/// add nothing.
		/// </summary>
		public EmailAddress[] GetAllEmailReceivers( string strAssigneeName, string strCreatorName, int[] aryUserId )
		{
			ArrayList emailArrayList = new ArrayList();
			Hashtable hashTable = new Hashtable();

			foreach( NotificationReceiver objNotificationReceiver in this.GetNotificationReceivers() )
			{
				EmailAddress objEmailAddress = null;
				try
				{
					EnumNotificationReceiverType enumNotificationReceiverType = objNotificationReceiver.GetNotificationReceiverType();
					switch( enumNotificationReceiverType )
					{
						case EnumNotificationReceiverType.enumUser:
							// Suspend the user email
							User objUser = new User( objNotificationReceiver.GetUserOrGroupId(), m_objDbProvider );
							if ( objUser.GetIsActive() && !hashTable.Contains( objUser.GetEmail() ) )
							{
								objEmailAddress = new EmailAddress( objUser.GetEmail(), objUser.GetUserName() );
								hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
								emailArrayList.Add( objEmailAddress );
							}
							break;
						case EnumNotificationReceiverType.enumGroup:
							// Suspend the user email in this group
							Group objGroup = new Group( objNotificationReceiver.GetUserOrGroupId(), m_objDbProvider );
							foreach( User objMemberUser in objGroup.GetMemberUsers() )
							{
								try
								{
									if ( objMemberUser.GetIsActive() && !hashTable.Contains( objMemberUser.GetEmail() ) )
									{
										objEmailAddress = new EmailAddress( objMemberUser.GetEmail(), objMemberUser.GetUserName() );
										hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
										emailArrayList.Add( objEmailAddress );
									}
								}
								catch( ITAException exp )
								{
									if( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist )
									{
										throw;
									}
								}
							}
							break;
						case EnumNotificationReceiverType.enumAssignedTo:
							strAssigneeName = strAssigneeName.Trim();
							if (strAssigneeName != "")
							{								
								bool bNeedAddGroups = false;
								try
								{
									// Suspend the user email
									User objUserAssignee = new User( strAssigneeName, m_objDbProvider );
									if ( objUserAssignee.GetIsActive() && !hashTable.Contains( objUserAssignee.GetEmail() ) )
									{
										objEmailAddress = new EmailAddress( objUserAssignee.GetEmail(), objUserAssignee.GetUserName() );
										hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
										emailArrayList.Add( objEmailAddress );
									}
								}
								catch( ITAException exp )
								{
									if( exp.GetExceptionEnum() == EnumITAException.enumUserNotExist )
									{
										bNeedAddGroups = true;
									}
									else
									{
										throw;
									}
								}

								if ( bNeedAddGroups )
								{
									// Suspend the user email in this group
									Group objGroupAssignee = new Group( strAssigneeName, m_objDbProvider );
									foreach( User objMemberUser in objGroupAssignee.GetMemberUsers() )
									{
										try
										{
											if ( objMemberUser.GetIsActive() && !hashTable.Contains( objMemberUser.GetEmail() ) )
											{
												objEmailAddress = new EmailAddress( objMemberUser.GetEmail(), objMemberUser.GetUserName() );
												hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
												emailArrayList.Add( objEmailAddress );
											}
										}
										catch( ITAException exp )
										{
											if( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist )
											{
												throw;
											}
										}
									}
								}
							}
							break;
						case EnumNotificationReceiverType.enumCreatedBy:
							strCreatorName = strCreatorName.Trim();
							if (strCreatorName != "")
							{
								try
								{
									// Suspend the user email
									User objUserCreator = new User( strCreatorName, m_objDbProvider );
									if ( objUserCreator.GetIsActive() && !hashTable.Contains( objUserCreator.GetEmail() ) )
									{
										objEmailAddress = new EmailAddress( objUserCreator.GetEmail(), objUserCreator.GetUserName() );
										hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
										emailArrayList.Add( objEmailAddress );
									}
								}
								catch( ITAException exp )
								{
									if( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist )
									{
										throw;
									}
								}
							}
							break;
						case EnumNotificationReceiverType.enumWatcher:
							if(aryUserId != null && aryUserId.Length > 0)
							{
								// Each watcher has its own try, so a watcher id that does not exist
								// is skipped and the ids after it are still added.
								foreach(int iUserId in aryUserId)
								{
									try
									{
										// Watchers go through the same active and duplicate
										// checks, so a watcher who is also the assignee is listed
										// once.
										User objUserWatcher = new User( iUserId, m_objDbProvider );
										if ( objUserWatcher.GetIsActive() && !hashTable.Contains( objUserWatcher.GetEmail() ) )
										{
											objEmailAddress = new EmailAddress( objUserWatcher.GetEmail(), objUserWatcher.GetUserName() );
											hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
											emailArrayList.Add( objEmailAddress );
										}
									}
									catch( ITAException exp )
									{
										if( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist )
										{
											throw;
										}
									}
								}
							}
							break;
						case EnumNotificationReceiverType.enumEmailAddress:
							if ( objNotificationReceiver.GetEmailAddress() != "" )
							{
								// Suspend the user email
								string strEmailAddr = objNotificationReceiver.GetEmailAddress();
								if(!hashTable.Contains(strEmailAddr))
								{
									objEmailAddress = new EmailAddress( strEmailAddr );
									hashTable.Add( objEmailAddress.Address, objEmailAddress.Address );
									emailArrayList.Add( objEmailAddress );
								}
							}
							break;
						default:
							AssertHelper.Assert( false, "EnumNotificationReceiverType do not contain the enum." );
							break;
					}
				}
				catch( ITAException exp )
				{
					if ( ( exp.GetExceptionEnum() != EnumITAException.enumUserNotExist ) && ( exp.GetExceptionEnum() != EnumITAException.enumGroupNotExist ) )
					{
						throw;
					}
				}
			}

			EmailAddress[] emailAddresses = null;
			if ( emailArrayList != null && emailArrayList.Count > 0 )
			{
				emailAddresses = new EmailAddress[ emailArrayList.Count ];
				
				emailArrayList.CopyTo( emailAddresses );
			}

			return emailAddresses;
		}

		/// <summary>
		/// Rejects a receiver that is malformed or already present for this notification. It
		/// returns nothing and signals failure only by throwing ITAException. User and group
		/// receivers are first looked up and then checked for an existing row of the same kind. The
		/// assigned-to, created-by and watcher roles may each appear once per notification,
		/// whatever id is passed. A type with no case here passes unchecked.
		/// </summary>
		private void ValidateFields( EnumNotificationReceiverType enumNotificationReceiverType, int iUserOrGroupId, string strEmailAddress )
		{
			switch( enumNotificationReceiverType )
			{
				case EnumNotificationReceiverType.enumUser:
					// Constructed only for the lookup; if it throws, AddNotificationReceiver rolls
					// back without inserting.
					new User( iUserOrGroupId, m_objDbProvider );
					if ( IsUserExistInReceivers( iUserOrGroupId ) )
					{
						throw new ITAException( EnumITAException.enumReceiverExist );
					}
					strEmailAddress = "";
					break;
				case EnumNotificationReceiverType.enumGroup:
					new Group( iUserOrGroupId, m_objDbProvider );
					if ( IsGroupExistInReceivers( iUserOrGroupId ) )
					{
						throw new ITAException( EnumITAException.enumReceiverExist );
					}
					strEmailAddress = "";
					break;
				case EnumNotificationReceiverType.enumEmailAddress:
					// Despite returning void, this call validates by throwing on an empty,
					// overlong, malformed or already listed address.
					IsValidEmail( strEmailAddress );
					iUserOrGroupId = 0;
					break;
				case EnumNotificationReceiverType.enumAssignedTo:
					if ( IsAssignedToExistInReceivers() )
					{
						throw new ITAException( EnumITAException.enumReceiverExist );
					}
					strEmailAddress = "";
					iUserOrGroupId = 0;
					break;
				case EnumNotificationReceiverType.enumCreatedBy:
					if ( IsCreatedByExistInReceivers() )
					{
						throw new ITAException( EnumITAException.enumReceiverExist );
					}
					strEmailAddress = "";
					iUserOrGroupId = 0;
					break;
				case EnumNotificationReceiverType.enumWatcher:
					if ( IsWatcherExistInReceivers() )
					{
						throw new ITAException( EnumITAException.enumReceiverExist );
					}
					strEmailAddress = "";
					iUserOrGroupId = 0;
					break;
			}
		}

		/// <summary>
		/// Checks run cheapest first: empty, then Common.CheckLenIsNotLargerThan256, then format,
		/// and only then the database lookup for a duplicate. The first check that fails decides
		/// which ITAException code is thrown.
		/// </summary>
		private void IsValidEmail( string strEmail )
		{
			if ( strEmail == null || strEmail == "" )
			{
				throw new ITAException( EnumITAException.enumReceiverEmailEmpty );
			}

			if( ! Common.CheckLenIsNotLargerThan256( strEmail ) )
			{
				throw new ITAException( EnumITAException.enumReceiverEmailLengthError );
			}

			if( ! Common.IsValidEmail( strEmail ) )
			{
				throw new ITAException( EnumITAException.enumReceiverEmailFormatError );
			}

			if( IsEmailExistInReceivers( strEmail ) )
			{
				throw new ITAException( EnumITAException.enumReceiverExist );
			}
		}

		/// <summary>
		/// True when the notification already has an assigned-to receiver row; a null table counts
		/// as none. The created-by and watcher checks below follow the same pattern, each with its
		/// own select.
		/// </summary>
		private bool IsAssignedToExistInReceivers()
		{
			NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
			DataResultTable tableNotificationReceiver = objNRA.SelectAssignedToReceiver( m_iNotificationId );
			
			if( tableNotificationReceiver == null || tableNotificationReceiver.GetRows().Count <= 0 )
			{
				return false;
			}
			return true;
		}

		private bool IsCreatedByExistInReceivers()
		{
			NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
			DataResultTable tableNotificationReceiver = objNRA.SelectCreatedByReceiver( m_iNotificationId );
			
			if( tableNotificationReceiver == null || tableNotificationReceiver.GetRows().Count <= 0 )
			{
				return false;
			}
			return true;
		}

		private bool IsWatcherExistInReceivers()
		{
			NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
			DataResultTable tableNotificationReceiver = objNRA.SelectWatcherReceiver( m_iNotificationId );
			
			if( tableNotificationReceiver == null || tableNotificationReceiver.GetRows().Count <= 0 )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The bool passed to SelectByUserOrGroupId gives the id's kind: true for a user here and
		/// false in IsGroupExistInReceivers, matching DeleteTheUser and DeleteTheGroup.
		/// </summary>
		private bool IsUserExistInReceivers( int iUserId )
		{
			NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
			DataResultTable tableNotificationReceiver = objNRA.SelectByUserOrGroupId( m_iNotificationId, iUserId, true );
			
			if( tableNotificationReceiver == null || tableNotificationReceiver.GetRows().Count <= 0 )
			{
				return false;
			}
			return true;
		}
		private bool IsGroupExistInReceivers( int iGroupId )
		{
			NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
			DataResultTable tableNotificationReceiver = objNRA.SelectByUserOrGroupId( m_iNotificationId, iGroupId, false );
			
			if( tableNotificationReceiver == null || tableNotificationReceiver.GetRows().Count <= 0 )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Looks for an email receiver with this address on the notification. IsValidEmail calls it
		/// as its last check, after the address has passed the empty, length and format tests.
		/// </summary>
		private bool IsEmailExistInReceivers( string strEmail )
		{
			NotificationReceiverAccess objNRA = new NotificationReceiverAccess( m_objDbProvider );
			DataResultTable tableNotificationReceiver = objNRA.SelectByEmailAddress( m_iNotificationId, strEmail );
			
			if( tableNotificationReceiver == null || tableNotificationReceiver.GetRows().Count <= 0 )
			{
				return false;
			}
			return true;
		}
	}
}
