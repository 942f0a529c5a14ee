/*
 * Lets the signed-in user add a saved query to their favorites. Every request rebuilds a read-only
 * destination path from the ProjectId, IsPublic and QueryId query-string values. The first load
 * also fills the name box with the query's name. Saving checks the name, confirms the query still
 * exists, adds the favorite for the current user, then refreshes the tree and moves to the
 * favorites list. Each database step opens its own DbProvider and closes it in finally, where an
 * outcome flag decides between staying on the page with a message and redirecting to an error
 * page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
    public class MyFavoriteAdd : HomeBasePage
    {
        #region error prefix

        /// <summary>
        /// Used only when an ITAException is raised while saving; every other error text starts
        /// with ERRORPREFIX.
        /// </summary>
        private string ERRORADDMESSAGEPREFIX = "Error adding favorite: ";
        private string ERRORPREFIX = "Error: ";

        #endregion
        protected Label lblPageTitle;
        protected Label lblErrMessage;
        protected LinkButton btnSave;
        protected HtmlInputText txtDestiny;
        protected HtmlInputText txtFavoriteName;
        protected LinkButton btnCancel;

        #region page preparation
        /// <summary>
        /// page load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Load(object sender, EventArgs e)
        {
            // Cleared first so that a message from an earlier request does not reappear on this
            // one.
            lblErrMessage.Text = "";

            // The destination box is display-only, and initDestText runs on every request,
            // postbacks included, so its text is set again each time.
            txtDestiny.Attributes.Add("disabled", "true");
            initDestText();

            if (!this.Page.IsPostBack)
            {
                // The name is defaulted only on first load, so a name the user typed is not
                // overwritten on the save postback.
                InitHelpLink();
                initNameText();
            }
        }

        /// <summary>
        /// get isPublic from url
        /// </summary>
        /// <returns></returns>
        private bool GetIsPublic()
        {
            // The comparison ignores case, so "true" and "TRUE" both give true; a missing value or
            // any other text gives false.
            if (String.Compare(UrlHelper.GetParameter("IsPublic"), "true", true) == 0)
                return true;
            else
                return false;
        }

        private int GetProjectId()
        {
            int projectid = 0;
            // A missing or empty ProjectId means there is no project and yields 0; a non-numeric
            // value makes int.Parse throw a FormatException.
            if (Request.QueryString["ProjectId"] != null && Request.QueryString["ProjectId"] != "")
            {
                projectid = int.Parse(UrlHelper.GetParameter("ProjectId"));
            }

            return projectid;
        }

        private string GetUrl()
        {
            // This is the return address for cancel and for most error redirects. For example,
            // IsPublic=true and ProjectId=5 give
            // "Queries/QueryList.aspx?IsPublic=true&ProjectId=5"; without a project the ProjectId
            // part is left off.
            string url = "Queries/QueryList.aspx?IsPublic=" + UrlHelper.GetParameter("IsPublic");

            if (GetProjectId() != 0)
            {
                url = url + "&ProjectId=" + GetProjectId();
            }

            return url;
        }
        #endregion

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent attaches the click and Load handlers before base.OnInit, so
        /// Page_Load is in place before the Load event is raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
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
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);
         
        }
        #endregion

        #region page initiation

        /// <summary>
        /// initiate the destiny folder text box
        /// </summary>
        private void initDestText()
        {
            DbProvider pro = null;
            // iFlag records the outcome so that the finally block redirects only after the
            // connection has been closed.
            EnumFlag iFlag = EnumFlag.Init;
            string destText = "";

            try
            {
                pro = new DbProvider();
                // The path is built from a project part, a visibility folder and the query name.
                // With no project, public, and query "Bugs" it gives "Queries/Public
                // Queries/Bugs"; with project "Alpha" and private it gives "Alpha/Queries/Private
                // Queries/Bugs".
                if (GetProjectId() == 0)
                {
                    destText = "Queries/";
                }
                else
                {
                    Project proj = new Project(GetProjectId(), pro);
                    destText = proj.GetName() + "/Queries/";
                }

                if (GetIsPublic())
                {
                    destText += "Public Queries/";
                }
                else
                {
                    destText += "Private Queries/";
                }

                Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), pro);
                destText += query.GetName();

                txtDestiny.Value = destText;
                iFlag = EnumFlag.Success;
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                iFlag = EnumFlag.ITAException;

                // A missing project sends the user to the favorites list rather than to that
                // project's query list. A missing query is handled like a system error and returns
                // to the query list. Any other ITAException leaves the message on this page.
                if (ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist)
                {
                    iFlag = EnumFlag.NotExistException;
                }
                else if (ex.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
                {
                    iFlag = EnumFlag.SystemException;
                }
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                iFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (pro != null)
                {
                    pro.CloseConnection();
                }

                if (iFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetUrl());
                }
                else if (iFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "MyFavorites/MyFavoriteList.aspx");
                }
            }
        }

        /// <summary>
        /// initiate the name tb
        /// </summary>
        private void initNameText()
        {
            DbProvider pro = null;
            EnumFlag iFlag = EnumFlag.Init;

            try
            {
                pro = new DbProvider();
                // Performs the same QueryId lookup as initDestText; the query's name becomes the
                // suggested favorite name.
                Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), pro);
                txtFavoriteName.Value = query.GetName();

                iFlag = EnumFlag.Success;
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                iFlag = EnumFlag.ITAException;

                // Here a missing query and any non-ITA error both redirect to the query list;
                // other ITAExceptions only show the message.
                if (ex.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
                {
                    iFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                iFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (pro != null)
                {
                    pro.CloseConnection();
                }

                if (iFlag == EnumFlag.SystemException || iFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetUrl());
                }
            }
        }
        #endregion

        #region operation
        /// <summary>
        /// save button clicked, save data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// add to favorite
        /// </summary>
        private void SaveData()
        {
            DbProvider pro = null;
            EnumFlag iFlag = EnumFlag.Init;

            try
            {
                // The name is checked before the query lookup, so an empty name fails with
                // enumFavoritesNameEmpty and never reaches AddFavorite.
                pro = new DbProvider();

                //check input
                CheckShortCutName();

                //check that the query exists
                Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), pro);

                MyFavorites fav = new MyFavorites(AccountController.GetCurrentUser().GetUserId(), pro);
                // The favorite is stored for the current user under the name in the text box and
                // the QueryId from the URL.
                fav.AddFavorite(txtFavoriteName.Value, 0, int.Parse(UrlHelper.GetParameter("QueryId")));

                iFlag = EnumFlag.Success;
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORADDMESSAGEPREFIX + ex.Message);
                iFlag = EnumFlag.ITAException;

                // When the query has vanished, the message is replaced by fixed text and the user
                // is redirected to the query list. Other ITAExceptions, such as an empty name,
                // keep the user on the form so the input can be corrected.
                if (ex.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
                {
                    iFlag = EnumFlag.NotExistException;
                    lblErrMessage.Text = ERRORADDMESSAGEPREFIX + "source query cannot be found";
                }
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
                iFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (pro != null)
                {
                    pro.CloseConnection();
                }

                if (iFlag == EnumFlag.Success)
                {
                    // On success, RefreshTreeAndRedirect from the base page updates the tree and
                    // moves to the favorites list.
                    RefreshTreeAndRedirect("MyFavorites/MyFavoriteList.aspx");
                    
                }
                else if (iFlag == EnumFlag.SystemException || iFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, GetUrl());
                }
            }
        }

        /// <summary>
        /// cancel button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is saved; the user goes to the query list URL built by GetUrl.
            UrlHelper.Redirect(GetUrl());
        }
        #endregion

        #region check input
        /// <summary>
        /// check if short cut name is empty
        /// </summary>
        private void CheckShortCutName()
        {
            // The value is trimmed first, so a name made only of whitespace counts as empty.
            if (txtFavoriteName.Value.Trim() == "" || txtFavoriteName.Value.Trim() == null)
            {
                throw new ITAException(EnumITAException.enumFavoritesNameEmpty);
            }
        } 
        #endregion
    }
}
