/*
 * Shows time-zone, date-format and time-format choices preset from the stored
 * GeneralConfiguration. On the first request the three drop-downs are filled from fixed lists, and
 * then the stored values are selected where they match. Any later postback just redirects to
 * Home.aspx. The time-zone list is hidden when the configuration says to use the machine's zone,
 * and database errors while loading are ignored so the page still renders. InitHelpLink separately
 * writes a script that fills in two help links once the page header is present.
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

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for Wizard.
	/// </summary>
	public class Wizard : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList ddlTimeZone;
		protected System.Web.UI.WebControls.DropDownList ddlDateFormat;
		protected System.Web.UI.WebControls.DropDownList ddlTimeFormat;
		protected System.Web.UI.WebControls.LinkButton lnkFinish1;
		/// <summary>
		/// Application path for the page's markup; it is set only on the first request.
		/// </summary>
		protected string Path;

		#region Page_Load

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The lists are filled before LoadData because selecting the stored values needs the
			// items to exist.
			if(!Page.IsPostBack)
			{
				Path = UrlHelper.GetApplicationPath();

				InitddlTimeZone();
				InitddlDateFormat();
				InitddlTimeFormat();
				LoadData();
			}
			else
			{
				// Any postback leaves the page for Home.aspx; nothing posted from the lists is
				// read here.
				UrlHelper.Redirect("Home.aspx");
			}
		}

		/// <summary>
		/// Each item's text is the GMT offset as displayed, and its value is that offset in hours
		/// as a decimal. Half hours therefore end in .5, and GMT+05:45 has the value 5.75.
		/// </summary>
		private void InitddlTimeZone()
		{
			ListItem li_0 = new ListItem("GMT-12:00", "-12");
			this.ddlTimeZone.Items.Add(li_0);
			ListItem li_1 = new ListItem("GMT-11:00", "-11");
			this.ddlTimeZone.Items.Add(li_1);
			ListItem li_2 = new ListItem("GMT-10:00", "-10");
			this.ddlTimeZone.Items.Add(li_2);
			ListItem li_3 = new ListItem("GMT-09:00", "-9");
			this.ddlTimeZone.Items.Add(li_3);
			ListItem li_4 = new ListItem("GMT-08:00", "-8");
			this.ddlTimeZone.Items.Add(li_4);
			ListItem li_5 = new ListItem("GMT-07:00", "-7");
			this.ddlTimeZone.Items.Add(li_5);
			ListItem li_6 = new ListItem("GMT-06:00", "-6");
			this.ddlTimeZone.Items.Add(li_6);
			ListItem li_7 = new ListItem("GMT-05:00", "-5");
			this.ddlTimeZone.Items.Add(li_7);
			ListItem li_8 = new ListItem("GMT-04:00", "-4");
			this.ddlTimeZone.Items.Add(li_8);
			ListItem li_9 = new ListItem("GMT-03:30", "-3.5");
			this.ddlTimeZone.Items.Add(li_9);
			ListItem li_10 = new ListItem("GMT-03:00", "-3");
			this.ddlTimeZone.Items.Add(li_10);
			ListItem li_11 = new ListItem("GMT-02:00", "-2");
			this.ddlTimeZone.Items.Add(li_11);
			ListItem li_12 = new ListItem("GMT-01:00", "-1");
			this.ddlTimeZone.Items.Add(li_12);
			ListItem li_13 = new ListItem("GMT", "0");
			this.ddlTimeZone.Items.Add(li_13);
			ListItem li_14 = new ListItem("GMT+01:00", "1");
			this.ddlTimeZone.Items.Add(li_14);
			ListItem li_15 = new ListItem("GMT+02:00", "2");
			this.ddlTimeZone.Items.Add(li_15);
			ListItem li_16 = new ListItem("GMT+03:00", "3");
			this.ddlTimeZone.Items.Add(li_16);
			ListItem li_17 = new ListItem("GMT+03:30", "3.5");
			this.ddlTimeZone.Items.Add(li_17);
			ListItem li_18 = new ListItem("GMT+04:00", "4");
			this.ddlTimeZone.Items.Add(li_18);
			ListItem li_19 = new ListItem("GMT+04:30", "4.5");
			this.ddlTimeZone.Items.Add(li_19);
			ListItem li_20 = new ListItem("GMT+05:00", "5");
			this.ddlTimeZone.Items.Add(li_20);
			ListItem li_21 = new ListItem("GMT+05:30", "5.5");
			this.ddlTimeZone.Items.Add(li_21);
			ListItem li_22 = new ListItem("GMT+05:45", "5.75");
			this.ddlTimeZone.Items.Add(li_22);
			ListItem li_23 = new ListItem("GMT+06:00", "6");
			this.ddlTimeZone.Items.Add(li_23);
			ListItem li_24 = new ListItem("GMT+06:30", "6.5");
			this.ddlTimeZone.Items.Add(li_24);
			ListItem li_25 = new ListItem("GMT+07:00", "7");
			this.ddlTimeZone.Items.Add(li_25);
			ListItem li_26 = new ListItem("GMT+08:00", "8");
			this.ddlTimeZone.Items.Add(li_26);
			ListItem li_27 = new ListItem("GMT+09:00", "9");
			this.ddlTimeZone.Items.Add(li_27);
			ListItem li_28 = new ListItem("GMT+09:30", "9.5");
			this.ddlTimeZone.Items.Add(li_28);
			ListItem li_29 = new ListItem("GMT+10:00", "10");
			this.ddlTimeZone.Items.Add(li_29);
			ListItem li_30 = new ListItem("GMT+11:00", "11");
			this.ddlTimeZone.Items.Add(li_30);
			ListItem li_31 = new ListItem("GMT+12:00", "12");
			this.ddlTimeZone.Items.Add(li_31);
			ListItem li_32 = new ListItem("GMT+13:00", "13");
			this.ddlTimeZone.Items.Add(li_32);
		}

		/// <summary>
		/// ListItem(text) sets the value to the same string, so LoadData can find the stored format
		/// with FindByValue. The 26 .NET date patterns vary the day and month padding (d or dd, M
		/// or MM, MMM for the abbreviated month name), the separator and the field order.
		/// </summary>
		private void InitddlDateFormat()
		{
			ListItem li = new ListItem("d/M/yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("d-M-yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("d.M.yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("d M yyyy");
			this.ddlDateFormat.Items.Add(li);
			
			li = new ListItem("dd/MM/yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("dd-MM-yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("dd.MM.yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("dd MM yyyy");
			this.ddlDateFormat.Items.Add(li);

			li = new ListItem("dd-MMM-yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("dd MMM yyyy");
			this.ddlDateFormat.Items.Add(li);
			
			li = new ListItem("M/d/yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("M-d-yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("M.d.yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("M d yyyy");
			this.ddlDateFormat.Items.Add(li);
			
			li = new ListItem("MM/dd/yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("MM-dd-yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("MM.dd.yyyy");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("MM dd yyyy");
			this.ddlDateFormat.Items.Add(li);
			
			li = new ListItem("yyyy/M/d");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("yyyy-M-d");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("yyyy.M.d");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("yyyy M d");
			this.ddlDateFormat.Items.Add(li);
			
			li = new ListItem("yyyy/MM/dd");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("yyyy-MM-dd");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("yyyy.MM.dd");
			this.ddlDateFormat.Items.Add(li);
			li = new ListItem("yyyy MM dd");
			this.ddlDateFormat.Items.Add(li);
		}

		/// <summary>
		/// HH and H are 24-hour clocks with and without a leading zero; hh and h are 12-hour
		/// clocks, and tt adds the AM/PM designator.
		/// </summary>
		private void InitddlTimeFormat()
		{
			ListItem li = new ListItem("HH:mm:ss");
			this.ddlTimeFormat.Items.Add(li);
			li = new ListItem("H:mm:ss");
			this.ddlTimeFormat.Items.Add(li);
			li = new ListItem("hh:mm:ss tt");
			this.ddlTimeFormat.Items.Add(li);
			li = new ListItem("h:mm:ss tt");
			this.ddlTimeFormat.Items.Add(li);
		}

		private void LoadData()
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				
				GeneralConfiguration obj = new GeneralConfiguration(objDbProvider);
				ListItem li;
				// The time zone is matched by display text, so the stored value must look like
				// GMT+08:00 rather than 8. When nothing matches, the list shows its first item,
				// GMT-12:00.
				li = this.ddlTimeZone.Items.FindByText(obj.GetTimeZone());
				if(li!= null)
				{
					this.ddlTimeZone.Items.FindByText(obj.GetTimeZone()).Selected = true;
				}
				// Date and time formats are matched by value, which equals the text for these
				// items.
				li = this.ddlDateFormat.Items.FindByValue(obj.GetDateFormat());
				if(li!= null)
				{
					this.ddlDateFormat.Items.FindByValue(obj.GetDateFormat()).Selected = true;
				}
				li = this.ddlTimeFormat.Items.FindByValue(obj.GetTimeFormat());
				if(li!= null)
				{
					this.ddlTimeFormat.Items.FindByValue(obj.GetTimeFormat()).Selected = true;
				}
				
				bool isSame = obj.GetIsTimeZoneSameAsMachine();
				// When the configured zone is the machine's own, the time-zone list is hidden
				// instead of offering a choice.
				if(isSame == true)
				{
					this.ddlTimeZone.Visible = false;
				}
			}
			catch(ITAException)
			{
			}
			catch (Exception)
			{
			}
			finally
			{
				// Errors are swallowed by the empty catches, so the page still renders and any
				// selection not yet made stays at the list's first item; the connection is closed
				// either way.
				if (objDbProvider != null)
				{
					objDbProvider.CloseConnection();	
				}
			}			
		}

		#endregion
		
		#region help link

		/// <summary>
		/// Writes a script straight into the response wherever it is called. The script checks
		/// every 500 ms until the page header's help link element exists, then points the Timezone
		/// and DefaultProjectTemplate help anchors at their help pages.
		/// </summary>
		public void InitHelpLink()
		{
            UICommon.GetHelpLink(true, false);
			string issueURL = "/ITA/ITA.Web/Help/index.htm?Page=110";
			string projectURL = "/ITA/ITA.Web/Help/index.htm?Page=154";
			string strOut = "<script language='javascript'> " +
							"var SetHelpLink=function(){ " +
							"\t\tif(document.getElementById('ucPageHeader_txtPageHeader_LinkHelp') != null) " +
							"\t\t{ " +
							"\t\t\tdocument.getElementById('Timezone_HelpLink').href='" + issueURL + "'; " +
							"\t\t\tdocument.getElementById('DefaultProjectTemplate_HelpLink').href='" + projectURL + "'; " +
							"\t\t} " +
							"\t\telse" +
							"\t\t{" +
							"\t\t\twindow.setTimeout(SetHelpLink,500); " +
							"\t\t} " +
							"\t}; " +
							"\tSetHelpLink(); " +
							"</script>";
			
			Response.Write(strOut);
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
