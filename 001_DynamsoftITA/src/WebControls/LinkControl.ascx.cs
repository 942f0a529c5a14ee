/*
 * Shows the issues linked to one issue as a repeater list and adjusts which rows appear depending
 * on whether an issue is being created, edited or viewed. The host calls one of the three
 * FireLoadedControlEvent methods to set the mode, the issue id and the project id, and to show or
 * hide the add-link table and control row. On the first request Page_Load calls GetList, which
 * reads the mode those calls set. The mode call must therefore come before Page_Load, or the
 * control stays in create mode and loads no list. Errors from the data layer are appended to
 * ErrorMessageText instead of being thrown.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.WebControls
{
    /// <summary>
    ///		Summary description for LinkControl.
    /// </summary>
    public class LinkControl : ITACustomControl
    {
        protected System.Web.UI.WebControls.Label lblDescription;

        protected System.Web.UI.WebControls.Repeater Repeater_Link;

        protected System.Web.UI.WebControls.Label ErrorMessageText;

        protected System.Web.UI.HtmlControls.HtmlInputHidden strDeleted;

        protected System.Web.UI.HtmlControls.HtmlInputHidden strAddedIssueId;

        protected System.Web.UI.HtmlControls.HtmlInputHidden strAddedDescription;

        protected HtmlTableRow controlRow;

        protected HtmlTable tb_AddLink;

        /// <summary>
        /// Defaults to create mode, so GetList loads nothing unless an edit or view call has
        /// changed the mode before Page_Load.
        /// </summary>
        private EnumControlState m_enumControlState = EnumControlState.enumCreate;

        /// <summary>
        /// Stays 0 in create mode; the edit and view calls set it, and GetList loads links for it.
        /// </summary>
        private long m_lIssueId = 0;

        private int m_iProjectId = 0;

        private int m_iIssueTypeId = 0;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // On postbacks the error text is not cleared and the list is not rebound.
            if (!IsPostBack)
            {
                ErrorMessageText.Text = "";
                GetList();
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
        ///		Designer support - do not modify
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        protected string applicationPath
        {
            get
            {
                return UrlHelper.GetApplicationPath();
            }
        }

        /// <summary>
        /// 是否只读状态
        /// </summary>
        protected bool IsView
        {
            get
            {
                // True only in view mode.
                return (m_enumControlState == EnumControlState.enumView);
            }
        }

        /// <summary>
        /// 当前的bug Id
        /// </summary>
        protected long lCurrentIssueId
        {
            get
            {
                return m_lIssueId;
            }
        }

        /// <summary>
        /// 项目Id
        /// </summary>
        protected int iProjectId
        {
            get
            {
                return m_iProjectId;
            }
        }

        /// <summary>
        /// 问题类型Id
        /// </summary>
        protected int iIssueTypeId
        {
            get
            {
                return m_iIssueTypeId;
            }
        }

        /// <summary>
        /// ClientID
        /// </summary>
        protected string strClientID
        {
            get
            {
                return this.ClientID;
            }
        }

        #region ITACustomControl abstract methods
        /// <summary>
        /// Create mode hides the control row and the repeater, and shows the add-link table by
        /// clearing its display style.
        /// </summary>
        public override void FireLoadedControlEventWhenCreateIssue(int iProject, int iIssueTypeId)
        {
            m_enumControlState = EnumControlState.enumCreate;
            m_iProjectId = iProject;

            controlRow.Visible = false;
            tb_AddLink.Style["display"] = "";
            this.Repeater_Link.Visible = false;
        }

        /// <summary>
        /// Edit mode shows the control row and reads the issue's project id through a short-lived
        /// provider. On failure the project id keeps its previous value, and the message is
        /// appended followed by a line break.
        /// </summary>
        public override void FireLoadedControlEventWhenEditIssue(long lIssueId)
        {
            m_enumControlState = EnumControlState.enumEdit;
            m_lIssueId = lIssueId;

            controlRow.Visible = true;

            DbProvider provider = null;
            try
            {
                provider = new DbProvider();

                Issue issue = new Issue(m_lIssueId, provider);

                m_iProjectId = issue.GetProjectId();
            }
            catch (ITAException ex)
            {
                this.ErrorMessageText.Text += ex.GetExceptionMessage() + "<Br>";
            }
            catch (SystemException ex2)
            {
                this.ErrorMessageText.Text += ex2.Message + "<Br>";
            }
            finally
            {
                // Closes and disposes the provider and clears the reference, even when the Issue
                // lookup threw.
                if (provider != null) { provider.CloseConnection(); provider.Dispose(); provider = null; }
            }
        }

        /// <summary>
        /// View mode hides both the control row and the add-link table; with Visible false the
        /// table is not rendered at all, rather than just styled hidden. It then looks up the
        /// project id the same way edit mode does.
        /// </summary>
        public override void FireLoadedControlEventWhenViewIssue(long lIssueId)
        {
            m_enumControlState = EnumControlState.enumView;
            this.m_lIssueId = lIssueId;

            controlRow.Visible = false;
            tb_AddLink.Visible = false;

            DbProvider provider = null;
            try
            {
                provider = new DbProvider();

                Issue issue = new Issue(m_lIssueId, provider);

                m_iProjectId = issue.GetProjectId();
            }
            catch (ITAException ex)
            {
                this.ErrorMessageText.Text += ex.GetExceptionMessage() + "<Br>";
            }
            catch (SystemException ex2)
            {
                this.ErrorMessageText.Text += ex2.Message + "<Br>";
            }
            finally
            {
                if (provider != null) { provider.CloseConnection(); provider.Dispose(); provider = null; }
            }
        }
        #endregion ITACustomControl abstract methods

        #region methods
        /// <summary>
        /// Binds the repeater to the linking-issue information for m_lIssueId. It is skipped in
        /// create mode, where that id has not been set.
        /// </summary>
        private void GetList()
        {
            DbProvider provider = null;
            try
            {
                if (m_enumControlState != EnumControlState.enumCreate)
                {
                    provider = new DbProvider();
                    IssueLinkPopulate relationshipPopulate = new IssueLinkPopulate(m_lIssueId, provider);
                    this.Repeater_Link.DataSource = relationshipPopulate.GetLinkingIssuesInfo();
                    this.Repeater_Link.DataBind();
                }
            }
            catch (ITAException ex)
            {
                this.ErrorMessageText.Text += ex.GetExceptionMessage() + "<Br>";
            }
            catch (SystemException ex2)
            {
                this.ErrorMessageText.Text += ex2.Message + "<Br>";
            }
            finally
            {
                if (provider != null) { provider.CloseConnection(); provider.Dispose(); provider = null; }
            }
        }
        #endregion methods
    }
}
