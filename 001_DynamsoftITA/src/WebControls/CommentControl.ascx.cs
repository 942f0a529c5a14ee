/*
 * Shows an issue's comments in a repeater and, while an issue is being created or edited, adds an
 * FCKeditor for writing a new comment. The host sets the state and issue id through one of the
 * three FireLoadedControlEvent methods, and Page_Load relies on that having run first. On first
 * load in view or edit state Page_Load loads the comments, and in create or edit state it builds
 * the editor. Each comment is rendered as plain text with its line breaks kept.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.WebControls
{
	/// <summary>
	/// Summary description for CommentControl.
	/// </summary>

	public class CommentControl : ITACustomControl
	{	
		protected System.Web.UI.WebControls.Repeater Repeater_Comment;
		protected System.Web.UI.WebControls.Label ErrorMessageText;
		protected System.Web.UI.HtmlControls.HtmlTableRow controlRow;
		protected System.Web.UI.HtmlControls.HtmlGenericControl CommentEditArea;

		private long m_lIssueId;
		private string m_strFCKClientId;
		/// <summary>
		/// A plain field that is not kept in ViewState, so it must be set again on every request,
		/// postbacks included.
		/// </summary>
		private EnumControlState m_enumControlState;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				ErrorMessageText.Text = "";
				GetList();
			}
			// The editor is added again on every request, because a dynamically added control has
			// to exist on each postback for its posted value to be read. Its ClientID is kept for
			// strFCKClientId.
			if ((m_enumControlState == EnumControlState.enumCreate)
				|| (m_enumControlState == EnumControlState.enumEdit))
			{
				FredCK.FCKeditorV2.FCKeditor fckEditor = new FredCK.FCKeditorV2.FCKeditor();
				fckEditor.BasePath = "~/UserControls/FCKeditor/";
				fckEditor.ToolbarSet = "ITAToolbar";
				fckEditor.Height = 200;
				CommentEditArea.Controls.Add(fckEditor);
				m_strFCKClientId = fckEditor.ClientID;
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
			this.Repeater_Comment.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Repeater_Comment_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region Properties Section
		protected string strClientID
		{
			get {return ClientID;}
		}
		protected string strFCKClientId  // use for set control's mode to hidden
		{
			get {return m_strFCKClientId;}
		}

		#endregion

		#region ITAControl Virtual Method
		public override void FireLoadedControlEventWhenCreateIssue(int iProject,
			                                                       int iIssueTypeId)
		{
			m_enumControlState = EnumControlState.enumCreate;
			// -1 means there is no issue yet; GetList loads nothing in create state anyway.
			m_lIssueId = -1;
			controlRow.Visible = false;
			Repeater_Comment.Visible = false;
		}

		public override void FireLoadedControlEventWhenEditIssue(long lIssueId)
		{
			m_enumControlState = EnumControlState.enumEdit;
			m_lIssueId = lIssueId;
			controlRow.Visible = true;
		}

		public override void FireLoadedControlEventWhenViewIssue(long lIssueId)
		{
			m_enumControlState = EnumControlState.enumView;
			m_lIssueId = lIssueId;
			CommentEditArea.Style["DISPLAY"] = "none";
			controlRow.Visible = false;
		}

		#endregion

		#region Private Method
		/// <summary>
		/// Loads comments only in view or edit state. Each error is appended with a &lt;Br&gt;, so
		/// several messages can pile up in the label.
		/// </summary>
		private void GetList()
		{		
			DbProvider provider = null;
			try
			{
				if ((m_enumControlState == EnumControlState.enumView)
                    ||(m_enumControlState == EnumControlState.enumEdit))
				{
					provider = new DbProvider();
					IssueCommentPopulate issueComment = new IssueCommentPopulate(m_lIssueId, provider);

					Repeater_Comment.DataSource = issueComment.GetComments();
					Repeater_Comment.DataBind();
				}
				
			}
			catch (ITAException ex)
			{
				ErrorMessageText.Text += ex.GetExceptionMessage() + "<Br>";
			}
			catch (SystemException ex)
			{
				ErrorMessageText.Text += ex.Message + "<Br>";
			}
			finally
			{
				// "Release the resources!"
				if (provider!=null)
				{
					// Closed and then disposed, and the local is set to null, so the provider is
					// released on both success and failure.
					provider.CloseConnection();
					provider.Dispose();
					provider = null;
				}
			}
		}
		#endregion

		private void Repeater_Comment_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			HtmlGenericControl commentContent = (HtmlGenericControl)e.Item.FindControl("CommentContent");
			// Shown as the editor shows a stored value: its line breaks kept, any other tag dropped.
			string strComment = System.Text.RegularExpressions.Regex.Replace(DataBinder.Eval(e.Item.DataItem, "Comment").ToString(), @"<br\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			// For example, stored "a<br/>b <b>x</b> &amp;" becomes "a\nb x &amp;", decodes to
			// "a\nb x &", encodes back to "a\nb x &amp;" and renders as "a<br>b x &amp;". Decoding
			// first keeps stored entities from being encoded twice.
			commentContent.InnerHtml = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(strComment, "<[^>]*>", ""))).Replace("\n", "<br>");
		}
		
	}
}
