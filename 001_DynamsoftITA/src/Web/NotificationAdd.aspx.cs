/*
 * Adds a custom notification event to an issue type, with the issue type, template flag and
 * project or template id all read from the query string. Each request first confirms the issue
 * type exists and sends the user to Admin.aspx if it does not. It then points the tree view at
 * that issue type, and only the first request fills the field and email-format lists through
 * MyInit. Changing the field refills the allowed-value list, and saving creates the notification
 * and returns to the notification list. Each step opens its own DbProvider and closes it in a
 * finally block before any redirect.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using Dynamsoft.ITA;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for NotificationAdd.
	/// </summary>
	public class NotificationAdd : System.Web.UI.Page
	{
		protected TreeView tvwProject;
		protected System.Web.UI.WebControls.Label lblName;
        protected System.Web.UI.HtmlControls.HtmlInputText txtName;
		
		protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.DropDownList ddlValue;
        protected System.Web.UI.WebControls.Label lblField;

		protected System.Web.UI.WebControls.Label lblValue;
		
		/// <summary>
		/// Prefix put before exception messages that are shown in lblErrMessage or passed to the
		/// error page.
		/// </summary>
		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Prefix used only by btnSave_Click, for business-layer errors raised while adding the
		/// notification.
		/// </summary>
		private string ERRORMESSAGEPREFIX_DELETE = "Error adding notification: ";

		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgCalendar;

		/// <summary>
		/// Hidden input whose value btnSave_Click stores as the notification's trigger value,
		/// instead of reading ddlValue.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden txtValue;
        /// <summary>
        /// Hidden input that MyInit builds as one comma-separated flag per entry in ddlField, in
        /// the same order: 1 for a date or date-time field, 0 otherwise.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden txtFieldType;

		private bool GetIsTemplate()
		{
			// The comparison ignores case, so IsTemplate=TRUE or True counts as a template, and
			// any other value gives false.
			if (UrlHelper.GetParameter("IsTemplate").ToLower() == "true")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		protected System.Web.UI.WebControls.DropDownList ddlField;
		protected System.Web.UI.WebControls.DropDownList ddlEmailFormat;
		protected System.Web.UI.WebControls.CheckBox ckIncludeComment;
        protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;

		/// <summary>
		/// Carries the date format from the general configuration and is set only on the first
		/// request.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputText txtDateFormat;

		/// <summary>
		/// The existence check runs before the tree load, so a missing issue type redirects away
		/// first. The tree is rebuilt on every request, but the lists are filled only on the first
		/// one, so postbacks keep the user's selections.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			lblErrMessage.Text = "";
			lblPageTitle.Text = HttpUtility.HtmlEncode("Add Event");
            CheckIssueTypeIsExist();
            LoadTreeData();
			if (!IsPostBack)
			{
				MyInit();
			}
		}

		private void CheckIssueTypeIsExist()
		{
            DbProvider objDbProvider = null;
			EnumFlag eFlag=EnumFlag.Init;
			try
			{
				objDbProvider=new DbProvider();
				// The IssueType object is built only so that its constructor throws when the id
				// does not exist. A non-numeric IssueTypeId throws a FormatException, which lands
				// in the general catch.
				IssueType objIssueType=new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")),objDbProvider);
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+exp.Message);
				if(exp.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist)
				{
					eFlag=EnumFlag.NotExistException;
				}
			}
			catch(System.Exception exp)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
				// Only a missing issue type redirects, to Admin.aspx; any other error leaves its
				// message on the page. The redirect comes after the connection is closed.
				if(eFlag==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}
			}
		}

        private void MyInit()
        {
            DbProvider objDbProvider = null;
            EnumFlag eFlag = EnumFlag.Init;
            try
            {
                objDbProvider = new DbProvider();

                GeneralConfiguration objGeneralConfig = new GeneralConfiguration(objDbProvider);

                txtDateFormat.Value = objGeneralConfig.GetDateFormat();

                IssueType objIssueType = new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")), objDbProvider);

                ddlField.Items.Clear();
                Fields objFields = new Fields(objDbProvider);
                FieldsInIssueType fisArray = objIssueType.GetFieldsInIssueType();
                FieldInIssueTypeArray fis = fisArray.GetFieldsInIssueTypeNoDateType();

                int len = fis.Count;
                for (int i = 0; i < len; i++)
                {
                    Field o = fis.Get(i).GetField();
                    // Each list item shows the field name and carries the field id as text, which
                    // btnSave_Click converts back to an int.
                    ListItem li = new ListItem(o.GetFieldName(), o.GetFieldId().ToString());
                    ddlField.Items.Add(li);

                    // A comma goes only between entries: fields of type text, date and number give
                    // 0,1,0.
                    if (txtFieldType.Value != "")
                    {
                        txtFieldType.Value += ",";
                    }
                    if (o.GetFieldDataType() == EnumFieldDataType.enumDate || o.GetFieldDataType() == EnumFieldDataType.enumDateTime)
                    {
                        txtFieldType.Value += "1";
                    }
                    else
                    {
                        txtFieldType.Value += "0";
                    }
                }

                ddlEmailFormat.Items.Clear();
                // The list values 1 and 0 are what btnSave_Click maps back to HTML and plain text.
                ddlEmailFormat.Items.Add(new ListItem("HTML", "1"));
                ddlEmailFormat.Items.Add(new ListItem("Plain Text", "0"));

                eFlag = EnumFlag.Success;
            }
            catch (ITAException exp)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
                eFlag = EnumFlag.ITAException;
            }
            catch (SystemException exp)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
                eFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                // An ITAException only shows its message on this page. A system error, such as a
                // non-numeric IssueTypeId, sends the user to the error page with a way back to the
                // notification list.
                if (eFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
                }
            }
        }

        /// <summary>
        /// Rebuilds the query string that identifies the issue type. For example, IssueTypeId=5,
        /// IsTemplate=false and ProjectOrTemplateId=12 give
        /// IssueTypeId=5&amp;IsTemplate=false&amp;ProjectOrTemplateId=12.
        /// </summary>
        private string GetUrlParameter_withIssueType()
        {
            String parameter = "";
            parameter += "IssueTypeId=" + UrlHelper.GetParameter("IssueTypeId");
            parameter += "&IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
            parameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");

            return parameter;
        }

		/// <summary>
		/// Failures here, including non-numeric ids, are only shown in lblErrMessage and do not
		/// stop the rest of the page.
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Notification, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), int.Parse(UrlHelper.GetParameter("IssueTypeId"))));
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+exp.Message);
			}
			catch(Exception exp)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+exp.Message);
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The handlers are wired in InitializeComponent during Init, so Page_Load and the
			// button handlers are attached before the Load stage.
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
			UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
            DbProvider objDbProvider = null;
			EnumFlag eFlag=EnumFlag.Init;
			try
			{
				objDbProvider=new DbProvider();

                Notifications objNotifications = new Notifications(int.Parse(UrlHelper.GetParameter("IssueTypeId")), objDbProvider);

                string fieldId = ddlField.SelectedValue;
                // Convert.ToInt32 throws on an empty selection, and the general catch turns that
                // into a redirect to the error page.
                int intFieldId = Convert.ToInt32(fieldId);

                String valueId = txtValue.Value;
                EnumEmailBodyFormat emailFormat = EnumEmailBodyFormat.HTML;
                // Any value other than 1 is treated as plain text.
                if (ddlEmailFormat.SelectedValue == "1")
                {
                    emailFormat = EnumEmailBodyFormat.HTML;
                }
                else
                {
                    emailFormat = EnumEmailBodyFormat.PLAINTEXT;
                }

                // Every notification added here has the custom event type.
                objNotifications.AddNotification(txtName.Value, EnumEventType.enumCustomEvent, intFieldId, valueId
                     , emailFormat, ckIncludeComment.Checked);

                eFlag = EnumFlag.Success;
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text=ERRORMESSAGEPREFIX_DELETE + exp.Message;
				eFlag=EnumFlag.ITAException;
			}
			catch(Exception exp)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
				eFlag=EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
				// Success returns to the notification list. A business-layer error keeps the user
				// on this page with the message, and any other error goes to the error page.
				if(eFlag==EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
				}
				else if(eFlag==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
			}
		}

		/// <summary>
		/// Refills ddlValue with the allowed values of the field currently selected in ddlField,
		/// using the caller's open connection.
		/// </summary>
		private void InitValue(DbProvider objDbProvider)
		{
			ddlValue.Items.Clear();
			QueryHelper objQueryHelper=new QueryHelper(objDbProvider);

			int fieldId=int.Parse(ddlField.SelectedValue);
            Field objfield = new Field(fieldId, objDbProvider);
			foreach(string sValue in objQueryHelper.GetAllowedValues(fieldId,GetIsGlobal()))
				ddlValue.Items.Add(sValue);
		}

		/// <summary>
		/// Returns false only when the query string carries a non-empty ProjectId; otherwise the
		/// allowed values are looked up as global.
		/// </summary>
		private bool GetIsGlobal()
		{
			if(Request.QueryString["ProjectId"]!=null && Request.QueryString["ProjectId"]!="")
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs on postback when the field changes. Errors are only shown, and the connection is
		/// closed either way.
		/// </summary>
		private void ddlField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider=new DbProvider();
				InitValue(objDbProvider);
			}
			catch(ITAException exp)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			catch(System.Exception exp)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}
	}
}
