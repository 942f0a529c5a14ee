/*
 * Lets a user edit a field's name and description on a page opened with a ModifyFieldId parameter.
 * On the first request Page_Load loads the field and fills the form. On every request Page_Load
 * re-reads the id, and btnSave_Click then uses it; this works because ASP.NET raises Load before
 * control click events. Failures that leave nothing to edit send the user to the error page, which
 * links back to the field list, while other business errors stay on the page in lblErrMessage.
 * Each handler opens its own DbProvider and closes it in finally.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
namespace Dynamsoft.ITA.Web
{
	/// <summary>
	///		Summary description for FieldEdit.
	/// </summary>
	public class FieldEdit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.DropDownList ddlDigitNum;
		protected System.Web.UI.HtmlControls.HtmlInputText txtName;
		protected System.Web.UI.HtmlControls.HtmlInputText txtType;
		protected System.Web.UI.HtmlControls.HtmlTextArea txtDescription;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblDigitNum;
		private string ERRORMESSAGEPEFIX = "Error editing field ";
		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Holds the id only for the current request; Page_Load must set it again on each postback.
		/// </summary>
		private int m_iFieldId = -1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			try
			{
				// A missing parameter converts to 0 and so falls to the invalid-id branch below; a
				// non-numeric one throws and goes to the error page.
				this.m_iFieldId = Convert.ToInt32(this.Page.Request.Params["ModifyFieldId"]);
			}
			catch (Exception ex)
			{
				UrlHelper.RedirectErrorPage(ex.Message,"FieldManage/FieldList.aspx");
			}
			
			EnumFlag enumInit = EnumFlag.Init;
			DbProvider objDbProvider = null;
			// Only ids above 100 can be edited. Ids 1 to 100 are refused with the
			// system-or-comment-field message, and 0 or less with an invalid-id message; for
			// example ModifyFieldId=5 gets the first refusal and 0 the second.
			if (this.m_iFieldId > 100)
			{
				try
				{
					// The form is filled only on the first request, so a postback keeps what the
					// user typed.
					if (!this.Page.IsPostBack)
					{
						objDbProvider = new DbProvider();
						Field objField = new Field(this.m_iFieldId,objDbProvider);
						this.txtName.Value = objField.GetFieldName();
						this.txtDescription.Value = objField.GetDescription();
						this.txtType.Value = objField.EnumFieldDataTypeToString();
						// Only decimal fields show the digit count, as a single preselected item;
						// other types hide both the label and the list.
						if (objField.GetFieldDataType().Equals(EnumFieldDataType.enumDecimal))
						{
							this.ddlDigitNum.Items.Clear();
							ListItem li = new ListItem(objField.GetDigitNum().ToString(),objField.GetDigitNum().ToString());
							li.Selected = true;
							this.ddlDigitNum.Items.Add(li);
						}
						else
						{
							this.lblDigitNum.Visible = false;
							this.ddlDigitNum.Visible = false;
						}
					}
				}
				catch(ITAException ex)
				{
					this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
					enumInit = EnumFlag.ITAException;
					if (ex.GetExceptionEnum().Equals(EnumITAException.enumFieldNotExist))
					{
						enumInit = EnumFlag.NotExistException;
					}
				}
				catch(Exception ex)
				{
					this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
					enumInit = EnumFlag.SystemException;
				}
				finally
				{
					if (objDbProvider != null)
					{
						objDbProvider.CloseConnection();
					}
					// Only these two flags redirect; any other ITAException leaves its message on
					// the page.
					if (enumInit.Equals(EnumFlag.SystemException) || enumInit.Equals(EnumFlag.NotExistException))
					{
						UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"FieldManage/FieldList.aspx");
					}
				}
			}
			else
			{
				if (this.m_iFieldId > 0)
				{
					UrlHelper.RedirectErrorPage("Error: " + new ITAException(EnumITAException.enumFieldUpdateSystemOrCommentFieldFail).Message,"FieldManage/FieldList.aspx");
				}
				else
				{
					UrlHelper.RedirectErrorPage("Error: invalid field id!","FieldManage/FieldList.aspx");
				}
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			EnumFlag enumSave = EnumFlag.Init;
			string strFieldName = "";

			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				// Reloads the field by the id read in Page_Load; if it no longer exists, the
				// NotExistException branch redirects.
				Field objField = new Field(this.m_iFieldId,objDbProvider);
				// Read before the update so that the error text names the stored name, not the one
				// typed.
				strFieldName = objField.GetFieldName();
				// Only the name and description are passed; the description is HTML-decoded first,
				// while the name goes as typed. The type and digit count are not saved here.
				objField.SetFieldInfo(this.txtName.Value,HttpUtility.HtmlDecode(this.txtDescription.Value));
				enumSave = EnumFlag.Success;
			}
			catch(ITAException ex)
			{	
				// Both the stored name and the exception message are encoded here.
				this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX + "\"" + HttpUtility.HtmlEncode(strFieldName) + "\": " + HttpUtility.HtmlEncode(ex.Message);
				enumSave = EnumFlag.ITAException;
				if (ex.GetExceptionEnum().Equals(EnumITAException.enumFieldNotExist))
				{
					enumSave = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + ex.Message);
				enumSave = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
				// Success returns to the list, while an ordinary ITAException keeps the user on
				// the form with the message shown.
				if (enumSave.Equals(EnumFlag.Success))
				{
					UrlHelper.Redirect("FieldManage/FieldList.aspx");
				}
				else if (enumSave.Equals(EnumFlag.SystemException) || enumSave.Equals(EnumFlag.NotExistException))
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"FieldManage/FieldList.aspx");
				}
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("FieldManage/FieldList.aspx");
		}

	}
}
