/*
 * A page that adds notification receivers to events of one issue type in a project or project
 * template. The target comes from the query parameters IssueTypeId, ProjectOrTemplateId and
 * IsTemplate, and an optional NotificationId preselects an event. Every request checks that the
 * issue type exists and sets up the tree. Only the first request fills the event list and the user
 * and group drop-downs. Save checks the email and membership first, then adds every chosen kind of
 * receiver to each selected event and goes back to the notification list.
 */
namespace Dynamsoft.ITA.Web {
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

/// <summary>
///		ProjectManage_NotificationManage_NotificationReceiverAdd 的摘要说明。
/// </summary>
public class NotificationReceiverAdd: System.Web.UI.Page
{
	protected System.Web.UI.WebControls.Label lblPageTitle;
	protected System.Web.UI.WebControls.Label lblErrMessage;
	protected System.Web.UI.WebControls.ListBox lstEvents;
	protected System.Web.UI.WebControls.DropDownList ddlUsers;
	protected System.Web.UI.WebControls.DropDownList ddlGroups;
	protected System.Web.UI.WebControls.Label lblErrEmail;
	protected System.Web.UI.WebControls.LinkButton btnSave;
	protected System.Web.UI.WebControls.LinkButton btnCancel;
	protected System.Web.UI.HtmlControls.HtmlInputCheckBox ckCreator;
	protected System.Web.UI.HtmlControls.HtmlInputCheckBox ckAssignee;
	protected System.Web.UI.WebControls.Label lbl;
	protected System.Web.UI.HtmlControls.HtmlInputText txtEmailAddress;
	protected System.Web.UI.WebControls.Label lblEvent;
	protected TreeView tvwProject;

	private string ERRORMESSAGEPREFIX_ADD="Error adding receiver: ";
	private string ERRORPREFIX="Error: ";

	/// <summary>
	/// The error label is cleared before the checks, so messages they write survive to rendering.
	/// </summary>
	private void Page_Load(object sender, System.EventArgs e)
	{	
		lblErrMessage.Text="";

		//Check parameters
		CheckIssueTypeIsExist();

		//Load Tree data
		LoadTreeData();	

		this.lblPageTitle.Text="Add Notification Receiver";

		// 在此处放置初始化页的用户代码
		if (!IsPostBack)
		{
			this.lblErrEmail.Text="";
			MyInit();
		}
	}		

	

	/// <summary>
	/// Check if the issuetype is exist
	/// </summary>
	private void CheckIssueTypeIsExist()
	{
		DbProvider db=null;
		// The flag lets the redirect happen in finally, after the connection has been closed.
		EnumFlag EnumMyFlag=EnumFlag.Init;

		try
		{
			db = new DbProvider();
			// The IssueType object is built only to see whether its constructor throws. A missing
			// or non-numeric IssueTypeId fails in int.Parse, which shows a message but does not
			// redirect.
			IssueType it=new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")),db);		
		}
		catch(ITAException ite)
		{
			lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
			if(ite.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist)
			{
				EnumMyFlag=EnumFlag.NotExistException;				
			}

		}
		catch(Exception se)
		{
			lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + se.Message);
		}
		finally
		{
			if(db!=null)
			{
				db.CloseConnection();
			}	
			// Only the "issue type does not exist" error leads to the error page; other errors let
			// the page render with the message.
			if(EnumMyFlag==EnumFlag.NotExistException)
			{
				UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");							
			}

		}
	}
	/// <summary>
	/// MyInit
	/// </summary>
	private void MyInit()
	{
		DbProvider db=null;
		EnumFlag EnumMyFlag=EnumFlag.Init;

		try
		{
			db = new DbProvider();

			//Bind Events
			lstEvents.Items.Clear();
			// Each list item shows an event name and carries its notification id as the value.
			Notifications ns=new Notifications(int.Parse(UrlHelper.GetParameter("IssueTypeId")),db);
			NotificationArray na=ns.GetAllNotifications();
			for (int i=0; i<na.Count; i++)
			{
				Notification n=na.Get(i);
				lstEvents.Items.Add(new ListItem(n.GetEventName(),n.GetNotificationId().ToString()));					
			}
			// The event from NotificationId is preselected only if it belongs to this issue type.
			if (lstEvents.Items.FindByValue(UrlHelper.GetParameter("NotificationId"))!=null )
			{
				lstEvents.Items.FindByValue(UrlHelper.GetParameter("NotificationId")).Selected=true;					
			}
			//Bind Users

			ddlUsers.Items.Clear();
			// "none" with value "0" is a sentinel; AddReceiver skips a user or group whose value
			// is "0".
			ddlUsers.Items.Add(new ListItem("none","0"));
			UserArray UserList = null;

			// IsTemplate decides whether members come from the project template or from the
			// project.
			if( this.GetIsTemplate())
			{
				ProjectTemplate proTemplate = new ProjectTemplate(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")) ,db);
				UserList = proTemplate.GetProjectTemplateMemberUsers();
			}
			else
			{
				Project pro = new Project(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")) ,db);
				UserList = pro.GetProjectMemberUsers();
			}	
			for (int i=0; i<UserList.Count; i++)
			{
				User u=UserList.Get(i);
				ddlUsers.Items.Add(new ListItem(u.GetUserName(),u.GetUserId().ToString()));
			}

			//Bind Groups

			ddlGroups.Items.Clear();
			ddlGroups.Items.Add(new ListItem("none","0"));
			GroupArray GroupList = null;

			if( this.GetIsTemplate())
			{
				ProjectTemplate proTemplate = new ProjectTemplate(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")) ,db);
				GroupList = proTemplate.GetProjectTemplateMemberGroups();
			}
			else
			{
				Project pro = new Project(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")) ,db);
				GroupList = pro.GetProjectMemberGroups();
			}	
						
			for (int i=0; i<GroupList.Count; i++)
			{
				Group g=GroupList.Get(i);
				ddlGroups.Items.Add(new ListItem(g.GetName(),g.GetGroupId().ToString()));
			}

			EnumMyFlag=EnumFlag.Success;			
		}
		catch(ITAException ite)
		{			
			lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
			EnumMyFlag=EnumFlag.ITAException;							
		}
		catch(SystemException se)
		{
			lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + se.Message);
			EnumMyFlag=EnumFlag.SystemException;			
		}
		finally
		{	
			if(db!=null)
			{
				db.CloseConnection();
			}	
			// Only a SystemException redirects to the error page, back toward the list. An
			// ITAException stays on the page with its message.
			if(EnumMyFlag==EnumFlag.SystemException)
			{
				UrlHelper.RedirectErrorPage(lblErrMessage.Text,
								"ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
			}
		}
	}

	/// <summary>
	/// Example result: "IssueTypeId=5&amp;IsTemplate=True&amp;ProjectOrTemplateId=9". The values
	/// are copied from the current query string as they stand.
	/// </summary>
	private string GetUrlParameter_withIssueType()
	{
		string startUrl="";
		startUrl += "IssueTypeId=" + UrlHelper.GetParameter("IssueTypeId");
		startUrl += "&IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
		startUrl += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
		return startUrl;
	}

	private bool GetIsTemplate()
	{
		// Only the exact string "True" counts, because == compares case-sensitively; "true" or a
		// missing parameter gives false.
		if(UrlHelper.GetParameter("IsTemplate") == "True")
			return true;
		else 
			return false;	
	}

	/// <summary>
	/// Errors such as an unparsable id are shown in the label, and the page still loads.
	/// </summary>
	private void LoadTreeData()
	{	
		try
		{	this.tvwProject.SetTreeViewParameter( new TreeViewParameter(
			EnumTreeManageNodeType.Project_IssueTypeManage_Notification,
			int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),
			this.GetIsTemplate(),
			int.Parse(UrlHelper.GetParameter("IssueTypeId")) ) );	
		}
		catch(Dynamsoft.ITA.Framework.ITAException ite)
		{
			lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
		}
		catch(Exception se)
		{
			lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + se.Message);
		}
	}

	#region Web 窗体设计器生成的代码
	override protected void OnInit(EventArgs e)
	{
		//
		// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
		//
		InitializeComponent();
		base.OnInit(e);
	}
		
	/// <summary>
	/// 设计器支持所需的方法 - 不要使用代码编辑器修改
	/// 此方法的内容。
	/// </summary>
	private void InitializeComponent()
	{    
		this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
		this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
		this.Load += new System.EventHandler(this.Page_Load);

	}
	#endregion

	

	private void btnCancel_Click(object sender, System.EventArgs e)
	{
		UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
	}



	private void btnSave_Click(object sender, System.EventArgs e)
	{		
		AddReceiver();
	}

	private void AddReceiver()
	{
		DbProvider db=null;
		EnumFlag EnumMyFlag=EnumFlag.Init;

		try
		{
			db = new DbProvider();
			// An empty address is allowed. A non-empty one must pass validation, or the save stops
			// before any change.
			if(this.txtEmailAddress.Value!= "" && !Common.IsValidEmail(this.txtEmailAddress.Value))
			{
				throw new ITAException(EnumITAException.enumReceiverEmailFormatError);
			}

			ProjectPermissions permissions = new ProjectPermissions(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),db);

			// The user and the group are checked for membership before anything is added, so one
			// non-member rejects the whole save. The second argument is true for a user and false
			// for a group.
			if(ddlUsers.SelectedValue !="0" &&
				(permissions.CheckHasProjectPermission(int.Parse(ddlUsers.SelectedValue),true) == false))
			{
				if( this.GetIsTemplate())
				{
					throw new ITAException(EnumITAException.enumTheUserIsNotAProjectTemplateMember );
				}

				else
				{
					throw new ITAException(EnumITAException.enumTheUserIsNotAProjectMember );
				}				
			}

			if(ddlGroups.SelectedValue !="0" &&
				(permissions.CheckHasProjectPermission(int.Parse(ddlGroups.SelectedValue),false) == false))
			{
				if( this.GetIsTemplate())
				{
					throw new ITAException(EnumITAException.enumTheGroupIsNotAProjectTemplateMember );
				}
				else
				{
					throw new ITAException(EnumITAException.enumTheGroupIsNotAProjectMember );
				}				
			}

			// Each selected event gets its own receiver list. Every kind of receiver is added in
			// its own try, so one add that throws does not stop the others and the save still
			// counts as a success.
			for (int i=0; i<lstEvents.Items.Count; i++)
			{	
				if (lstEvents.Items[i].Selected==true)
				{
					NotificationReceivers rs=new NotificationReceivers(int.Parse(lstEvents.Items[i].Value),db);
					//add user receivers
					if (ddlUsers.Items.Count>0 && ddlUsers.SelectedValue !="0" )
					{
						try 
						{
							rs.AddNotificationReceiver(EnumNotificationReceiverType.enumUser,int.Parse(ddlUsers.SelectedValue),"");						
						}
						catch
						{}						
					}
					//add group receivers
					if (ddlGroups.Items.Count>0 && ddlGroups.SelectedValue !="0")
					{
						try
						{
							rs.AddNotificationReceiver(EnumNotificationReceiverType.enumGroup,int.Parse(ddlGroups.SelectedValue),"");							
						}
						catch
						{}						
					}
					//add creator receivers
					if (ckCreator.Checked==true)
					{
						try
						{
							// Creator and assignee receivers carry id 0 and no address; the
							// receiver type alone names them.
							rs.AddNotificationReceiver(EnumNotificationReceiverType.enumCreatedBy ,0,"");														
						}
						catch
						{}						
					}
					//add assignee receivers
					if (ckAssignee.Checked==true)
					{
						try
						{
							rs.AddNotificationReceiver(EnumNotificationReceiverType.enumAssignedTo ,0,"");																					
						}
						catch
						{}						
					}
					//add email notification
					if (this.txtEmailAddress.Value!="")
					{
						try
						{
							rs.AddNotificationReceiver(EnumNotificationReceiverType.enumEmailAddress ,0,this.txtEmailAddress.Value);																
						}
						catch
						{}								
					};					
				}
			}
				
			// Success is reached even when no event is selected, so such a save simply returns to
			// the list.
			EnumMyFlag=EnumFlag.Success;		
		}
		catch(ITAException ite)
		{			
			lblErrMessage.Text = ERRORMESSAGEPREFIX_ADD + ite.Message;
			EnumMyFlag=EnumFlag.ITAException;							
		}
		
		catch(Exception e)
		{
			lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);			
			EnumMyFlag=EnumFlag.SystemException;						
		}
		finally
		{			
			if(db!=null)
			{
				db.CloseConnection();
			}			
			// Success returns to the notification list and a system error goes to the error page.
			// An ITAException keeps the user on this page with the message.
			if(EnumMyFlag==EnumFlag.Success)
			{
				UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
			}
			else if(EnumMyFlag==EnumFlag.SystemException)
			{
				UrlHelper.RedirectErrorPage(lblErrMessage.Text);
			}
		}
	}
}
}
