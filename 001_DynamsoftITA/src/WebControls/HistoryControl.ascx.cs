using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.WebControls
{
	/// <summary>
	/// The History tab of the issue pages (~/UserControls/History.ascx): who created the issue and
	/// when, the values it was created with, and each later revision with its changed fields.
	/// </summary>
	public class HistoryControl : ITACustomControl
	{
		protected System.Web.UI.WebControls.Label lblCreatedBy;
		protected System.Web.UI.WebControls.Label lblCreatedDate;
		protected System.Web.UI.WebControls.Repeater Repeater_CreateDetail;
		protected System.Web.UI.WebControls.Repeater Repeater_History;
		protected System.Web.UI.WebControls.Label ErrorMessageText;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divHistory;

		private long m_lIssueId;
		private EnumControlState m_enumControlState;
		private IssueHistoryPopulate m_objHistoryPopulate;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				ErrorMessageText.Text = "";
				GetList();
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
			this.Repeater_History.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Repeater_History_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region ITAControl Virtual Method
		public override void FireLoadedControlEventWhenCreateIssue(int iProject,
			                                                       int iIssueTypeId)
		{
			// A new issue has no history yet.
			m_enumControlState = EnumControlState.enumCreate;
			m_lIssueId = -1;
			divHistory.Visible = false;
		}

		public override void FireLoadedControlEventWhenEditIssue(long lIssueId)
		{
			m_enumControlState = EnumControlState.enumEdit;
			m_lIssueId = lIssueId;
		}

		public override void FireLoadedControlEventWhenViewIssue(long lIssueId)
		{
			m_enumControlState = EnumControlState.enumView;
			m_lIssueId = lIssueId;
		}
		#endregion

		#region Private Method
		private void GetList()
		{
			DbProvider provider = null;
			try
			{
				if ((m_enumControlState == EnumControlState.enumView)
					|| (m_enumControlState == EnumControlState.enumEdit))
				{
					provider = new DbProvider();
					m_objHistoryPopulate = new IssueHistoryPopulate(m_lIssueId, provider);

					// Newest revision first, the creation last. The details of each revision
					// are bound in ItemDataBound, while the provider is still open.
					Repeater_History.DataSource = m_objHistoryPopulate.GetEditHistoryInfo();
					Repeater_History.DataBind();

					lblCreatedBy.Text = m_objHistoryPopulate.GetCreatedBy();
					lblCreatedDate.Text = m_objHistoryPopulate.GetCreatedDate();

					Repeater_CreateDetail.DataSource = m_objHistoryPopulate.GetCreateDetail(true);
					Repeater_CreateDetail.DataBind();
				}
			}
			catch (ITAException ex)
			{
				ErrorMessageText.Text += ex.GetExceptionMessage() + "<Br>";
			}
			catch (SystemException ex)
			{
				ErrorMessageText.Text += ex.Message + "<Br>";
			}
			finally
			{
				// "Release the resources!"
				m_objHistoryPopulate = null;
				if (provider!=null)
				{
					provider.CloseConnection();
					provider.Dispose();
					provider = null;
				}
			}
		}
		#endregion

		private void Repeater_History_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
			{
				return;
			}
			long lRev = Convert.ToInt64(DataBinder.Eval(e.Item.DataItem, "Rev"));
			Repeater detail = (Repeater)e.Item.FindControl("Repeater_Detail");
			detail.DataSource = m_objHistoryPopulate.GetEditHistoryDetail(lRev, true);
			detail.DataBind();
		}
	}
}
