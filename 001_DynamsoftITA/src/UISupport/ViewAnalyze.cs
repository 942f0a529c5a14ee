/*
 * Builds the HTML table that shows one issue for viewing, all within the constructor. Under one
 * database transaction it loads the issue and its project, rejects inactive projects and checks
 * the current user's permission. It then asks FormLayoutControlsPopulate for the form markup and
 * the tab table, and stacks them with CreateTable. On success the transaction is committed; on an
 * ITAException or SystemException it is rolled back, logged and rethrown. The getters only return
 * values the constructor has stored.
 */
using Dynamsoft.ITA.Framework;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Dynamsoft.ITA.UISupport
{
    public class ViewAnalyze
    {
        // current page for gui
        private System.Web.UI.TemplateControl m_objCurrentPage;
        private long m_lIssueId;
        private int m_iIssueTypeId;
        private string m_strIssueType ;
        private string m_strProjectName;
        private int m_iCurrentUserId;
        private DbProvider m_objDbProvider;

        /// <summary>
        /// Set by the constructor and not null once the constructor returns normally.
        /// </summary>
        private HtmlTable m_tblView;

        public string GetIssueTypeName()
        {
            return m_strIssueType;
        }

        public string GetProjectName()
        {
            return m_strProjectName ;
        }

        /// <summary>
        /// Returns the table built in the constructor, or an empty table when none was built.
        /// </summary>
        public HtmlTable GetTable()
        {
            return m_tblView;
        }

        /// <summary>
        /// Stacks three rows in one borderless, full-width column: the form markup, a row holding a
        /// line break as spacing, and the tab table wrapped in a div. View state is turned off for
        /// the table.
        /// </summary>
        private HtmlTable CreateTable(string strFormForIssueCreate,
            HtmlTable tblIssueTabTable)
        {
            HtmlTable tblRet = new HtmlTable();
            tblRet.Width = "100%";
            tblRet.CellPadding = 0;
            tblRet.CellSpacing = 0;
            tblRet.Border = 0;
            tblRet.EnableViewState = false;

            HtmlTableRow row1 = new HtmlTableRow();
            HtmlTableCell cell1 = new HtmlTableCell();
            HtmlGenericControl div1 = new HtmlGenericControl("div");
            // InnerHtml inserts the string without encoding, so the form markup goes onto the page
            // as HTML.
            div1.InnerHtml =strFormForIssueCreate;
            
            cell1.Controls.Add(div1);

            row1.Controls.Add(cell1);

            tblRet.Rows.Add(row1);

            HtmlTableRow row2 = new HtmlTableRow();
           
            HtmlTableCell cell2 = new HtmlTableCell();
            cell2.InnerHtml = "<BR>" ;
            row2.Controls.Add(cell2);

            tblRet.Rows.Add(row2);

            HtmlTableRow row3 = new HtmlTableRow();
            HtmlTableCell cell3 = new HtmlTableCell();
            HtmlGenericControl div2 = new HtmlGenericControl("div");
            div2.Controls.Add(tblIssueTabTable);
            cell3.Controls.Add(div2);
            
            row3.Controls.Add(cell3);
            tblRet.Rows.Add(row3);

           

            return tblRet;
        }

        public ViewAnalyze(System.Web.UI.TemplateControl objCurrentPage,
            long lIssueId, 
            int iCurrentUserId, 
                DbProvider objDbProvider)
        {            
            m_objCurrentPage = objCurrentPage;
            m_lIssueId = lIssueId;
            m_iCurrentUserId = iCurrentUserId;
            m_objDbProvider = objDbProvider;
            m_tblView = null;
            
            try
            {
                // Every read below runs inside this transaction, which is committed at the end of
                // the try block or rolled back in a catch.
                m_objDbProvider.BeginTransaction();
                Business.Issue objIssue = new Business.Issue(m_lIssueId, m_objDbProvider);
                m_iIssueTypeId = objIssue.GetIssueTypeId();
                m_strIssueType = objIssue.GetIssueTypeName();
                m_strProjectName = objIssue.GetProjectName();
                int iProjectId = objIssue.GetProjectId();
                Business.Project objProject = new  Business.Project(iProjectId, m_objDbProvider);
                #region check whether the issue's project is inactive or not
                if (!objProject.GetIsActive())
                {
                    throw new ITAException(EnumITAException.enumProjectIsInactiveWhenCreateIssue);
                }
                #endregion

                #region  permission
                // Edit permission implies view permission. CheckProjectPermission throws when the
                // permission is missing, so a missing edit permission is swallowed and view
                // permission is checked instead. Any other ITAException propagates, and a user
                // without view permission gets the exception from the second check.
                bool isPermissionEditIssue = false;
                try
                {
                    objProject.GetProjectPermissions().CheckProjectPermission(m_iCurrentUserId, EnumProjectPermissionType.enumEditIssues);
                    isPermissionEditIssue = true;
                }
                catch (ITAException excep)
                {
                    if (excep.GetExceptionEnum() != EnumITAException.enumProjectPermissionEditIssuesNotExist)
                    {
                        throw excep;
                    }
                }
                if (!isPermissionEditIssue)
                {
                    objProject.GetProjectPermissions().CheckProjectPermission(m_iCurrentUserId, EnumProjectPermissionType.enumViewIssues);
                }
                #endregion

                FormLayoutControlsPopulate objFormLayoutControlsPopulate
                    = new FormLayoutControlsPopulate(m_objDbProvider);
                string strFormForIssueCreate  = objFormLayoutControlsPopulate.GetFormForViewIssue(objIssue);

                HtmlTable tblIssueTabTable  = objFormLayoutControlsPopulate.GetIssueTabForView(m_objCurrentPage,objIssue);

                m_tblView = CreateTable(strFormForIssueCreate, tblIssueTabTable);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException excep)
            {
                // Rollback runs before logging and rethrowing, so the transaction is closed by the
                // time the caller sees the exception.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), excep.Message);
                throw excep;
            }
            catch (System.SystemException excep)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), excep.Message);
                throw excep;
            }   
            if (m_tblView == null)
            {
                m_tblView = new HtmlTable();
            }
        }
    }
}
