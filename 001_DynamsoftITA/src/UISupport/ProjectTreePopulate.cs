/*
 * Builds the administration navigation tree for one project or project template as a flat list of
 * TreeNode objects, each naming its parent by key, and wraps the list in a Tree. The first pass
 * adds the root, three menu nodes and, for each issue type, a fixed set of child nodes. Later
 * passes add field, state, transition and transition-field rows loaded through ProjectTreeAccess.
 * Children are tied to parents only through key strings, so each later key is composed exactly as
 * in the first pass.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for ProjectTreePopulate.
	/// </summary>
	public class ProjectTreePopulate
	{
		private DbProvider m_objDbProvider;
		private int m_iProjectId;
		/// <summary>
		/// Chooses whether the root name comes from Project or ProjectTemplate, and is written as
		/// IsTemplate into the project-level URLs and several issue-type URLs.
		/// </summary>
		private bool m_isProjectTemplate ;

		public ProjectTreePopulate(int iProjectId, bool isProjectTemplate, DbProvider objDbProvider)
		{
			m_iProjectId = iProjectId;
			m_isProjectTemplate = isProjectTemplate;
			m_objDbProvider = objDbProvider;

		}

		public Tree GetProjectTree()
		{
			//set primary key string for tree node
			//data format : P20050001M2I14U0F23
			//all are contacted average by integer suffix to its identifier (P , M ,I, U )
			//that means project's primary key is "P"+Project Id= "P20050001"
			//menu's primary key is "P20050001"+"M"+Index number ( "P20050001M0" for the first menu )

			Tree objTree = null;
						
			try
			{
				ArrayList aryTreeNodes = new ArrayList();

				string strProjectName = "";
				Project objProject = null;
				ProjectTemplate objProjectTemp = null;
				// Only the display name differs between the two cases; issue types and every
				// loaded table use m_iProjectId either way.
				if(!m_isProjectTemplate)
				{
					objProject = new Project(m_iProjectId, m_objDbProvider);
					strProjectName = objProject.GetName();
				}
				else
				{
					objProjectTemp = new ProjectTemplate(m_iProjectId, m_objDbProvider);
					strProjectName = objProjectTemp.GetName();
				}

				//0.get issue types
				IssueTypes objIssueTypes = new IssueTypes(m_iProjectId, m_objDbProvider);

				//1.construct html string
				//1.1 top level

				//build url
				
				string strForQueryUrl = string.Format("?ProjectOrTemplateId={0}&IsTemplate={1}",m_iProjectId,m_isProjectTemplate.ToString());

				// bool.ToString gives True or False, and that text is what IsTemplate carries in
				// each project-level URL.
				string strEditProjectUrl = ITAPath.ProjectManage_Manage
					+ strForQueryUrl;
				string strProjectSettingUrl = ITAPath.ProjectManage_Setting
					+ strForQueryUrl;
				string strSecurityManagementUrl = ITAPath.Security_List
					+ strForQueryUrl;
				string strIssueTypeManagementUrl = ITAPath.IssueTypeManage_List
					+ strForQueryUrl;

				
				// Example: project 5 gives root key P5 with parent "-1", menus P5M0 to P5M2, and
				// issue type 2 becomes P5M2I2.
				string strRootkey = "P" + m_iProjectId;
				//Root Node
				aryTreeNodes.Add(new TreeNode(strRootkey, "-1", strProjectName, strEditProjectUrl, true));
			
				//Project Setting Node
				string strProjectSettingKey = strRootkey + "M0";
				// The key and URL are the same in both cases; only the label changes.
				if(!m_isProjectTemplate)
				{
					aryTreeNodes.Add( new TreeNode(strProjectSettingKey , strRootkey, "Project Setting",
						strProjectSettingUrl, false ) );
				}
				else
				{
					aryTreeNodes.Add( new TreeNode(strProjectSettingKey , strRootkey, "Project Template Setting",
						strProjectSettingUrl, false ) );
				}

				//Project Security Node
				string strProjectSecurityKey = strRootkey + "M1";		
				aryTreeNodes.Add(new TreeNode(strProjectSecurityKey, strRootkey, "Project Permissions",
					strSecurityManagementUrl, false));
			
				//Issue Type Management Node
				string strIssueTypeMgKey = strRootkey + "M2";
				aryTreeNodes.Add(new TreeNode(strIssueTypeMgKey, strRootkey, "Issue Types Management", 
					strIssueTypeManagementUrl, true));

				//1.2 issue type level
				IssueTypeArray aryIssueTypes = objIssueTypes.GetAllIssueTypes();
				for(int i = 0; i < aryIssueTypes.Count; i++)
				{
					IssueType objIssueType = aryIssueTypes.Get(i);
					string strQuery = "?ProjectOrTemplateId={0}&IsTemplate={1}&IssueTypeId={2}";
					// Edit, form and notification pages receive project ID, template flag and type
					// ID; field configuration and workflow pages receive only IssueTypeId.
					string strIssueTypeQuery = string.Format(strQuery, m_iProjectId, m_isProjectTemplate.ToString(), objIssueType.GetIssueTypeId().ToString());
					string strIssueTypeQueryString = "?IssueTypeId=" + objIssueType.GetIssueTypeId().ToString();													
					
					//Node url
					string strEditIssueTypeUrl = ITAPath.IssueTypeManage_Manage + strIssueTypeQuery;
					string strFieldConfigUrl = ITAPath.FieldConfiguration_List + strIssueTypeQueryString;
					
					//Node key
					string strIssueTypeKey = strIssueTypeMgKey + "I" + objIssueType.GetIssueTypeId().ToString();

					//issue type node
					aryTreeNodes.Add(new TreeNode(strIssueTypeKey, strIssueTypeMgKey, objIssueType.GetName(), 
						strEditIssueTypeUrl, true));


					//1.2.1 fields management 
					string strFieldsMgKey = strIssueTypeKey + "U0";
					// Sub-menus U0 to U3 hang under each issue type key; the U0, U1W0 and U1W1
					// keys are rebuilt in section 2 to attach loaded rows.
					aryTreeNodes.Add(new TreeNode(strFieldsMgKey, strIssueTypeKey, "Fields Management", strFieldConfigUrl, true));

					//1.2.2 workflow management
					string strWorkflowMgKey = strIssueTypeKey + "U1";
					
					string strWorkflowMgUrl = ITAPath.WorkflowManage_Manage + strIssueTypeQueryString;
										
					aryTreeNodes.Add(new TreeNode(strWorkflowMgKey, strIssueTypeKey, "Workflow Management",
						strWorkflowMgUrl, true));
			
					// workflow state
					string strWorkflowStateKey = strWorkflowMgKey + "W0";
					string strWorkflowStateListUrl = ITAPath.WorkflowManage_StateList + strIssueTypeQueryString;
					
					aryTreeNodes.Add(new TreeNode(strWorkflowStateKey, strWorkflowMgKey, "States", 
						strWorkflowStateListUrl, true));
					
					
					//workflow transition
					string strWorkflowTransitionKey = strWorkflowMgKey + "W1";
					
					string strWorkflowTransitionListUrl = ITAPath.WorkflowManage_TransitionList + strIssueTypeQueryString;
								
					aryTreeNodes.Add(new TreeNode(strWorkflowTransitionKey, strWorkflowMgKey, "Transitions",
						strWorkflowTransitionListUrl, true));
					
					//1.2.3 form management
					string strFormKey = strIssueTypeKey + "U2";
					string strFormUrl = ITAPath.FormManage_Edit + strIssueTypeQuery;
					aryTreeNodes.Add( new TreeNode( strFormKey, strIssueTypeKey, "Form Management", strFormUrl, false ) );

					//1.2.4 notification
					string strNotificationKey = strIssueTypeKey + "U3";
					string strNotificationUrl = ITAPath.NotificationManage_List + strIssueTypeQuery;
					aryTreeNodes.Add( new TreeNode( strNotificationKey, strIssueTypeKey, "Notification Management", strNotificationUrl, false ) );
				}

				//2.get fields, states, and transitions
				ProjectTreeAccess objProjectTreeAccess = new ProjectTreeAccess(m_objDbProvider);
				DataResultTable objDtFieldsConfigs = objProjectTreeAccess.LoadFieldConfiguration(m_iProjectId);
				//2.1 linked under fields management
				for(int i = 0; i < objDtFieldsConfigs.GetRows().Count; i++)
				{
					int iIssueTypeId = objDtFieldsConfigs.GetRow(i).GetInt32("IssueTypeId");
					int iFieldConfigId = objDtFieldsConfigs.GetRow(i).GetInt32("FieldConfigurationId");
					string strFieldName = objDtFieldsConfigs.GetRow(i).GetString("FieldName");
					bool bCanAddRules = objDtFieldsConfigs.GetRow(i).GetBoolean("CanAddRules");
					//node url
					string strFieldUrl;
					// Passes IsFromIssueType=1, while the transition field links in section 2.4
					// use a different page and pass 0.
					strFieldUrl = ITAPath.FieldConfiguration_FieldRuleList + "?FieldConfigurationId=" + iFieldConfigId + "&IsFromIssueType=1";
					string strFieldKey = strIssueTypeMgKey + "I" + iIssueTypeId + "U0" + "F" + iFieldConfigId;
							
					// Fields that accept rules link to their rule list. Otherwise the node still
					// links when its name equals the name of field 4, which is loaded again for
					// each such row. Any other field gets a JavaScript alert instead of a URL.
					if (bCanAddRules == true)
					{
						//Field node
						aryTreeNodes.Add(new TreeNode(strFieldKey, strIssueTypeMgKey + "I" + iIssueTypeId + "U0", strFieldName, 
							strFieldUrl, false));
					}
					else
					{
						Field objField = new Field(4, m_objDbProvider);
						if (strFieldName == objField.GetFieldName())
						{
							aryTreeNodes.Add(new TreeNode(strFieldKey, strIssueTypeMgKey + "I" + iIssueTypeId + "U0", strFieldName, 
								strFieldUrl, false));
						}
						else
						{
							aryTreeNodes.Add(new TreeNode(strFieldKey, strIssueTypeMgKey + "I" + iIssueTypeId + "U0", strFieldName, 
								enumTreeEventType.JsEvent, "alert('Rules cannot be added to this field.');", false));
						}
					}
				}

                
				//2.2 linked under workflow management state node level
				DataResultTable objDtStates = objProjectTreeAccess.LoadStates(m_iProjectId);
				for (int i=0; i<objDtStates.GetRows().Count; i++)
				{
					// Example: project 5, issue type 2 and state 9 give key P5M2I2U1W0S9 under the
					// States node P5M2I2U1W0.
					int iIssueTypeId = objDtStates.GetRow(i).GetInt32("IssueTypeId");
					int iStateId = objDtStates.GetRow(i).GetInt32("WorkflowStateId");
					string strStateName = objDtStates.GetRow(i).GetString("StateName");

					//node url
					string strStateKey = strIssueTypeMgKey + "I" + iIssueTypeId + "U1W0" + "S" + iStateId;
					string strStateQueryString = "?StateId=" + iStateId;
					string strEditStateUrl = ITAPath.WorkflowManage_StateEdit + strStateQueryString;


					//state node
					aryTreeNodes.Add(new TreeNode(strStateKey, strIssueTypeMgKey + "I" + iIssueTypeId + "U1W0",
						strStateName, strEditStateUrl, false));
				}

				//2.3 linked under 
				DataResultTable objDtTransitions = objProjectTreeAccess.LoadTransitions(m_iProjectId);
				for (int i=0; i<objDtTransitions.GetRows().Count; i++)
				{
					// Each transition gets a node under U1W1 plus three fixed children: K0 Edit,
					// K1 Set Permission and K2 Field Rules. The K2 key is what section 2.4
					// attaches its field rows to.
					int iIssueTypeId = objDtTransitions.GetRow(i).GetInt32("IssueTypeId");
					int iTransitionId = objDtTransitions.GetRow(i).GetInt32("WorkflowTransitionId");
					string strTransitionName = objDtTransitions.GetRow(i).GetString("TransitionName");
					
					//node url
					string strTransitionKey = strIssueTypeMgKey + "I" + iIssueTypeId + "U1W1" + "T" + iTransitionId;
					string strTransitionQueryString = "?TransitionId=" + iTransitionId;
					string strEditTransitionUrl = ITAPath.WorkflowManage_Transition + strTransitionQueryString;


					//transition node
					aryTreeNodes.Add(new TreeNode(strTransitionKey, strIssueTypeMgKey + "I" + iIssueTypeId + "U1W1",
						strTransitionName, strEditTransitionUrl, false));

					//edit url
					string strEditKey = strTransitionKey + "K0";
					string strEditTransitionUrlString = ITAPath.WorkflowManage_TransitionEdit + strTransitionQueryString;
					aryTreeNodes.Add(new TreeNode(strEditKey, strTransitionKey, "Edit", 
						strEditTransitionUrlString, false));

					
					//permission set
					string strPermissionSetKey = strTransitionKey + "K1";
					string strPermissionSetUrl = ITAPath.WorkflowManage_PermissionSet + strTransitionQueryString;
					aryTreeNodes.Add(new TreeNode(strPermissionSetKey, strTransitionKey, "Set Permission",
						strPermissionSetUrl, false));

					//transition fields management
					string strTransitionFieldsKey = strTransitionKey + "K2";
					string strTransitionFieldsUrl = ITAPath.WorkflowManage_FieldList + strTransitionQueryString;
					aryTreeNodes.Add(new TreeNode(strTransitionFieldsKey, strTransitionKey, "Field Rules",
						strTransitionFieldsUrl, true));
				}

				//2.4 linked under transition fields
				DataResultTable objDtTransitionFields = objProjectTreeAccess.LoadTransitionFields(m_iProjectId);
				for (int i=0; i<objDtTransitionFields.GetRows().Count; i++)
				{
					// Rows hang under the transition's K2 node added in 2.3, so the issue type and
					// transition IDs have to match those rows. Example: type 2, transition 4 and
					// field configuration 11 give P5M2I2U1W1T4K2R11.
					int iIssueTypeId = objDtTransitionFields.GetRow(i).GetInt32("IssueTypeId");
					int iTransitionId = objDtTransitionFields.GetRow(i).GetInt32("WorkflowTransitionId");
					int iFieldId = objDtTransitionFields.GetRow(i).GetInt32("FieldConfigurationId");
					string strFieldName = objDtTransitionFields.GetRow(i).GetString("FieldName");
					
					//node url
					string strFieldKey = strIssueTypeMgKey + "I" + iIssueTypeId + "U1W1" + "T" + iTransitionId + "K2"
						+ "R" + iFieldId;
					string strFieldUrl = ITAPath.WorkflowManage_FieldRule
						+ "?FieldConfigurationId=" + iFieldId + "&IsFromIssueType=0";
					//field node
					aryTreeNodes.Add(new TreeNode(strFieldKey, strIssueTypeMgKey + "I" + iIssueTypeId + "U1W1"
						+ "T" + iTransitionId + "K2", strFieldName, strFieldUrl,
						false));
				}

				//3. construct tree
				objTree = new Tree(aryTreeNodes);
			}
			catch(ITAException itaEx)
			{
				// Errors from loading rethrow to the caller, so no partial tree is returned.
				throw itaEx;
			}
			catch(Exception e)
			{
				throw e;
			}   
			
			return objTree;
		}
	}
}
