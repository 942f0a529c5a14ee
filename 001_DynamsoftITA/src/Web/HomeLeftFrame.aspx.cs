/*
 * Page with no server-side logic: OnInit attaches an empty Page_Load, so the output comes entirely
 * from the page markup.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// HomeLeftFrame 的摘要说明。
	/// </summary>
	public class HomeLeftFrame : System.Web.UI.Page
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
