/*
 * Lets a user create either a new project or a project template, depending on whether the
 * IsTemplate query parameter equals "True". On the first request MyInit sets the page title and,
 * in project mode, fills two parallel drop-down lists from all stored project templates. Save
 * posts back to AddProject, which writes the record and then redirects to the add-info page with
 * the new id. Each database step opens its own DbProvider and closes it in a finally block before
 * any redirect. ITAException errors are shown in the label on the page, while other exceptions
 * send the user to the error page.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for ProjectAdd.
	/// </summary>
	public class ProjectAdd : System.Web.UI.Page
	{
		/// <summary>
		/// Prefixes for ITAException messages raised in AddProject; GetIsTemplate decides which one
		/// is used.
		/// </summary>
		private string ERRORADDMESSAGEPREFIX_Project = "Error adding project: ";
		private string ERRORADDMESSAGEPREFIX_ProjectTemplate = "Error adding project template: ";


		private string ERRORPREFIX = "Error: ";

		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.DropDownList ddlProjectTemplate;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnSave;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblProjectTemplate;
		protected System.Web.UI.HtmlControls.HtmlInputText txtProjectName;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblTemplateDescription;
		protected System.Web.UI.WebControls.DropDownList ddlProjectTemplateDescription;
		protected System.Web.UI.HtmlControls.HtmlTableRow trTemplateDescription;
		protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlGenericControl TemplateIntroduction;
		//The templateId of the  JAVA SE Proj Type
		public int iProjectTemplateId = 2;
		public string iAgileTemplate = ((int)EnumProjectTemplate.enumAgileTeamProjectTemplate).ToString();
		public string iTeamTemplate = ((int)EnumProjectTemplate.enumTeamProjectTemplate).ToString();
		/// <summary>
		/// Application root path; it is set only in MyInit, so it is filled on the first request
		/// and not on postbacks.
		/// </summary>
		public string Path;

		private bool GetIsTemplate()
		{
			// Only the exact string "True" selects template mode; "true", "1" or a missing
			// parameter all mean project mode.
			if(UrlHelper.GetParameter("IsTemplate") == "True")
			{
				return true;
			}
			return false;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Cleared on every request, so an error message from an earlier postback is not shown
			// again.
			this.lblErrMessage.Text = "";
			
			// The title and lists are built only on the first request; on postback the lists are
			// not rebuilt, so the user's template choice reaches AddProject.
			if( !this.Page.IsPostBack)
			{
				this.MyInit();
			}
		}

		private void MyInit()
		{
            this.Path = UrlHelper.GetApplicationPath();
			// AddProject ignores the template picker in template mode, so the picker and its
			// description row are hidden.
			if(this.GetIsTemplate())
			{
				ddlProjectTemplate.Visible = false;
				lblProjectTemplate.Visible = false;
				trTemplateDescription.Visible = false;
				lblPageTitle.Text = HttpUtility.HtmlEncode("Add Project Template");
			}
			else
			{
				lblPageTitle.Text = HttpUtility.HtmlEncode("Add Project");
				this.InitddlProjectTemplate();
			}
		}
		private void InitddlProjectTemplate()
		{
			DbProvider dbProvider = null;
			
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();
                
				ProjectTemplates prjTemplates = new ProjectTemplates(dbProvider);
					
				ProjectTemplateArray prjTemplateArray = prjTemplates.GetAllProjectTemplates();
				
				// Both lists are filled in the same order with the same values, so
				// GetProjectTemplateDescription can find an id's description in
				// ddlProjectTemplateDescription.
				this.ddlProjectTemplate.Items.Clear();
				this.ddlProjectTemplateDescription.Items.Clear();

				// Value "0" means no template; AddProject treats it as a blank new project.
				this.ddlProjectTemplate.Items.Add(new ListItem("none","0"));
				this.ddlProjectTemplateDescription.Items.Add(new ListItem("none","0"));

				for(int i= 0;i<prjTemplateArray.Count;i++)
                {
					ProjectTemplate prjTemplate = prjTemplateArray.Get(i);
					
					this.ddlProjectTemplate.Items.Add(new ListItem(prjTemplate.GetName(), prjTemplate.GetId().ToString()));
					// Descriptions are HTML-encoded here because GetProjectTemplateDescription's
					// result is written to InnerHtml.
					this.ddlProjectTemplateDescription.Items.Add(new ListItem(HttpUtility.HtmlEncode(prjTemplate.GetDescription()), prjTemplate.GetId().ToString()));
                }

				//Set template to JAVA SE Proj
				foreach(ListItem item in ddlProjectTemplate.Items)
				{
					// Selects the entry whose value equals iProjectTemplateId, e.g. "2", and shows
					// its description; if no template has that id, nothing is selected here and
					// the description label is not set.
					if(item.Value== this.iProjectTemplateId.ToString())
					{
						item.Selected=true;
						lblTemplateDescription.InnerHtml= GetProjectTemplateDescription(this.iProjectTemplateId);
					}
				}

				enumFlag = EnumFlag.Success;
			}
			catch(ITAException dbException)
			{
                if (this.GetIsTemplate())
				{
					this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + dbException.Message);
				}
				else
				{
					this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + dbException.Message);
				}
				
				enumFlag = EnumFlag.ITAException;
			}
			catch(System.SystemException ex)
			{
				if(this.GetIsTemplate())
				{
					this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				}
				else
				{
					this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				}
				
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
					dbProvider.CloseConnection(); 
				// Only a SystemException redirects, back to ProjectList.aspx with the same
				// IsTemplate value; an ITAException leaves the page shown with the message in
				// lblErrMessage.
				if(enumFlag== EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"ProjectManage/ProjectList.aspx?IsTemplate="+UrlHelper.GetParameter("IsTemplate"));
				}
			}
		}

		override protected void OnInit(System.EventArgs e)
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
			this.btnSave.ServerClick += new System.EventHandler(this.btnSave_ServerClick);
			this.btnCancel.ServerClick += new System.EventHandler(this.btnCancel_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void AddProject()
		{
			DbProvider dbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;

			// Holds the id returned by whichever add call ran; on success it is passed to
			// ProjectAddInfo.aspx.
			int iProjectOrTemplateId = 0;
			try
			{
				dbProvider = new DbProvider();
                int currentUserId = AccountController.GetCurrentUserId();

				if(this.GetIsTemplate())
				{
					ProjectTemplates prjTemplates = new ProjectTemplates(dbProvider);
					
					// The description is HTML-decoded before it is stored, so text typed as "&lt;"
					// is saved as "<".
					iProjectOrTemplateId = prjTemplates.AddProjectTemplate(this.txtProjectName.Value,
						HttpUtility.HtmlDecode(this.txtDescription.Value),
                        currentUserId);
				}
				else
				{
					// Example: with "none" (value "0") a blank project is added; with value "2"
					// the project is copied from template 2.
					if(this.ddlProjectTemplate.SelectedValue == "0")
					{
						Projects prjs = new Projects(dbProvider);
						
						iProjectOrTemplateId = prjs.AddProject(this.txtProjectName.Value,
							HttpUtility.HtmlDecode(this.txtDescription.Value),
                            currentUserId);
					}
					else
					{
						Projects prjs = new Projects(dbProvider);
						
						iProjectOrTemplateId = prjs.CopyFromProjectTemplate(int.Parse(this.ddlProjectTemplate.SelectedValue),
							this.txtProjectName.Value,
							HttpUtility.HtmlDecode(this.txtDescription.Value),
							currentUserId);
					}
				}

				enumFlag = EnumFlag.Success;
			}
			catch(ITAException dbException)
			{
				if(this.GetIsTemplate())
				{
					this.lblErrMessage.Text = ERRORADDMESSAGEPREFIX_ProjectTemplate + dbException.Message;
				}
				else
				{
					this.lblErrMessage.Text = ERRORADDMESSAGEPREFIX_Project + dbException.Message;
				}
				
				enumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
					dbProvider.CloseConnection(); 
				// On success the user goes to ProjectAddInfo.aspx, e.g. with
				// IsTemplate=True&ProjectOrTemplateId=15; an ITAException sets neither branch, so
				// the form stays open showing the message.
				if(enumFlag == EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/ProjectAddInfo.aspx?IsTemplate="
						+UrlHelper.GetParameter("IsTemplate")
						+"&ProjectOrTemplateId="
						+iProjectOrTemplateId);
				}
				else if(enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
				}
			}
		}

		private void btnSave_ServerClick(object sender, System.EventArgs e)
		{
			this.AddProject();
		}

		private void btnCancel_ServerClick(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/ProjectList.aspx?IsTemplate="+UrlHelper.GetParameter("IsTemplate"));
		}
		/// <summary>
		/// Scans the description list for the template id and returns its HTML-encoded text, or an
		/// empty string when the id is absent or the list is empty.
		/// </summary>
		public string GetProjectTemplateDescription(int iTemplateId)
		{
            foreach (ListItem item in this.ddlProjectTemplateDescription.Items)
            {
                if (item.Value == iTemplateId.ToString())
                {
                    return item.Text;
                }
            }
			return "";
		}
		
	}
}
