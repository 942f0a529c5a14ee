/*
 * Second step of adding a field. It reads the chosen data type from the request, shows the type
 * name and, for decimals only, a digit-count list. On save it creates the field through Fields and
 * redirects. Business errors stay on the page, and other errors go to the error page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Business;



namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for FieldAdd2.
	/// </summary>
	public class FieldAdd2 : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.DropDownList ddlDigitNum;
		
		protected System.Web.UI.WebControls.LinkButton		btnSave;
		protected System.Web.UI.WebControls.LinkButton		btnCancel;
		
		protected System.Web.UI.HtmlControls.HtmlInputText		txtName;
		protected System.Web.UI.HtmlControls.HtmlTextArea		txtDescription;
		protected System.Web.UI.HtmlControls.HtmlInputText		txtType;
		
		protected System.Web.UI.HtmlControls.HtmlGenericControl	lblDigitNum;
		
		const string ERRORMESSAGEPREFIX		= "Error adding field: ";
		const string ERRORPREFIX			= "Error: ";
		
		/// <summary>
		/// Set again on every request, including postbacks, because a new page instance is created
		/// for each request.
		/// </summary>
		private Dynamsoft.ITA.Framework.EnumFieldDataType	m_enumFieldDataType;
		
		#region web forms framework
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			int iNewFieldType = -1;
			// A missing parameter converts to 0, which the range check below rejects. Non-numeric
			// text throws and redirects to the error page.
			try{iNewFieldType = System.Convert.ToInt32(this.Page.Request.Params["NewFieldType"]);}
			catch(Exception exp)
			{
				UrlHelper.RedirectErrorPage(exp.Message, "FieldManage/FieldList.aspx");
			}

			// Only types 1 through 8 are accepted. This matches the eight cases in
			// GetFiledTypeString.
			if ( iNewFieldType > 8 || iNewFieldType < 1 )
			{
				UrlHelper.RedirectErrorPage("Error: invalid field data type", "FieldManage/FieldAdd1.aspx");
				return;
			}
			m_enumFieldDataType = (EnumFieldDataType)iNewFieldType;
			if( !this.Page.IsPostBack )
			{
				this.txtType.Value = GetFiledTypeString();

				//set digitNum and digitNum Label's visibility;
				if(m_enumFieldDataType == EnumFieldDataType.enumDecimal)
				{
					// Offers 1 to 6 digits and preselects 2. The list is filled only on the first
					// request and is kept by view state on postbacks.
					for(int i = 1; i <= 6; i++)
					{
						this.ddlDigitNum.Items.Add( new ListItem( i.ToString(), i.ToString() ) );
					}
					ddlDigitNum.Items.FindByValue("2").Selected = true;
				}
				else
				{
					this.lblDigitNum.Visible = false;
					this.ddlDigitNum.Visible = false;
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
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		#endregion

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			DbProvider dbp = null;
			
			EnumFlag flagAdd = EnumFlag.Init;
			
			try
			{
				dbp = new DbProvider();
				
				Fields objFields = new Fields(dbp);
				
				// Non-decimal fields are saved with a digit count of 0.
				int iDigitNum = 0;
				if(m_enumFieldDataType == EnumFieldDataType.enumDecimal)
				{
					iDigitNum = System.Convert.ToInt32(this.ddlDigitNum.SelectedValue);
				}
				// The description is HTML-decoded before it is stored. The name is passed as
				// entered.
				objFields.AddField(this.txtName.Value , System.Web.HttpUtility.HtmlDecode(this.txtDescription.Value) ,m_enumFieldDataType, (short)iDigitNum );

				flagAdd = EnumFlag.Success;

			}
			catch (ITAException exp)
			{
				flagAdd = EnumFlag.ITAException;
				this.lblErrMessage.Text = System.Web.HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX+exp.Message);
			}
			catch (Exception exp)
			{
				flagAdd = EnumFlag.SystemException;
				this.lblErrMessage.Text = System.Web.HttpUtility.HtmlEncode(ERRORPREFIX+exp.Message);
			}
			finally 
			{
				// The connection is closed before any redirect, whether the add succeeded or
				// failed.
				if(dbp != null)
				{
					dbp.CloseConnection();
				}
				if( flagAdd == EnumFlag.Success )
				{
					UrlHelper.Redirect("FieldManage/FieldList.aspx");
				}
				else if(flagAdd == EnumFlag.SystemException)
				{
					// An ITAException leaves the message on this page for the user to correct.
					// Only other exceptions leave the page.
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "FieldManage/FieldList.aspx");
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			//redirect page
			UrlHelper.Redirect("FieldManage/FieldList.aspx");
		}
		
		/// <summary>
		/// Maps the data type to the label shown in txtType. A decimal is shown as "Double". Any
		/// unlisted value asserts and returns an empty string.
		/// </summary>
		private string GetFiledTypeString( )
		{
			string strType = "";
			switch(m_enumFieldDataType)
			{
				case EnumFieldDataType.enumDate:
					strType = "Date";
					break;
				case EnumFieldDataType.enumDateTime:
					strType = "DateTime";
					break;
				case EnumFieldDataType.enumDecimal:
					strType = "Double";
					break;
				case EnumFieldDataType.enumHTML:
					strType = "HTML";
					break;
				case EnumFieldDataType.enumInteger:
					strType = "Integer";
					break;
				case EnumFieldDataType.enumPlainText:
					strType = "PlainText";
					break;
				case EnumFieldDataType.enumString:
					strType = "String";
					break;
				case EnumFieldDataType.enumUser:
					strType = "User";
					break;
				default:
					AssertHelper.Assert(false, "invalid EnumFieldDataType.");
					break;
			}
			return strType;
		}
	}
}
