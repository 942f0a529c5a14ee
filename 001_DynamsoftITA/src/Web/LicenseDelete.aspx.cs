/*
 * Confirmation page for deleting one license. Page_Load reads LicenseId from the request and loads
 * the license to show its serial number in the prompt. It redirects to the error page, with the
 * license list as the return target, when the id is missing, not positive, or the license fails to
 * load. Yes deletes the license and returns to the list, and No returns without changes. Each
 * database step opens its own provider and closes and disposes it in finally.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	public class LicenseDelete : System.Web.UI.Page
	{
		#region C# Designer generated field
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected System.Web.UI.HtmlControls.HtmlImage Img1;
		#endregion

		string ERRORMESSAGEPREFIX = "Error deleting license: ";
		string ERRORPREFIX = "Error: ";

		/// <summary>
		/// Stays -1 if parsing throws; a missing parameter converts to 0. Both values fail the
		/// greater-than-zero check and lead to the invalid-id error.
		/// </summary>
		int m_iLicenseIdToDel = -1;


		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Runs on every load, including the postback from Yes, so DeleteLicense works on
				// the id read again from the request.
				m_iLicenseIdToDel = System.Convert.ToInt32(this.Page.Request.Params["LicenseId"]);
			}
			catch(Exception excp)
			{
			}

			DbProvider dbProvider = null;
			if(m_iLicenseIdToDel > 0)
			{
				try
				{
					dbProvider = new DbProvider();
					
					License objLicense = new License(m_iLicenseIdToDel, dbProvider);
					// The serial number is HTML-encoded because it is written into the label's
					// markup.
					lblComfirm.Text = "Delete the serial number \"" + 
						HttpUtility.HtmlEncode(objLicense.GetSerialNumber()) + "\"?";
				}
				catch(Dynamsoft.ITA.Framework.ITAException ite)
				{	
					UrlHelper.RedirectErrorPage(ERRORMESSAGEPREFIX + ite.Message, "SystemSettingManage/LicenseList.aspx");
				}
				catch(System.SystemException se)
				{
					lblComfirm.Text = ERRORPREFIX + se.Message;

					UrlHelper.RedirectErrorPage(lblComfirm.Text, "SystemSettingManage/LicenseList.aspx");
				}
				finally
				{
					if(dbProvider != null)
					{
						dbProvider.CloseConnection();
						dbProvider.Dispose();
					}
				}
			}
			else
			{
				Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(ERRORMESSAGEPREFIX + "invalid license id!", "SystemSettingManage/LicenseList.aspx");
			}
		}

		/// <summary>
		/// Relies on m_iLicenseIdToDel having been set by Page_Load, which runs before the button
		/// click handlers in the page lifecycle.
		/// </summary>
		void DeleteLicense()
		{
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();

				License objLicense = new License(m_iLicenseIdToDel, dbProvider);
				objLicense.Delete();
			}
			catch(Dynamsoft.ITA.Framework.ITAException ite)
			{	
				UrlHelper.RedirectErrorPage(ERRORMESSAGEPREFIX + ite.Message, "SystemSettingManage/LicenseList.aspx");
			}
			catch(System.SystemException se)
			{
				lblComfirm.Text = ERRORPREFIX + se.Message;
				UrlHelper.RedirectErrorPage(lblComfirm.Text, "SystemSettingManage/LicenseList.aspx");
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
					dbProvider.Dispose();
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
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Deletes first and then returns to the license list.
		/// </summary>
		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteLicense();
			UrlHelper.Redirect("SystemSettingManage/LicenseList.aspx");
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("SystemSettingManage/LicenseList.aspx");
		}

	}
}
