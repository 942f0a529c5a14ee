/*
 * Lets an administrator grant a chosen set of global permissions to a user or group that has none
 * yet. On the first request InitDropDownList fills the user and group lists and picks a default
 * radio button, while InitGrid binds the list of all permissions on every request. On Save the
 * checked permissions are read from the hidden Key and checkBoxValue text boxes, and
 * GlobalPermissionSave validates the selection, stores the assignment and returns to the
 * permission list. Each database step opens its own DbProvider and closes it in finally.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for GlobalPermissionAdd.
	/// </summary>
	public class GlobalPermissionAdd : System.Web.UI.Page
	{
		private string ERRORADDMESSAGEPREFIX = "Error adding global permission: ";
		private string ERRORPREFIX = "Error: ";

		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.WebControls.DropDownList ddlUser;
		protected System.Web.UI.WebControls.DropDownList ddlGroup;
		protected System.Web.UI.HtmlControls.HtmlInputRadioButton radUser;
		protected Dynamsoft.ITA.Framework.ITAGrid grdAddGlobalPermission;
		protected System.Web.UI.WebControls.LinkButton btnCheckAll;
		protected System.Web.UI.WebControls.LinkButton btnUncheckAll;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.HtmlControls.HtmlInputRadioButton radGroup;
		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Lists are filled only on the first request; refilling them on the Save postback
			// would clear the posted selection before btnSave_Click reads it.
			if(!Page.IsPostBack)
			{
				InitDropDownList();
			}
			// The grid source is rebuilt on every request, postbacks included.
			InitGrid();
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
			btnSave.Click += new System.EventHandler(this.btnSave_Click);
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void InitDropDownList()
		{
			DbProvider dbProvider = null;
			
			ArrayList arrList = null;
			ArrayList arrList1 = null;
			try
			{
				dbProvider = new DbProvider();

				Dynamsoft.ITA.UISupport.GlobalPermissionPopulate globalPermissionPopulate = new Dynamsoft.ITA.UISupport.GlobalPermissionPopulate(dbProvider);
				
				arrList = globalPermissionPopulate.GetUserWithoutGlobalPermission();

				arrList1 = globalPermissionPopulate.GetGroupWithoutGlobalPermission();
				
				ddlUser.Items.Clear();
				// Each entry is a string array whose element 0 becomes the item text and element 1
				// its value, the user or group id later read by GlobalPermissionSave.
				for (int i = 0; i != arrList.Count; i++)
				{
					string[] strArr = (string[]) arrList[i];

					ListItem li = new ListItem(strArr[0], strArr[1]);
					ddlUser.Items.Add(li);
				}

				ddlGroup.Items.Clear();
				for (int i = 0; i != arrList1.Count; i++)
				{
					string[] strArr = (string[]) arrList1[i];
		
					ListItem li = new ListItem(strArr[0], strArr[1]);
					ddlGroup.Items.Add(li);
				}

				if(arrList.Count == 0)
				{
					radGroup.Checked = true;
				}
				else
				{
					radUser.Checked = true;
				}

				// With neither users nor groups left, both radios are cleared and Save is disabled
				// and greyed, since there is nobody to assign to.
				if(arrList.Count == 0 && arrList1.Count == 0)
				{
					this.radUser.Checked = false;
					this.radGroup.Checked = false;
					this.btnSave.Enabled = false;
					btnSave.Attributes.Add("Style","color:gray");
				}
			}
			catch (ITAException itaExpn)
			{
				// Errors are shown on the page, HTML-encoded, rather than causing a redirect.
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + itaExpn.Message);
			}
			catch (System.Exception systemExpn)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + systemExpn.Message);
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
			}
		}

		private void InitGrid()
		{
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();

				Dynamsoft.ITA.UISupport.AllGlobalPermissionPopulate globalPermissionPopulate = new Dynamsoft.ITA.UISupport.AllGlobalPermissionPopulate(dbProvider);

				grdAddGlobalPermission.Source = globalPermissionPopulate.GetAllGlobalPermissions();
			}
			catch (ITAException itaExpn)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + itaExpn.Message);
			}
			catch (System.Exception systemExpn)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + systemExpn.Message);
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			Dynamsoft.ITA.Business.EnumGlobalPermissionTypeArray enumGlobalPermissionTypeList = new Dynamsoft.ITA.Business.EnumGlobalPermissionTypeArray();

			// Key and checkBoxValue are comma-separated lists matched by position: Key holds
			// permission type numbers, and each checkBoxValue entry is two parts joined by '|',
			// the second being the checked state. For Key "1,3" and checkBoxValue "a|true,b|False"
			// only type 1 is added. If either box is empty, an empty list is saved.
			if(Key.Text != "" && checkBoxValue.Text != "")
			{
				string[] strKeyArr = Key.Text.Split(new char[1]{','});

				string[] strCheckBoxValueArr = checkBoxValue.Text.Split(new char[1]{','});
 
              
				for(int i = 0; i < strKeyArr.Length; i++)
				{
					EnumGlobalPermissionType enumGlobalPermission = (EnumGlobalPermissionType) int.Parse(strKeyArr[i]);

					string[] strCheckedArr = (strCheckBoxValueArr[i]).Split(new char[1]{'|'});
					
					// The comparison ignores case, so True and TRUE also count as checked.
					if (strCheckedArr[1].ToLower() == "true" )
					{
						enumGlobalPermissionTypeList.Add(enumGlobalPermission);
					}
				}
				
			}
			
			GlobalPermissionSave(enumGlobalPermissionTypeList);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("GlobalPermissionManage/GlobalPermissionList.aspx");
		}

		/// <summary>
		/// Takes the id from whichever radio is checked, rejects an empty choice through
		/// ValidateUserOrGroup, then adds the permissions. Success returns to the list, a system
		/// error goes to the error page with the already encoded label text, and a validation or
		/// other ITAException keeps the user here with the message shown and the grid rebound.
		/// </summary>
		private void GlobalPermissionSave(Dynamsoft.ITA.Business.EnumGlobalPermissionTypeArray enumGlobalPermissionTypeList)
		{
			DbProvider dbProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;
			bool bIsUser;
			string strUserOrGroupId = "";

			try
			{
				dbProvider = new DbProvider();
				if(radUser.Checked)
				{
					bIsUser = true;
					
					// An empty list leaves the id as "", which ValidateUserOrGroup turns into a
					// user or group not-exist error.
					if(ddlUser.Items.Count != 0)
					{
						strUserOrGroupId = ddlUser.SelectedItem.Value;
					}
				}
				else
				{
					bIsUser = false;
					
					if(ddlGroup.Items.Count != 0)
					{
						strUserOrGroupId = ddlGroup.SelectedItem.Value;
					}
				}
				ValidateUserOrGroup(bIsUser, strUserOrGroupId);
				
				// Runs only after validation, so the empty string never reaches Convert.ToInt32.
				int iUserOrGroupId= Convert.ToInt32(strUserOrGroupId);
				
				Dynamsoft.ITA.Business.GlobalPermissions globalPermissions = new Dynamsoft.ITA.Business.GlobalPermissions(dbProvider);
				
				globalPermissions.AddGlobalPermission(bIsUser, iUserOrGroupId, enumGlobalPermissionTypeList);
			
				enumFlag = EnumFlag.Success;
			}
			catch (ITAException itaExpn)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORADDMESSAGEPREFIX + itaExpn.Message);
				enumFlag = EnumFlag.ITAException;
			}
			catch (System.Exception systemExpn)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + systemExpn.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				if (enumFlag == EnumFlag.Success)
				{
					UrlHelper.Redirect("GlobalPermissionManage/GlobalPermissionList.aspx");
				}
				else if(enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "GlobalPermissionManage/GlobalPermissionList.aspx");
				}
				else
				{
					InitGrid();
				}

			}
		}

		/// <summary>
		/// Throws the user or group not-exist ITAException for a null or empty id, chosen by
		/// isUser; a non-empty id passes unchecked.
		/// </summary>
		private void ValidateUserOrGroup(bool isUser, string strUserOrGroupId)
		{
			if(isUser == true)
			{
				if(strUserOrGroupId == null || strUserOrGroupId == "")
				{
					throw new ITAException(EnumITAException.enumGlobalPermissionUserNotExist);
				}
			}
			else
			{
				if(strUserOrGroupId == null || strUserOrGroupId == "")
				{
					throw new ITAException(EnumITAException.enumGlobalPermissionGroupNotExist);
				}
			}
			

		}

	}
}
