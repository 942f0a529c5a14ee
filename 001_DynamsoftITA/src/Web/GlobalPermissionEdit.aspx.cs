/*
 * Edits which global permission types belong to one assignment, named by the
 * GlobalPermissionAssignmentId query parameter. Every request, postbacks included, parses that id,
 * sets the title from the assigned user or group (InitLable) and binds the grid (InitGrid). Each
 * of these opens and closes its own DbProvider. Save builds the list of checked permission types
 * from two comma-separated hidden text boxes and stores it through
 * GlobalPermission.SetGlobalPermissionInfo. Each method records its outcome in an EnumFlag. In
 * finally it then returns to the list page, goes to the error page, or stays and shows
 * lblErrMessage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
    //Global permission edit page.
    //Using page: GlobalPermissionEdit.aspx
    public class GlobalPermissionEdit : System.Web.UI.Page
    {
        
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.LinkButton btnSave;
        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
        protected System.Web.UI.WebControls.TextBox txtSortExpression;
        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.TextBox Key;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected Dynamsoft.ITA.Framework.ITAGrid grdEditGlobalPermission;
        protected System.Web.UI.WebControls.Label lblPageTitle;
        private string ERROREDITMESSAGEPREFIX = "Error editing global permission: "; 
        private string ERRORPREFIX = "Error: ";

        /// <summary>
        /// Stays -1 until Page_Load parses the query parameter; every method below reads it.
        /// </summary>
        private int m_iGlobalPermissionAssignmentId =-1;              //Global Permission Assignment Id
        private void Page_Load(object sender, System.EventArgs e)
        {
            // This is parsed on every request, so the parameter has to be present on postbacks as
            // well.
            m_iGlobalPermissionAssignmentId = Int32.Parse(UrlHelper.GetParameter("GlobalPermissionAssignmentId"));
            InitLable();
            InitGrid();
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
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        #region private method
        private void InitLable()
        {
            DbProvider db = null;
            // flag starts at Init and only the ITAException handler changes it here. A successful
            // load or a general exception leaves it at Init, so no redirect happens and any
            // message stays on the page.
            EnumFlag flag = EnumFlag.Init;
            bool lGlobalPermissionIsUser;
            int lGlobalPermissionUserOrGroupId;
            string lGlobalPermissionUserOrGroupName;
            try
            {
                db = new DbProvider();

                                             
                GlobalPermission globalPermission = new GlobalPermission(m_iGlobalPermissionAssignmentId,db);
                lGlobalPermissionIsUser = globalPermission.GetIsUser();
                lGlobalPermissionUserOrGroupId = globalPermission.GetUserOrGroupId(); 
                // The assignment points either at a user or at a group, and GetIsUser decides how
                // the id from GetUserOrGroupId is looked up.
                if(lGlobalPermissionIsUser == true)
                {
                    User user =new User(lGlobalPermissionUserOrGroupId,db);
                    lGlobalPermissionUserOrGroupName = user.GetUserName();
                    lblPageTitle.Text = HttpUtility.HtmlEncode("Set Global Permissions for User \"" + lGlobalPermissionUserOrGroupName + "\"");
                }
                else
                {
                    Group group=new Group(lGlobalPermissionUserOrGroupId,db); 
                    lGlobalPermissionUserOrGroupName = group.GetName();
                    // A group named exactly "Administrators" is refused. The exception raised here
                    // is caught below and treated like a missing assignment, which sends the user
                    // back to the list.
                    if(lGlobalPermissionUserOrGroupName == "Administrators"){
                        throw new ITAException(EnumITAException.enumGlobalPermissionSetAdministrators);
                    }
                    lblPageTitle.Text = HttpUtility.HtmlEncode("Set Global Permissions for Group \"" + lGlobalPermissionUserOrGroupName + "\"");
                }
            }
            catch(ITAException ex) // Other ITAExceptions.
            { 
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.ITAException;
                // Only these three cases redirect. Any other ITAException keeps flag at
                // ITAException and the page renders with the message.
                if(ex.GetExceptionEnum() == EnumITAException.enumGlobalPermissionNotExist ||
                    ex.GetExceptionEnum() == EnumITAException.enumGlobalPermissionAssignmentNotExist 
                   ||  ex.GetExceptionEnum() == EnumITAException.enumGlobalPermissionSetAdministrators
                    )
                {                    
					flag = EnumFlag.NotExistException;
                }
            }
            catch(Exception ex)
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            finally
            {
               // The connection is closed before any redirect is attempted.
               if(db != null)
               {
                  db.CloseConnection();
               }
               if(flag == EnumFlag.NotExistException || flag == EnumFlag.SystemException)
               {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text,"GlobalPermissionManage/GlobalPermissionList.aspx");
               }

            }
        }

        private void InitGrid()
        {
            DbProvider db = null;
            // Unlike InitLable, here a general exception sets SystemException, so both a missing
            // permission and an unexpected error redirect to the error page.
            EnumFlag flag = EnumFlag.Init;
            try
            {
                db = new DbProvider();
                AllGlobalPermissionPopulate allGlobalPermissionPopulate = new AllGlobalPermissionPopulate(db);
                // The grid lists the permission types for this assignment. Its check box states
                // reach btnSave_Click through the Key and checkBoxValue text boxes.
                grdEditGlobalPermission.Source = allGlobalPermissionPopulate.GetAllGlobalPermissions(m_iGlobalPermissionAssignmentId);
                flag = EnumFlag.Success;
            }
            catch(ITAException ex) // Other ITAExceptions.
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                flag = EnumFlag.ITAException;
                if(ex.GetExceptionEnum() == EnumITAException.enumGlobalPermissionNotExist)
                {                    
                    flag = EnumFlag.NotExistException;
                }
            }
            catch(Exception ex)
            { 
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                flag = EnumFlag.SystemException;
            }
            finally
            {
                if(db != null)
                {
                    db.CloseConnection();
                }
                if(flag == EnumFlag.NotExistException || flag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text,"GlobalPermissionManage/GlobalPermissionList.aspx");
                }
            }
        }
        #endregion

        #region Event

        private void btnCancel_Click(object sender, EventArgs e)
        {
            UrlHelper.Redirect("GlobalPermissionManage/GlobalPermissionList.aspx");
        }

        /// <summary>
        /// Runs after Page_Load, so the title and grid have already been built for this request.
        /// </summary>
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            EnumGlobalPermissionTypeArray list = new EnumGlobalPermissionTypeArray();
            // If either hidden field is empty, the list stays empty and an empty permission list
            // is saved.
            if(Key.Text!="" && checkBoxValue.Text!="")
            {
               // The two lists are paired by index. For example, Key "3,5" with checkBoxValue
               // "a|true,b|false" adds only type 3. Each value entry must contain a '|' with the
               // checked state after it.
               String[] permissionKeys = Key.Text.Split(',');
               String[] permissionValue = checkBoxValue.Text.Split(',');
               for(int i=0;i<permissionKeys.Length;i++)
               {
                   EnumGlobalPermissionType p = (EnumGlobalPermissionType)int.Parse(permissionKeys[i]);
                   //check box value
                   if(permissionValue[i].Split('|')[1].ToLower()=="true")
                   {
                          list.Add(p);
                   }
               }
            }

            GlobalPermissionSave(list);
        }

        private void GlobalPermissionSave(EnumGlobalPermissionTypeArray enumGlobalPermissionTypeList)
        {
            DbProvider db = null;
            EnumFlag flag = EnumFlag.Init;
            try
            {
                db = new DbProvider();
                GlobalPermission globalPermission = new GlobalPermission(m_iGlobalPermissionAssignmentId,db);
                globalPermission.SetGlobalPermissionInfo(enumGlobalPermissionTypeList);
                flag = EnumFlag.Success;
            }
            catch(ITAException ex) // Other ITAExceptions.
            {
                // Errors raised by the business layer get the edit-specific prefix, while other
                // errors use the generic one.
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERROREDITMESSAGEPREFIX + ex.Message);
                flag = EnumFlag.ITAException;
                if(ex.GetExceptionEnum() == EnumITAException.enumGlobalPermissionNotExist)
                {                    
                    flag = EnumFlag.NotExistException;
                }
            }
            catch(Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                flag = EnumFlag.SystemException;
            }
            finally
            {
                if(db != null)
                {
                    db.CloseConnection();
                }

                // Success returns to the list. A missing permission or an unexpected error goes to
                // the error page with the message. Any other ITAException keeps the user on this
                // page.
                if(flag==EnumFlag.Success)
                {
                    UrlHelper.Redirect("GlobalPermissionManage/GlobalPermissionList.aspx");
                }
                else if(flag ==EnumFlag.SystemException || flag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text,"GlobalPermissionManage/GlobalPermissionList.aspx");   
                }
                else
                {
                    // The grid is bound again so the page can be shown with the error message.
                    InitGrid();
                }
            }
        }
        
        #endregion
        }
}
