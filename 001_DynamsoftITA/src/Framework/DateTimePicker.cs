/*
 * A server-side TextBox that renders itself inside a one-row table with a calendar icon and hidden
 * year, month and day inputs, all wired to client-side dp_ functions. OnPreRender registers the
 * calendar script once per page under a fixed key. Render then writes an inline call to
 * dp_initDatePicker, which relies on that script. GetDateTime and the SetDateTime overloads
 * convert between the text and DateTime values and turn conversion failures into ITAException.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DateTimePicker.
	/// </summary>
	[
	ToolboxData("<{0}:DateTimePicker runat=\"server\"></{0}:DateTimePicker>"),
	DefaultProperty("Text")
	]

	public class DateTimePicker : TextBox
	{
		#region Defined Properties
		[	
		Description("date picker image path"),
		Category("Path")
		]
		public string ImagePath
		{
			get
			{
				return _imagePath;
			}
			set
			{
				_imagePath = value;
			}
		}
		[	
		Description("date picker javascript path"),
		Category("Path")
		]
		public string JsCalendarPath
		{
			get
			{
				return _jsCalendarPath;
			}
			set
			{
				_jsCalendarPath = value;
			}
		}
		#endregion

		#region Defined Methods
		public DateTime GetDateTime()
		{
			try
			{
				// Empty text returns new DateTime(0), tick zero, instead of throwing. Text made
				// only of spaces is not empty here and goes on to fail conversion.
				if(this.Text == "")
				{
					return new DateTime(0);
				}
				else
				{
					// Parsing uses the current culture. Text such as "abc" raises FormatException,
					// which is a SystemException, so both catch blocks map it to the same
					// ITAException code.
					DateTime rvDate = Convert.ToDateTime(this.Text.Trim());
					return rvDate;
				}
			}
			catch(InvalidCastException )
			{
				throw new ITAException(EnumITAException.enumDateTimeFormatNotCorrect);
			}
			catch(SystemException )
			{
				throw new ITAException(EnumITAException.enumDateTimeFormatNotCorrect);
			}
		}
		public void SetDateTime(long ticks)
		{
			try
			{
				// Zero or negative ticks clear the text, so the tick-zero value that GetDateTime
				// returns for an empty box sets the box back to empty.
				if(ticks > 0)
				{
					DateTime d = new DateTime(ticks);
					this.Text = d.ToString();
				}
				else
				{
					this.Text = "";
				}
			}
			catch(InvalidCastException )
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}
			catch(SystemException )
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}
		}
		public void SetDateTime(String dateTime)
		{
			try
			{
				if(dateTime != null && dateTime != string.Empty)
				{
					// The string is parsed and then formatted again, so any accepted input ends up
					// in the same text form that SetDateTime(long) writes.
					this.Text = Convert.ToDateTime(dateTime).ToString();
				}
				else
				{
					this.Text = "";
				}
			}
			catch(InvalidCastException )
			{
				throw new ITAException(EnumITAException.enumDateTimeFormatNotCorrect);
			}
			catch(SystemException )
			{
				throw new ITAException(EnumITAException.enumDateTimeFormatNotCorrect);
			}
		}
		public String GetInputBoxClientId()
		{
			return this.ClientID;
		}
		#endregion
		private const string TextCss = "TimeTextBox";
		public override bool ReadOnly
		{
			get
			{
				return base.ReadOnly;
			}
			set
			{
				base.ReadOnly = value;
			}
		}
		protected override void OnInit( EventArgs  e)
		{
			base.OnInit(e);
		}
		protected override void Render(HtmlTextWriter output)
		{
			// The table id is "obj" plus ClientID, so ClientID "Start" gives "objStart". The same
			// id is passed to dp_initDatePicker so the script can find this table.
			string tableId = string.Format("obj{0}", this.ClientID);
			// Generation HTML
			output.Write("<DIV><TABLE border=\"0\" cellpadding=\"0\" cellspacing=\"0\" align=\"left\" class=\"NoBorderTable\" id=\"{0}\"><TR>",tableId);
			output.Write("<TD>");
			base.Render(output);
			output.Write("</TD>");
			output.Write("<TD>");
			// The icon is left out when the box is disabled or read-only, so no calendar can be
			// opened. The hidden inputs are still written.
			if(this.Enabled && !ReadOnly)
			{
				output.Write("<img title=\"Select Date Time\" style=\"filter:Alpha(Opacity=80), style=0;cursor:hand\" onclick=\"dp_DropClick(this, event);return false;\" onmouseover=\"dp_over(this);return false;\" onmouseout=\"dp_out(this);return false;\" onmousedown=\"dp_down(this);return false;\" onmouseup=\"dp_over(this);return false;\" width=16px height=17px border=0 src=\"{0}\">",ImagePath);
			}
			output.Write("</TD>");
			output.Write("<TD nowrap>");
			output.Write("<font class=\"DPYearDes\"></font>");
			output.Write("<font class=\"DPMonthDes\"></font>");
			output.Write("<font class=\"DPDayDes\"></font>");
			output.Write("<input type=\"hidden\" class=\"DPYear\" type=\"text\" value=\"\" size=4 maxlength=4 onfocus=\"return dp_focus('year',event);\" onblur=\"return dp_blur('year',event);\" onkeypress=\"return  KeyFilter('number',event);\" onkeydown=\"return dp_keyDown('year',event);\">");
			output.Write("<input type=\"hidden\" class=\"DPMonth\" type=\"text\" value=\"\" size=2 maxlength=2 onfocus=\"return dp_focus('month',event);\" onblur=\"return dp_blur('month',event);\" onkeypress=\"return KeyFilter('number',event);\" onkeydown=\"return dp_keyDown('month',event);\">");
			output.Write("<input type=\"hidden\" class=\"DPDay\" type=\"text\" value=\"\" size=2 maxlength=2 onfocus=\"return dp_focus('day',event);\" onblur=\"return dp_blur('day',event);\" onkeypress=\"return KeyFilter('number',event);\" onkeydown=\"return dp_keyDown('day',event);\">");
			output.Write("</TD>");
			output.Write("</TR></TABLE></DIV>");
			output.Write(string.Format(
@"<script language='javascript'>
					dp_initDatePicker('{0}', true, true);
				</script>",	tableId));
		}

		protected override void OnPreRender(EventArgs e)
		{
			// The script block key is shared by every instance, so a page with several pickers
			// gets only the JsCalendarPath of the first picker that registers.
			base.OnPreRender (e);
			// build the client-side script to inject       
			string scriptText = string.Format(@"<script src=""{0}"" type=""text/javascript""></script>",_jsCalendarPath);
			// see if we've injected it already
			if (!this.Page.IsClientScriptBlockRegistered( "RSP_DigitalTextBox_CalendarClassScript"  ) )
			{
				// we haven't, so do it now
				this.Page.RegisterClientScriptBlock( "RSP_DigitalTextBox_CalendarClassScript", scriptText );
			}
		}

		private string _imagePath = "../images/calendar/calendar.gif";
	    private string _jsCalendarPath = "../js/DatePicker.js";

	}
}
