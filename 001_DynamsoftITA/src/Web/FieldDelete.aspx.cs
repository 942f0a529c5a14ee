/*
 * Confirms and then deletes a custom field whose id comes from the "FieldId" request parameter.
 * Page_Load parses the id, turns away ids that are not above 100, and shows the field's name in a
 * confirmation prompt. btnYes_Click deletes the field and returns to the field list, and
 * btnNo_Click returns without deleting. Each handler opens its own DbProvider and closes it in a
 * finally block. System and not-found failures go to the error page, while other ITAException
 * failures stay on this page.
 */
using System;
using System.Web.UI;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for FieldDelete.
	/// </summary>
	public class FieldDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;

		private string ERRORMESSAGEPREFIX = "Error deleting field ";
		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Read from the request on every load, including postbacks, because the Yes handler runs
		/// after Page_Load and depends on this value.
		/// </summary>
		private int m_iFieldId = -1;

		#region Event processing

		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// A missing parameter converts to 0 and falls through to the invalid-id branch
				// below, while a non-numeric value throws and goes to the error page.
				m_iFieldId = Convert.ToInt32( Page.Request.Params["FieldId"] );
			}
			catch (Exception exception)
			{
				lblComfirm.Text = ERRORPREFIX + exception.Message;
				UrlHelper.RedirectErrorPage(lblComfirm.Text, "FieldManage/FieldList.aspx");
			}

			if (m_iFieldId > 0)
			{
				//get the field information
				EnumFlag eUpdateResult = EnumFlag.Init;
				DbProvider	dbProvider = null;

				// Ids from 1 to 100 are never deleted here and are sent to the error page with
				// that exception's message.
				if( m_iFieldId > 100 )
				{
					try
					{
						dbProvider = new DbProvider();
					
						Field field = new Field( m_iFieldId, dbProvider );

						lblComfirm.Text = "Delete the Custom Field \"" + Server.HtmlEncode(field.GetFieldName()) + "\"?";
					}
					catch (ITAException ae)
					{
						lblComfirm.Text = "Error: " + ae.Message;
						eUpdateResult = EnumFlag.ITAException;

						// Only a not-found failure redirects, and any other ITAException message
						// stays in the confirmation label.
						if( ae.GetExceptionEnum() == EnumITAException.enumFieldNotExist )
							eUpdateResult = EnumFlag.NotExistException;
					}
					catch (Exception exception)
					{
						lblComfirm.Text = ERRORPREFIX + exception.Message;
						eUpdateResult = EnumFlag.SystemException;
					}
					finally
					{
						// The connection is closed before any redirect is attempted.
						if( dbProvider != null )
							dbProvider.CloseConnection();

						if (eUpdateResult == EnumFlag.SystemException || eUpdateResult == EnumFlag.NotExistException)
						{
							UrlHelper.RedirectErrorPage( lblComfirm.Text, "FieldManage/FieldList.aspx" );
						}
					}
				}
				else 
				{
					UrlHelper.RedirectErrorPage("Error: " + new ITAException(EnumITAException.enumFieldDeleteSystemOrCommentFieldFail).Message, "FieldManage/FieldList.aspx");
					return;
				}
			}
			else
			{
				UrlHelper.RedirectErrorPage("Error: invalid field id!", "FieldManage/FieldList.aspx");
			}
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
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect( "FieldManage/FieldList.aspx" );
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			EnumFlag eUpdateResult = EnumFlag.Init;
			// This is set before Delete so that a failure can name the field; if the Field
			// constructor throws, it stays empty in the message.
			string fieldName = "";
			DbProvider	dbProvider = null;

			try
			{
				dbProvider = new DbProvider();

				Field field = new Field( m_iFieldId, dbProvider );
				fieldName = field.GetFieldName();
				field.Delete();

				eUpdateResult = EnumFlag.Success;
			}
			catch (ITAException ae)
			{
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + Server.HtmlEncode(fieldName) + "\": " + ae.Message;
				// Turns the confirmation into an error view by hiding Yes and relabelling No as
				// Return, so the user cannot retry.
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../images/errorIcon.gif";
				eUpdateResult = EnumFlag.ITAException;

				if( ae.GetExceptionEnum() == EnumITAException.enumFieldNotExist )
					eUpdateResult = EnumFlag.NotExistException;
			}
			catch (Exception exception)
			{
				lblComfirm.Text = ERRORPREFIX + exception.Message;
				eUpdateResult = EnumFlag.SystemException;
			}
			finally
			{
				if( dbProvider != null )
					dbProvider.CloseConnection();

				// ITAException failures other than not-found fall through, and the page is shown
				// again with the error view set up above.
				if( eUpdateResult == EnumFlag.Success )
				{
					UrlHelper.Redirect( "FieldManage/FieldList.aspx" );
				}
				else if (eUpdateResult == EnumFlag.SystemException || eUpdateResult == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage( lblComfirm.Text, "FieldManage/FieldList.aspx" );
				}
			}
		}
	}
}
