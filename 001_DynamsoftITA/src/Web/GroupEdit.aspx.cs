/*
 * Edits an existing group's name and description. Page_Load reads ModifyGroupId and sends ids of 0
 * or less to the error page. On the first request it loads the group into the form and refuses the
 * Administrators and Everyone groups. Save rebuilds the group from the same id and applies the new
 * values. Both paths close the connection in finally and then redirect based on a flag.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Summary description for GroupEdit.
    /// </summary>
    public class GroupEdit:System.Web.UI.Page
    {
        #region Delegation Objects
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        #endregion
        protected HtmlInputText txtName;
        protected HtmlTextArea txtDescription;
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblGroupEdit;
      
        #region Constant String Definations
        private string ERRORMESSAGEPREFIX="Error editing group ";
        private string ERRORPREFIX="Error: ";
        #endregion

        #region Member Variables
        /// <summary>
        /// Stays -1 if the conversion throws, so the id check below also fails.
        /// </summary>
        private int m_iGroupId=-1;
        #endregion
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A missing parameter gives null, which Convert.ToInt32 turns into 0 and so into
                // the invalid-id branch; text that is not numeric throws.
                m_iGroupId=Convert.ToInt32(Page.Request.Params["ModifyGroupId"]);
            }
            catch(Exception exp)
            {
                UrlHelper.RedirectErrorPage(exp.Message,"GroupManage/GroupList.aspx");
            }
           
            EnumFlag flag=EnumFlag.Init;
            // This runs on postbacks too, before the click handlers, which is how btnSave_Click
            // gets a valid m_iGroupId.
            if(m_iGroupId>0)
            {
                DbProvider objDbProvider=null;
                try
                {
                    // The form is filled only on the first request, so a postback keeps what the
                    // user typed.
                    if(!Page.IsPostBack)
                    {
                       
                        objDbProvider=new DbProvider();
                        Group objGroup=new Group(m_iGroupId,objDbProvider);
                        //Check is it "administrators" group , lock all "administrators" member modify options
                        if(objGroup.GetName()=="Administrators")
                        {
                          
                            // The match is exact and case-sensitive; these two groups are refused
                            // before the form is filled.
                            throw new ITAException(EnumITAException.enumGroupUpdateCannotAdministratorsFail);
                        }
                        //Check is it "Everyone" group , lock all "Everyone" member modify options
                        if(objGroup.GetName()=="Everyone")
                        {
                            throw new ITAException(EnumITAException.enumGroupUpdateCannotEveryoneFail);
                        }
                        string strGroupName=objGroup.GetName();
                        lblGroupEdit.InnerText="Edit Group: "+objGroup.GetName();
                        txtName.Value=objGroup.GetName();
                        txtDescription.Value=objGroup.GetDescription();

                    }

                }
                catch( ITAException exp )
                {
                    lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
                    flag=EnumFlag.ITAException;
                    // A missing group, or the Administrators or Everyone refusal, leads to the
                    // error page; any other ITAException stays on the page with its message.
                    if(exp.GetExceptionEnum()==EnumITAException.enumGroupNotExist)
                    {
                        flag=EnumFlag.NotExistException;
                    }
                    //"administrators" group or "everyone" group management exception!
                    if(exp.GetExceptionEnum()==EnumITAException.enumGroupUpdateCannotAdministratorsFail||
                        exp.GetExceptionEnum()==EnumITAException.enumGroupUpdateCannotEveryoneFail)
                    {
                        flag=EnumFlag.SystemException;
                    }
                }
                catch( Exception exp )
                {
                    lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
                    flag=EnumFlag.SystemException;
                }
                finally
                {
                    if( objDbProvider != null )
                    {
                        objDbProvider.CloseConnection();
                    }
                    // Redirects only after the connection is closed.
                    if(flag==EnumFlag.SystemException||flag==EnumFlag.NotExistException)
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text,"GroupManage/GroupList.aspx");
                    }
                }

            }
            else
            {
                // Covers ids of 0 or less, including the 0 from a missing parameter.
                UrlHelper.RedirectErrorPage("Error: invalid group id!" ,"GroupManage/GroupList.aspx");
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
			btnSave.Click += new System.EventHandler(this.btnSave_Click);
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("GroupManage/GroupList.aspx");
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider=null;
			string strGroupName="";
			EnumFlag flag=EnumFlag.Init;
			try
			{
				objDbProvider=new DbProvider();
                
				User CurrentUser=AccountController.GetCurrentUser();

				Group objGroup=new Group(m_iGroupId,objDbProvider);
				// The old name is captured before the update so that an error message names the
				// group being edited; it stays "" if the lookup throws.
				strGroupName=objGroup.GetName();
				objGroup.SetGroupInfo(txtName.Value,HttpUtility.HtmlDecode(txtDescription.Value));

				flag=EnumFlag.Success;
			}
			catch( ITAException exp )
			{
				flag=EnumFlag.ITAException;
				lblErrMessage.Text = ERRORMESSAGEPREFIX+"\""+HttpUtility.HtmlEncode(strGroupName) +"\": "+ exp.Message;
				if(exp.GetExceptionEnum()==EnumITAException.enumGroupNotExist)
				{
					flag=EnumFlag.NotExistException;
				}
			}
			catch( Exception exp )
			{
				flag=EnumFlag.SystemException;
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
			}
			finally
			{
				if( objDbProvider != null )
				{
					objDbProvider.CloseConnection();
				}
				// Success returns to the list; a plain ITAException stays on the form with the
				// message.
				if(flag==EnumFlag.Success)
				{
					UrlHelper.Redirect("GroupManage/GroupList.aspx");
				}
				else if(flag==EnumFlag.SystemException||flag==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text ,"GroupManage/GroupList.aspx");
				}
			}
		}

    }
}
