/*
 * Page whose only code attaches an empty Load handler during OnInit, so it adds no logic of its
 * own.
 */
using System;
using System.Web.UI;

namespace Dynamsoft.ITA.Web
{
	public class RuleEdit : Page
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
    }
}
