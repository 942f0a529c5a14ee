/*
 * Code-behind for a page, likely shown inside a frame, that lists and uploads attachments of one
 * issue. The issue id and a state of create, edit or view come from the query string on every
 * request. An upload stores the file through IssueAttachments and appends the new attachment id to
 * a hidden field. GetList then passes the issue id and those ids to AttachmentPopulate and binds
 * the result to the repeater. Each database operation opens its own DbProvider and closes and
 * disposes it in a finally block.
 */
namespace Dynamsoft.ITA.Web
{
	using System;
	using System.IO;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Collections;
	using Dynamsoft.ITA.Framework;
	using Dynamsoft.ITA.Business;
	using Dynamsoft.ITA.UISupport;

	/// <summary>
	/// Summary description for Control_IFrameForAttachments.
	/// </summary>
	public class Control_IFrameForAttachments : System.Web.UI.Page
	{
		private long m_lIssueId;
		/// <summary>
		/// Set to true only when state is "view"; it is never reset within the request.
		/// </summary>
		private bool m_isView;
		protected System.Web.UI.WebControls.Repeater Repeater_Attachment;
		protected System.Web.UI.WebControls.Label ErrorMessageText;
		protected System.Web.UI.WebControls.TextBox txt_Description;
		/// <summary>
		/// This hidden field carries the inserted ids across postbacks as a comma list such as
		/// "12,15,".
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlInputHidden strAttachmentId;
		protected System.Web.UI.HtmlControls.HtmlTableRow controlRow;
		protected System.Web.UI.HtmlControls.HtmlInputFile fileAttachment;
		protected System.Web.UI.HtmlControls.HtmlInputHidden UploadState;
		protected System.Web.UI.HtmlControls.HtmlTable IssueAttachmentTable;

		protected string applicationPath
		{
			get { return UrlHelper.GetApplicationPath();}
		}
		protected bool IsView
		{
			get { return m_isView; }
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Initialize runs on every request. On postbacks the list is rebuilt by the submit
		/// handler, not here.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
			if(!IsPostBack)
				GetList();
		}
		/// <summary>
		/// An id of 0 means nothing was stored, either because the file was empty or because
		/// InsertAttachment caught an ITAException, so no id is appended. UploadState is reset to
		/// "0" after a successful pass.
		/// </summary>
		protected void submit_ServerClick(object sender, System.EventArgs e)
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				HttpPostedFile objFile = fileAttachment.PostedFile;
				long lAttachmentId=InsertAttachment(objFile, txt_Description.Text, objDbProvider);
				if(lAttachmentId!=0)
					strAttachmentId.Value+=lAttachmentId.ToString()+",";

				GetList();
				txt_Description.Text = "";
				UploadState.Value = "0";
			}
			catch(ITAException ex)
			{
				ErrorMessageText.Text="Error: "+ex.GetExceptionMessage();
			}
			catch(SystemException ex)
			{
				ErrorMessageText.Text="Error: "+ex.Message;
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
					objDbProvider.Dispose();
					objDbProvider=null;
				}
			}
		}
		/// <summary>
		/// Returns 0 for a missing or empty file. The file name is cut after the last "/" if it
		/// starts with "/", and after the last "\" otherwise. For example, "C:\docs\a.txt" gives
		/// "a.txt", and a name with no separator stays whole because j is -1. The whole upload is
		/// read into one byte array of ContentLength bytes. An ITAException is reported here and
		/// yields 0; other exceptions reach the caller.
		/// </summary>
		private long InsertAttachment(HttpPostedFile objFile, string strDescription, DbProvider objDbProvider)
		{
			if(objFile==null||objFile.FileName==null||objFile.ContentLength<=0||objFile.InputStream==null)
				return 0;
			long lAttachmentId=0;
			try
			{
				string fileName = objFile.FileName;
				int j = -1; 
				if (fileName.StartsWith("/"))  j = fileName.LastIndexOf("/");
				else j =fileName.LastIndexOf("\\"); 
				int i = fileName.LastIndexOf(".");
				string att_filename = fileName.Substring(j+1);
				string att_description= strDescription;
				string att_contenttype=objFile.ContentType;
				int att_length=objFile.ContentLength;
				Stream att_content  = objFile.InputStream;
				byte[] att_contentbytes = new Byte[att_length];
				att_content.Read(att_contentbytes, 0, att_length);
				IssueAttachments objIssueAttachments=new IssueAttachments(m_lIssueId, objDbProvider);
				lAttachmentId=objIssueAttachments.AddAttachment(att_filename, att_contenttype, att_length, att_contentbytes, att_description);

			}
			catch(ITAException err)
			{
				ErrorMessageText.Text="Error: "+err.Message;
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), err.Message); 
			}
			return lAttachmentId;
		}

		/// <summary>
		/// Both issueid and state must be present, and issueid must be numeric; otherwise the parse
		/// or ToString throws. Any state other than the three listed leaves controlRow as the
		/// markup sets it.
		/// </summary>
		private void Initialize()
		{
			m_lIssueId=long.Parse(Request.QueryString["issueid"].ToString());
			String strState = Request.QueryString["state"].ToString();
			ErrorMessageText.Text="";
			if(strState.Equals("create"))
			{
				controlRow.Visible = true;
			}
			else if(strState.Equals("edit"))
			{
				controlRow.Visible = true;
			}
			else if(strState.Equals("view")) 
			{
				controlRow.Visible = false;
				IssueAttachmentTable.Style["display"]="none";
				m_isView=true;
			}
		}
		
		//ParseInsertedAttachmentId
		private long[] GetInsertedAttachmentId()
		{
			string temp = strAttachmentId.Value;
			string str = temp.Substring(0,temp.Length);
			string[] s1 = str.Split(',');
			long ii = 0;
			ArrayList l1 = new ArrayList();
			foreach (string s in s1)
			{
				try
				{ 
					ii = System.Convert.ToInt64(s);
					l1.Add(ii);     
				}
				catch(Exception e)
				{        
					e.ToString();
				}
			}
			return (Int64[])l1.ToArray(typeof(Int64));
 			} 		
		/// <summary>
		/// Errors are shown in ErrorMessageText rather than thrown, so a failed load leaves the
		/// repeater unbound for this request.
		/// </summary>
		private void GetList()
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider=new DbProvider();
				AttachmentPopulate objAttachmentPopulate=new AttachmentPopulate(objDbProvider);
				long[] iInsertedAttachmentId = GetInsertedAttachmentId();
				//get List according to issueId ;
				DataResultTable dbTable = objAttachmentPopulate.GetAttachments(m_lIssueId,iInsertedAttachmentId);
				Repeater_Attachment.DataSource=dbTable;
				Repeater_Attachment.DataBind();
			}
			catch(ITAException err)
			{
				ErrorMessageText.Text = "Error: " + err.GetExceptionMessage();
			}
			catch(SystemException err)
			{
				ErrorMessageText.Text = "Error: " + err.Message;
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
					objDbProvider.Dispose();
					objDbProvider=null;
				}
			}
		}
	}
}
