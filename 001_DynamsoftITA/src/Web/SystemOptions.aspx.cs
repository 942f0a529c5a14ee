/*
 * Lets an administrator view and change the general settings: time zone, date and time display
 * formats, attachment size limit and session timeout. On the first request the three drop-down
 * lists are filled from fixed lists, the stored settings are selected through
 * GeneralConfiguration, and a preview of the current time is rendered in the chosen zone and
 * formats. Saving reads the controls back and writes them in one SetGeneralConfigurationInfo call.
 * It then redirects on success or on an unexpected error, and stays on the page with a message on
 * an ITAException. In hosted mode the attachment size is not editable and the timeout is hidden
 * and not saved.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using System.Globalization;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for SystemOptions.
	/// </summary>
	public class SystemOptions : System.Web.UI.Page
	{
		#region controls
		
		protected System.Web.UI.WebControls.DropDownList ddlTimeZone;
		protected System.Web.UI.WebControls.DropDownList ddlDateFormat;
		protected System.Web.UI.WebControls.DropDownList ddlTimeFormat;
		protected System.Web.UI.HtmlControls.HtmlInputText txtAttachmentMaxSize;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblTimeZone;
		protected System.Web.UI.WebControls.Label lblTimeFull;
		protected System.Web.UI.WebControls.Label lblDate;
		protected System.Web.UI.WebControls.Label lblTime;
		protected System.Web.UI.WebControls.TextBox txtTimeout;
		protected System.Web.UI.HtmlControls.HtmlGenericControl lblTimeout;
		protected System.Web.UI.HtmlControls.HtmlTableRow trTimeout;

		#endregion

		#region Page_Load

		/// <summary>
		/// The first-load steps depend on their order: the lists must be filled before LoadData can
		/// select stored values in them, and InitTimeLable reads the selected items, so it must
		/// come after LoadData.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{	
				InitddlTimeZone();
				InitddlDateFormat();
				InitddlTimeFormat();
				lblErrMessage.Text = "";
				LoadData();	
				InitTimeLable();
			}
			// Runs on every request, not only the first, so the hosted restrictions are applied
			// again after each postback; on save, hosted mode writes the stored size rather than
			// the box's value.
			if(CommonHosted.CheckIsHosted())
			{
				this.txtAttachmentMaxSize.Attributes.Add("Style","color:gray");
				this.txtAttachmentMaxSize.Attributes.Add("ReadOnly","True");
				this.lblTimeout.Visible=false;
				this.txtTimeout.Visible=false;
				this.trTimeout.Visible=false;
			}
		}

		#endregion

		#region InitddlTimezone

		/// <summary>
		/// Each item's text is the form that gets stored and matched (LoadData finds by text, the
		/// save writes SelectedItem.Text), while its value is the offset in hours, used only by the
		/// time preview.
		/// </summary>
		private void InitddlTimeZone()
		{
			
			ListItem item = new ListItem("GMT-12:00","-12");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-11:00","-11");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-10:00","-10");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-09:00","-9");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-08:00","-8");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-07:00","-7");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-06:00","-6");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-05:00","-5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-04:00","-4");
			ddlTimeZone.Items.Add(item);
			
			// Fractional values cover part-hour zones: "-3.5" is minus 3 h 30 min, and "5.75" is 5
			// h 45 min, which InitTimeLable turns into 345 minutes.
			item = new ListItem("GMT-03:30","-3.5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-03:00","-3");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-02:00","-2");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT-01:00","-1");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT","0");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+01:00","1");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+02:00","2");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+03:00","3");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+03:30","3.5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+04:00","4");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+04:30","4.5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+05:00","5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+05:30","5.5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+05:45","5.75");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+06:00","6");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+06:30","6.5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+07:00","7");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+08:00","8");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+09:00","9");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+09:30","9.5");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+10:00","10");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+11:00","11");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+12:00","12");
			ddlTimeZone.Items.Add(item);
			
			item = new ListItem("GMT+13:00","13");
			ddlTimeZone.Items.Add(item);
		}

		#endregion
		
		#region InitddlDateFormat

		/// <summary>
		/// Items are built from one argument, so text and value are the same format string;
		/// LoadData matches by value and the save stores text, which therefore agree. Each string
		/// is a .NET custom date format: d and M give no leading zero, dd and MM pad to two digits,
		/// and MMM gives an abbreviated month name.
		/// </summary>
		private void InitddlDateFormat()
		{
			ListItem item = new ListItem("d/M/yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("d-M-yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("d.M.yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("d M yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("dd/MM/yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("dd-MM-yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("dd.MM.yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("dd MM yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("dd-MMM-yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("dd MMM yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("M/d/yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("M-d-yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("M.d.yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("M d yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("MM/dd/yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("MM-dd-yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("MM.dd.yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("MM dd yyyy");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy/M/d");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy-M-d");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy.M.d");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy M d");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy/MM/dd");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy-MM-dd");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy.MM.dd");
			ddlDateFormat.Items.Add(item);

			item = new ListItem("yyyy MM dd");
			ddlDateFormat.Items.Add(item);
		}

		#endregion

		#region InitddlTimeFormat

		/// <summary>
		/// HH and H use the 24-hour clock, hh and h the 12-hour clock with tt adding AM or PM; 9 PM
		/// shows as 21:00:00 under HH:mm:ss and as 09:00:00 PM under hh:mm:ss tt.
		/// </summary>
		private void InitddlTimeFormat()
		{
			ListItem item = new ListItem("HH:mm:ss");
			ddlTimeFormat.Items.Add(item);

			item = new ListItem("H:mm:ss");
			ddlTimeFormat.Items.Add(item);

			item = new ListItem("hh:mm:ss tt");
			ddlTimeFormat.Items.Add(item);

			item = new ListItem("h:mm:ss tt");
			ddlTimeFormat.Items.Add(item);
		}

		#endregion

		#region LoadData

		/// <summary>
		/// When a stored value matches no item, nothing is selected here and the DropDownList shows
		/// its first item. Any failure is shown html-encoded in lblErrMessage, and the connection
		/// is closed in every case.
		/// </summary>
		private void LoadData()
		{
			bool isSame;
			DbProvider provider = null;
			try
			{
				provider = new DbProvider();
				GeneralConfiguration generalConfiguration = new GeneralConfiguration(provider);

				if(ddlTimeZone.Items.FindByText(generalConfiguration.GetTimeZone()) != null)
				{
					ddlTimeZone.Items.FindByText(generalConfiguration.GetTimeZone()).Selected = true; 
				}

				if(ddlDateFormat.Items.FindByValue(generalConfiguration.GetDateFormat()) != null)
				{
					ddlDateFormat.Items.FindByValue(generalConfiguration.GetDateFormat()).Selected = true; 
				}

				if(ddlTimeFormat.Items.FindByValue(generalConfiguration.GetTimeFormat())!= null)
				{
					ddlTimeFormat.Items.FindByValue(generalConfiguration.GetTimeFormat()).Selected = true; 
				}
				
				txtAttachmentMaxSize.Value = generalConfiguration.GetAttachmentMaxSize().ToString();
				// When the configured zone is the machine's own, the zone picker and the full
				// date-time label are hidden; the separate date and time labels stay visible.
				isSame = generalConfiguration.GetIsTimeZoneSameAsMachine();
				if(isSame == true)
				{
					this.lblTimeZone.Visible = false;
					this.ddlTimeZone.Visible = false;
					this.lblTimeFull.Visible = false;
				}
				// 90 is kept whenever the stored timeout cannot be converted, because the inner
				// catch swallows any conversion error.
				int timeout = 90;
				try
				{
				timeout=Convert.ToInt32(generalConfiguration.GetTimeout()); //session timeout time
				}
				catch{}
				this.txtTimeout.Text=timeout.ToString();
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
				finally
				{
					if(provider != null)	//to ensure it is closed
					{
						provider.CloseConnection();
					}
				}
		}

		#endregion	
		
		#region Save general configuration

		/// <summary>
		/// Decides in finally what happens next from flag: Success redirects to the information
		/// page, SystemException redirects to the error page, and an ITAException leaves the user
		/// here with the message shown. Redirects happen only after the connection is closed.
		/// </summary>
		private void SetGeneralConfiguration()
		{
			DbProvider provider = null;
			EnumFlag flag = EnumFlag.Init;
			try
			{		
				// 4096 is used when the box is blank. A non-numeric value throws the
				// attachment-invalid ITAException before any connection is opened, so the page
				// stays with that message. This parse also runs in hosted mode, whose branch below
				// ignores the result.
				int attachmentMaxSize = 4096;
				if(txtAttachmentMaxSize.Value.Trim() != "" && txtAttachmentMaxSize.Value.Trim() != null)
				{
					try
					{
						attachmentMaxSize = Convert.ToInt32(txtAttachmentMaxSize.Value);
					}
					catch(Exception)
					{
						flag = EnumFlag.ITAException;
						throw new ITAException(EnumITAException.enumSystemOptionsAttachmentInvalid);
					}
				}
				

				provider = new DbProvider();
				GeneralConfiguration generalConfiguration = new GeneralConfiguration(provider);
				// Hosted mode saves the size already stored and uses the overload without a
				// timeout; otherwise the timeout box's text is passed as typed.
				if(CommonHosted.CheckIsHosted())
					generalConfiguration.SetGeneralConfigurationInfo(Convert.ToInt32(generalConfiguration.GetAttachmentMaxSize()), ddlTimeZone.SelectedItem.Text, ddlDateFormat.SelectedItem.Text, ddlTimeFormat.SelectedItem.Text);
				else
					generalConfiguration.SetGeneralConfigurationInfo(attachmentMaxSize, ddlTimeZone.SelectedItem.Text, ddlDateFormat.SelectedItem.Text, ddlTimeFormat.SelectedItem.Text,this.txtTimeout.Text);
		
				flag = EnumFlag.Success;

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPEFIX + ex.Message);
				flag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				flag = EnumFlag.SystemException;
			}
			finally
			{
				if(provider != null)	//to ensure it is closed
				{
					provider.CloseConnection();
				}
	
				if(flag == EnumFlag.Success)
				{	
					string successMessage = "Information.aspx?Title=" + UrlHelper.Encode("System Options") + "&Message=" + UrlHelper.Encode("Success : you have modified system general configuration!");
					UrlHelper.Redirect(successMessage, true);
				}
				else if(flag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "SystemSetttingManage/SystemOptions.aspx");
				}
			}
		}
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches the Load and Click handlers before base.OnInit, so they are
		/// in place before the page raises those events.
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
			btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region btn click event
		/// <summary>
		/// Clears any earlier message so that stale text does not mix with the result of this save.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			lblErrMessage.Text = "";
			SetGeneralConfiguration();			
		}
		#endregion

		#region Init time lable 

		/// <summary>
		/// Init time lable
		/// </summary>
		private void InitTimeLable()
		{	
			// Converts the server's local time to UTC and adds the selected offset in minutes; for
			// example, 10:00 UTC with value "5.5" adds 330 minutes and shows 15:30.
			System.DateTime utcTime;
			System.DateTime currentTime = System.DateTime.Now;
			//Init DateTime
			utcTime = currentTime.ToUniversalTime(); 
			utcTime = utcTime.AddMinutes(Convert.ToDouble(ddlTimeZone.SelectedItem.Value) * 60);		
			// The invariant culture makes month names and AM/PM come out in English whatever the
			// server's culture; the full label joins the date and time formats with a space.
			this.lblTimeFull.Text = utcTime.ToString(ddlDateFormat.SelectedItem.Value + " " + ddlTimeFormat.SelectedItem.Value, DateTimeFormatInfo.InvariantInfo);
			this.lblDate.Text = utcTime.Date.ToString(ddlDateFormat.SelectedItem.Value, DateTimeFormatInfo.InvariantInfo);
			this.lblTime.Text = utcTime.ToString(ddlTimeFormat.SelectedItem.Value, DateTimeFormatInfo.InvariantInfo);

		}
		#endregion

		/// <summary>
		/// Used for ITAException messages in SetGeneralConfiguration; ERRORPREFIX serves the other
		/// error paths, with the same text.
		/// </summary>
		private string ERRORMESSAGEPEFIX = "Error: ";
		private string ERRORPREFIX = "Error: ";
	}
}
