using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;


namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Provides a list of licenses for the administrator.
	/// </summary>
	public class LicenseList : System.Web.UI.Page
	{
        #region declaration of constants        
        private string ERRORPREFIX = "Error: ";
        private string ERRORMESSAGEPREFIX = "Error adding license: ";
		#endregion //end declaration of constants

		#region declaration of variables		
		#endregion //end declaration of variables

		#region declaration of web controls
		protected System.Web.UI.WebControls.Label lblErrMessage;

		// links
		protected System.Web.UI.WebControls.LinkButton btnLicenseAdd;
		protected Dynamsoft.ITA.Framework.ITAGrid grdLicense;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.Label lblSerialNumber;
		protected System.Web.UI.WebControls.TextBox txtSerialNumber;
		protected System.Web.UI.WebControls.LinkButton btnReset;
		protected System.Web.UI.WebControls.TextBox Key;

        #endregion// end declaration of web controls

		private void Page_Load(object sender, System.EventArgs e)
		{
            // The message is cleared on every request, so an error shows only on the request that
            // caused it.
            this.lblErrMessage.Text = "";
            // The grid is rebuilt on every load, including postbacks, from a fresh provider.
            this.InitGrid();
		}

		#region InitGrid() to initialize grid
		/// <summary>
		/// init grdLicense control
		/// </summary>
		private void InitGrid()
		{ 
			DbProvider objDbProvider = null;
			try
			{                
				// Each call opens its own provider, and the finally block closes and disposes it
				// whether or not the call fails.
				objDbProvider = new DbProvider();
				Dynamsoft.ITA.UISupport.LicensePopulate objLicensePopulate = new LicensePopulate(objDbProvider);
                
				//GetLicenseGrid method will initialize our grid
				this.grdLicense.Source = objLicensePopulate.GetLicenseGrid();                     
            
			}
			catch(Dynamsoft.ITA.Framework.ITAException ex)
			{
				this.lblErrMessage.Text = System.Web.HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
			}
			catch(System.Exception ex)
			{
				this.lblErrMessage.Text = System.Web.HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
					objDbProvider.Dispose();
				}
			}
		}		
		#endregion //end InitGrid		
		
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
            this.btnLicenseAdd.Click += new System.EventHandler(this.btnLicenseAdd_Click);
			this.btnReset.Click +=new System.EventHandler(this.btnReset_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Local methods
		#region AddSerialNumber() to add new serial number
		/// <summary>
		/// Provides a method to validate and add the new serial number.
		/// </summary>
		private void AddSerialNumber()
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				Dynamsoft.ITA.Business.Licenses objLicenses = new Licenses(objDbProvider);
				// The serial number is trimmed, so leading or trailing spaces are not passed to
				// AddLicense.
				string strSerialNumber = this.txtSerialNumber.Text.Trim();
				
				// To validate serial number and add it to system.
				objLicenses.AddLicense(strSerialNumber);
			}
			catch(ITAException ex)
			{
				// Errors from AddLicense get the add-license prefix. Other errors get the general
				// prefix.
				this.lblErrMessage.Text = this.ERRORMESSAGEPREFIX + ex.Message; 
			}
			catch(System.Exception ex)
			{
				this.lblErrMessage.Text = System.Web.HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
			}
			finally
			{
				// close the connection
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
					objDbProvider.Dispose();
				}
			}
		}
		#endregion //end AddSerialNumber
        #endregion //end local methods

		#region Events of web form
		#region btnLicenseAdd_Click to add serial number
		/// <summary>
		/// add a new serial number
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void btnLicenseAdd_Click(object sender,System.EventArgs e)
		{
			// Page_Load has already filled the grid before this handler runs, so it is filled
			// again after the add to show the new license. AddSerialNumber catches its own errors,
			// so the refresh always runs.
			this.AddSerialNumber();
			this.InitGrid();
			// The text box is cleared even when the add failed. Any error stays in lblErrMessage.
			this.txtSerialNumber.Text = "";			
		} 
		#endregion //end btnLicenseAdd_Click

		#region btnReset_Click to reset added serial number
		/// <summary>
		/// reset added serial number
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void btnReset_Click(object sender, System.EventArgs e)
		{
			// Reset clears only the input and the message. The grid is left as it is.
			this.lblErrMessage.Text = "";
			this.txtSerialNumber.Text = "";
		}
		#endregion //end btnReset_Click
        #endregion //end events of web form
	}
}
