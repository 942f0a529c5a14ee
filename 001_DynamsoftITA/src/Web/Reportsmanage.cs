/*
 * Builds one project's reports menu. It sets up the home tree at the project's report node,
 * appends links to the distribution, trend, aging and average-time reports, and shows the
 * project's name as the page title. All of this runs on every request, postbacks included, and the
 * project id is parsed from the ProjectId parameter each time it is needed.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	public class ReportsManage : HomeBasePage
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnTrendChart;
		protected System.Web.UI.WebControls.LinkButton btnDistributionChar;

		/// <summary>
		/// Starts as null and grows by one DrawNav result per report link; null concatenates as an
		/// empty string, so the first append needs no setup.
		/// </summary>
		protected string strNavText;

		private string ERRORPREFIX = "Error: ";

		private void Page_Load(object sender, System.EventArgs e)
		{
			lblErrMessage.Text = "";
			InitHelpLink();

			HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_Report,GetProjectId(),0,0));

			// Base path given to DrawNav with each relative report URL.
			string appPath = UrlHelper.GetApplicationPath() + "/";
			
			strNavText += UICommon.DrawNav("Reports/Distribution.aspx?ProjectId=" + GetProjectId().ToString(),"Distribution Chart",appPath);
			strNavText += UICommon.DrawNav("Reports/Trend.aspx?ProjectId=" + GetProjectId().ToString(),"Trend Chart",appPath);
			
			
			strNavText += UICommon.DrawNav("Reports/Aging.aspx?ProjectId=" + GetProjectId().ToString(),"Aging Chart",appPath);
			strNavText += UICommon.DrawNav("Reports/Time.aspx?ProjectId=" + GetProjectId().ToString(),"Average Time",appPath);
			

			this.InitPageTitle(this.GetProjectId());
		}

		/// <summary>
		/// Errors are only shown in lblErrMessage, so the page still renders, just without a title;
		/// the connection is closed in finally either way.
		/// </summary>
		private void InitPageTitle(int iProjectId)
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				Project objProject = new Project(iProjectId,objDbProvider);

				// The stored project name is HTML-encoded before it is put into the label text.
				lblPageTitle.Text = "Reports in Project \"" + HttpUtility.HtmlEncode(objProject.GetName()) + "\"";
			}

			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Returns 0 when ProjectId is missing, empty or not an int, because the conversion error
		/// is discarded. For example "12" gives 12, while "x" or "99999999999" give 0.
		/// </summary>
		private int GetProjectId()
		{
			int iProjectId = 0;

			if ( UrlHelper.GetParameter("ProjectId") != null && UrlHelper.GetParameter("ProjectId") != "" )
			{
				try
				{
					iProjectId = Convert.ToInt32(UrlHelper.GetParameter("ProjectId"));
				}
				catch (Exception)
				{
				}
			}

			return iProjectId;
		}
	}
}
