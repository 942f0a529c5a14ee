/*
 * Shows the users of one group in an ITAGrid, sorted by the expression held in txtSortExpression.
 * InitGrid runs on every request: the first one fills the group list and selects Everyone, and
 * later postbacks filter by whichever group is selected. Errors are shown html-encoded in
 * lblErrMessage, and the database connection is closed in every case.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;


namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for UserList.
	/// </summary>
	public class UserList : System.Web.UI.Page
	{
		
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		
		protected System.Web.UI.WebControls.Label lblErrMessage;
		
		
		protected System.Web.UI.WebControls.DropDownList ddlGroup;
		protected System.Web.UI.HtmlControls.HtmlAnchor btnUserAdd;
		protected System.Web.UI.HtmlControls.HtmlAnchor btnUserRecover;
		
		protected Dynamsoft.ITA.Framework.ITAGrid grdUser;
		private string ERRORPREFIX = "Error: ";	
		#region Page Load
			/// <summary>
			/// The grid source is set again on every request, including postbacks, so a change of
			/// group or sort expression takes effect on the next round trip.
			/// </summary>
			private void Page_Load(object sender, System.EventArgs e)
		{
			InitGrid();
		}
		#endregion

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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		private void InitGrid()
		{		
			DbProvider provider = null;
			// -1 marks that no group has been chosen; the assertion below checks that one of the
			// two branches replaced it.
			int iFilterByGroupId = -1;
			try
			{			
				provider = new DbProvider();

				// check exist
				User user = AccountController.GetCurrentUser();
				// load data only once
				if(! this.Page.IsPostBack)
				{		
					Dynamsoft.ITA.Business.Groups groups = new Dynamsoft.ITA.Business.Groups(provider);
					// fill ddlGroup
					foreach(Dynamsoft.ITA.Business.Group group in groups.GetAllGroups())
					{
						ListItem objListItem = new ListItem(group.GetName(), group.GetGroupId().ToString());
						ddlGroup.Items.Add(objListItem);
					}	
					// group Everyone is the default one	
					{
						// The default filter depends on a group named exactly Everyone; the item
						// is asserted to be non-null before its value is read.
						ListItem objListItem = ddlGroup.Items.FindByText("Everyone");
						AssertHelper.AssertNotNull(objListItem, "ListItem objListItem of Everyone");
						iFilterByGroupId = Convert.ToInt32(objListItem.Value);
						objListItem.Selected = true;
					}
				}
				else
				{
					// An empty group list gives an empty SelectedValue, which Convert.ToInt32
					// rejects with an exception that is caught below.
					iFilterByGroupId = Convert.ToInt32(ddlGroup.SelectedValue);
				}
				AssertHelper.Assert(iFilterByGroupId != -1, "iFilterByGroupId is not a valid group id");

				// populate the user grid
				UserPopulate userPopulate = new UserPopulate(user, provider);
				grdUser.Source = userPopulate.GetUsers(iFilterByGroupId, txtSortExpression.Text);
				
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}	
				finally
				{
					if(provider != null)	//to ensure it is closed
					{
						provider.CloseConnection();
					}
				}
		}

		private void btnUserAdd_Click(object sender, System.EventArgs e)
		{

		}

		private void btnUserRecover_Click(object sender, System.EventArgs e)
		{

		}
	}
}
