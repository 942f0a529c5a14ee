/*
 * Deletes either one query condition or one query display column as soon as the page loads, then
 * redirects back to the query configuration page. Page_Load picks the action from the
 * QueryConditionId parameter. Each delete method opens a DbProvider, deletes by the id taken from
 * the URL, closes the connection and redirects. The return URL carries the query, project and
 * public flags, with IsShowQueryConditionTab set to True after a condition delete and False after
 * a column delete. On errors the user goes to the home error page, which gets the same return URL.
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
	/// Summary description for QueryConfigureDelete.
	/// </summary>
	public class QueryConfigureDelete : HomeBasePage
	{
		private string ERRORMESSAGEPREFIX_Condition = "Error deleting query condition: ";
		private string ERRORMESSAGEPREFIX_Column = "Error deleting query display column: ";
		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Holds the HTML-encoded error message set by the catch blocks and read in the finally
		/// block of the same delete method.
		/// </summary>
		private string strError ;

		private void Page_Load(object sender, System.EventArgs e)
		{
			InitHelpLink();
			// There is no postback check: every request to this page deletes something, and a
			// request without QueryConditionId is treated as a column delete.
			if(this.GetIsQueryConditions())
			{
				this.DeleteQueryCondition();
			}
			else
			{
				this.DeleteDisplayColumn();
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		private bool GetIsQueryConditions()
		{
			if(Request.QueryString["QueryConditionId"] != null && Request.QueryString["QueryConditionId"] != "")
			{
				return true;
			}
			return false;
		}

		private string GetUrlParameter_withQuery()
		{
			string strURLParameter="";	
			// Each part starts with "&" so the result can follow the IsShowQueryConditionTab
			// parameter; e.g. QueryId=5, ProjectId=3, IsPublic=True gives
			// "&QueryId=5&ProjectId=3&IsPublic=True".
			strURLParameter+="&QueryId="+UrlHelper.GetParameter("QueryId");
			strURLParameter+="&ProjectId="+UrlHelper.GetParameter("ProjectId");
			strURLParameter+="&IsPublic="+UrlHelper.GetParameter("IsPublic");
			strURLParameter+=this.GetUrlParameter_IsFromIssueList();
			return strURLParameter;
		}
		private string GetUrlParameter_IsFromIssueList()
		{
			// IsFromIssueList is passed on only when it is present and non-empty; otherwise the
			// target URL has no such parameter.
			if(Request.QueryString["IsFromIssueList"] != null && Request.QueryString["IsFromIssueList"] != "")
				return "&IsFromIssueList="+UrlHelper.GetParameter("IsFromIssueList");
			return string.Empty;
		}
		private void DeleteQueryCondition()
		{
			DbProvider dbProvider = null;

			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider(); 
                
				// A non-numeric id makes int.Parse throw, and the general catch turns that into a
				// redirect to the home error page.
				int queryConditionId = int.Parse(UrlHelper.GetParameter("QueryConditionId"));

				QueryCondition qc = new QueryCondition(queryConditionId,dbProvider);

				qc.Delete();

				enumFlag = EnumFlag.Success;
			}
			catch(ITAException exDatabase)
			{
				strError = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX_Condition + exDatabase.Message);
				enumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				strError = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection(); 
				}

				if(enumFlag == EnumFlag.Success)
				{
					// True reopens the conditions tab after a condition has been deleted.
					UrlHelper.Redirect("Queries/QueryConfigure.aspx?IsShowQueryConditionTab=True"+this.GetUrlParameter_withQuery());
				}
				else if(enumFlag == EnumFlag.ITAException || enumFlag == EnumFlag.SystemException)
				{
                    UrlHelper.RedirectHomeErrorPage(strError, "Queries/QueryConfigure.aspx?IsShowQueryConditionTab=True" + this.GetUrlParameter_withQuery());
				}
			}
		}
		private void DeleteDisplayColumn()
		{
			DbProvider dbProvider = null;

			EnumFlag enumFlag = EnumFlag.Init;

			try
			{
				dbProvider = new DbProvider(); 
                
				// Parsed from QueryDisplayColumnId; if that parameter is also missing or invalid,
				// the parse fails and the user lands on the error page.
				int queryDisplayColumnId = int.Parse(UrlHelper.GetParameter("QueryDisplayColumnId"));

				QueryDisplayColumn qdc = new QueryDisplayColumn(queryDisplayColumnId,dbProvider);

				qdc.Delete();

				enumFlag = EnumFlag.Success;

				
			}
			catch(ITAException exDatabase)
			{
				strError = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX_Column + exDatabase.Message);
				enumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				strError = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection(); 
				}
				
				if(enumFlag == EnumFlag.Success)
				{
					UrlHelper.Redirect("Queries/QueryConfigure.aspx?IsShowQueryConditionTab=False"+this.GetUrlParameter_withQuery());
				}
				else if(enumFlag == EnumFlag.ITAException || enumFlag == EnumFlag.SystemException)
				{
                    UrlHelper.RedirectHomeErrorPage(strError, "Queries/QueryConfigure.aspx?IsShowQueryConditionTab=False" + this.GetUrlParameter_withQuery());
				}
			}
		}
	}
}
