/*
 * Application and session start-up hooks. Unless CommonHosted reports a hosted setup, the
 * application loads its database configuration from a file and creates an EmailController at
 * start, and each new session takes its timeout from the stored general configuration. The
 * remaining event handlers are empty.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Threading;

#region Dynamsoft Using

using Dynamsoft.ITA.Web;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

#endregion

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
            CommonHosted.InitHostedInfo();
            
            if(CommonHosted.CheckIsHosted() == false )
            {

                InitDbConncetion();

                // The new instance is not kept; only its constructor's effects matter here.
                new EmailController();
            }
		}
		
		protected void Session_Start(Object sender, EventArgs e)
		{
            // In a hosted setup the session keeps its default timeout and no database is touched.
            bool bIsHosted = CommonHosted.CheckIsHosted();
            if(bIsHosted)
            {
                return;
            }


			DbProvider dbProvider = null;
			
			try
			{
				const int INTDEFAULT = 90;
				// Timeout in minutes; 90 is applied when the stored value is not an integer.
				int iExpDay = INTDEFAULT;
				
				dbProvider = new DbProvider();

				GeneralConfiguration generalConfiguration = new GeneralConfiguration(dbProvider);

				string strValue = generalConfiguration.GetTimeout();

				try
				{
					iExpDay = Convert.ToInt32(strValue);
				}
				catch
				{
				}

				// Accepts 1 to 2880 minutes: "abc" keeps the default 90 and applies it, while "0"
				// or "5000" leaves Session.Timeout unchanged; any failure loading the
				// configuration also leaves it unchanged.
				if (iExpDay <= 2880 && iExpDay > 0)
				{
					Session.Timeout = iExpDay;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
			}
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{
	
		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
			
		/// <summary>
		/// Reads the whole DbConfigure file as UTF-16 text and hands it to
		/// ConfigController.SetXmlContent; if the file cannot be read, the method returns without
		/// setting anything, after the finally block has closed the reader.
		/// </summary>
		public void InitDbConncetion()
		{
			String strFile = WebHelp.LocalPath("~/DbConfigure");

			System.IO.StreamReader aStreamReader = null;

			String strInfo = null;
			try
			{
				aStreamReader = new System.IO.StreamReader(strFile, System.Text.Encoding.Unicode);
				strInfo = aStreamReader.ReadToEnd();
			}
			catch(System.Exception e)
			{
				String str = e.Message;
				return;
			}
			finally
			{
				if (aStreamReader != null)
				{
					aStreamReader.Close();
				}
			}
			ConfigController.SetXmlContent(strInfo);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
