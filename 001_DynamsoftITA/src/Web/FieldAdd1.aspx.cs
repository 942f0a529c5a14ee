/*
 * First step of adding a field. The user picks a data type with radio buttons. Next redirects to
 * FieldAdd2 with the chosen EnumFieldDataType as an integer in NewFieldType, and Cancel returns to
 * the field list. Nothing is stored by this page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;
namespace Dynamsoft.ITA.Web
{
	public partial class  FieldAdd1 : System.Web.UI.Page
	{
        #region Controls
        protected Label lblErrMessage;
		protected RadioButton radString;
        protected RadioButton radUser;
        protected RadioButton radHtml;
        protected RadioButton radPlainText;
        protected RadioButton radInteger;
        protected RadioButton radDecimal;
        protected RadioButton radDate;
        protected LinkButton btnNext;
        protected RadioButton radDateTime;
        protected LinkButton btnCancel;
        #endregion

        #region Binding
        /// <summary>
        /// Nothing to bind: the selection is read from the radio buttons' posted state when Next is
        /// clicked.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
       
        }
        #endregion

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Click and Load handlers are attached
		/// before those events can fire.
		/// </summary>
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
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
	       
		#endregion

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect("FieldManage/FieldList.aspx");
        }

        private void btnNext_Click(object sender, System.EventArgs e)
        {
            // Convert.ToInt32 turns the enum into its underlying integer, which is the form the
            // next page reads from the query string.
            UrlHelper.Redirect("FieldManage/FieldAdd2.aspx?NewFieldType=" + System.Convert.ToInt32(GetSelectedFieldType()));
        }

        /// <summary>
        /// The buttons are checked in a fixed order, and the first checked one wins. If none is
        /// checked, the assert fires and the method falls back to enumDateTime.
        /// </summary>
        private EnumFieldDataType GetSelectedFieldType()
        {
            if (radString.Checked)
            {
                return EnumFieldDataType.enumString;

            }
            else if (radUser.Checked)
            {
                return EnumFieldDataType.enumUser;

            }
            else if (radHtml.Checked)
            {
                return EnumFieldDataType.enumHTML;

            }
            else if (radPlainText.Checked)
            {
                return EnumFieldDataType.enumPlainText;

            }
            else if (radInteger.Checked)
            {
                return EnumFieldDataType.enumInteger;

            }
            else if (radDecimal.Checked)
            {
                return EnumFieldDataType.enumDecimal;

            }
            else if (radDate.Checked)
            {
                return EnumFieldDataType.enumDate;

            }
            else if (radDateTime.Checked)
            {
                return EnumFieldDataType.enumDateTime;

            }
            else
            {
                AssertHelper.Assert(false, "invalid radio selections");

            }
            // Reached only when no radio button was checked and the assert returned.
            return EnumFieldDataType.enumDateTime;

        }

	}
}
