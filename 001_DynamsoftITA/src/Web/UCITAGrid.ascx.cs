/*
 * Wraps an ITAGrid in a user control so that a page can set the grid's source, width and new-item
 * URL through this control. The Source, TableWidth and NewUrlString setters forward values
 * straight to the inner grid. The getters read values held in text boxes, such as the sort
 * expression, the key, and a value in the grid. Page_Load marks the grid as having a parent
 * control, gives it this control's ID as PreID, and reapplies the stored width.
 */
namespace Dynamsoft.ITA.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Dynamsoft.ITA.Business;
	using Dynamsoft.ITA.Framework;
	using Dynamsoft.ITA.UISupport;

	/// <summary>
	///		Summary description for UCITAGrid.
	/// </summary>
	public class UCITAGrid : System.Web.UI.UserControl
	{
		protected Dynamsoft.ITA.Framework.ITAGrid grdControl;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.TextBox changeColumnSeatInfo;
		protected System.Web.UI.WebControls.TextBox RadioValue;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		private Dynamsoft.ITA.Framework.GridInfo _Source;
		protected System.Web.UI.WebControls.TextBox TextBoxValueInGrid;
		/// <summary>
		/// Defaults to "100"; Page_Load copies it to the grid on every load, even if no page sets
		/// TableWidth.
		/// </summary>
		private String tableWidth="100";

		/// <summary>
		/// Setting Source stores the value and hands it to the grid at once, so the grid has its
		/// data before Page_Load runs.
		/// </summary>
		public Dynamsoft.ITA.Framework.GridInfo Source
		{
			get { return _Source;}
			set 
			{ 
				_Source=value;
				grdControl.Source=value;
			}
		}

		public String TableWidth
		{
			get { return  tableWidth;}
			set { tableWidth=value; grdControl.TableWidth=value;}
		}
		public string GetSortInfo()
		{
			return txtSortExpression.Text;
		}
		public string GetTextBoxValueInGrid()
		{
			return  TextBoxValueInGrid.Text;
		}
		
		/// <summary>
		/// Write-only; the value is not kept here and lives only on the inner grid.
		/// </summary>
		public string NewUrlString
		{
			set
			{
				grdControl.NewUrlString = value;
			}
		}
		public string GetKeyInGrid()
		{
			return  Key.Text;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// PreID takes this control's ID, which likely lets the inner grid link its state to
			// this instance.
			grdControl.PreID=this.ID;
			grdControl.IsHaveParentControl=true;
			grdControl.TableWidth=tableWidth;		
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
