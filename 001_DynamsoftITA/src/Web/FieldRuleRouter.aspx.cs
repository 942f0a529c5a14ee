/*
 * Routes a request for a field rule to the editing page that matches the rule's type, passing the
 * rule id along in the query string. Page_Load first calls Initialize, which loads the rule
 * through a fresh DbProvider, picks the target page and redirects there, or to the error page on
 * failure. It then calls GetFieldConfigurationId, which loads the same rule again and keeps its
 * field configuration id in m_iFieldConfigurationId. Both methods read the id through GetRuleId
 * and close their own connection in a finally block before redirecting.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for FieldRuleRouter.
	/// </summary>
	public class FieldRuleRouter : System.Web.UI.Page
	{
		/// <summary>
		/// Set by Page_Load from GetFieldConfigurationId; it is 0 when the rule could not be
		/// loaded.
		/// </summary>
		private int m_iFieldConfigurationId;
		private string ERRORMESSAGEPREFIX = "Error: ";
		private string ERRORPREFIX = "Error: ";


		protected System.Web.UI.WebControls.TreeView tvwProject;
	
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
			m_iFieldConfigurationId = GetFieldConfigurationId();
		}

		private void Initialize()
		{
			// Starts as Init and becomes Success only after a target URL has been chosen; the
			// finally block sends every other value to the error page.
			EnumFlag enumFlag = EnumFlag.Init;

			String strOpenUrl = null;
			String strErrMessage = "";
			DbProvider dbProvider = null;

			try
			{
				dbProvider = new DbProvider();

				Dynamsoft.ITA.Business.Rule rule = new Dynamsoft.ITA.Business.Rule(GetRuleId(), dbProvider);

				// When and WhenNot rules share one editing page, and any type not listed falls
				// back to the rule list.
				switch (rule.GetRuleType())
				{
					case EnumFieldRuleType.enumCopy:
						strOpenUrl = "ProjectManage/FieldConfigurationManage/FieldRuleCopy.aspx";
						break;
					case EnumFieldRuleType.enumDefault:
						strOpenUrl = "ProjectManage/FieldConfigurationManage/FieldRuleDefault.aspx";
						break;
					case EnumFieldRuleType.enumAllowValues:
						strOpenUrl = "ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx";
						break;
					case EnumFieldRuleType.enumWhen:
					case EnumFieldRuleType.enumWhenNot:
						strOpenUrl = "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx";
						break;
					default:
						strOpenUrl = "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx";
						break;
				}

				// Appends the parsed id rather than the raw parameter, so RuleId=007 becomes
				// RuleId=7 and an unparseable value becomes RuleId=0.
				strOpenUrl += "?RuleId="+GetRuleId();

				enumFlag = EnumFlag.Success;

			}
			catch (ITAException itaExpn)
			{
				strErrMessage = ERRORPREFIX + itaExpn.Message;
				enumFlag = EnumFlag.ITAException;
				// Nine missing-entity codes map to NotExistException; since any flag other than
				// Success ends at the error page below, the split changes only the flag, not where
				// the user is sent.
				if (itaExpn.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist
					)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch(System.Exception systex)
			{
				// System errors carry their message without the Error: prefix.
				strErrMessage = systex.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				// The connection is closed before either redirect is issued, so it is released
				// whichever way the method ends.
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				if (enumFlag == EnumFlag.Success)
				{
					UrlHelper.Redirect(strOpenUrl);
				}
				else
				{
					UrlHelper.RedirectErrorPage(strErrMessage, "Admin.aspx");
				}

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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


		private int GetRuleId()
		{
			// Returns 0 when RuleId is absent, empty or not a valid Int32; for example "abc" and
			// "99999999999" both fail Convert.ToInt32, the exception is swallowed and 0 is
			// returned.
			int iRuleId = 0;
			if(UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
			{
				try
				{
					iRuleId = System.Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
				}
				catch(System.Exception)
				{
				}
			}
			return iRuleId;
		}

		/// <summary>
		/// Loads the rule again and returns its field configuration id, or 0 when loading fails.
		/// </summary>
		private int GetFieldConfigurationId()
		{
			EnumFlag enumFlag = EnumFlag.Init;

			int iFactFieldConfigurationId = 0;
			String strErrMessage = "";
			DbProvider dbProvider = null;

			try
			{
				dbProvider = new DbProvider();

				Dynamsoft.ITA.Business.Rule rule = new Dynamsoft.ITA.Business.Rule(GetRuleId(), dbProvider);

				iFactFieldConfigurationId = rule.GetFieldConfigurationId();

			}
			catch (ITAException itaExpn)
			{
				strErrMessage = ERRORPREFIX + itaExpn.Message;
				enumFlag = EnumFlag.ITAException;
				if (itaExpn.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| itaExpn.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist
					)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch(System.Exception systex)
			{
				strErrMessage = systex.Message;
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				// Only system errors and the missing-entity codes redirect; any other ITAException
				// is dropped here and the method returns 0.
				if (enumFlag == EnumFlag.SystemException || enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(strErrMessage, "Admin.aspx");
				}
			}

			return iFactFieldConfigurationId;
		}	
	}
}
