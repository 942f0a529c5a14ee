using System;
using System.Data;
using System.Reflection;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// FiledInTransition is a value object of the entity FieldConfiguration that belongs to ConfigurationType=1; 
	///FieldConfig declaration class, used for workflow transition page of field configuration configuration.
	///This class includes member variables of FieldConfigurationId, WorkflowTransitionId, FieldId, IssueTypeId and DbProvider, together with their get methods, 
	///constructing methods, class methods that delete from the DB, together with the class methods related to the field rules.
	///m_iFieldConfigurationId, m_iFieldId, m_iWorkflowTransitionId and m_iIssueTypeId are integers that respectively stand for the field configuration number, the field number, 
	///the workflow transition number and the issue type number. They are read through FieldConfigurationAccess.
	///m_objDbProvider is an instance of the database provider connected with the current system.
	///The rules of the field in the transition are acquired through GetFieldRules().
	///</summary>
	public class FieldInTransition
	{
		/// <summary>
		/// FieldInTransition class declaration
		/// </summary>
		#region declaration
		/// <summary>
		/// The system generates an unique primary key for each entry within the system.
		/// </summary>
		private int m_iFieldConfigurationId;

		/// <summary>
		/// The workflow transition id
		/// </summary>
		private int m_iWorkflowTransitionId;

		/// <summary>
		/// The field id
		/// </summary>
		private int m_iFieldId;

		/// <summary>
		/// The issue type ID
		/// </summary>
		private int m_iIssueTypeId;

		/// <summary>
		/// The database provider
		/// </summary>
		private DbProvider m_objDbProvider;

		/// <summary>
		/// Get fieldConfigurationId method
		/// </summary>
		/// <returns>int: the value of m_iFieldConfigurationId</returns>
		public int GetFieldConfigurationId()
		{
			return m_iFieldConfigurationId;
		}	

		/// <summary>
		/// Get iWorkflowTransitionId method
		/// </summary>
		/// <returns>int: the value of m_iWorkflowTransitionId</returns>
		public int GetWorkflowTransitionId()
		{
			return m_iWorkflowTransitionId;
		}
		
		/// <summary>
		/// Get iFieldId method
		/// </summary>
		/// <returns>int: the value of m_iFieldId</returns>
		public int GetFieldId()
		{
			return m_iFieldId;
		}

		/// <summary>
		/// Get iIssueTypeId method
		/// </summary>
		/// <returns>int: the value of m_iIssueTypeId</returns>
		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}
		
		/// <summary>
		/// Get field method
		/// </summary>
		/// <returns>Field: the field with the id m_iFieldId</returns>
		public Field GetField()
		{
			try
			{
				Field objField = new Field(GetFieldId(), m_objDbProvider);
				return objField;
			}
			catch (ITAException e)
			{
				throw e;
			}
			catch(System.SystemException objSystemException)
			{				
				throw objSystemException;
			}
		}
		
		/// <summary>
		/// Get DbProvider
		/// </summary>
		/// <returns>DbProvider: the value of m_objDbProvider</returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}		
		
		#endregion

		/// <summary>
		/// Constructor method that loads an existing field configuration by its ID.
		/// </summary>
		/// <param name="iFieldConfigurationId">The ID of the component in FieldConfiguration database table</param>
		///<param name="objDbProvider">DB provider instance</param>
		public FieldInTransition(int iFieldConfigurationId,DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider!=null,"DbProvider cannot be null.");
				m_objDbProvider=objDbProvider;
				DataResultTable drtFieldInTransition=null;
				FieldConfigurationAccess objFieldConfigurationDataAccess=new FieldConfigurationAccess(m_objDbProvider);
				drtFieldInTransition=objFieldConfigurationDataAccess.SelectById(iFieldConfigurationId);
				AssertHelper.AssertNotNull(drtFieldInTransition,"DataResultTable drtFieldInTransition cannot be null.");
				AssertHelper.Assert(drtFieldInTransition.GetRows().Count <2,"Field in Transiton should be unique.");
				if(drtFieldInTransition.GetRows().Count==0)
				{
					throw new ITAException(EnumITAException.enumFieldsFieldNotExistInTranstion);
				}
				else
				{
					// The assertion above guarantees that exactly one row exists here.
					DataResultRow drr=drtFieldInTransition.GetRow(0);
					m_iFieldConfigurationId =drr.GetInt32(FieldConfigurationAccess.FieldConfigurationId);
					m_iFieldId = drr.GetInt32(FieldConfigurationAccess.FieldId);
					// The IssueTypeOrStateOrTransitionId column holds the transition id for
					// configurations of this kind.
					m_iWorkflowTransitionId=drr.GetInt32(FieldConfigurationAccess.IssueTypeOrStateOrTransitionId);
					m_iIssueTypeId=drr.GetInt32(FieldConfigurationAccess.IssueTypeId);
				}
			}
			catch(ITAException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
			catch(SystemException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
		}
		
		/// <summary>
		/// Constructor method that builds an instance from the given values.
		/// </summary>
		/// <param name="iFieldConfigurationId">The ID of the component in FieldConfiguration database table</param>
		/// <param name="iFieldId">Field id</param>
		/// <param name="iWorkflowTransitionId">Workflow transition id</param>
		/// <param name="iIssueTypeId">Issue type id</param>
		/// <param name="objDbProvider">db provider</param>
		public FieldInTransition(int iFieldConfigurationId,int iFieldId, int iWorkflowTransitionId,int iIssueTypeId,DbProvider objDbProvider)
		{
			// The five-argument constructor does not query the database, so the ids are trusted as
			// given and not checked against the FieldConfiguration table.
			AssertHelper.Assert(objDbProvider!=null,"DbProvider cannot be null.");
			m_objDbProvider=objDbProvider;
			m_iFieldConfigurationId =iFieldConfigurationId;
			m_iFieldId = iFieldId;
			m_iWorkflowTransitionId=iWorkflowTransitionId;
			m_iIssueTypeId=iIssueTypeId;
		}

        #region delete the selected field in the selected state of the selected issue type in the selected fieldconfiguration

		/// <summary>
		/// delete the selected field in the selected state of the selected issue type in the selected field configuration
		/// </summary>
		public void Delete()
		{
			try
			{
				// Rules are deleted before the configuration row, inside the same serializable
				// transaction, so a failure part way through leaves both in place.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				//when delete the specific field configuration in specific state and field, then also delete relevant field rules
				GetFieldRules().DeleteAllRules();
				//delete field configuration
				FieldConfigurationAccess objFieldConfigurationAccess = new FieldConfigurationAccess(m_objDbProvider);
				objFieldConfigurationAccess.Delete(m_iFieldConfigurationId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				// The failure is rewrapped with the field name, which loads the Field again after
				// the rollback; if that lookup throws, its exception replaces this one.
				throw new ITAException(" field \"" + GetField().GetFieldName()+ "\" in transition", objITAException );
			}
			catch(SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objSystemException.Message);
				throw objSystemException;
			}
		}

		
		#endregion

		#region methods related to FieldsRule class
		/// <summary>
		///  get all rules of the selected field in the transition, actual it return a Rules instance, the Rules instance record all rules of the specific field
		/// </summary>
		/// <returns> Rules: contains each rule of the specific filed</returns>
		public Rules GetFieldRules()
		{   
			try
			{
					// The false flag and the enumWorkflowTransition source select this
					// configuration's transition rules, keyed by configuration id, issue type and
					// field.
					return new Rules(m_iFieldConfigurationId, m_iIssueTypeId, m_iFieldId, false, EnumFieldsConfigurationFromType.enumWorkflowTransition, m_objDbProvider);
			}
			catch(ITAException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
			catch(SystemException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Delete the user -- iUserId - from each fields rules in the fieldInTransition.
		/// </summary>
		/// <param name="iUserId"> user id</param>
		public void DeleteTheUser(int iUserId)
		{
			try
			{
				// Each call opens its own serializable transaction around the rule change so that
				// the removal from the rules commits or rolls back as a whole.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				GetFieldRules().DeleteTheUser(iUserId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				// As in Delete, the rethrown error names the field, and building that message
				// reads the database after the rollback.
				throw new ITAException(" field \"" + GetField().GetFieldName()+ "\" in transition", objITAException );
			}
            catch (SystemException objSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
                throw objSystemException;
            }
        }

		/// <summary>
		/// Delete the group -- iGroupId - from each fields rules in the fieldInTransition.
		/// </summary>
		/// <param name="iGroupId"> group id</param>
		public void DeleteTheGroup(int iGroupId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// The group is removed from this field's transition rules only, and other fields
				// and transitions are left as they are.
				GetFieldRules().DeleteTheGroup(iGroupId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				throw new ITAException(" field \"" + GetField().GetFieldName()+ "\" in transition", objITAException );
			}
            catch (SystemException objSystemException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
                throw objSystemException;
            }
        }

		#endregion
	
	}

}
