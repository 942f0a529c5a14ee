/*
 * Handles a page that copies an existing query, named by the QueryId URL parameter, into either a
 * chosen project or the general "Queries" list, as a public or private query, under a new name. On
 * every request Page_Load calls MyInit, which loads the source query and rebuilds a read-only path
 * that shows where the source query lives. The name box and both drop-down lists are filled only
 * on the first load, so the user's edits survive postbacks. btnSave_Click calls
 * CopyFromQueryForUser and opens the configure page for the new query, while btnCancel_Click goes
 * back to the query list. Each handler opens its own DbProvider and closes it in finally.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for MoveQuery.
	/// </summary>
	public class MoveQuery : HomeBasePage
	{
		
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected System.Web.UI.HtmlControls.HtmlInputText txtQueryName;
        protected System.Web.UI.WebControls.DropDownList ddlProject;
        protected System.Web.UI.WebControls.DropDownList ddlType;
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblProjectTemplate;
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblType;
        protected System.Web.UI.HtmlControls.HtmlInputText txtDestiny;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Label text is kept across postbacks, so without this reset an error from an earlier
			// request would show again.
			lblErrMessage.Text = "";
			if(!this.Page.IsPostBack)
			{
				InitHelpLink();
			}
			// MyInit runs on postbacks too, and Load fires before the button Click handlers, so
			// the source query is read again on every request.
			MyInit();
		}
		private void MyInit()
		{			
			lblPageTitle.Text = HttpUtility.HtmlEncode("Copy Query");

			DbProvider objDbProvider = null;
			EnumFlag flag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				
				// A missing or non-numeric QueryId makes int.Parse throw, and the general catch
				// reports it. In MyInit only a not-exist error leads to a redirect, so this
				// message stays on the page.
				int iQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
				Query objQuery = new Query(iQueryId,objDbProvider);

				if(!this.Page.IsPostBack)
				{
					// For example, a query named "Open bugs" gives "Copy of Open bugs". The user
					// can edit it before saving.
					txtQueryName.Value = "Copy of "+objQuery.GetName();
				}

				if(!this.Page.IsPostBack)
				{
					// btnSave_Click treats the value "1" as public and any other value as private.
					ListItem li_Public = new ListItem("Public","1");
					ListItem li_Private = new ListItem("Private","0");
					this.ddlType.Items.Add(li_Public);
					this.ddlType.Items.Add(li_Private);
					// Every IsPublic value except "false", in any letter case, preselects Public.
					if(UrlHelper.GetParameter("IsPublic").ToUpper() == "FALSE")
					{
						li_Private.Selected = true;
					}
					else
					{
						li_Public.Selected = true;
					}
				}
				
				if(!this.Page.IsPostBack)
				{
					// The "Queries" entry has value "0". btnSave_Click passes this 0 as the
					// project id and leaves ProjectId out of its redirect URL.
					this.ddlProject.Items.Add(new ListItem("Queries","0"));
					Projects objProjects = new Projects(objDbProvider);
					foreach(Project objProject in objProjects.GetMyAllProjects(AccountController.GetCurrentUser().GetUserId()))
					{
						ListItem li = new ListItem(objProject.GetName(),objProject.GetId().ToString());
						this.ddlProject.Items.Add(li);
						// The entry matching the ProjectId URL parameter is preselected. With no
						// ProjectId, nothing is selected here, so the list shows its first entry,
						// "Queries".
						if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "" && objProject.GetId() == int.Parse(UrlHelper.GetParameter("ProjectId")))
						{
							li.Selected = true;
						}
					}
				}


				// The path shows the source query's current place. For example, private query
				// "Open bugs" in project "Alpha" gives "Alpha/Queries/Private Queries/Open bugs",
				// and a public query with project id 0 gives "Queries/Public Queries/Open bugs".
				string strDestiny = "";
				if(objQuery.GetProjectId() == 0)
				{
					strDestiny += "Queries/";
				}
				else
				{
					Project objProject = new Project(objQuery.GetProjectId(), objDbProvider);
					strDestiny += objProject.GetName()+"/Queries/";
				}
				if(objQuery.GetIsPublic())
				{
					strDestiny += "Public Queries/";
				}
				else
				{
					strDestiny += "Private Queries/";
				}
				strDestiny += objQuery.GetName();

				// Browsers do not post back disabled inputs, so the value is rebuilt on every
				// request rather than read from the form.
				this.txtDestiny.Attributes.Add("disabled","true");
				this.txtDestiny.Value = strDestiny;

				
				flag = EnumFlag.Success;
			}
			catch(ITAException ite)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				flag = EnumFlag.ITAException;
				// Only a missing query becomes NotExistException, and the finally block turns that
				// into a redirect to the home error page. Other ITAExceptions just show their
				// message.
				if(ite.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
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
				// The connection is closed on every path, and before any redirect.
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				if(flag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetReturnUrl());
				}
			}
		}
		private string GetReturnUrl()
		{
			string strReturnUrl = "";
			// ProjectId is added only when it is present and not empty. For example, IsPublic=True
			// and ProjectId=7 give "Queries/QueryList.aspx?IsPublic=True&ProjectId=7".
			if(Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
			{
				strReturnUrl = "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic")+"&ProjectId="+UrlHelper.GetParameter("ProjectId");
			}
			else
			{
				strReturnUrl = "Queries/QueryList.aspx?IsPublic="+UrlHelper.GetParameter("IsPublic");
			}
			return strReturnUrl;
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect(GetReturnUrl());
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// With no current user, the click does nothing at all.
			if(AccountController.GetCurrentUser() != null)
			{
				int iProjectId = 0;
				bool bIsPublic = false;
				DbProvider objDbProvider = null;
				string strQueryName = "";
				EnumFlag flag = EnumFlag.Init;
				int iQueryId = 0;
				try
				{
					objDbProvider = new DbProvider();
				
					int iCopyFromQueryId = int.Parse(UrlHelper.GetParameter("QueryId"));
					Query objQuery = new Query(iCopyFromQueryId,objDbProvider);
					// The name is read early so the ITAException message below can quote the
					// source query.
					strQueryName = objQuery.GetName();

					Queries objQueries = new Queries(AccountController.GetCurrentUser().GetUserId(),objDbProvider);

					// This yields 0 when the "Queries" entry is chosen, which means no project.
					iProjectId = int.Parse(this.ddlProject.SelectedValue);
				
					if(ddlType.SelectedValue == "1")
					{
						bIsPublic = true;
					}
				
					// Returns the id of the new query, which the success redirect uses. The source
					// id is parsed again from the URL here.
					iQueryId = objQueries.CopyFromQueryForUser(int.Parse(UrlHelper.GetParameter("QueryId")),iProjectId,bIsPublic,this.txtQueryName.Value,AccountController.GetCurrentUser().GetUserId());
					flag = EnumFlag.Success;
				}
				catch(ITAException ite)
				{
					lblErrMessage.Text = "Error copying query \""+HttpUtility.HtmlEncode(strQueryName)+"\": "+ite.Message;
					flag = EnumFlag.ITAException;
					// Other ITAExceptions do not cause a redirect, so the user stays on the form
					// and sees the message.
					if(ite.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
					{
						flag = EnumFlag.NotExistException;
					}
				}
				catch(Exception ex) 
				{
					lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
					flag = EnumFlag.SystemException;
				}
				finally
				{
					if(objDbProvider != null)
					{
						objDbProvider.CloseConnection();
					}
					// For example, new query 42 in project 7, public, gives
					// "Queries/QueryConfigure.aspx?QueryId=42&ProjectId=7&IsPublic=True". The bool
					// is written as "True" or "False".
					if(flag == EnumFlag.Success)
					{
						string strRedirectUrl = "";
						if(iProjectId != 0)
						{
							strRedirectUrl = "Queries/QueryConfigure.aspx?QueryId="+iQueryId+"&ProjectId="+iProjectId+"&IsPublic="+bIsPublic;
						}
						else
						{
							strRedirectUrl = "Queries/QueryConfigure.aspx?QueryId="+iQueryId+"&IsPublic="+bIsPublic;
						}
						
						this.RefreshTreeAndRedirect(strRedirectUrl);
					}
					else if(flag == EnumFlag.SystemException ||flag == EnumFlag.NotExistException)
					{
						UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,GetReturnUrl());
					}
				}
			
			}
		}
		/// <summary>
		/// This prefix is used for every error message on this page except the ITAException on
		/// save.
		/// </summary>
		private string ERRORPREFIX = "Error: ";
	}
}
