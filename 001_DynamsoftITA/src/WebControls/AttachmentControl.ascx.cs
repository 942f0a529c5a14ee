using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.WebControls
{
	/// <summary>
	/// AttachmentControl
	/// </summary>
	public class AttachmentControl : ITACustomControl
	{
		#region Controls&Variables
		/// <summary>
		/// The control starts in create mode until one of the FireLoadedControlEvent methods runs.
		/// </summary>
		private EnumControlState m_enumControlState=EnumControlState.enumCreate;
		private long m_lIssueId;

		/// <summary>
		/// Maps the mode to "edit", "create" or "view"; any other enum value yields an empty
		/// string.
		/// </summary>
		protected string State
		{
			get
			{
				if(m_enumControlState==EnumControlState.enumEdit)
				{
					return "edit";
				}
				else if(m_enumControlState==EnumControlState.enumCreate)
				{
					return "create";
				}
				else if(m_enumControlState==EnumControlState.enumView)
				{
					return "view";
				}

				return "";
			}
		}

		/// <summary>
		/// This is 0 before any Fire call and -1 in create mode.
		/// </summary>
		protected long lCurrentIssueId
		{
			get
			{
				return m_lIssueId;
			}
		}

		#endregion

		#region Page_Load

		/// <summary>
		/// Nothing is loaded here; state comes only from the FireLoadedControlEvent calls.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			
		}
		
		#endregion

		#region Function : public void FireLoadedControlEventWhenXXXX
		
		/// <summary>
		/// April 30, 2004
		/// 
		/// fire LoadedControl event when create a issue.
		/// </summary>
		/// <param name="iProject"></param>
		/// <param name="iIssueTypeId"></param>
		public override void FireLoadedControlEventWhenCreateIssue(int iProject,int iIssueTypeId)
		{
			m_enumControlState=EnumControlState.enumCreate;
			// -1 marks that no issue exists yet while it is being created.
			m_lIssueId=-1;
		}
		
		/// <summary>
		/// April 30, 2004
		/// 
		/// fire LoadedControl event when edit a issue.
		/// </summary>
		/// <param name="lIssueId"></param>
		public override void FireLoadedControlEventWhenEditIssue(long lIssueId)
		{
			m_enumControlState=EnumControlState.enumEdit;
			// Edit and view keep the real issue id; only the mode differs.
			m_lIssueId=lIssueId;
		}
		
		/// <summary>
		/// April 30, 2004
		/// 
		/// fire LoadedControl event when view a issue.
		/// </summary>
		/// <param name="lIssueId"></param>
		public override void FireLoadedControlEventWhenViewIssue(long lIssueId)
		{
			m_enumControlState=EnumControlState.enumView;
			m_lIssueId=lIssueId;
		}
		
		#endregion
	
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

	}//end class
}//end namespace
