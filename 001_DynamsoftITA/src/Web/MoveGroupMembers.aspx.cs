/*
 * Page for editing the members of one group, identified by the ViewGroupId request parameter.
 * lstUsersIn lists members and lstUsersNotIn lists non-members. Four buttons move either the
 * selected users or all users between the lists by calling Group.AddUserToGroup or
 * Group.DeleteUserInGroup one user at a time. Each handler then, in its finally block, rebuilds
 * both lists from the database through LoadListItems, closes its DbProvider, and redirects to the
 * error page only for a SystemException. ITAException text stays in lblErrMessage on the page. On
 * first load, Page_Load rejects group ids of zero or below and the Everyone group.
 */
namespace Dynamsoft.ITA.Web
{
    using Dynamsoft.ITA.Business;
    using Dynamsoft.ITA.Framework;
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class GroupMembers : System.Web.UI.Page
    {
        protected Label lblErrMessage;
        protected LinkButton btnReturn;
        protected ListBox lstUsersNotIn;
        protected HtmlInputButton btnAllToRight;
        protected HtmlInputButton btnToLeft;
        protected HtmlInputButton btnAllToLeft;
        protected HtmlInputButton btnToRight;
        protected ListBox lstUsersIn;
        protected HtmlGenericControl lblGroupMembers;
        /// <summary>
        /// Stays -1 until Page_Load parses ViewGroupId. Click handlers run after Load, so they
        /// always see the parsed value.
        /// </summary>
        private int m_iGroupId = -1;
        private string ERRORPREFIX = "Error: ";
        /// <summary>
        /// Index 0 is used for errors while reloading after an add. Index 1 prefixes an add failure
        /// and index 2 a removal failure. Both open a quote that the caller closes after the user
        /// name.
        /// </summary>
        private string[] ERRORMESSAGEPEFIX = new string[] { "Error editing group ", "Error adding group member \"", "Error removing group member \"" };

        /// <summary>
        /// Removes every member. In the group named "Administrators", users whose GetIsAdmin is
        /// true are skipped. For example, with an admin and a non-admin in Administrators, only the
        /// non-admin is removed. In any other group, all members are removed.
        /// </summary>
        private void btnAllToLeft_ServerClick(object sender, EventArgs e)
        {
            DbProvider objDbProvider = null;
            Group oGroup = null;
            EnumFlag success = EnumFlag.Init;
            ListItem objErrorUser = new ListItem("");
            try
            {
                objDbProvider = new DbProvider();
                oGroup = new Group(this.m_iGroupId, objDbProvider);
                int iUserId = -1;
                foreach (ListItem objItem in lstUsersIn.Items)
                {
                    // Item values are user ids written by LoadListItems. A value that does not
                    // parse throws outside ITAException, which leads to the error-page redirect.
                    iUserId = Convert.ToInt32(objItem.Value);
                    User user = new User(iUserId, objDbProvider);
                    if ((oGroup.GetName() != "Administrators") || (!user.GetIsAdmin()))
                    {
                        // objErrorUser is updated only for users actually being removed, so the
                        // error message names the user whose removal failed.
                        objErrorUser = objItem;
                        // The loop stops at the first failure. Users handled before it have
                        // already been passed to DeleteUserInGroup.
                        oGroup.DeleteUserInGroup(iUserId);
                    }
                }
            }
            catch (ITAException exp)
            {
                this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[2] + HttpUtility.HtmlEncode(objErrorUser.Text) + "\": " + HttpUtility.HtmlEncode(exp.Message);
                success = EnumFlag.ITAException;
            }
            catch (Exception anyexp)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                success = EnumFlag.SystemException;
            }
            finally
            {
                // Lists are rebuilt whether or not the loop succeeded, so they show what the
                // database now holds. If the Group constructor threw, oGroup is still null when it
                // reaches LoadListItems, and any exception from that is caught here.
                try
                {
                    this.LoadListItems(oGroup);
                }
                catch (ITAException exp)
                {
                    this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[2] + HttpUtility.HtmlEncode(exp.Message);
                    success = EnumFlag.ITAException;
                }
                catch (Exception anyexp)
                {
                    this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                    success = EnumFlag.SystemException;
                }
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                // Only a SystemException redirects. After an ITAException the page stays with
                // refreshed lists and the message.
                if (success == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
                }
            }
        }

        /// <summary>
        /// Adds every non-member to the group, with no exclusions. Its ITAException catch sets no
        /// flag, which has the same effect as the ITAException flag: no redirect.
        /// </summary>
        private void btnAllToRight_ServerClick(object sender, EventArgs e)
        {
            EnumFlag success = EnumFlag.Init;
            DbProvider objDbProvider = null;
            Group oGroup = null;
            string strGroupName = "";
            ListItem objErrorUser = new ListItem("");
            try
            {
                objDbProvider = new DbProvider();
                oGroup = new Group(this.m_iGroupId, objDbProvider);
                // Captured before the loop so that a reload failure in the finally block can still
                // name the group.
                strGroupName = oGroup.GetName();
                int iUserId = -1;
                foreach (ListItem objItem in lstUsersNotIn.Items)
                {
                    // Set before the id is parsed, so a failing item is named whether the
                    // conversion or the add fails.
                    objErrorUser = objItem;
                    iUserId = Convert.ToInt32(objItem.Value);
                    oGroup.AddUserToGroup(iUserId);
                }
            }
            catch (ITAException exp)
            {
                this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[1] + HttpUtility.HtmlEncode(objErrorUser.Text) + "\": " + HttpUtility.HtmlEncode(exp.Message);
            }
            catch (Exception anyexp)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                success = EnumFlag.SystemException;
            }
            finally
            {
                try
                {
                    this.LoadListItems(oGroup);
                }
                catch (ITAException exp)
                {
                    // A reload failure after adding uses the group-editing prefix with the group
                    // name, not a user name.
                    this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[0] + "\"" + HttpUtility.HtmlEncode(strGroupName) + "\": " + HttpUtility.HtmlEncode(exp.Message);
                    success = EnumFlag.ITAException;
                }
                catch (Exception anyexp)
                {
                    this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                    success = EnumFlag.SystemException;
                }
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (success == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
                }
            }
        }

        private void btnReturn_Click(object sender, EventArgs e)
        {
            UrlHelper.Redirect("GroupManage/GroupList.aspx");
        }

        /// <summary>
        /// Removes each member whose item is marked Selected, checking every item rather than only
        /// SelectedItem.
        /// </summary>
        private void btnToLeft_ServerClick(object sender, EventArgs e)
        {
            DbProvider objDbProvider = null;
            Group oGroup = null;
            EnumFlag success = EnumFlag.Init;
            ListItem objErrorUser = new ListItem("");
            try
            {
                objDbProvider = new DbProvider();
                oGroup = new Group(this.m_iGroupId, objDbProvider);
                // Raised after the group is loaded. objErrorUser is still the empty ListItem, so
                // the label reads: Error removing group member "": please select a user from the
                // "Users in the group" list.
                if (lstUsersIn.SelectedItem == null)
                {
                    throw new ITAException("please select a user from the \"Users in the group\" list");
                }
                int iUserId = -1;
                bool groupIsAdmin = (oGroup.GetName() == "Administrators");
                foreach (ListItem objItem in lstUsersIn.Items)
                {
                    if (objItem.Selected)
                    {
                        objErrorUser = objItem;
                        iUserId = Convert.ToInt32(objItem.Value);
                        oGroup.DeleteUserInGroup(iUserId);
                    }
                }
            }
            catch (ITAException exp)
            {
                this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[2] + HttpUtility.HtmlEncode(objErrorUser.Text) + "\": " + HttpUtility.HtmlEncode(exp.Message);
                success = EnumFlag.ITAException;
            }
            catch (Exception anyexp)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                success = EnumFlag.SystemException;
            }
            finally
            {
                try
                {
                    this.LoadListItems(oGroup);
                }
                catch (ITAException exp)
                {
                    this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[2] + HttpUtility.HtmlEncode(exp.Message);
                    success = EnumFlag.ITAException;
                }
                catch (Exception anyexp)
                {
                    this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                    success = EnumFlag.SystemException;
                }
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (success == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
                }
            }
        }

        /// <summary>
        /// Adds each selected non-member to the group, following the same pattern as
        /// btnToLeft_ServerClick.
        /// </summary>
        private void btnToRight_ServerClick(object sender, EventArgs e)
        {
            EnumFlag success = EnumFlag.Init;
            DbProvider objDbProvider = null;
            Group oGroup = null;
            string strGroupName = "";
            ListItem objErrorUser = new ListItem("");
            try
            {
                objDbProvider = new DbProvider();
                oGroup = new Group(this.m_iGroupId, objDbProvider);
                strGroupName = oGroup.GetName();
                // With nothing selected, the message has an empty name, as in: Error adding group
                // member "": please select a user from "Users not in the group" list.
                if (lstUsersNotIn.SelectedItem == null)
                {
                    throw new ITAException("please select a user from \"Users not in the group\" list");
                }
                int iUserId = -1;
                foreach (ListItem objItem in lstUsersNotIn.Items)
                {
                    if (objItem.Selected)
                    {
                        objErrorUser = objItem;
                        iUserId = Convert.ToInt32(objItem.Value);
                        oGroup.AddUserToGroup(iUserId);
                    }
                }
            }
            catch (ITAException exp)
            {
                this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[1] + HttpUtility.HtmlEncode(objErrorUser.Text) + "\": " + HttpUtility.HtmlEncode(exp.Message);
                success = EnumFlag.ITAException;
            }
            catch (Exception anyexp)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                success = EnumFlag.SystemException;
            }
            finally
            {
                try
                {
                    this.LoadListItems(oGroup);
                }
                catch (ITAException exp)
                {
                    this.lblErrMessage.Text = this.ERRORMESSAGEPEFIX[0] + "\"" + HttpUtility.HtmlEncode(strGroupName) + "\": " + HttpUtility.HtmlEncode(exp.Message);
                    success = EnumFlag.ITAException;
                }
                catch (Exception anyexp)
                {
                    this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                    success = EnumFlag.SystemException;
                }
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (success == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text);
                }
            }
        }

        private void InitializeComponent()
        {
            this.btnReturn.Click += new EventHandler(this.btnReturn_Click);
            this.btnAllToRight.ServerClick += new EventHandler(this.btnAllToRight_ServerClick);
            this.btnToLeft.ServerClick += new EventHandler(this.btnToLeft_ServerClick);
            this.btnAllToLeft.ServerClick += new EventHandler(this.btnAllToLeft_ServerClick);
            this.btnToRight.ServerClick += new EventHandler(this.btnToRight_ServerClick);
            base.Load += new EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Clears both lists before refilling them, so repeated calls never duplicate items. Each
        /// item's text is the user name and its value is the user id as a string, which the
        /// handlers parse back with Convert.ToInt32.
        /// </summary>
        private void LoadListItems(Group objGroup)
        {
            AssertHelper.AssertNotNull(objGroup, "objGroup");
            this.lstUsersIn.Items.Clear();
            this.lstUsersNotIn.Items.Clear();
            UserArray arrayGroupMemebers = objGroup.GetMemberUsers();
            UserArray arrayGroupNotMemebers = objGroup.GetUsersNotMember();
            foreach (User user in arrayGroupMemebers)
            {
                this.lstUsersIn.Items.Add(new ListItem(user.GetUserName(), user.GetUserId().ToString()));
            }
            foreach (User user in arrayGroupNotMemebers)
            {
                this.lstUsersNotIn.Items.Add(new ListItem(user.GetUserName(), user.GetUserId().ToString()));
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A missing parameter converts to 0 and reaches the invalid-id branch on first
                // load. Non-numeric text throws and is sent to the error page.
                this.m_iGroupId = Convert.ToInt32(base.Page.Request.Params["ViewGroupId"]);
            }
            catch (Exception anyexp)
            {
                UrlHelper.RedirectErrorPage(anyexp.Message, "GroupManage/GroupList.aspx");
            }
            DbProvider objDbProvider = null;
            EnumFlag success = EnumFlag.Init;
            // Only the first load validates the group and fills the lists. On a postback the error
            // label is cleared before the click handler runs.
            if (!this.IsPostBack)
            {
                if (this.m_iGroupId > 0)
                {
                    try
                    {
                        objDbProvider = new DbProvider();
                        Group oGroup = new Group(this.m_iGroupId, objDbProvider);
                        // Membership of Everyone cannot be edited. This ITAException is remapped
                        // to SystemException so it redirects to the group list, while other
                        // ITAException messages stay on the page.
                        if (oGroup.GetName() == "Everyone")
                        {
                            throw new ITAException(EnumITAException.enumGroupMembersCannotEveryoneFail);
                        }
                        this.lblGroupMembers.InnerText = "Members of Group \"" + oGroup.GetName() + "\"";
                        this.LoadListItems(oGroup);
                    }
                    catch (ITAException exp)
                    {
                        this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + exp.Message);
                        if (exp.GetExceptionEnum() == EnumITAException.enumGroupMembersCannotEveryoneFail)
                        {
                            success = EnumFlag.SystemException;
                        }
                    }
                    catch (Exception anyexp)
                    {
                        this.lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + anyexp.Message);
                        success = EnumFlag.SystemException;
                    }
                    finally
                    {
                        if (objDbProvider != null)
                        {
                            objDbProvider.CloseConnection();
                        }
                        if (success == EnumFlag.SystemException)
                        {
                            UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "GroupManage/GroupList.aspx");
                        }
                    }
                }
                else
                {
                    UrlHelper.RedirectErrorPage("Error: invalid Group id!", "GroupManage/GroupList.aspx");
                }
            }
            else
            {
                this.lblErrMessage.Text = "";
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Handlers are wired before base.OnInit, so Page_Load and the button events are
            // attached for every request.
            this.InitializeComponent();
            base.OnInit(e);
        }
    }
}
