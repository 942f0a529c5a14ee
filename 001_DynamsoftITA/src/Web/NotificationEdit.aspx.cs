/*
 * Edits one email notification of an issue type, reading NotificationId, IssueTypeId, IsTemplate
 * and ProjectOrTemplateId from the query string. Every request first checks that the issue type
 * exists and points the tree view at it; only the first request fills the form through MyInit.
 * Built-in events (issue edited, commented, created or state changed) show a fixed description,
 * and any other event type is treated as custom, with a field list and a value. Saving writes the
 * name, the custom field and value, the email format and the comment flag through
 * Notification.SetNotificationInfo, then returns to the notification list with the same three
 * query parameters.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for NotificationEdit.
	/// </summary>
	public class NotificationEdit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.DropDownList ddlEmailFormat;
		protected System.Web.UI.WebControls.CheckBox ckIncludeComment;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.Label lblWhenContect;
		protected Dynamsoft.ITA.Web.TreeView tvwProject;
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.HtmlControls.HtmlInputText txtName;
		protected System.Web.UI.WebControls.DropDownList ddlValue;
		protected System.Web.UI.WebControls.Label lblField;
		protected System.Web.UI.WebControls.Label lblValue;
		protected System.Web.UI.HtmlControls.HtmlImage imgCalendar;

		protected System.Web.UI.HtmlControls.HtmlInputHidden txtValue;
		protected System.Web.UI.WebControls.DropDownList ddlField;
		protected System.Web.UI.HtmlControls.HtmlInputText txtDateFormat;
		protected System.Web.UI.HtmlControls.HtmlInputHidden txtFieldType;
		protected System.Web.UI.HtmlControls.HtmlTableRow trDescription;
		protected System.Web.UI.HtmlControls.HtmlTableRow trEventField;
		protected System.Web.UI.HtmlControls.HtmlTableRow trFieldValue;
		private bool isCustomEvent =false;
		private string ERRORPREFIX="Error: ";
		private string ERRORMESSAGEPREFIX_DELETE="Error editing notification: ";

		/// <summary>
		/// Only the text true, in any letter case, marks a template; every other value gives false.
		/// </summary>
		private bool GetIsTemplate()
		{
			if(UrlHelper.GetParameter("IsTemplate").ToLower()=="true")
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.lblErrMessage.Text="";
			this.lblPageTitle.Text = HttpUtility.HtmlEncode("Edit Event");

			// The issue type is checked before LoadTreeData points the tree at it, and a missing
			// type redirects to the error page.
			CheckIssueTypeIsExist();

			// Get project node collection of current user
			this.LoadTreeData(); 
		
			if(!this.IsPostBack)
			{	
				MyInit();
			}			
		}

		private void CheckIssueTypeIsExist()
		{
			DbProvider objDbProvider=null;
			EnumFlag efRtn=EnumFlag.Init;
			try
			{			
				objDbProvider =new DbProvider();
				int id=int.Parse(UrlHelper.GetParameter("IssueTypeId"));
				// Building the IssueType is the whole check: only an ITAException carrying
				// enumIssueTypeNotExist leads to a redirect, and the object is not used
				// afterwards.
				Business.IssueType objIssueType=new Business.IssueType(id,objDbProvider);
			}
			catch(ITAException ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
				if(ex.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist)
				{
					efRtn =EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();			
				}			
				// Other failures, such as a non-numeric IssueTypeId, only fill the error label and
				// let the page carry on.
				if(efRtn==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"Admin.aspx");
				}			
			}	
		}
		private void MyInit()//for edit to initialize the form
		{		
			DbProvider objDbProvider=null;
			EnumFlag efRtn=EnumFlag.Init;
			try
			{
				//Create class instances		
				objDbProvider=new DbProvider();
				Business.GeneralConfiguration objGeneralConfiguration=new Business.GeneralConfiguration(objDbProvider);
				txtDateFormat.Value=objGeneralConfiguration.GetDateFormat();

				int iNotificationId=int.Parse(UrlHelper.GetParameter("NotificationId"));
				Business.Notification objNotification=new Business.Notification(iNotificationId,objDbProvider);

				this.txtName.Value=objNotification.GetEventName();

				Business.IssueType objIssueType=new Business.IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")),objDbProvider);
				string strDescription="";
				
				// These are the defaults for a built-in event: the name cannot be edited and only
				// the description row shows. The default branch below reverses all four settings
				// for other event types.
				this.txtName.Disabled=true;
				trDescription.Visible=true;
				trEventField.Visible=false;
				trFieldValue.Visible=false;

				this.isCustomEvent=false;
				switch(objNotification.GetEventType())
				{
					case EnumEventType.enumIssueChanged:
						strDescription="An Email will be sent when an issue is edited.";
						break;
					case EnumEventType.enumIssueCommented:
						strDescription="An Email will be sent when an issue is commented.";
						break;
					case EnumEventType.enumIssueCreated:
						strDescription="An Email will be sent when an issue is created.";
						break;
					case EnumEventType.enumIssueStateChanged:
						strDescription="An Email will be sent when the state of an issue is changed.";
						break;
					// Any event type not listed above takes this branch, not only enumCustomEvent.
					default:
						this.txtName.Disabled=false;
						trDescription.Visible=false;
						trEventField.Visible=true;
						trFieldValue.Visible=true;

						isCustomEvent=true;
						break;
				}
				if(this.isCustomEvent==false)
				{
					this.lblWhenContect.Text=UrlHelper.HtmlEncode(strDescription);
				}
				else
				{
					this.ddlField.Items.Clear();
					Business.Fields objFields=new Business.Fields(objDbProvider);					
					Business.FieldsInIssueType objFieldInIssueTypes=objIssueType.GetFieldsInIssueType();
					Business.FieldInIssueTypeArray objFieldInIssueTypeArray=objFieldInIssueTypes.GetFieldsInIssueTypeNoDateType();//can select anyfield except datetime					
					ListItem item;
					int iFieldCount=objFieldInIssueTypeArray.Count;
					int i;
					for(i=0;i<iFieldCount;i++)
					{
						Business.Field objField=((Business.FieldInIssueType)objFieldInIssueTypeArray.Get(i)).GetField();
						item=new ListItem(objField.GetFieldName(),objField.GetFieldId().ToString());
						this.ddlField.Items.Add(item);

						// If no field matches the stored event field id, the list keeps its
						// default selection.
						if(objField.GetFieldId()==objNotification.GetEventFieldId())
						{							
							this.ddlField.SelectedIndex=i;
						}

						// txtFieldType collects one comma-separated flag per field in list order,
						// so flag i belongs to dropdown item i: 1 for a date or date-time field
						// and 0 otherwise. Starting from an empty value, a non-date field followed
						// by a date field gives 0,1.
						if(this.txtFieldType.Value!="")
						{
							this.txtFieldType.Value+=",";
						}
						if(objField.GetFieldDataType()==EnumFieldDataType.enumDate||objField.GetFieldDataType()==EnumFieldDataType.enumDateTime)						{
							 this.txtFieldType.Value+="1";
						}
						else
						{
							 this.txtFieldType.Value+="0";
						}
					}

					Business.NotificationDetails objNotificationDetails=new Business.NotificationDetails(iNotificationId,objDbProvider);
					Business.NotificationDetailArray objNotificationDetailArray=objNotificationDetails.GetNotificationDetails();
					// Only the first notification detail supplies the value. With none,
					// enumEventDetailNotExist is raised; as an ITAException it only shows in the
					// error label and does not redirect.
					if(objNotificationDetailArray.Count>0)
					{
						txtValue.Value=objNotificationDetailArray.Get(0).GetFieldValue();
					}
					else
					{
						throw new ITAException(EnumITAException.enumEventDetailNotExist);
					}
				}

				ckIncludeComment.Checked=objNotification.GetIsIncludeComment();
				
				ddlEmailFormat.Items.Clear();
				// Value 1 stands for HTML and 0 for plain text, and btnSave_Click maps them back
				// the same way.
				ddlEmailFormat.Items.Add(new ListItem("HTML","1"));
				ddlEmailFormat.Items.Add(new ListItem("Plain Text","0"));
				if(objNotification.GetEmailBodyFormat()==EnumEmailBodyFormat.HTML)
				{
					this.ddlEmailFormat.Items.FindByValue("1").Selected=true;					
				}
				else
				{
					this.ddlEmailFormat.Items.FindByValue("0").Selected=true;
				}				
				efRtn=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
				efRtn=EnumFlag.ITAException;
			}
			catch(System.SystemException ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
				efRtn=EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();			
				}
				if(efRtn==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"ProjectManage/NotificationManage/NotificationList.aspx?"+this.GetUrlParameter_withIssueType());
				}
			}
		}
		/// <summary>
		/// Rebuilds the list page's query string from the current request, for example
		/// IssueTypeId=4&amp;IsTemplate=False&amp;ProjectOrTemplateId=2, so the list opens for the
		/// same issue type.
		/// </summary>
		private string GetUrlParameter_withIssueType()
		{
			string strRtn="";
			strRtn+="IssueTypeId="+UrlHelper.GetParameter("IssueTypeId");
			strRtn+="&IsTemplate="+UrlHelper.GetParameter("IsTemplate");
			strRtn+="&ProjectOrTemplateId="+UrlHelper.GetParameter("ProjectOrTemplateId");
			return strRtn;
		}
		
		/// <summary>
		/// Runs on every request, postbacks included. A missing or non-numeric ProjectOrTemplateId
		/// or IssueTypeId only shows an error.
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
				this.tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Notification,
					int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),this.GetIsTemplate(),int.Parse(UrlHelper.GetParameter("IssueTypeId"))));			
			}
			catch(ITAException ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}		
		}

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
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.ddlField.SelectedIndexChanged += new System.EventHandler(this.ddlField_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?"+this.GetUrlParameter_withIssueType());
		}

		private void btnSave_Click(object sender, System.EventArgs e)			//if click 'save'
		{
			DbProvider objDbProvider=null;
			EnumFlag efRtn=EnumFlag.Init;
			try
			{
				//Create class instances		
				objDbProvider=new DbProvider();
				Business.Notification objNotification=new Business.Notification(int.Parse(UrlHelper.GetParameter("NotificationId")),objDbProvider);

				EnumEmailBodyFormat efEmailBodyFormat=EnumEmailBodyFormat.HTML;
				if(this.ddlEmailFormat.SelectedValue=="1")
				{
					efEmailBodyFormat=EnumEmailBodyFormat.HTML;
				}
				else
				{
					efEmailBodyFormat=EnumEmailBodyFormat.PLAINTEXT;
				}

				// MyInit sets isCustomEvent only on the first request, and a new page object
				// handles each postback. So here the flag starts false and is decided again from
				// the stored event type.
				if(objNotification.GetEventType()==EnumEventType.enumCustomEvent)
				{
					isCustomEvent=true;
				}
				
				if(isCustomEvent)
				{
					// The field id comes from the dropdown, and the value comes from the hidden
					// txtValue input as posted.
					int iFieldId=Convert.ToInt32(this.ddlField.SelectedValue);
					string strValue=txtValue.Value;

					objNotification.SetNotificationInfo(this.txtName.Value,iFieldId,strValue,efEmailBodyFormat,ckIncludeComment.Checked);
				}
				else
				{
					objNotification.SetNotificationInfo(this.txtName.Value,efEmailBodyFormat,ckIncludeComment.Checked);
				}
				efRtn=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				this.lblErrMessage.Text=ERRORMESSAGEPREFIX_DELETE+ ex.Message;	
				efRtn=EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
				efRtn=EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();			
				}
				// An ITAException neither saves nor redirects: the page renders again with the
				// message so the user can retry.
				if(efRtn==EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?"+this.GetUrlParameter_withIssueType());
				}
				else if(efRtn==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
				}
			}		
		}
		
		/// <summary>
		/// Fills the value list for the newly chosen field; the database provider is opened and
		/// closed around InitValue, which uses it.
		/// </summary>
		private void ddlField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider=null;
			try
			{
				//Create class instances		
				objDbProvider=new DbProvider();				
				InitValue(objDbProvider);				
			}
			catch(ITAException ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();			
				}
			}
		}

		private void InitValue(DbProvider objDbProvider)
		{
			this.ddlValue.Items.Clear();

			UISupport.QueryHelper objQueryHelper=new UISupport.QueryHelper(objDbProvider);
			int iFieldId=int.Parse(this.ddlField.SelectedValue);
			Business.Field objField=new Business.Field(iFieldId,objDbProvider);
			if(objField.GetFieldDataType()!=EnumFieldDataType.enumDate&&objField.GetFieldDataType()!=EnumFieldDataType.enumDateTime)			
			{
				this.imgCalendar.Visible=false;				
			}
			else
			{
				this.imgCalendar.Visible=true;
			}
			// The allowed values come from QueryHelper with the flag from GetIsGlobal. They
			// replace the list cleared above, so choices from a previous field do not remain.
			StringArray strAlloweValues=objQueryHelper.GetAllowedValues(iFieldId,GetIsGlobal());
			foreach(string sValue in strAlloweValues)
			{
				this.ddlValue.Items.Add(sValue);
			}			
		}

		private bool GetIsGlobal()
		{
			// The request counts as global when ProjectId is absent or empty in the query string;
			// any non-empty value, even a non-numeric one, counts as a project.
			if(Request.QueryString["ProjectId"]!=null&&Request.QueryString["ProjectId"]!="")
			{
				return false;
			}
			return true;
		}
	}
}
