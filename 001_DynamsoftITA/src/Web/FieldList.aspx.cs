/*
 * Fills the field grid for the current user. On every request it opens a DbProvider, wraps it with
 * the current user in a FieldPopulate, and assigns the grid's Source from one of two GetFields
 * overloads. The connection is closed in finally. The first request also fills the category
 * dropdown. Postbacks read that dropdown to decide whether to filter by category. Errors are shown
 * HTML-encoded in lblErrMessage rather than redirecting.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
namespace Dynamsoft.ITA.Web
{
    //Field List page.
    //Using page: FieldList.aspx.
    public class FieldList : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.DropDownList ddlFieldCategory;
        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
        protected System.Web.UI.WebControls.TextBox txtSortExpression;
        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected Dynamsoft.ITA.Framework.ITAGrid grdField;
        protected System.Web.UI.HtmlControls.HtmlAnchor btnFieldAdd;
        protected System.Web.UI.WebControls.TextBox Key;
        private string ERRORPREFIX = "Error: ";
        private void Page_Load(object sender, System.EventArgs e)
        {
            DbProvider db = null;
            try
            {
                db = new DbProvider();    
                User user=AccountController.GetCurrentUser();
                FieldPopulate fieldPopulate = new FieldPopulate(user,db);
                if(!Page.IsPostBack)
                {
                    // On the first request nothing has been chosen yet, so the unfiltered overload
                    // is used, matching the "All Fields" item that is added below as the selected
                    // one.
                    grdField.Source = fieldPopulate.GetFields(this.txtSortExpression.Text);
                    // Each item's value is the enum's integer as text, so the postback branch can
                    // turn the selection back into an EnumFieldCategory with Convert.ToInt32.
                    ddlFieldCategory.Items.Add(new System.Web.UI.WebControls.ListItem("Custom Fields",((int)EnumFieldCategory.enumUserDefined).ToString()));
                    ddlFieldCategory.Items.Add(new System.Web.UI.WebControls.ListItem("System Fields",((int)EnumFieldCategory.enumSystem).ToString()));
                    ddlFieldCategory.Items.Add(new System.Web.UI.WebControls.ListItem("Common Fields",((int)EnumFieldCategory.enumCommon).ToString()));
                    // "All Fields" has a non-numeric value, so the postback branch must test for
                    // it before converting the selected value to an int.
                    System.Web.UI.WebControls.ListItem liSelectedItem= new System.Web.UI.WebControls.ListItem("All Fields", "All Fields");
                    liSelectedItem.Selected = true;
                    ddlFieldCategory.Items.Add(liSelectedItem);
                }
                else if(ddlFieldCategory.SelectedValue == "All Fields")
                {
                    // The sort text from txtSortExpression is passed on every branch, so sorting
                    // carries across postbacks.
                    grdField.Source = fieldPopulate.GetFields(this.txtSortExpression.Text);
                }
                else
                {
                    grdField.Source = fieldPopulate.GetFields((EnumFieldCategory)Convert.ToInt32(this.ddlFieldCategory.SelectedValue),txtSortExpression.Text);
                }
            }
            catch(ITAException ex) 
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
            }
            catch(Exception ex)
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
            }
            finally
            {
                 // db stays null if the DbProvider constructor itself threw, so the check avoids a
                 // second exception in finally.
                 if(db != null)
                 {
                    db.CloseConnection();
                 }   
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
		
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
