/*
 * Extends the ASP.NET TextBox into a date field. The date is kept as text in Text, read back with
 * GetDate and written with either SetDate overload, and every parse or range failure becomes an
 * ITAException with the date-format code. At render time the textbox is wrapped in a table with a
 * calendar image and hidden year, month and day inputs, followed by a call to dp_initDatePicker.
 * OnPreRender registers the script file that defines those dp_ functions, once per page.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace Dynamsoft.ITA.Framework
{
	[DefaultProperty("Text"), ToolboxData("<{0}:DatePicker runat=\"server\"></{0}:DatePicker>")]
	public class DatePicker : TextBox
	{
		private const string TextCss = "TimeTextBox";
		/// <summary>
		/// Both default paths are relative with "../", so the browser resolves them against the URL
		/// of the page that hosts the control.
		/// </summary>
		private string _imagePath = "../images/calendar/calendar.gif";
		private string _jsCalendarPath = "../js/DatePicker.js";
		
		[Category("Path"), Description("date picker image path")]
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

		[Category("Path"), Description("date picker javascript path")]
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

		public DateTime GetDate()
		{
			try
			{
				// Only an exactly empty Text maps to the zero-tick date. Whitespace-only text
				// passes this check and trims to "", so Convert.ToDateTime throws FormatException,
				// which the SystemException handler turns into an ITAException.
				if (this.Text == "")
				{
					return new DateTime(0);
				}
				DateTime dtTime = System.Convert.ToDateTime(this.Text.Trim());
				return dtTime;
			}
			catch(InvalidCastException)
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}
			catch(System.SystemException)
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}			
		}

		public void SetDate(long ticks)
		{
			try
			{
				// Zero or negative ticks clear the box, mirroring GetDate's zero-tick result for
				// empty text. Ticks beyond DateTime.MaxValue make the constructor throw, which
				// surfaces as an ITAException. ToShortDateString follows the current culture's
				// short date pattern.
				if( ticks > 0)
				{
					DateTime dtTime = new DateTime(ticks);
					this.Text = dtTime.ToShortDateString();
				}
				else
				{
					this.Text = "";
				}
			}
			catch(InvalidCastException)
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}
			catch(System.SystemException)
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}			
		}

		public void SetDate(string dateTime)
		{
			try
			{
				// Any non-empty input is parsed and reformatted, so the box holds the culture's
				// short date form rather than the caller's text. A whitespace-only string fails to
				// parse and ends as an ITAException.
				if(dateTime != null && dateTime != string.Empty)
				{
					this.Text = System.Convert.ToDateTime(dateTime).ToShortDateString();
				}
				else
				{
					this.Text = "";
				}
			}
			catch(InvalidCastException)
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}
			catch(System.SystemException)
			{
				throw new ITAException(EnumITAException.enumDateFormatNotCorrect);
			}			
		}

		public string GetInputBoxClientId()
		{
			return this.ClientID;
		}


		protected override void OnInit(EventArgs e)
		{
            base.OnInit(e);
		}

		protected override void Render(HtmlTextWriter output)
		{
			// The wrapping table gets the id "obj" plus the ClientID, and that id is what
			// dp_initDatePicker receives. GetInputBoxClientId returns the bare ClientID of the
			// inner textbox.
			string htmlId = string.Format("obj{0}",this.ClientID);

			output.Write("<DIV><TABLE border=\"0\" cellpadding=\"0\" cellspacing=\"0\" align=\"left\" class=\"NoBorderTable\" id=\"{0}\"><TR>",htmlId);
			
			output.Write("<TD>");

			base.Render(output);
			output.Write("</TD>");

			output.Write("<TD>");
			// The calendar image, and with it the click handler that opens the picker, is written
			// only when the box can be edited.
			if (this.Enabled && !this.ReadOnly)
			{
				output.Write("<img title=\"Select Date\" style=\"filter:Alpha(Opacity=80), style=0;cursor:hand\" onclick=\"dp_DropClick(this,event);return false;\" onmouseover=\"dp_over(this);return false;\" onmouseout=\"dp_out(this);return false;\" onmousedown=\"dp_down(this);return false;\" onmouseup=\"dp_over(this);return false;\" width=16px height=17px border=0 src=\"{0}\">", ImagePath);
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

			output.Write(
				string.Format(@"<script language='javascript'>
					dp_initDatePicker('{0}', false, true);
				</script>",htmlId));
		}

		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			string calendarScriptRef = string.Format(
				"<script src=\"{0}\" type=\"text/javascript\"></script>",
				_jsCalendarPath);

			// Because the key is fixed, only the first picker on a page emits the script tag and
			// later ones skip it, so the path used is that first picker's JsCalendarPath.
			if (!this.Page.IsClientScriptBlockRegistered("RSP_DigitalTextBox_CalendarClassScript"))
			{
				this.Page.RegisterClientScriptBlock("RSP_DigitalTextBox_CalendarClassScript", calendarScriptRef);
			}
		}
	}
}
