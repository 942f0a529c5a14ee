/*
 * Business logic for projects and project templates, which share one table and are told apart by
 * an IsTemplate column. ProjectOrTemplate loads a row by id and checks that its kind matches the
 * one requested, or is built directly from values. It updates the name, description and active
 * state, deletes the record together with its issue types, permissions and queries, and hands out
 * permission and issue-type objects, all over one shared DbProvider. ProjectTemplates lists and
 * adds templates, copies a project into a new template, and removes a deleted user or group from
 * every template. Writes run inside a provider transaction that is rolled back on failure, and ITA
 * errors are rewrapped with the object's name as context.
 */
using System;
using System.Data;
using System.Reflection; 

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// ProjectTemplates类的摘要说明。
	/// </summary>
	public class ProjectTemplates : ProjectOrTemplates
	{
		/// <summary>
		/// 创建ProjectTemplates对象实例
		/// </summary>
		/// <param name="objDbPovider"></param>
		public ProjectTemplates(DbProvider objDbPovider):base(objDbPovider)
		{
		}

		/// <summary>
		/// 获取所有的ProjectTemplates
		/// </summary>
		/// <returns>返回ProjectTemplates</returns>
		public ProjectTemplateArray GetAllProjectTemplates()
		{		
			// Declared outside the try so the final return can read it; any failure rethrows, so
			// this method never returns null.
			ProjectTemplateArray parProject = null;

			try
			{
				//1、创建数组
				parProject = new ProjectTemplateArray();	

				//2、从数据库中读取数据				
				ProjectOrTemplateAccess rpaccess = new ProjectOrTemplateAccess(m_objDbProvider);
				DataResultTable drtProject = rpaccess.GetList(true);
				
				//3、创建ProjectTemplate对象
				foreach(DataResultRow  drrTmp in drtProject.GetRows())
				{
					// Each row becomes a template through the value constructor, so there is no
					// extra read per row, and every template built here reports itself as active
					// whatever the row holds.
					ProjectTemplate rp = new ProjectTemplate(drrTmp.GetInt32(ProjectOrTemplateAccess.ProjectOrTemplateId),drrTmp.GetString(ProjectOrTemplateAccess.Name),drrTmp.GetString(ProjectOrTemplateAccess.Description),m_objDbProvider); 
					parProject.Add(rp);
				}
			}
			catch(ITAException ee)
			{
				//4、抛出异常
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee;
			}
			catch(SystemException ee)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee ;
			}
			return parProject;
		}

		/// <summary>
		/// 添加一个新的ProjectTemplate
		/// </summary>
		/// <param name="strName">project template的名字</param>
		/// <param name="strDescription">project template的描述</param>
		/// <param name="iCreatorId">创建者ID</param>
		/// <returns>新产生的project template的ID</returns>
		public int AddProjectTemplate(string strName, string strDescription, int iCreatorId)
		{
			// Delegates to the inherited AddProjectOrTemplate with both flags set to true, and
			// returns its result unchanged.
			return AddProjectOrTemplate(true, strName, strDescription, true, iCreatorId);
		}

		/// <summary>
		/// 根据一个项目创建一个项目模板
		/// </summary>
		/// <param name="iSourceProjectId">项目ID</param>
		/// <param name="strTargetProjectTemplateName">项目模板名称</param>
		/// <param name="strTargetProjectTemplateDescription">项目模板描述</param>
		/// <param name="iOperatorId">创建者ID</param>
		/// <returns></returns>
		public int CopyFromProject(int iSourceProjectId, string strTargetProjectTemplateName, string strTargetProjectTemplateDescription, int iOperatorId)
		{
			int result;
			try
			{
				// One serializable transaction covers creating the template and copying into it,
				// so a failure in the copy also undoes the new template. Creation must come first
				// because its returned id is the copy target.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
				result = AddProjectTemplate(strTargetProjectTemplateName, strTargetProjectTemplateDescription, iOperatorId);
				Project objSourceProject = new Project(iSourceProjectId, m_objDbProvider);
				// Copies from the source project id into the freshly created template id, with the
				// operator id passed along.
				CopyFromSourceToTarget(iSourceProjectId, result, iOperatorId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException ee)
			{
				// The rollback runs before the error is rewrapped with the target template name,
				// so nothing from this call is committed.
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw new ITAException("project template \"" + strTargetProjectTemplateName + "\"", ee);
			}
			catch(SystemException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee ;
			}
			return result;		
		}

		/// <summary>
		/// 当一个用户被删除时，将删除所有project template中与他相关联的权限和issue type
		/// </summary>
		/// <param name="iUserId">用户id</param>
		public void DeleteTheUserInProjectTemplates(int iUserId)
		{	
			try
			{
				// A single transaction spans all templates: if one template fails, removals
				// already made on earlier templates are rolled back too.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
				foreach(ProjectTemplate objProjectTemplate in GetAllProjectTemplates())
				{
					// For each template, the user's permissions are removed first, then the user's
					// entries in that template's issue types.
					ProjectPermissions projectPermissions = new ProjectPermissions(objProjectTemplate.GetId(), m_objDbProvider);
					projectPermissions.DeleteTheUserPermission(iUserId);
					IssueTypes issueTypes = new IssueTypes(objProjectTemplate.GetId(), m_objDbProvider);
					issueTypes.DeleteTheUserInIssueTypes(iUserId);
				}			
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException ee)
			{
				//4、抛出异常
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw new ITAException("project templates ", ee);
			}
			catch(SystemException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee ;
			}
		}

		/// <summary>
		/// 当一个组被删除时，将删除所有project template中与他相关联的权限和issue type
		/// </summary>
		/// <param name="iGroupId">组id</param>
		public void DeleteTheGroupInProjectTemplates(int iGroupId)
		{
			try
			{
				// Mirrors the user removal above for a group id, also inside one serializable
				// transaction across all templates.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
				foreach(ProjectTemplate objProjectTemplate in GetAllProjectTemplates())
				{
					ProjectPermissions projectPermissions = new ProjectPermissions(objProjectTemplate.GetId(), m_objDbProvider);
					projectPermissions.DeleteTheGroupPermission(iGroupId);
					IssueTypes issueTypes = new IssueTypes(objProjectTemplate.GetId(), m_objDbProvider);
					issueTypes.DeleteTheGroupInIssueTypes(iGroupId);
				}
				m_objDbProvider.CommitTransaction();

			}
			catch(ITAException ee)
			{
				//4、抛出异常
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw new ITAException("project templates ", ee);
			}
			catch(SystemException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee ;
			}
		}

		/// <summary>
		/// 得到全部使用某个Field的Project Template。
		/// </summary>
		/// <param name="iFieldId"></param>
		/// <returns></returns>
		public ProjectTemplateArray GetAllProjectTemplatesTheFieldIn(int iFieldId)
		{
			// Starts empty, so the result is an empty array when no template uses the field.
			ProjectTemplateArray ParProject = new ProjectTemplateArray();
			foreach(ProjectTemplate prTemplate in GetAllProjectTemplates())
			{
				// Each template builds a fresh IssueTypes object through GetIssueTypes, so the
				// work grows with the number of templates.
				if(prTemplate.GetIssueTypes().IsFieldUsed(iFieldId))
				{
					ParProject.Add(prTemplate);
				}
					
			}
			return ParProject;
		}

	}

	/// <summary>
	/// ProjectOrTemplate provides base functions for Project and ProjectTemplate
	/// </summary>
	public abstract class ProjectOrTemplate
	{
		/// <summary>
		/// 包含信息的成员变量
		/// </summary>
		private int		m_iId;
		private string	m_strName;
		/// <summary>
		/// Chooses between the template and project error codes, forbids deactivating templates,
		/// and restricts the name-uniqueness lookup to objects of the same kind.
		/// </summary>
		private bool    m_isTemplate;
		private string	m_strDescription;
		/// <summary>
		/// Also reused by the two-argument SetInfo, so that overload validates against the current
		/// active state.
		/// </summary>
		private bool    m_isActive;
		
		/// <summary>
		/// 包含所有对象以及其子对象共用的每个连接
		/// </summary>
		protected DbProvider m_objDbProvider; 

		/// <summary>
		/// 获取IsTemplate,true为ProjectTemplate,false为Project
		/// </summary>
		/// <returns>返回IsTemplate</returns>
		protected bool GetIsTemplate()
		{
			return m_isTemplate;
		}

		/// <summary>
		/// 获取Id
		/// </summary>
		/// <returns>返回Project id</returns>
		public int GetId()
		{
			return m_iId;
		}

		/// <summary>
		/// 获取名称
		/// </summary>
		/// <returns>返回名称</returns>
		public string GetName()
		{
			return m_strName;
		}

		/// <summary>
		/// 获取描述
		/// </summary>
		/// <returns>返回描述</returns>
		public string GetDescription()
		{
			return m_strDescription;
		}

		/// <summary>
		/// 获取IsActive，true为Active
		/// </summary>
		/// <returns>返回IsActive</returns>
		public bool GetIsActive()
		{
			return m_isActive;
		}
		

		/// <summary>
		/// 通过iId来创造一个对象实例
		/// </summary>
		/// <param name="iId">Project/ProjectTemplate Id</param>
		protected ProjectOrTemplate(int iId, bool isTemplate, DbProvider objDbProvider)
		{		
			try
			{
				//1、断言打开的数据库是否已经创建
				AssertHelper.Assert(!(objDbProvider == null), "DbProvider cannot be null.");

				//2、创建对象
				m_objDbProvider = objDbProvider;

				//3、根据Id读取数据
				DataResultTable drtProjectOrTemplate = null;
				ProjectOrTemplateAccess Projectaccess = new ProjectOrTemplateAccess(m_objDbProvider);
				drtProjectOrTemplate = Projectaccess.SelectByProjectOrTemplateId(iId);
				AssertHelper.AssertNotNull(drtProjectOrTemplate, "DataResultTable drtProjectOrTemplate");
				// At most one row may match the id; more than one fails the assertion.
				AssertHelper.Assert(drtProjectOrTemplate.GetRows().Count < 2, "User Id should be unique.");
				// A missing row raises the not-exist error for the requested kind.
				if(drtProjectOrTemplate.GetRows().Count == 0)
				{
					if(isTemplate)
					{
						throw new ITAException(EnumITAException.enumProjectTemplateNotExist);
					}
					else
					{
						throw new ITAException(EnumITAException.enumProjectNotExist);
					}
				}

				//4、从数据集中读取数据
				DataResultRow drrProjectOrTemplate = drtProjectOrTemplate.GetRow(0);
				// A row of the other kind counts as missing. For example, loading id 5 as a
				// template when its IsTemplate column is false throws enumProjectTemplateNotExist.
				if(isTemplate && !drrProjectOrTemplate.GetBoolean(ProjectOrTemplateAccess.IsTemplate))
				{
					throw new ITAException(EnumITAException.enumProjectTemplateNotExist);
				}
				else if(!isTemplate && drrProjectOrTemplate.GetBoolean(ProjectOrTemplateAccess.IsTemplate))
				{
					throw new ITAException(EnumITAException.enumProjectNotExist);
				}

				m_iId				= drrProjectOrTemplate.GetInt32(ProjectOrTemplateAccess.ProjectOrTemplateId);
				m_strName			= drrProjectOrTemplate.GetString(ProjectOrTemplateAccess.Name);
				m_strDescription	= drrProjectOrTemplate.GetString(ProjectOrTemplateAccess.Description);
				m_isTemplate		= drrProjectOrTemplate.GetBoolean(ProjectOrTemplateAccess.IsTemplate);
				m_isActive			= drrProjectOrTemplate.GetBoolean(ProjectOrTemplateAccess.IsActive);
			}
			catch(ITAException ee)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee;
			}
			catch(SystemException ee)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee;
			}
		}
		
		/// <summary>
		/// 生成对象
		/// </summary>
		/// <param name="isTemplate">是否为ProjectTemplate</param>
		/// <param name="iId">Id</param>
		/// <param name="strName">名称</param>
		/// <param name="strDescription">描述</param>
		/// <param name="isActive">是否活跃的</param>
		protected ProjectOrTemplate(bool isTemplate, int iId, string strName,
			string strDescription, bool isActive, DbProvider objDbProvider)
		{
			// No validation and no database access: the caller must supply values that are
			// consistent with the stored row.
			m_iId			= iId;
			m_isActive		= isActive;
			m_isTemplate	= isTemplate;
			m_objDbProvider	= objDbProvider;
			m_strDescription= strDescription;
			m_strName		= strName;
		}

		/// <summary>
		/// 设置信息
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="strDescription"></param>
		/// <param name="isActive"></param>
		public void SetInfo(string strName, string strDescription,bool isActive)
		{
			try
			{
				// The RepeatableRead transaction wraps both validation, which includes a
				// name-uniqueness query, and the update.
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				//1、字段的验证，注:trim
				strName = strName.Trim();
				ValidateFields(strName, strDescription, isActive);

				//2. 更新数据库数据
				ProjectOrTemplateAccess Projectaccess = new ProjectOrTemplateAccess(m_objDbProvider);
				Projectaccess.Update(m_iId, strName, strDescription, isActive);

				// Fields are updated only after the commit, so on any failure the object keeps its
				// previous values.
				m_objDbProvider.CommitTransaction();

				//4、修改对象中的数据		
				m_strName			= strName;
				m_strDescription	= strDescription;			
				m_isActive			= isActive;
			}
			catch(ITAException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				if(m_isTemplate)
				{
					// m_strName still holds the old name here, because fields are changed only
					// after a successful commit.
					throw new ITAException("project template \"" + m_strName + "\"", ee);
				}
				else
				{
					throw new ITAException("project \"" + m_strName + "\"", ee);
				}
			}
			catch(SystemException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee ;
			}
		}


		/// <summary>
		/// 设置信息
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="strDescription"></param>
		public void SetInfo(string strName, string strDescription)
		{
			try
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				//1、字段的验证，注:trim
				strName = strName.Trim();
				// This overload never changes the active flag: it validates with the current value
				// and calls the Update overload that takes no flag.
				ValidateFields(strName, strDescription, m_isActive);

				//2. 更新数据库数据
				ProjectOrTemplateAccess Projectaccess = new ProjectOrTemplateAccess(m_objDbProvider);
				Projectaccess.Update(m_iId, strName, strDescription);

				m_objDbProvider.CommitTransaction();

				//4、修改对象中的数据		
				m_strName			= strName;
				m_strDescription	= strDescription;			
			}
			catch(ITAException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				if(m_isTemplate)
				{
					throw new ITAException("project template \"" + m_strName + "\"", ee);
				}
				else
				{
					throw new ITAException("project \"" + m_strName + "\"", ee);
				}
			}
			catch(SystemException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee ;
			}
		}
	
		/// <summary>
		/// 删除当前数据
		/// </summary>
		///
		/// 删除当前的Project/ProjectTemplate的issue type、授权记录、query，
		/// 以及Project/ProjectTemplate本身的记录．
		public void Delete(int iUserId) 
		{
			try
			{
				//1 开始事务
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
				
				//1 删除issue type
				IssueTypes objIssueTypes = new IssueTypes(m_iId, m_objDbProvider);
				objIssueTypes.Delete();
			
				//2 删除project permissions，删除与该Project相关的权限
				ProjectPermissions projectPermissions = new ProjectPermissions(m_iId, m_objDbProvider);
				projectPermissions.Delete();
			
				//5 删除queries，删除与该queries相关的所有rpathquery，issuequery，query，querysql
				Queries qrs = new Queries(iUserId, m_objDbProvider);
				qrs.DeleteQueriesInTheProject(m_iId);

				//3 删除当前对象
				ProjectOrTemplateAccess Projectaccess = new ProjectOrTemplateAccess(m_objDbProvider);
				Projectaccess.Delete(m_iId);

				//4 提交事务
				m_objDbProvider.CommitTransaction();
			}		
			catch(ITAException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				if(m_isTemplate)
				{
					throw new ITAException("project template \"" + m_strName + "\"", ee);
				}
				else
				{
					throw new ITAException("project \"" + m_strName + "\"", ee);
				}
			
			}
			catch(SystemException ee)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ee.Message);
				throw ee;
			}
		}
		
		/// <summary>
		/// 获取拥有权限的用户列表
		/// </summary>
		/// <returns></returns>
		protected UserArray GetProjectOrTemplateMemberUsers()
		{
			// A new ProjectPermissions is created on every call, so the list reflects the database
			// at call time.
			ProjectPermissions  projectperm = new ProjectPermissions(m_iId, m_objDbProvider); 
			return projectperm.GetHasPermissionUsers();
		}

		/// <summary>
		/// 获取拥有权限的组列表
		/// </summary>
		/// <returns></returns>
		protected GroupArray GetProjectOrTemplateMemberGroups()
		{
			ProjectPermissions  projectperm = new ProjectPermissions(m_iId, m_objDbProvider); 
			return projectperm.GetHasPermissionGroups();
		}
		
		/// <summary>
		/// 获取IssueType列表
		/// </summary>
		/// <returns></returns>
		public IssueTypes GetIssueTypes()
		{
			// Nothing is cached: each call returns a new IssueTypes bound to this id and provider.
			return new IssueTypes(m_iId, m_objDbProvider);
		}

		public ProjectPermissions GetProjectPermissions()
		{
			return new ProjectPermissions(m_iId, m_objDbProvider);
		}
		
		protected bool IsProjectOrTemplateMember(int iUserOrGroupId, bool isUser)
		{
			// Passes the id and the user/group flag through unchanged to the permissions check.
			return GetProjectPermissions().CheckHasProjectPermission(iUserOrGroupId, isUser);
		}

		#region validation
		/// <summary>
		/// 验证对象的正确性
		/// </summary>
		/// <param name="strName">名称</param>
		/// <param name="strDescription">描述</param>
		/// <param name="isActive">是否活跃的</param>
		private void ValidateFields(string strName, string strDescription,
			bool isActive)
		{
			// Checks run in order (name, then description, then the template active rule), and the
			// first failure is the one thrown.
			IsValidName(strName);			
			IsValidDescription(strDescription);
			
			// Templates must stay active, so calling SetInfo with isActive false on a template
			// always throws enumProjectTemplateCannotSetActive.
			if(m_isTemplate)  //template can not be set to inactive
			{
				if(!isActive)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateCannotSetActive);
				}
			}
		}

		/// <summary>
		/// 判断一个项目名称是不是合法, 不合法抛出异常
		/// </summary>
		/// <param name="strName"></param>
		private void IsValidName(string strName)
		{
			// Both SetInfo overloads trim the name before this check, so a whitespace-only name is
			// rejected here as empty.
			if(strName == null || strName == "")
			{
				if(m_isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateNameEmpty);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectNameEmpty);
				}
			}

			//是否超长
			if(!Common.CheckLenIsNotLargerThan256(strName))
			{
				// Reached when Common.CheckLenIsNotLargerThan256 rejects the name; the error code
				// matches the object's kind.
				if(m_isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateNameLengthError);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectNameLengthError);
				}
			}

			//是否重名
			if(IsNameUsedByOther(strName))
			{
				if(m_isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateNameExist);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectNameExist);
				}
			}	
		}

		/// <summary>
		/// 判断项目的描述是不是合法, 如果不合法，抛出异常
		/// </summary>
		/// <param name="strDescription"></param>
		private void IsValidDescription(string strDescription)
		{
			//是否超长
			if(!Common.CheckLenIsNotLargerThan512(strDescription))
			{
				// Reached when Common.CheckLenIsNotLargerThan512 rejects the description; the
				// error code matches the object's kind.
				if(m_isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateDescriptionLengthError);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectDescriptionLengthError);
				}
			}
		}

		/// <summary>
		/// 判断该项目名称是否用过了
		/// </summary>
		/// <param name="strName"></param>
		/// <returns></returns>
		private bool IsNameUsedByOther(string strName)
		{
			//判断该项目名称是否被其他项目用了去
			ProjectOrTemplateAccess RpAccess=new ProjectOrTemplateAccess(m_objDbProvider);

			//去数据库校验是否存在一个相同名称的项目
			DataResultTable drtResult = RpAccess.SelectByProjectOrTemplateName(strName, m_isTemplate);
			// A matching name counts as a clash only when it belongs to a different id, so saving
			// an object under its own current name passes. For example, object 7 saving "Alpha"
			// returns false if the only "Alpha" row has id 7, and true if any row with id 9
			// matches.
			if(drtResult != null && drtResult.GetRows().Count > 0)
			{
				foreach(DataResultRow dr in drtResult.GetRows())
				{
					//判断这个项目是不是指向自己
					if(dr.GetInt32(ProjectOrTemplateAccess.ProjectOrTemplateId) != m_iId) 
					{
						return true;
					}				
				}
				//该项目存在，但是指向自己
				return false;
			}
			else
			{
				//该项目不存在
				return false;
			}
		}
		#endregion

	}
	/// <summary>
	/// 项目ProjectTemplate的摘要说明。
	/// </summary>
	public class ProjectTemplate: ProjectOrTemplate
	{
		/// <summary>
		/// 通过iId来创造一个ProjectTemplate对象实例
		/// </summary>
		/// <param name="iProjectTemplateId">ProjectTemplate Id</param>
		public ProjectTemplate(int iProjectTemplateId, DbProvider objDbPovider) : base(iProjectTemplateId, true, objDbPovider)
		{	
		}

		/// <summary>
		/// 生成ProjectTemplate对象
		/// </summary>
		/// <param name="iProjectTemplateId">ProjectTemplate Id</param>
		/// <param name="strName">ProjectTempate的名称</param>
		/// <param name="strDescription">ProjectTemplate的描述</param>
		public ProjectTemplate(int iProjectTemplateId, string strName,
		string strDescription, DbProvider objDbPovider) : base(true, iProjectTemplateId, strName,
			strDescription, true, objDbPovider)
		{
		}

		/// <summary>
		/// 判断是不是是ProjectTemplate中的成员
		/// </summary>
		/// <returns></returns>
		public bool IsProjectTemplateMember(int iUserOrGroupId, bool isUser)
		{
			// Public wrapper over the protected base check, with arguments passed unchanged.
			return IsProjectOrTemplateMember(iUserOrGroupId, isUser);
		}

		/// <summary>
		/// 获取组成员列表
		/// </summary>
		/// <returns></returns>
		///
		/// 获取ProjectTemplate组成员列表，得到的成员Id组中的每个成员都是
		/// 拥有这个ProjectTemplate的权限的
		public GroupArray GetProjectTemplateMemberGroups()
		{
			// Public wrapper exposing the protected base group list for templates.
			return GetProjectOrTemplateMemberGroups();
		}

		/// <summary>
		/// 获取用户成员列表
		/// </summary>
		/// <returns></returns>
		///
		/// 获取ProjectTemplate用户成员列表，得到的成员Id数组中的每个成员都是
		///　拥有这个ProjectTemplate的权限的
		public UserArray GetProjectTemplateMemberUsers()
		{
			// Public wrapper exposing the protected base user list for templates.
			return GetProjectOrTemplateMemberUsers();
		}

	}

}
