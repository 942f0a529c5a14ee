/*
 * Shows the groups visible to the current user in a grid and reloads them on every request,
 * postbacks included. InitGrid hands the current user and a database provider to GroupPopulate and
 * binds the result, sorted by whatever expression the txtSortExpression text box holds at load
 * time. Errors only appear in the error label; the page is never redirected.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for GroupList.
	/// </summary>
	public class GroupList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected Dynamsoft.ITA.Framework.ITAGrid grdGroup;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		private string ERRORPREFIX="Error: ";
		protected System.Web.UI.HtmlControls.HtmlAnchor btnGroupAdd;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.InitGrid();
			
			
		}
		private void InitGrid()
		{
			DbProvider objDbProvider=null;
			try
			{
				//Create class instances		
				objDbProvider=new DbProvider();

				Business.User objUser=AccountController.GetCurrentUser();
				//init datagrid
				UISupport.GroupPopulate objGroupPopulate=new UISupport.GroupPopulate(objUser,objDbProvider);
				// Because Page_Load calls this on postbacks too, the posted text of
				// txtSortExpression is what gets used here, and an empty value is passed along
				// unchanged.
				this.grdGroup.Source = objGroupPopulate.GetGroups(txtSortExpression.Text);
			}
			catch(ITAException ex)
			{
				// Both catch branches end the same way: the HTML-encoded message is shown and the
				// grid gets no new source, since the assignment above never ran.
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);	
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();			
				}		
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnGroupAdd_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
