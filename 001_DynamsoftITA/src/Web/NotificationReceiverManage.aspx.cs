/*
 * Lets an administrator add receivers to one notification of a project or project template, with
 * the notification, issue type, project or template id and template flag all read from URL
 * parameters. Each request checks that the notification loads, sets up the project tree, and
 * rebinds the receiver grid. Only on the first request are the user and group dropdowns filled
 * with members, and any user, group or built-in role that already receives the notification is
 * removed or disabled. A postback from the Add button runs after Page_Load, saves the chosen
 * receivers, and on success redirects back to this page so that the first-request setup runs again
 * with the new state. Each helper opens its own DbProvider and closes it in a finally block.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Page code-behind whose controls are bound by the markup; the helpers below share no state
    /// except these controls and the query string.
    /// </summary>
    public class NotificationReceiverManage : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.DropDownList ddlUsers;
        protected System.Web.UI.WebControls.DropDownList ddlGroups;
        protected System.Web.UI.WebControls.Label lblErrEmail;
        protected System.Web.UI.WebControls.LinkButton btnAdd;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox ckCreator;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox ckAssignee;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox ckWatcher;
        protected System.Web.UI.HtmlControls.HtmlInputText txtEmailAddress;

        protected Dynamsoft.ITA.Framework.ITAGrid grdNotification;
        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
        /// <summary>
        /// Holds the sort expression that InitGrid passes to the receiver query on every request.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtSortExpression;
        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.TextBox Key;
        /// <summary>
        /// Used only for ITAException messages raised while adding receivers; other errors use
        /// ERRORPREFIX.
        /// </summary>
        private readonly string ERRORMESSAGEPREFIX_ADD = "Error adding receiver: ";
        private readonly string ERRORPREFIX = "Error: ";


        protected TreeView tvwProject;

        /// <summary>
        /// Case-sensitive string compare against Convert.ToString(true), which is "True":
        /// IsTemplate=True gives true, while "true", "1" or a missing parameter give false.
        /// </summary>
        private bool GetIsTemplate()
        {
            if (Dynamsoft.ITA.Framework.UrlHelper.GetParameter("IsTemplate") == Convert.ToString(true))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Runs before any button click handler, so on an Add postback the checks and the grid
        /// binding below have already run when AddReceiver starts.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Label text survives postbacks in view state, so it is cleared here to keep an
            // earlier message from lingering.
            lblErrMessage.Text = "";

            this.CheckNotificationIsExist();

            this.LoadTreeData();
            lblPageTitle.Text = "Manage Notification Receiver";
            // The dropdown items and disabled checkboxes set by MyInit are kept across postbacks,
            // so they are rebuilt only on the first request or after a redirect.
            if (!IsPostBack)
            {
                lblErrEmail.Text = "";
                this.MyInit();
            }

            // Rebound on every request, including postbacks, so a changed sort expression takes
            // effect.
            this.InitGrid();
        }

        /// <summary>
        /// Loads the notification only to see whether loading fails; the object itself is
        /// discarded.
        /// </summary>
        private void CheckNotificationIsExist()
        {
            DbProvider aDbProvider = null;
            EnumFlag flag = EnumFlag.Init;
            try
            {
                //create Business object for database and http operation
                aDbProvider = new DbProvider();
                // int.Parse throws on a missing or non-numeric id; that lands in the general
                // catch, which shows the message but does not redirect, so the rest of Page_Load
                // still runs.
                int notificationId = int.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("NotificationId"));
                Notification aNotification = new Notification(notificationId, aDbProvider);
            }
            catch (Dynamsoft.ITA.Framework.ITAException errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
                // Only this one exception kind leads to a redirect; every other failure just
                // leaves the message on the page.
                if (errorException.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumIssueTypeNotExist)
                {
                    flag = EnumFlag.NotExistException;
                }
            }
            catch (Exception errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);

            }
            finally
            {
                // The connection is closed before the redirect check so it is released on every
                // path.
                if (aDbProvider != null)
                {
                    aDbProvider.CloseConnection();
                }
                if (flag == EnumFlag.NotExistException)
                {
                    Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

        /// <summary>
        /// Fills the user and group dropdowns with project or template members and then removes
        /// those already set as receivers, so the lists offer only new choices.
        /// </summary>
        private void MyInit()
        {
            DbProvider aDbProvider = null;
            EnumFlag flag = EnumFlag.Init;
            try
            {
                //----create Business object for database and http operatio
                aDbProvider = new DbProvider();

                //---------------input the data to dropdownlist ddlUsers
                this.ddlUsers.Items.Clear();
                //set the default value 0 for no select
                this.ddlUsers.Items.Add(new ListItem("none", "0"));
                UserArray tmpUserArray = null;
                // Template pages read members from the ProjectTemplate, and other pages from the
                // Project, both keyed by ProjectOrTemplateId.
                if (this.GetIsTemplate())
                {
                    ProjectTemplate aProjectTemplate = new ProjectTemplate(int.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId")), aDbProvider);
                    tmpUserArray = aProjectTemplate.GetProjectTemplateMemberUsers();
                }
                else
                {
                    Project aProject = new Project(int.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId")), aDbProvider);
                    tmpUserArray = aProject.GetProjectMemberUsers();
                }
                for (int i = 0; i < tmpUserArray.Count; i++)
                {
                    User aUser = (User)tmpUserArray.Get(i);
                    this.ddlUsers.Items.Add(new ListItem(aUser.GetUserName(), aUser.GetUserId().ToString()));

                }

                //---------------input the data to dropdownlist ddlGroups
                this.ddlGroups.Items.Clear();
                //set the default value 0 for no select
                this.ddlGroups.Items.Add(new ListItem("none", "0"));
                GroupArray tmpGroupArray = null;
                if (this.GetIsTemplate())
                {
                    ProjectTemplate aProjectTemplate = new ProjectTemplate(int.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId")), aDbProvider);
                    tmpGroupArray = aProjectTemplate.GetProjectTemplateMemberGroups();
                }
                else
                {
                    Project aProject = new Project(int.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId")), aDbProvider);
                    tmpGroupArray = aProject.GetProjectMemberGroups();
                }



                for (int i = 0; i < tmpGroupArray.Count; i++)
                {
                    Group aGroup = (Group)tmpGroupArray.Get(i);
                    this.ddlGroups.Items.Add(new ListItem(aGroup.GetName(), aGroup.GetGroupId().ToString()));

                }
                // Convert.ToInt32 turns a null string into 0, where int.Parse would throw.
                int notificationId = Convert.ToInt32(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("NotificationId"));
                Notification aNotification = new Notification(notificationId, aDbProvider);
                NotificationReceivers aNotificationReceivers = aNotification.GetNotificationReceivers();



                NotificationReceiverArray allReceiversArray = aNotificationReceivers.GetNotificationReceivers();
                // Matches are collected first and removed after the loops, because removing items
                // from ddlUsers.Items while a foreach is enumerating it would throw.
                ListItemCollection disableUsers = new ListItemCollection();
                ListItemCollection disableGroups = new ListItemCollection();


                //check the existing receivers
                foreach (NotificationReceiver aReceiver in allReceiversArray)
                {
                    // Creator, assignee and watcher can each be a receiver at most once, so an
                    // existing one disables its checkbox instead of removing anything.
                    if (aReceiver.GetNotificationReceiverType() == EnumNotificationReceiverType.enumCreatedBy)
                    {
                        ckCreator.Disabled = true;
                    }
                    if (aReceiver.GetNotificationReceiverType() == EnumNotificationReceiverType.enumAssignedTo)
                    {
                        ckAssignee.Disabled = true;
                    }
                    if (aReceiver.GetNotificationReceiverType() == EnumNotificationReceiverType.enumWatcher)
                    {
                        ckWatcher.Disabled = true;
                    }

                    if (aReceiver.GetNotificationReceiverType() == EnumNotificationReceiverType.enumUser)
                    {
                        foreach (ListItem li in ddlUsers.Items)
                        {
                            // Ids are compared as strings against the item values; for example, a
                            // user receiver with id 12 matches the item whose value is "12", and
                            // that item is queued for removal.
                            if (li.Value == aReceiver.GetUserOrGroupId().ToString())
                                disableUsers.Add(li);
                        }
                    }
                    if (aReceiver.GetNotificationReceiverType() == EnumNotificationReceiverType.enumGroup)
                    {
                        foreach (ListItem li in ddlGroups.Items)
                        {
                            if (li.Value == aReceiver.GetUserOrGroupId().ToString())
                                disableGroups.Add(li);
                        }
                    }
                }
                foreach (ListItem li in disableUsers)
                {
                    ddlUsers.Items.Remove(li);
                }
                foreach (ListItem li in disableGroups)
                {
                    ddlGroups.Items.Remove(li);
                }
                // Only SystemException-derived failures redirect to the error page; an
                // ITAException leaves the message on this page, and other exception types escape
                // with the flag still at Init.
                flag = EnumFlag.Success;
            }
            catch (Dynamsoft.ITA.Framework.ITAException errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
                flag = EnumFlag.ITAException;
            }
            catch (System.SystemException errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
                flag = EnumFlag.SystemException;
            }
            finally
            {
                if (aDbProvider != null)
                {
                    aDbProvider.CloseConnection();
                }
                if (flag == EnumFlag.SystemException)
                {
                    Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/NotificationManage/NotificationList.aspx?" + this.GetUrlParameter_withNotification());
                }
            }
        }

        /// <summary>
        /// Builds the page title from the notification's event name and binds the grid to the
        /// receivers that NotificationReceiverPopulate returns for the current user, notification,
        /// issue type and project or template.
        /// </summary>
        private void InitGrid()
        {
            DbProvider aDbProvider = null;
            try
            {
                //----create Business object for database and http operatio
                aDbProvider = new DbProvider();

                // Resetting the base title before appending keeps the event-name suffix from being
                // added twice, since Page_Load also sets this text.
                lblPageTitle.Text = "Manage Notification Receiver";
                Notification aNotification = new Notification(Convert.ToInt32(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("NotificationId")), aDbProvider);
                // Label text is rendered as raw HTML, so the event name is encoded before it is
                // added.
                lblPageTitle.Text = lblPageTitle.Text + " for Event \"" + HttpUtility.HtmlEncode(aNotification.GetEventName()) + "\"";



                User currentUser = AccountController.GetCurrentUser();
                // Every id here goes through Int32.Parse, so a missing IssueTypeId or
                // ProjectOrTemplateId ends in the general catch and leaves the grid unbound.
                NotificationReceiverPopulate aNotificationReceiverPopulate = new NotificationReceiverPopulate(currentUser, Int32.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("NotificationId")), Int32.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("IssueTypeId")), Int32.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId")), this.GetIsTemplate(), aDbProvider);

                //----------------------------------------Grid
                this.grdNotification.Source = aNotificationReceiverPopulate.GetNotificationReceivers(txtSortExpression.Text);
            }
            catch (Dynamsoft.ITA.Framework.ITAException errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
            }
            catch (Exception errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
            }
            finally
            {
                if (aDbProvider != null)
                {
                    aDbProvider.CloseConnection();
                }
            }

        }

        /// <summary>
        /// Points the project tree at the notification node of this issue type; a parse failure
        /// only shows a message.
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Notification, Int32.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId")), this.GetIsTemplate(), Int32.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("IssueTypeId"))));
            }
            catch (Dynamsoft.ITA.Framework.ITAException errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
            }
            catch (Exception errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Handlers must be attached during Init so that the Load event and the later postback
        /// click events reach them.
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
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.ID = "NotificationReceiverManageForm";
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion



        /// <summary>
        /// Runs after Page_Load on the postback.
        /// </summary>
        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            this.AddReceiver();
        }

        //添加接收人
        private void AddReceiver()
        {
            DbProvider aDbProvider = null;
            EnumFlag flag = EnumFlag.Init;
            try
            {
                //create Business object for database and http operation
                aDbProvider = new DbProvider();

                //---------------check the value of e-mail
                if (txtEmailAddress.Value != "" && !Dynamsoft.ITA.Framework.Common.IsValidEmail(txtEmailAddress.Value))
                {
                    throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumReceiverEmailFormatError);
                }
                ProjectPermissions tmpProjectPermissions = new ProjectPermissions(int.Parse(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId")), aDbProvider);
                // The second argument is true when checking a user id and false when checking a
                // group id; the "0" sentinel skips the check.
                if (ddlUsers.SelectedValue != "0" && !tmpProjectPermissions.CheckHasProjectPermission(int.Parse(ddlUsers.SelectedValue), true))
                {
                    // The same membership failure is reported with a template-specific or
                    // project-specific message.
                    if (this.GetIsTemplate())
                    {
                        throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumTheUserIsNotAProjectTemplateMember);
                    }
                    else
                    {
                        throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumTheUserIsNotAProjectMember);
                    }
                }
                if (ddlGroups.SelectedValue != "0" && !tmpProjectPermissions.CheckHasProjectPermission(int.Parse(ddlGroups.SelectedValue), false))
                {
                    if (this.GetIsTemplate())
                    {
                        throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumTheGroupIsNotAProjectTemplateMember);
                    }
                    else
                    {
                        throw new Dynamsoft.ITA.Framework.ITAException(Dynamsoft.ITA.Framework.EnumITAException.enumTheGroupIsNotAProjectMember);
                    }
                }

                Dynamsoft.ITA.Framework.UrlHelper.GetParameter("NotificationId");
                Notification aNotification = new Notification(Convert.ToInt32(Dynamsoft.ITA.Framework.UrlHelper.GetParameter("NotificationId")), aDbProvider);
                NotificationReceivers aNotificationReceivers = aNotification.GetNotificationReceivers();

                //for the user
                if (ddlUsers.Items.Count > 0 && ddlUsers.SelectedValue != "0")
                {
                    try
                    {
                        aNotificationReceivers.AddNotificationReceiver(EnumNotificationReceiverType.enumUser, Int32.Parse(this.ddlUsers.SelectedValue), "");
                    }
                    
                     catch (Dynamsoft.ITA.Framework.ITAException errorException)
                    {
                    throw errorException;
                 
                    }
                 
                }
                //for the group
                if (ddlGroups.Items.Count > 0 && ddlGroups.SelectedValue!="0" )
                {
                    try
                    {
                        aNotificationReceivers.AddNotificationReceiver(EnumNotificationReceiverType.enumGroup, Int32.Parse(this.ddlGroups.SelectedValue), "");
                    }
                    catch (Dynamsoft.ITA.Framework.ITAException errorException)
                    {
                        throw errorException;

                    }
                    catch (Exception errorException)
                    {
                        throw errorException;

                    }

                }
                //for creator
                if (ckCreator.Checked)
                {
                    try
                    {
                        // Built-in role receivers carry no user or group id or email, so 0 and an
                        // empty string are passed.
                        aNotificationReceivers.AddNotificationReceiver(EnumNotificationReceiverType.enumCreatedBy, 0, "");
                        ckCreator.Disabled = true;
                        ckCreator.Checked = false;
                    }
                    catch (Dynamsoft.ITA.Framework.ITAException errorException)
                    {
                        // When the creator receiver already exists, the checkbox is disabled and
                        // cleared before rethrowing, so the redrawn page no longer offers it.
                        if (errorException.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumReceiverExist)
                        {
                            ckCreator.Disabled = true;
                            ckCreator.Checked = false;
                        }
                        throw errorException;

                    }
                    catch (Exception errorException)
                    {
                        throw errorException;

                    }


                }
                //for assign
                if (ckAssignee.Checked)
                {
                    try
                    {
                        aNotificationReceivers.AddNotificationReceiver(EnumNotificationReceiverType.enumAssignedTo, 0, "");
                        ckAssignee.Disabled = true;
                        ckAssignee.Checked = false;
                    }
                    catch (Dynamsoft.ITA.Framework.ITAException errorException)
                    {
                        // Same handling as for the creator: an existing assignee receiver disables
                        // and clears its checkbox.
                        if (errorException.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumReceiverExist)
                        {
                            ckAssignee.Disabled = true;
                            ckAssignee.Checked = false;
                        }
                        throw errorException;


                    }
                    catch (Exception errorException)
                    {
                        throw errorException;


                    }

                }
                //for watch
                if (ckWatcher.Checked)
                {
                    try
                    {
                        aNotificationReceivers.AddNotificationReceiver(EnumNotificationReceiverType.enumWatcher, 0, "");
                        ckWatcher.Disabled = true;
                        ckWatcher.Checked = false;
                    }
                    catch (Dynamsoft.ITA.Framework.ITAException errorException)
                    {
                        // Same handling for the watcher role.
                        if (errorException.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumReceiverExist)
                        {
                            ckWatcher.Disabled = true;
                            ckWatcher.Checked = false;
                        }
                        throw errorException;
                    }
                    catch (Exception errorException)
                    {
                        throw errorException;
                    }
                }

                //for the e-mail address
                if (txtEmailAddress.Value != "")
                {
                    try
                    {
                        // Only the email receiver passes the text value; its format was already
                        // checked before any insert.
                        aNotificationReceivers.AddNotificationReceiver(EnumNotificationReceiverType.enumEmailAddress, 0, txtEmailAddress.Value);

                    }
                    catch (Dynamsoft.ITA.Framework.ITAException errorException)
                    {
                        throw errorException;

                    }
                    catch (Exception errorException)
                    {
                        throw errorException;
                    }
                }
                flag = EnumFlag.Success;

            }
            catch (Dynamsoft.ITA.Framework.ITAException errorException)
            {
                // An ITAException only shows its message and sets no redirect, so the page redraws
                // with the checkbox changes made above.
                lblErrMessage.Text = this.ERRORMESSAGEPREFIX_ADD + errorException.Message;
                flag = EnumFlag.ITAException;
            }
            catch (Exception errorException)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + errorException.Message);
                flag = EnumFlag.SystemException;
            }
            finally
            {
                //if the database operation is not null,just close it
                if (aDbProvider != null)
                {
                    aDbProvider.CloseConnection();
                }
                // Success redirects back to this page with the same parameters, so the next
                // request is not a postback and MyInit rebuilds the lists without the new
                // receivers.
                if (flag == EnumFlag.Success)
                {
                    Dynamsoft.ITA.Framework.UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationReceiverManage.aspx?" + this.GetUrlParameter_withNotification());
                }
                else
                {
                    // An ITAException falls through both checks and stays on this page; a non-ITA
                    // exception goes to the error page.
                    if (flag == EnumFlag.SystemException)
                    {
                        Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the query string that keeps this page's context; for example, NotificationId=5,
        /// IssueTypeId=3, IsTemplate=True and ProjectOrTemplateId=7 give
        /// "NotificationId=5&amp;IssueTypeId=3&amp;IsTemplate=True&amp;ProjectOrTemplateId=7", with
        /// each value copied as GetParameter returns it.
        /// </summary>
        private string GetUrlParameter_withNotification()
        {
            string urlParameter = "";
            urlParameter = urlParameter + "NotificationId=" + Dynamsoft.ITA.Framework.UrlHelper.GetParameter("NotificationId");
            urlParameter = urlParameter + "&IssueTypeId=" + Dynamsoft.ITA.Framework.UrlHelper.GetParameter("IssueTypeId");
            urlParameter = urlParameter + "&IsTemplate=" + Dynamsoft.ITA.Framework.UrlHelper.GetParameter("IsTemplate");
            urlParameter = urlParameter + "&ProjectOrTemplateId=" + Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId");
            return urlParameter;
        }
        /// <summary>
        /// The same as GetUrlParameter_withNotification but without NotificationId, for pages that
        /// list the issue type's notifications.
        /// </summary>
        private string GetUrlParameter_withIssueType()
        {
            string urlParameter = "";
            urlParameter = urlParameter + "IssueTypeId=" + Dynamsoft.ITA.Framework.UrlHelper.GetParameter("IssueTypeId");
            urlParameter = urlParameter + "&IsTemplate=" + Dynamsoft.ITA.Framework.UrlHelper.GetParameter("IsTemplate");
            urlParameter = urlParameter + "&ProjectOrTemplateId=" + Dynamsoft.ITA.Framework.UrlHelper.GetParameter("ProjectOrTemplateId");
            return urlParameter;
        }

        /// <summary>
        /// Returns to the notification list of the same issue type and project or template, saving
        /// nothing.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            Dynamsoft.ITA.Framework.UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + this.GetUrlParameter_withIssueType());
        } 
    }
}
