/*
 * Answers AJAX requests that are posted to one page. Page_Load reads the ITA_AjaxMethod form field
 * and hands the request to a single private handler. That handler reads its own form fields, opens
 * a DbProvider where it needs one, calls the business layer and writes the whole reply to
 * Response. Replies take one of two shapes. The first is plain text: 'True'/'False', 'OK!', a
 * delimited list, or a message that starts with 'Error:'. The second is an XML document rooted at
 * ITARoot, whose ErrorType is 0 on success, 1 when an exception was caught, and 2 when no user is
 * logged in, in which case Body carries the login timeout URL. Every handler that opens a
 * connection closes it in a finally block. The three start-up wizard handlers first require that
 * the logged-in user is named Admin.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Page whose reply is whatever the handler chosen in Page_Load writes; Page_Load is attached
	/// to the Load event in InitializeComponent.
	/// </summary>
	public class AjaxFunctions : Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
            // A request without ITA_AjaxMethod gets 'Error.'. A method name that matches no branch
            // below writes nothing, so the response is left empty.
            if (Request.Form["ITA_AjaxMethod"] != null)
            {
                String strMethodName = Request.Form["ITA_AjaxMethod"];

                // Names are compared with ==, so a match must be exact and case-sensitive. Each
                // branch returns right after its handler, so only one handler ever runs per
                // request.
                if (strMethodName == "GetAllowedValues")
                {
                    GetAllowedValues();
                    return;
                }
                else if (strMethodName == "CreateIssue")
                {
                    CreateIssue();
                    return;
                }
                else if (strMethodName == "EditIssue")
                {
                    EditIssue();
                    return;
                }
                else if (strMethodName == "GetTree")
                {
                    // The posted name GetTree maps to GetHomeTree.
                    GetHomeTree();
                    return;
                }
                else if (strMethodName == "SetLastIssueTypeAndCurrentProject")
                {
                    SetLastIssueTypeAndCurrentProject();
                    return;
                }
                else if (strMethodName == "SaveStartupWizardInfo")
                {
                    SaveStartupWizardInfo();
                    return;
                }
                else if (strMethodName == "SetFirstLoginFalse")
                {
                    SetFirstLoginFalse();
                    return;
                }
                else if (strMethodName == "CheckOldPassword")
                {
                    CheckOldPassword();
                    return;
                }
                else if (strMethodName == "SetCurrentProject")
                {
                    SetCurrentProject();
                    return;
                }
                else if (strMethodName == "GetQuery")
                {
                    GetQuery();
                    return;
                }
                else if (strMethodName == "GetCanEditProjects")
                {
                    GetCanEditProjects();
                    return;
                }
                else if (strMethodName == "GetIssueTypesToCreateIssue")
                {
                    GetIssueTypesToCreateIssue();
                    return;
                }
                else if (strMethodName == "GetFieldValueList")
                {
                    GetFieldValueList();
                    return;
                }
            }
            else
            {
			    Response.Write("Error.");
            }
        }

        /// <summary>
        /// Writes the current user's queries for the posted ProjectId as pairs joined by '|'. Each
        /// pair is element 1 of the entry, XML-encoded, then a comma, then element 0 unencoded; an
        /// entry {"5","Open"} becomes 'Open,5'.
        /// </summary>
        private void GetQuery()
        {
            DbProvider conn = null;
            ArrayList alQueryNameAndId = new ArrayList();
            try
            {
                conn = new DbProvider();
                string strProjectId = Request.Form["ProjectId"];
                // Convert.ToInt32 turns a missing field into 0 and throws on non-numeric text; the
                // catch below reports the throw.
                int iProjectId = Convert.ToInt32(strProjectId);

                QueryPopulate qp = new QueryPopulate(AccountController.GetCurrentUser(), conn);
                alQueryNameAndId = qp.GetQueriesNameAndId(iProjectId);
            }
            catch (Exception ex)
            {
                // When this runs, the list is still the empty one created above, so the loop below
                // adds nothing and the reply is just the error text.
                Response.Write("Error:" + ex.Message);
            }
            finally
            {
                if (conn != null)
                {
                    // The connection is closed before the list is formatted, because the
                    // formatting needs only the list already read.
                    conn.CloseConnection();
                }
            }


            string strOut = "";

            // The separator goes before every item except the first, so the text never starts or
            // ends with '|'. An empty list writes an empty string.
            foreach (string[] items in alQueryNameAndId)
            {
                if (strOut != "")
                {
                    strOut += "|";
                }
                strOut += Common.EncodeValueInXml(items[1]) + "," + items[0];
            }

            Response.Write(strOut);
        }

        /// <summary>
        /// The start-up wizard's calls are for the logged-in built-in administrator only.
        /// </summary>
        private static void CheckCurrentUserIsAdmin()
        {
            User currentUser = AccountController.GetCurrentUser();
            // The same enumUserNotLogin exception is thrown whether nobody is logged in or a
            // different user is. Callers catch it and write 'Error:' plus its message.
            if (currentUser == null || currentUser.GetUserName() != "Admin")
            {
                throw new ITAException(EnumITAException.enumUserNotLogin);
            }
        }

        /// <summary>
        /// Answers 'True' when a User can be constructed for 'Admin' with the posted password, and
        /// 'False' when that constructor throws. The password arrives XML-encoded and is decoded
        /// first.
        /// </summary>
        private void CheckOldPassword()
        {
            DbProvider conn = null;
            try
            {
                CheckCurrentUserIsAdmin();
                conn = new DbProvider();
                string oldPass = Request.Form["OldPassword"];
                oldPass = Common.DecodeValueInXml(oldPass);
                // This inner catch turns any exception from the User constructor, of whatever
                // kind, into 'False'. Only the admin check and the connection setup can reach the
                // outer 'Error:' reply.
                try
                {
                    User testUser = new User("Admin", oldPass, conn);
                    Response.Write("True");
                }
                catch
                {
                    Response.Write("False");
                }
            }
            catch (System.Exception e)
            {
                Response.Write("Error:" + e.Message);
            }
            finally
            {
                if (conn != null)
                {
                    conn.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Once the admin check passes, calls the single-argument SetGeneralConfigurationInfo with
        /// false and answers 'OK!'.
        /// </summary>
        private void SetFirstLoginFalse()
        {
            DbProvider conn = null;
            try
            {
                CheckCurrentUserIsAdmin();
                conn = new DbProvider();
                GeneralConfiguration gc = new GeneralConfiguration(conn);
                gc.SetGeneralConfigurationInfo(false);
                Response.Write("OK!");

            }
            catch (System.Exception e)
            {
                Response.Write("Error:" + e.Message);
            }
            finally
            {
                if (conn != null)
                {
                    conn.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Applies the wizard's three steps in order: admin password, then time zone and date/time
        /// formats, then an optional first project. Each step has its own try block, so a failure
        /// writes its 'Error:' message and the later steps still run. 'OK!' is written only when no
        /// step failed. All posted text values are XML-decoded before use.
        /// </summary>
        private void SaveStartupWizardInfo()
        {
            DbProvider conn = null;
            try
            {
                //Save new admin password
                string password = Request.Form["NewPassword"];
                password = Common.DecodeValueInXml(password);
                //Save New TimeZone,Data Format,Time Format
                string strTimeZone = Request.Form["TimeZone"];
                strTimeZone = Common.DecodeValueInXml(strTimeZone);
                string strDateFormat = Request.Form["DateFormat"];
                strDateFormat = Common.DecodeValueInXml(strDateFormat);
                string strTimeFormat = Request.Form["TimeFormat"];
                strTimeFormat = Common.DecodeValueInXml(strTimeFormat);
                //Save New ProjectName And Create New Project Type
                string strNewProjectName = Request.Form["NewProjectName"];
                strNewProjectName = Common.DecodeValueInXml(strNewProjectName);
                // int.Parse throws on a missing or non-numeric CreateProjectType. The outer catch
                // reports that before any step has run.
                int iCreateProjectType = int.Parse(Request.Form["CreateProjectType"]);

                // All form fields are read before this check, but no connection is opened and
                // nothing is saved until the check passes.
                CheckCurrentUserIsAdmin();
                conn = new DbProvider();
                bool existError = false;
                // The Admin user is loaded by name. Its id is later passed to
                // CopyFromProjectTemplate when a project is created.
                Dynamsoft.ITA.Business.User user = new Dynamsoft.ITA.Business.User("Admin", conn);
                try
                {
                    user.SetPassword(password);
                }
                catch (System.Exception ex)
                {
                    existError = true;
                    Response.Write("Error:" + ex.Message);
                }

                GeneralConfiguration gc = new GeneralConfiguration(conn);
                try
                {
                    // The current attachment maximum size is read back and passed in unchanged, so
                    // only the time zone and the formats change.
                    gc.SetGeneralConfigurationInfo(
                        gc.GetAttachmentMaxSize(),
                        strTimeZone, strDateFormat, strTimeFormat);
                }
                catch (System.Exception ex)
                {
                    existError = true;
                    Response.Write("Error:" + ex.Message);
                }

                try
                {
                    // Only types 1 and 2 create a project; any other value skips this step without
                    // error. Type 1 copies template 2, type 2 copies template 1, and an empty name
                    // becomes 'My Project'.
                    if ((iCreateProjectType == 1) || (iCreateProjectType == 2))
                    {
                        Projects projects = new Projects(conn);
                        if (strNewProjectName == "")
                        {
                            strNewProjectName = "My Project";
                        }
                        if (iCreateProjectType == 1)
                        {
                            projects.CopyFromProjectTemplate(2, strNewProjectName, string.Empty, user.GetUserId());
                        }
                        else
                        {
                            projects.CopyFromProjectTemplate(1, strNewProjectName, string.Empty, user.GetUserId());
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    existError = true;
                    Response.Write("Error:" + ex.Message);
                }
                // When several steps fail, their 'Error:' messages follow one another in the reply
                // and no 'OK!' is added.
                if (!existError)
                {
                    Response.Write("OK!");
                }
            }
            catch (System.Exception e)
            {
                Response.Write("Error:" + e.Message);
            }
            finally
            {
                if (conn != null)
                {
                    conn.CloseConnection();
                }
            }
        }
		
		//get the whole home page tree which contain user information tree and project tree
		private void GetHomeTree()
		{
			// Writes the tree returned by HomeTree.GetTree. It is always built for the logged-in
			// user, whatever CurrentUserId was posted. With no logged-in user nothing is written.
			try
			{
				HomeTree homeTree = new HomeTree();
                // Int32.Parse runs before the login check, so a missing or non-numeric
                // CurrentUserId yields 'Error:' even when nobody is logged in.
                int iCurrentUserId = Int32.Parse(Request.Form["CurrentUserId"]);
                if (AccountController.GetCurrentUser() != null)
                {
                    // A posted id that differs from the session user's id is replaced by it.
                    if (iCurrentUserId != AccountController.GetCurrentUser().GetUserId())
                    {
                        iCurrentUserId = AccountController.GetCurrentUser().GetUserId();
                    }
                    // The application path is passed with a trailing slash as GetTree's first
                    // argument.
                    Response.Write(homeTree.GetTree(UrlHelper.GetApplicationPath() + "/", iCurrentUserId));
                }
			}
			catch(System.Exception e)
			{
				Response.Write("Error:" + e.Message);
			}
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent attaches Page_Load before base.OnInit runs, so the handler is in
		/// place before the page raises Load.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
        /// <summary>
        /// Sets the current project of the user and returns the projects the user can edit
        /// </summary>
        private void SetCurrentProject()
        {
            // A field that fails to convert becomes -1, and a missing field converts to 0. Neither
            // is stored, because the helper saves only ids above zero; both simply return the list
            // and the stored current project.
            string strProjectId = Request.Form["ProjectId"];

            int iProjectId = 0;
            try
            {
                iProjectId = Convert.ToInt32(strProjectId);
            }
            catch (Exception ex)
            {
                iProjectId = -1;
            }

            this.SetCurrentProjectAndGetProjects(iProjectId);
        }
        /// <summary>
        /// Returns the projects the current user can edit
        /// </summary>
        private void GetCanEditProjects()
        {
            // Passes -1 so that no setting changes; the reply holds only the project list and the
            // current project id.
            this.SetCurrentProjectAndGetProjects(-1);
        }

        /// <summary>
        /// Builds an ITARoot XML reply. When the session has no user, it returns ErrorType 2 with
        /// the login URL. Otherwise it returns ErrorType 0 with Projects and CurrentProject, or
        /// ErrorType 1 with the exception message.
        /// </summary>
        private void SetCurrentProjectAndGetProjects(int iProjectId)
        {
            Response.ContentType = "text/xml";
            // no-cache stops a browser from reusing an earlier reply, because the same request can
            // return different data after a setting changes.
            Response.AddHeader("Cache-Control", "no-cache");
            Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            Response.Write("<ITARoot>");
            User objUser = AccountController.GetCurrentUser();
            if (null == objUser)
            {
                Response.Write("<ErrorType>2</ErrorType>");
                string strLoginUrl = string.Format(
                    "{0}/Login.aspx?action=timeout", UrlHelper.GetApplicationPath());
                Response.Write("<Body>");
                    Response.Write(
                        Common.EncodeValueInXml(strLoginUrl));
                Response.Write("</Body>");
                Response.Write("</ITARoot>");
                // This branch closes ITARoot and flushes on its own, because it returns before the
                // shared closing code at the end.
                Response.Flush();
                return;
            }
            DbProvider conn = null;
            try
            {
                conn = new DbProvider();
                User user = new User(AccountController.GetCurrentUser().GetUserId(), conn);
                // A positive id is saved first, so the current project read back next is the new
                // id. Otherwise it is whatever was already stored.
                if (iProjectId > 0)
                {
                    user.SetCurrentProjectId(iProjectId);
                }
                int iCurrentProjectId = user.GetCurrentProjectId();

                Projects projects = new Projects(conn);
                ProjectArray alProject = projects.GetMyAllCanEditProjects(AccountController.GetCurrentUser().GetUserId());
                Response.Write("<ErrorType>0</ErrorType>");
                Response.Write("<Body>");
                #region Projects
                Response.Write("<Projects>");
                if ((alProject != null) && (alProject.Count != 0))
                {
                    foreach (Project oneProject in alProject)
                    {
                        // Inactive projects are skipped, so the list holds only active projects
                        // that the user can edit. A null or empty result gives an empty Projects
                        // element.
                        if (!oneProject.GetIsActive())
                        {
                            continue;
                        }
                        Response.Write("<Project>");
                        Response.Write(string.Format("<Name>{0}</Name>",
                            Common.EncodeValueInXml(oneProject.GetName())));
                        Response.Write(string.Format("<ID>{0}</ID>",
                            oneProject.GetId()));
                        Response.Write("</Project>");
                    }
                }
                Response.Write("</Projects>");
                #endregion
                Response.Write("<CurrentProject>");
                // The id is written as a bare number, not encoded, because it is an int.
                Response.Write(iCurrentProjectId);
                Response.Write("</CurrentProject>");
                Response.Write("</Body>");
            }
            catch (Exception e)
            {
                Response.Write("<ErrorType>1</ErrorType>");
                Response.Write("<Body>");
                Response.Write(Common.EncodeValueInXml("Error editing issue: " + e.Message));
                Response.Write("</Body>");
            }
            finally
            {
                if( conn != null )
                    conn.CloseConnection();
            }
            // The closing tag and Flush run after both success and failure, so the reply is always
            // a closed ITARoot document.
            Response.Write("</ITARoot>");
            Response.Flush();
        }

        #region Sets the last issue type and current project to user.
        /// <summary>
        /// Sets the last issue type and current project to user.
        /// </summary>
        private void SetLastIssueTypeAndCurrentProject()
        {
            // Each id falls back to -1 when conversion throws; a missing field converts to 0. The
            // helper is then asked to store the project as current and to record the issue type as
            // last used.
            string strProjectId = Request.Form["ProjectId"];

            int iProjectId;
            try
            {
                iProjectId = Convert.ToInt32(strProjectId);
            }
            catch (Exception ex)
            {
                iProjectId = -1;
            }

            string strIssueTypeId = Request.Form["IssueTypeId"];
            int iIssueTypeId;
            try
            {
                iIssueTypeId = Convert.ToInt32(strIssueTypeId);
            }
            catch (Exception ex)
            {
                iIssueTypeId = -1;
            }

            bool isSetProjectIdAsCurrentProject = true;
            SetLastIssueTypeAndGetIssueTypes(iProjectId, isSetProjectIdAsCurrentProject, iIssueTypeId);
        }
        #endregion
        /// <summary>
        /// Geting the projec's issue types to create issie
        /// </summary>
        private void GetIssueTypesToCreateIssue()
        {
            string strProjectId = Request.Form["ProjectId"];

            int iProjectId;
            try
            {
                iProjectId = Convert.ToInt32(strProjectId);
            }
            catch (Exception ex)
            {
                iProjectId = -1;
            }

            // Passes false and -1, so the helper changes no user setting and only lists the
            // project's issue types and last-used types.
            bool isSetProjectIdAsCurrentProject = false;
            SetLastIssueTypeAndGetIssueTypes(iProjectId, isSetProjectIdAsCurrentProject, -1);
        }

        #region Get projec's issue and isset current project
        /// <summary>
        /// Builds an ITARoot XML reply with the same ErrorType 0/1/2 scheme as
        /// SetCurrentProjectAndGetProjects. Body holds IssueTypes and LastIssueTypes.
        /// </summary>
        private void SetLastIssueTypeAndGetIssueTypes(int iProjectId, bool isSetProjectIdAsCurrentProjectId, int iLastIssueTypeId)
        {
            Response.ContentType = "text/xml";
            Response.AddHeader("Cache-Control", "no-cache");
            Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            Response.Write("<ITARoot>");
            User objUser = AccountController.GetCurrentUser();
            if (null == objUser)
            {
                Response.Write("<ErrorType>2</ErrorType>");
                string strLoginUrl = string.Format(
                    "{0}/Login.aspx?action=timeout", UrlHelper.GetApplicationPath());
                Response.Write("<Body>");
                Response.Write(
                    Common.EncodeValueInXml(strLoginUrl));
                Response.Write("</Body>");
                Response.Write("</ITARoot>");
                Response.Flush();
                return;
            }
            DbProvider conn = null;
            try
            {
                conn = new DbProvider();
                User user = new User(AccountController.GetCurrentUser().GetUserId(), conn);
                // Unlike SetCurrentProjectAndGetProjects, the id is stored whenever the flag is
                // set, with no check that it is positive, so -1 or 0 is saved as well.
                if (isSetProjectIdAsCurrentProjectId)
                {
                    user.SetCurrentProjectId(iProjectId);
                }

                // A last issue type is recorded only for a positive type id, and it is keyed by
                // the project id.
                if (iLastIssueTypeId > 0)
                {
                    user.SetLastIssueType(iProjectId, iLastIssueTypeId);
                }

                IList alIssueTypes = null;
                IList alLastIssueTypes = null;
                // Both lists stay null for a non-positive project id or an inactive project. The
                // reply is then ErrorType 0 with empty IssueTypes and LastIssueTypes elements, not
                // an error.
                if (iProjectId > 0)
                {
                    Project project = new Project(iProjectId, conn);
                    if (project.GetIsActive())
                    {
                        alIssueTypes = project.GetIssueTypes().GetAllIssueTypes();
                        alLastIssueTypes = user.GetLastIssueTypes(iProjectId);
                    }
                }

                Response.Write("<ErrorType>0</ErrorType>");
                Response.Write("<Body>");
                #region Issue types
                Response.Write("<IssueTypes>");
                if (alIssueTypes != null)
                {
                    for (int i = 0; i < alIssueTypes.Count; i++)
                    {
                        // Each entry is cast to IssueType, so an element of another type throws
                        // and is reported as ErrorType 1.
                        IssueType issuetype = (IssueType)alIssueTypes[i];
                        Response.Write("<IssueType>");

                        Response.Write(string.Format("<Name>{0}</Name>",
                            Common.EncodeValueInXml(issuetype.GetName())));
                        Response.Write(string.Format("<ID>{0}</ID>",
                            issuetype.GetIssueTypeId()));
                        Response.Write("</IssueType>");
                    }
                }
                Response.Write("</IssueTypes>");
                #endregion
                #region LastIssueTypes
                // Uses the same IssueType element shape, with Name and ID, as the full list above.
                Response.Write("<LastIssueTypes>");
                if (alLastIssueTypes != null)
                {
                    for (int i = 0; i < alLastIssueTypes.Count; i++)
                    {
                        IssueType issueType = (IssueType)alLastIssueTypes[i];
                        Response.Write("<IssueType>");

                        Response.Write(string.Format("<Name>{0}</Name>",
                            Common.EncodeValueInXml(issueType.GetName())));
                        Response.Write(string.Format("<ID>{0}</ID>",
                            issueType.GetIssueTypeId()));
                        Response.Write("</IssueType>");
                    }
                }
                Response.Write("</LastIssueTypes>");

                #endregion
                Response.Write("</Body>");
            }
            catch (Exception e)
            {
                Response.Write("<ErrorType>1</ErrorType>");
                Response.Write("<Body>");
                Response.Write(Common.EncodeValueInXml("Error editing issue: " + e.Message));
                Response.Write("</Body>");
            }
            finally
            {
                if (conn != null)
                    conn.CloseConnection();
            }
            Response.Write("</ITARoot>");
            Response.Flush();
        }
        #endregion

		/// <summary>
		/// Get allowed value list
		/// </summary>
		private void GetAllowedValues()
		{
			// Writes an XML declaration, then the text from GetAllowedValuesXml for the posted
			// RuleId. Of the handlers here that write a declaration, it is the only one without an
			// ITARoot wrapper. On failure the text 'Error: ' plus the message follows the
			// declaration.
			Response.ContentType = "text/xml";
			Response.AddHeader("Cache-Control","no-cache");
			Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

			DbProvider conn = null;
			try
			{
				string strRuleId = Request.Form["RuleId"];
				
				// A missing RuleId converts to 0, and non-numeric text throws before any login
				// check or connection happens.
				int iRuleId = Convert.ToInt32(strRuleId);

				User user = AccountController.GetCurrentUser();
                // With no logged-in user this throws, so the reply becomes 'Error: ' plus the
                // enumUserNotLogin message.
                if (user == null)
                {
                    throw new ITAException(EnumITAException.enumUserNotLogin);
                }
                user.GetUserId();
                user.GetUserName();

				conn = new DbProvider();

				FieldAllowedValue newFieldAllowedValue = new FieldAllowedValue();

				string strAllowedValueXml = newFieldAllowedValue.GetAllowedValuesXml( iRuleId, conn );

				Response.Write(strAllowedValueXml);
			}
			catch (Exception e)
			{
				Response.Write("Error: " + e.Message);
			}
			finally
			{
				if (conn != null)
					conn.CloseConnection();
			}
			// Flush runs on both paths, after the connection has been closed in finally.
			Response.Flush();
		}


        /// <summary>
        /// Add a issue
        /// </summary>
        private void CreateIssue()
        {
            // Creates an issue from the posted ProjectId, IssueTypeId and Xml, with the logged-in
            // user as submitter. On success it replies with ErrorType 0 and the new issue's
            // IssueInfo.aspx URL in Body.
            Response.ContentType = "text/xml";
            Response.AddHeader("Cache-Control", "no-cache");
            Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            Response.Write("<ITARoot>");
            User objUser = AccountController.GetCurrentUser();
            if (null == objUser)
            {
                Response.Write("<ErrorType>2</ErrorType>");
                string strLoginUrl = string.Format(
                    "{0}/Login.aspx?action=timeout", UrlHelper.GetApplicationPath());
                Response.Write("<Body>");
                Response.Write(
                    Common.EncodeValueInXml(strLoginUrl));
                Response.Write("</Body>");
                Response.Write("</ITARoot>");
                Response.Flush();
                return;
            }
            DbProvider conn = null;
            try
            {
                int iSubmitterId = objUser.GetUserId();
                // Missing ids convert to 0; non-numeric ones throw and come back as ErrorType 1
                // with the 'Error adding issue:' prefix.
                int iProjectId = Convert.ToInt32(Request.Form["ProjectId"]);
                int iIssueTypeId = Convert.ToInt32(Request.Form["IssueTypeId"]);
                string strXml = Request.Form["Xml"];
                string strLoginName = objUser.GetUserName();

                conn = new DbProvider();

                // The single Xml field carries everything else: field values, the optional link
                // and comment, and new attachment ids. The parser reads it together with the login
                // name.
                IssueParseXml issueparsexml = new IssueParseXml(strXml, strLoginName);
                IssueFieldArray alIssueField = issueparsexml.GetIssueFieldArray();
                int iIssueFieldNumber = alIssueField.Count;
                bool isAddLink = issueparsexml.IsAddLink();
                string strLinkingId = issueparsexml.GetLinkingIssueId();
                long linkingIssueId = -1;
                // The linking id is converted only when a link is requested. Text that is not an
                // Int32, including values outside its range, becomes enumLinkIssueIdFormatError.
                if (isAddLink)
                {
                    try
                    {
                        linkingIssueId = Convert.ToInt32(strLinkingId);
                    }
                    catch (SystemException ex)
                    {
                        throw new ITAException(EnumITAException.enumLinkIssueIdFormatError);
                    }
                }
                string linkDescription = issueparsexml.GetLinkDescription();
                bool isAddComment = issueparsexml.IsAddComment();
                string comment = issueparsexml.GetComment();
                long[] alNewAttachmentId = issueparsexml.GetAddAttachmentIds();

                // Two parallel arrays are filled, where index i of each comes from the i-th parsed
                // field. AddIssue receives them as a pair.
                int[] arrFieldIds = new int[iIssueFieldNumber];
                object[] arrValues = new object[iIssueFieldNumber];
                int i;
                for (i = 0; i < iIssueFieldNumber; i++)
                {
                    IssueField issueField = alIssueField.Get(i);
                    arrFieldIds[i] = issueField.GetFieldId();
                    arrValues[i] = issueField.GetValue();
                }

                Issues issues = new Issues(conn);
                // linkingIssueId stays -1 when no link is requested.
                long newIssueId = issues.AddIssue(iSubmitterId, iProjectId, iIssueTypeId,
                    isAddLink, linkingIssueId, linkDescription, isAddComment,
                    comment, alNewAttachmentId, arrFieldIds, arrValues);

                string newIssueUrl = string.Format(
                    "{0}/Issue/IssueInfo.aspx?IssueId={1}", UrlHelper.GetApplicationPath(), newIssueId);
                IssueGridParameter objIssueParm = new IssueGridParameter();
                // Reset is called only after AddIssue has succeeded; a failed add leaves the
                // IssueGridParameter untouched.
                objIssueParm.Reset();
                Response.Write("<ErrorType>0</ErrorType>");
                Response.Write("<Body>");
                Response.Write(
                    Common.EncodeValueInXml(newIssueUrl));
                Response.Write("</Body>");
            }
            catch (Exception e)
            {
                Response.Write("<ErrorType>1</ErrorType>");
                Response.Write("<Body>");
                Response.Write(Common.EncodeValueInXml("Error adding issue: " + e.Message));
                Response.Write("</Body>");
            }
            finally
            {
                if (conn != null)
                    conn.CloseConnection();
            }
            Response.Write("</ITARoot>");
            Response.Flush();
        }
        private void EditIssue()
        {
            // Applies the posted Xml to the issue named by IssueId, and on success replies with
            // that issue's IssueInfo.aspx URL. Login handling and the ErrorType scheme match
            // CreateIssue.
            Response.ContentType = "text/xml";
            Response.AddHeader("Cache-Control", "no-cache");
            Response.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            Response.Write("<ITARoot>");
            User objUser = AccountController.GetCurrentUser();
            if (null == objUser)
            {
                Response.Write("<ErrorType>2</ErrorType>");
                string strLoginUrl = string.Format(
                    "{0}/Login.aspx?action=timeout", UrlHelper.GetApplicationPath());
                Response.Write("<Body>");
                Response.Write(
                    Common.EncodeValueInXml(strLoginUrl));
                Response.Write("</Body>");
                Response.Write("</ITARoot>");
                Response.Flush();
                return;
            }
            DbProvider conn = null;
            try
            {
                // Convert.ToInt64 turns a missing IssueId into 0.
                long iIssueId = Convert.ToInt64(Request.Form["IssueId"]);
                string strXml = Request.Form["Xml"];

                int iEditorId = objUser.GetUserId();
                string strLoginName = objUser.GetUserName();

                conn = new DbProvider();

                IssueParseXml issueparsexml = new IssueParseXml(strXml, strLoginName);
                // The revision comes from the Xml and is passed to Update together with the editor
                // id.
                long lRev = issueparsexml.GetIssueRev();
                IssueFieldArray alIssueField = issueparsexml.GetIssueFieldArray();
                int iIssueFieldNumber = alIssueField.Count;

                bool isAddLink = issueparsexml.IsAddLink();
                string strLinkingId = issueparsexml.GetLinkingIssueId();
                long linkingIssueId = -1;
                if (isAddLink)
                {
                    try
                    {
                        // As in CreateIssue, the linking id must fit an Int32 even though it is
                        // held in a long.
                        linkingIssueId = Convert.ToInt32(strLinkingId);
                    }
                    catch (SystemException ex)
                    {
                        throw new ITAException(EnumITAException.enumLinkIssueIdFormatError);
                    }
                }
                string linkDescription = issueparsexml.GetLinkDescription();
                long[] alDeleteLinkIds = issueparsexml.GetDeleteLinkIds();
                bool isAddComment = issueparsexml.IsAddComment();
                string comment = issueparsexml.GetComment();
                long[] alNewAttachmentId = issueparsexml.GetAddAttachmentIds();
                long[] alDeletedAttachmentId = issueparsexml.GetDeleteAttachmentIds();

                Issue issue = new Issue(iIssueId, conn);
                int i;
                // Unlike CreateIssue, each parsed value is set on the loaded Issue one field at a
                // time. Update then saves them in one call, together with the link, comment and
                // attachment additions and deletions.
                for (i = 0; i < iIssueFieldNumber; i++)
                {
                    IssueField issueField = (IssueField)alIssueField.Get(i);
                    int fieldId = issueField.GetFieldId();
                    object newValue = issueField.GetValue();
                    issue.SetFieldValue(fieldId, newValue);
                }
                issue.Update(iEditorId, lRev, isAddLink, linkingIssueId,
                    linkDescription, alDeleteLinkIds, isAddComment, comment,
                    alNewAttachmentId, alDeletedAttachmentId);
                string issueUrl = string.Format(
                    "{0}/Issue/IssueInfo.aspx?IssueId={1}", UrlHelper.GetApplicationPath(), iIssueId);
                Response.Write("<ErrorType>0</ErrorType>");
                Response.Write("<Body>");
                Response.Write(
                    Common.EncodeValueInXml(issueUrl));
                Response.Write("</Body>");
            }
            catch (Exception e)
            {
                Response.Write("<ErrorType>1</ErrorType>");
                Response.Write("<Body>");
                Response.Write(Common.EncodeValueInXml("Error editing issue: " + e.Message));
                Response.Write("</Body>");
            }
            finally
            {
                if (conn != null)
                    conn.CloseConnection();
            }
            Response.Write("</ITARoot>");
            Response.Flush();
        }

        /// <summary>
        /// Get field value list
        /// </summary>
        private void GetFieldValueList()
        {
            // Writes the allowed values of the posted FieldId as XML-encoded strings joined by
            // commas; 'High' and 'Low' give 'High,Low'. An empty list writes nothing.
            DbProvider conn = null;
            StringArray arrayFieldsValues = new StringArray();
            int resultnum = 0;
            string fieldIdString = Request.Form["FieldId"];
            string encodeValue = "";
            string resultString = "";
            try
            {
                try
                {
                    // A missing FieldId converts to 0. Text that is not numeric or is out of range
                    // becomes an ITAException with ' field id invalid'.
                    resultnum = Convert.ToInt32(fieldIdString);
                }
                catch (SystemException)
                {
                    throw new ITAException(" field id invalid");
                }

                conn = new DbProvider();
                QueryHelper qh = new QueryHelper(conn);
                arrayFieldsValues = qh.GetAllowedValuesWithoutParam(resultnum);

                foreach (string str in arrayFieldsValues)
                {
                    encodeValue = Common.EncodeValueInXml(str);
                    if (resultString != "")
                    {
                        resultString += ",";
                    }
                    resultString += encodeValue;
                }

                Response.Write(resultString);


            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.CloseConnection();
                }
            }
        }

    }
}
