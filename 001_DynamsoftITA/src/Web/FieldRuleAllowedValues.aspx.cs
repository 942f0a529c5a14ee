/*
 * Lets a user configure the allowed values of one field rule, identified by the RuleId URL
 * parameter. Every request first reloads the rule's context (field, issue type, field
 * configuration, optional workflow transition, project or template) into page fields and points
 * the navigation tree at that field. On the first request it also sets the title and chooses the
 * input row: a group/user dropdown for user-typed fields, or a free text box for any other type.
 * The grid of current allowed values is bound on every request and bound again after each add,
 * because Load runs before the click handlers. Rule-related "not exist" errors lead to an error
 * page that returns to Admin.aspx, other non-ITA errors to one that returns to the rule list, and
 * any remaining ITA errors are only shown in the error label.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Page for configuring the "AllowedValues" rule of a field.
	/// </summary>
	public class FieldRuleAllowedValues : System.Web.UI.Page
	{
		#region UI ELemet
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		/// <summary>
		/// Its text is passed as the sort expression to both grid populators on every request.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.CheckBox chkShowGroup;
		protected System.Web.UI.WebControls.CheckBox chkExpandGroup;
		protected System.Web.UI.WebControls.TextBox txtValue;
		protected System.Web.UI.WebControls.LinkButton btnAllowedValue;
		protected System.Web.UI.WebControls.DropDownList ddlValue;
		protected System.Web.UI.WebControls.LinkButton btnAllowedUser;
		protected System.Web.UI.WebControls.Label lblMessage;
		protected TreeView tvwProject;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdGroup;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdValue;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdUser;
		protected System.Web.UI.WebControls.LinkButton btnReturn;
		protected System.Web.UI.WebControls.LinkButton btnUserReturn;
		#endregion 
		/// <summary>
		/// Bound by InitGrid either to allowed users and groups or to plain allowed values,
		/// depending on the field's data type.
		/// </summary>
		protected ITAGrid grdAllowdValue;
		#region m_values
		/// <summary>
		/// GetParameter fills these context fields from the rule on every request. LoadTreeData,
		/// InitGrid, InitialTitle and GetUrlParameter_withRule read them, so GetParameter must run
		/// first.
		/// </summary>
		private int m_iIssueTypeId;
		private int m_iFieldConfigurationId;
		/// <summary>
		/// These defaults apply if GetParameter throws before assigning them: a template owner, and
		/// the issue-type path in LoadTreeData and in the return URL.
		/// </summary>
		private bool m_isTemplate=true;
		private Field m_objField;
		private EnumFieldsConfigurationFromType m_enumFromType= EnumFieldsConfigurationFromType.enumIssueType;

		private int m_iProjectOrTemplateId;
		/// <summary>
		/// Stays 0 unless the rule comes from a workflow transition.
		/// </summary>
		private int m_iTransitionId;
		/// <summary>
		/// Prefix used by the add and update actions; the load paths use ERRORPREFIX.
		/// </summary>
		private const string ERRORMESSAGEPREFIX = "Error configuring rule \"AllowedValues\": ";
		private const string ERRORPREFIX = "Error: ";
		#endregion
		#region Internal Methods

		#region Event Handles
		#region Page_Load
		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}
		#endregion Page_Load
		#endregion
		#region Initialize
		/// <summary>
		/// The order matters. The label is cleared first so that only this request's errors show.
		/// GetParameter then fills the fields that the tree, title and grid read. The grid is bound
		/// on postbacks too, so it is populated before any click handler runs.
		/// </summary>
		private void Initialize()
		{
			ClearErrorInformation();
			GetParameter();
			LoadTreeData();
			// The title and input row are set only on the first request. On postbacks the controls
			// keep their state, and btnAllowedUser_Click refreshes the dropdown itself.
			if(!IsPostBack)
			{
				InitialTitle();
				InitialValueType();
			}
			InitGrid();
		}
		#endregion

		#region InitialTitle
		private void InitialTitle()
		{
			DbProvider objProvider = null;
			try
			{
				objProvider = new DbProvider();
				// m_objField comes from GetParameter, and the name is HTML-encoded before it goes
				// into the label.
				lblPageTitle.Text = HttpUtility.HtmlEncode( "Allowed Values Rule of Field \"" + m_objField.GetFieldName() + "\"");

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex1)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex1.Message);
			}
			finally
			{
				if(objProvider !=null)
					objProvider.CloseConnection();
			}
		}
		#endregion
		#region InitialValueType
		private void InitialValueType()
		{
			// The flag records which failure path ran, so the finally block redirects only after
			// the connection is closed.
			EnumFlag flag = EnumFlag.Init;
			DbProvider oProvider =null;
			try
			{
				oProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), oProvider );
				// User-typed fields get the group/user dropdown and the show/expand group check
				// boxes; any other type gets only the free text row.
				if(objRule.GetField().GetFieldDataType()== EnumFieldDataType.enumUser)
				{
					tdGroup.Visible = true;
					tdUser.Visible = true;
					tdValue.Visible = false;
					InitialDdlValue(objRule);
					InitialShowOrExpandGroup(objRule);
				}
				else
				{
					tdGroup.Visible = false;
					tdUser.Visible = false;
					tdValue.Visible = true;

				}

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				// A missing rule, field, transition, issue type, project or template cannot be
				// handled on this page, so these send the user to Admin.aspx. Any other
				// ITAException keeps its message in the label and the page stays.
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExistInTranstion ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExistInIssueType ||
					ex.GetExceptionEnum()== EnumITAException.enumTransitionNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectOrTemplateNotExist || 
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist
					)
				{
					flag = EnumFlag.NotExistException;
				}
				
			}
			catch(System.Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{
				if(oProvider!=null)
					oProvider.CloseConnection();
				if(flag == EnumFlag.SystemException)
				{
					// Non-ITA failures go to an error page whose return link is the rule list for
					// this field configuration.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
				}
				else if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}

			}
		}
		#endregion


		#region "void InitialShowOrExpandGroup(Rule objRule)"
		/// <summary>
		/// Copies the rule's stored show-group and expand-group settings into the two check boxes;
		/// UpdateAllowedUser writes them back.
		/// </summary>
		private void InitialShowOrExpandGroup(Rule objRule)
		{
			chkShowGroup.Checked = objRule.GetIsShowGroup();
			chkExpandGroup.Checked = objRule.GetIsExpand();
		}
		#endregion

		#region "void InitialDdlValue(Rule objRule)"
		/// <summary>
		/// Fills the dropdown with only those groups and users that the rule does not already
		/// allow.
		/// </summary>
		private void InitialDdlValue(Rule objRule)
		{
			DbProvider oProvider=null;
			UserArray arrayUser = null;
			GroupArray arrayGroup = null;
			string strGroupTest = "";
			string strGroupID = "";
			string strUserTest="";
			string strUserID="";
			try
			{
				oProvider = new DbProvider();
				arrayUser = objRule.GetUsersNotInAllowedValue();
				arrayGroup = objRule.GetGroupsNotInAllowedValue();
				ddlValue.Items.Clear();
				// Blank first entry with the value "0"; AddAllowedValueUser rejects it with
				// enumRuleAllowedValueCannotNone.
				ddlValue.Items.Add(new ListItem("","0"));
				foreach(Group objGroup in arrayGroup)
				{
					strGroupTest = objGroup.GetName() + "(Group)";
					// The value encodes kind and id: a group with id 7 becomes "G_7" and a user
					// with id 7 becomes "U_7". AddAllowedValueUser splits the value back apart on
					// the underscore. Groups are listed before users.
					strGroupID = "G_"+ objGroup.GetGroupId().ToString();
					ddlValue.Items.Add(new ListItem(strGroupTest,strGroupID));
				}
				
				foreach(User objUser in arrayUser)
				{
					strUserTest = objUser.GetUserName() + "(User)";
					strUserID = "U_"+objUser.GetUserId().ToString();
					ddlValue.Items.Add(new ListItem(strUserTest,strUserID));
				}

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text =HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			finally
			{
				if(oProvider !=null)
					oProvider.CloseConnection();
			}
		}
		#endregion

		#region "void InitGrid()"
		/// <summary>
		/// Builds the grid source for the current user and this rule, sorted by txtSortExpression.
		/// </summary>
		private void InitGrid()
		{
			EnumFlag flag = EnumFlag.Init;
			DbProvider objProvider =null;
			try
			{
				objProvider = new DbProvider();
				User objCurrentUser= AccountController.GetCurrentUser();
				AllowedValuePopulate objAllowedValuePopulate = new AllowedValuePopulate(objCurrentUser, GetRuleId(),objProvider);				
				if(m_objField.GetFieldDataType()==EnumFieldDataType.enumUser)
				{
					grdAllowdValue.Source = objAllowedValuePopulate.GetAllowdValueUser(txtSortExpression.Text);
				}
				else
				{					
					grdAllowdValue.Source = objAllowedValuePopulate.GetAllowdValue(txtSortExpression.Text);
				}

				
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				// Same not-exist handling as InitialValueType, except that enumRuleNotExist is not
				// in this list, so that error only leaves its message in the label.
				if(ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExistInIssueType ||
					ex.GetExceptionEnum()== EnumITAException.enumTransitionNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist
					)
				{
					flag = EnumFlag.NotExistException;	
				}

			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{
				if(objProvider !=null)
					objProvider.CloseConnection();	
				if(flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
				}
				else if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}

		}
		#endregion
		#region private void ClearErrorInformation()
		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
		}
		#endregion
		#region private void LoadTreeData()
		/// <summary>
		/// Chooses the tree node from where the rule was configured: either the issue type's field
		/// configuration, or a workflow transition's field rules, which also needs m_iTransitionId.
		/// Errors here only fill the label.
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
				if(m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId,m_iFieldConfigurationId));
				}
				else
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId,m_iTransitionId,m_iFieldConfigurationId));
				}

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}
		#endregion
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.chkShowGroup.CheckedChanged += new System.EventHandler(this.chkShowGroup_CheckedChanged);
			this.chkExpandGroup.CheckedChanged += new System.EventHandler(this.chkExpandGroup_CheckedChanged);
			this.btnAllowedValue.Click += new System.EventHandler(this.btnAllowedValue_Click);
			this.btnAllowedUser.Click += new System.EventHandler(this.btnAllowedUser_Click);
			this.btnReturn.Click += new System.EventHandler(this.btnReturn_Click);
			this.btnUserReturn.Click += new System.EventHandler(this.btnUserReturn_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		#region int GetRuleId()
		/// <summary>
		/// Returns 0 when RuleId is missing, empty, non-numeric or outside the Int32 range; the
		/// conversion exception is swallowed.
		/// </summary>
		private int GetRuleId()
		{
			int iReturn =0;
			if((UrlHelper.GetParameter("RuleId")!=null)&&(UrlHelper.GetParameter("RuleId")!=""))
			{
				try
				{
					iReturn = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));

				}
				catch(Exception)
				{

				}

			}
			return iReturn;
		}

		#endregion
		#region private void GetParameter()
		/// <summary>
		/// Loads the rule and derives every context field from it; Initialize calls this before
		/// anything else on every request.
		/// </summary>
		private void GetParameter()
		{
			EnumFlag flag = EnumFlag.Init;
			DbProvider objProvider  =null;
			try
			{
				objProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), objProvider );
				m_objField = objRule.GetField();
				
				m_iIssueTypeId = objRule.GetIssueTypeId();
				m_iFieldConfigurationId = objRule.GetFieldConfigurationId();
				m_enumFromType = objRule.GetFromType();
				// For rules from a workflow transition, the field configuration id identifies a
				// FieldInTransition, whose transition id the tree needs. Issue-type rules use 0.
				if(m_enumFromType ==EnumFieldsConfigurationFromType.enumWorkflowTransition)
				{
					FieldInTransition objFieldInTransition = new FieldInTransition(m_iFieldConfigurationId, objProvider);
					m_iTransitionId = objFieldInTransition.GetWorkflowTransitionId();
				}
				else
				{
					m_iTransitionId = 0;
				}
				// The issue type supplies the owning project or template id and whether it is a
				// template; the tree parameter uses both.
				IssueType objIssueType = new IssueType(m_iIssueTypeId,objProvider);
				m_iProjectOrTemplateId =  objIssueType.GetProjectOrTemplateId();
				m_isTemplate = objIssueType.GetIsProjectTemplate();
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text =HttpUtility.HtmlEncode( ERRORPREFIX + ex.Message);
				// ITA errors outside the not-exist list leave the flag as ITAException. The
				// finally block ignores that flag, so the page keeps rendering with the message.
				flag = EnumFlag.ITAException;
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExistInTranstion ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExistInIssueType ||
					ex.GetExceptionEnum()== EnumITAException.enumTransitionNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist
					)
				{
					flag = EnumFlag.NotExistException;
				}


			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{
				if(objProvider!=null)
					objProvider.CloseConnection();
				if(flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
				}
				else if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}
		}
		/// <summary>
		/// Builds the query string for the rule list. For example, field configuration 12 from an
		/// issue type gives "FieldConfigurationId=12&amp;IsFromIssueType=1"; any other from-type
		/// gives IsFromIssueType=0.
		/// </summary>
		private string GetUrlParameter_withRule()
		{
			string strRequestParameter = "";
			strRequestParameter += "FieldConfigurationId="+ m_iFieldConfigurationId;
			if(m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
			{
				strRequestParameter +="&IsFromIssueType=1";
			}
			else
			{
				strRequestParameter +="&IsFromIssueType=0";
			}
			return strRequestParameter;
		}
		#endregion
		#endregion


		#region Form Event Handles
		/// <summary>
		/// Adds the selected group or user, then refills the dropdown so the added entry drops out
		/// of it. The grid is rebuilt because the InitGrid call from Page_Load ran before this
		/// handler.
		/// </summary>
		private void btnAllowedUser_Click(object sender, System.EventArgs e)
		{
			ClearErrorInformation();
			AddAllowedValueUser();
			InitialValueType();
			InitGrid();
		}


		#region "void AddAllowedValueUser()"
		private void AddAllowedValueUser()
		{
			DbProvider oProvider = null;
			EnumFlag flag = EnumFlag.Init;
			try
			{
				oProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), oProvider);
				// An empty selected value, such as from an empty list, skips the add but still
				// counts as success.
				if(ddlValue.SelectedValue!="")
				{
					// Value of ddlValue is "prefix_ID": G for group, U for user
					if(ddlValue.SelectedValue=="0")
					{
						throw new ITAException(EnumITAException.enumRuleAllowedValueCannotNone);
					}
					// For "U_15" this gives the prefix "U" and the id 15, which leads to
					// AddAllowedUser(15). Any prefix other than "U" goes to AddAllowedGroup.
					string[] strTemp =  ddlValue.SelectedValue.Split('_');
					string	strPrefix = strTemp[0].ToString();

					int iValue=0;
					try
					{
						// If the id part is missing or not numeric, the exception is swallowed and
						// iValue stays 0.
						iValue =Convert.ToInt32(strTemp[1].ToString());

					}
					catch(Exception)
					{

					}
					if(strPrefix == "U")
					{
						objRule.AddAllowedUser(iValue);
					}
					else
					{
						objRule.AddAllowedGroup(iValue);
					}

				}
				flag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = ERRORMESSAGEPREFIX + ex.Message;
				flag = EnumFlag.ITAException;
				// Only a missing rule redirects here. Other ITA errors, such as choosing the blank
				// entry, stay on the page with their message.
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist)
				{
					flag = EnumFlag.NotExistException;
				}

			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{

				if(oProvider !=null)
					oProvider.CloseConnection();
				if(flag == EnumFlag.SystemException)
				{
					// Here a non-ITA failure returns straight to the rule list without showing an
					// error page.
					UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
				}
				else if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}

			}

		}
		#endregion

		#region btnAllowedValue_Click
		/// <summary>
		/// Adds the typed value, then rebuilds the grid, since the grid bound during Page_Load was
		/// built before the add.
		/// </summary>
		private void btnAllowedValue_Click(object sender, System.EventArgs e)
		{
			ClearErrorInformation();
			AddAllowedValue();
			InitGrid();
		}
		#endregion


		#region "void AddAllowedValue()"
		private void AddAllowedValue()
		{
			DbProvider oProvider=null;
			EnumFlag flag = EnumFlag.Init;
			try
			{
				// Blank or whitespace-only input is rejected before any connection is opened; the
				// value is stored trimmed.
				if(txtValue.Text.Trim()=="")
				{
					throw new ITAException(EnumITAException.enumRuleAllowedValueCannotNone);

				}
				oProvider = new DbProvider();

				Rule objRule = new Rule(GetRuleId(), oProvider);
				objRule.AddAllowedValue(txtValue.Text.Trim ());
				// Cleared only after a successful add. On failure the exception skips this line,
				// and the text stays so it can be corrected.
				txtValue.Text = "";
				flag = EnumFlag.Success;

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = ERRORMESSAGEPREFIX + ex.Message;
				flag = EnumFlag.ITAException;
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist)
				{
					flag = EnumFlag.NotExistException;
				}


			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{

				if(oProvider !=null)
					oProvider.CloseConnection();
				if(flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
				}
				else if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}

			}

		}
		#endregion
		#region "void chkShowGroup_CheckedChanged(object sender, System.EventArgs e)"
		private void chkShowGroup_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateAllowedUser();
		}
		#endregion

		#region "void chkExpandGroup_CheckedChanged(object sender, System.EventArgs e)"
		private void chkExpandGroup_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateAllowedUser();
		}
		#endregion

		#region "void UpdateAllowedUser()"
		/// <summary>
		/// Saves the states of both check boxes together, whichever one changed. The argument order
		/// is expand first, then show.
		/// </summary>
		private void UpdateAllowedUser()
		{
			DbProvider objProvider=null;
			EnumFlag flag = EnumFlag.Init;
			try
			{
				objProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), objProvider);
				objRule.SetAllowedUserOrGroupsRuleInfo(chkExpandGroup.Checked, chkShowGroup.Checked);
				flag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text =ERRORMESSAGEPREFIX + ex.Message;
				flag = EnumFlag.ITAException;
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExistInTranstion ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExistInIssueType ||
					ex.GetExceptionEnum()== EnumITAException.enumTransitionNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumFieldsFieldNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum()== EnumITAException.enumProjectOrTemplateNotExist || 
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist
					)
				{
					flag = EnumFlag.NotExistException;
				}


			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{

				if(objProvider !=null)
					objProvider.CloseConnection();
				if(flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
				}
				else if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}

		}
		#endregion

		/// <summary>
		/// Both return buttons go to the same rule list for this field configuration.
		/// </summary>
		private void btnReturn_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
		}

		private void btnUserReturn_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
		}
		#endregion
	}
}
