/*
 * Copies an existing issue under a new title for the current user. On the first request InitTitle
 * shows the source issue's project and title and pre-fills the editable title box with it. Save
 * passes the IssueId query value, the entered title and the current user's id to Issues.CopyIssue
 * and opens the new issue; Cancel returns to the source issue. Failures are routed by kind: a
 * missing issue leads to HomeManage.aspx through the home error page, while other errors mostly
 * return to the source issue through it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for IssueCopy.
	/// </summary>
	public class IssueCopy : HomeBasePage
	{
		private string ERRORMESSAGEPREFIX = "Error copying issue: ";
		
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.TextBox txtTitle;
		protected System.Web.UI.WebControls.Label lbProject;
		protected System.Web.UI.WebControls.Label lbTitle;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				InitHelpLink();
				InitTitle();
			}
		}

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
			btnSave.Click += new System.EventHandler(this.btnSave_Click);
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void InitTitle()
		{
			long lIssueId = -1;
			DbProvider dbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				lIssueId = GetIssueId();	
				dbProvider = new DbProvider();
				
				Dynamsoft.ITA.Business.Issue issue = new Dynamsoft.ITA.Business.Issue(lIssueId, dbProvider);
				
				lbProject.Text = issue.GetProjectName();
				
				String strOldTitle = issue.GetTitle();
				// The label shows the title through Common.FilterHtmlAndScript, while the text box
				// gets the raw title as the default for the copy.
				lbTitle.Text = Common.FilterHtmlAndScript(strOldTitle).ToString();
				txtTitle.Text = strOldTitle;
				
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException itaExpn)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + itaExpn.Message);
				// Both a missing issue and enumUserNoProject count as not-exist and send the user
				// to HomeManage.aspx.
				if(itaExpn.GetExceptionEnum() == EnumITAException.enumIssueNotExist )
				{
					enumFlag = EnumFlag.NotExistException;
				}else if(itaExpn.GetExceptionEnum() == EnumITAException.enumUserNoProject )
				{
					enumFlag = EnumFlag.NotExistException;
				}
				else
				{
					enumFlag = EnumFlag.ITAException;
				}
			}
			catch (System.Exception systemExpn)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + systemExpn.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally 
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				// A system error links back to the source issue; any other ITAException stays on
				// this page with the message in lblErrMessage.
				if (enumFlag == EnumFlag.SystemException )
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId="+lIssueId);
				}
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,"HomeManage.aspx");
				}
			}
		}

		/// <summary>
		/// Throws enumIssueNotExist when IssueId fails Common.IsNumeric or Convert.ToInt64, so
		/// callers treat a bad or missing id as a missing issue.
		/// </summary>
		private long GetIssueId()
		{
			long lIssueId = -1;

			if(!Common.IsNumeric(Request.QueryString["IssueId"]))
			{
				throw new ITAException(EnumITAException.enumIssueNotExist);
			}
			else
			{
				try
				{
					lIssueId = System.Convert.ToInt64(Request.QueryString["IssueId"]);
				}
				catch
				{
					throw new ITAException(EnumITAException.enumIssueNotExist);
				}
			}
			return lIssueId;
		}
		
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			long lNewIssueId = -1;
			long lIssueId = -1;
			EnumFlag enumFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			try
			{	
				
				// The copy is recorded under the id of the signed-in user returned by
				// AccountController.
				Dynamsoft.ITA.Business.User  currentUser = AccountController.GetCurrentUser(); 
				int iUserId = currentUser.GetUserId();

				//Get Issue Id
				lIssueId = GetIssueId();
				
				//Create Issue
				dbProvider = new DbProvider();
				
				Dynamsoft.ITA.Business.Issues issues = new Dynamsoft.ITA.Business.Issues(dbProvider);
				string strOldTitle = txtTitle.Text;


				// The entered title, not the original one, is passed to CopyIssue, which returns
				// the new issue's id.
				lNewIssueId = issues.CopyIssue(lIssueId, strOldTitle, iUserId);

				enumFlag = EnumFlag.Success;
			}
			catch (ITAException itaExpn)
			{
				
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + itaExpn.Message);
				if(itaExpn.GetExceptionEnum()==EnumITAException.enumIssueNotExist )
				{
					enumFlag = EnumFlag.NotExistException;
				}
				else
				{
					enumFlag = EnumFlag.ITAException;
				}
			}
			catch (System.Exception systemExpn)
			{
				
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + systemExpn.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				
				// Success opens the new issue, a missing issue goes home, and any other failure
				// returns to the source issue; lIssueId is still -1 there when the failure came
				// before GetIssueId, such as in GetCurrentUser.
				if (enumFlag == EnumFlag.Success)
				{
					Response.Redirect("IssueInfo.aspx?IssueId="+lNewIssueId);

				}
				else if (enumFlag == EnumFlag.NotExistException)
				{
					
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,"HomeManage.aspx");
				}
				else if (enumFlag == EnumFlag.SystemException || enumFlag == EnumFlag.ITAException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId="+lIssueId);
				}
				else
				{
					Response.Redirect("IssueInfo.aspx?IssueId="+lIssueId);
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			long lIssueId = -1;
			// Cancel never sets Success, so a valid id leaves the flag at Init and the final else
			// redirects to the source issue.
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				lIssueId = GetIssueId();
				
			}
			catch (ITAException itaExpn)
			{
				
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + itaExpn.Message);
				if(itaExpn.GetExceptionEnum() == EnumITAException.enumIssueNotExist )
				{
					enumFlag = EnumFlag.NotExistException;
				}
				else
				{
					enumFlag = EnumFlag.ITAException;
				}

			}
			catch (System.Exception systemExpn)
			{
				
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + systemExpn.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				// No connection is opened here; only the id lookup can fail, and a missing or bad
				// id goes to HomeManage.aspx.
				if (enumFlag == EnumFlag.NotExistException)
				{
					
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "HomeManage.aspx");
				}
				else if (enumFlag == EnumFlag.SystemException || enumFlag == EnumFlag.ITAException)
				{
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId="+lIssueId);
				}
				else
				{
					Response.Redirect("IssueInfo.aspx?IssueId="+lIssueId);
				}
			}
		}

	}
}
