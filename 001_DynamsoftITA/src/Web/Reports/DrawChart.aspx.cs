using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web.Reports
{
	/// <summary>
	/// Summary description for DrawChart.
	/// </summary>
	public class DrawChart : System.Web.UI.Page
	{
		protected ZedGraph.ZedGraphWeb		webChart;
		
		private int screenWidth		= 600;
		private int screenHeight	= 400;
				
		private void Page_Load(object sender, System.EventArgs e)
		{
			//Set the dimensions of the drawArea.
			webChart.Width			= this.screenWidth;
			webChart.Height			= this.screenHeight;
			//Output the chart as a JPEG image.
			webChart.OutputFormat	= ZedGraph.ZedGraphWeb.ZedGraphWebFormat.Jpeg;
				
			// The content type has to match the Jpeg output format set above for browsers to show
			// the image.
			Response.ContentType	= "image/Jpeg";
			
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
			webChart.RenderGraph += new ZedGraph.ZedGraphWebControlEventHandler(this.OnRenderGraph);
		}
		#endregion
		
		/// <summary>
		/// Reads the chart settings from this request's URL and draws into the master pane. Any
		/// error is swallowed, so the client still receives an image.
		/// </summary>
		private void OnRenderGraph(System.Drawing.Graphics g, ZedGraph.MasterPane mPane )
		{
			DbProvider dbp = null;
			try
			{
				ChartInfo previousChartInfo = new ChartInfo(this.Page.Request.Url.ToString());
				dbp = new DbProvider();
				ChartController ctrlData 	= new ChartController(previousChartInfo,dbp);
				ctrlData.DrawGraphics(g,mPane);
			}
			catch (Exception)
			{
			}
			finally 
			{
				// The connection is closed and disposed even when drawing throws.
				if(dbp != null)
				{
					dbp.CloseConnection();
					dbp.Dispose();
					dbp = null;
				}
			}			
		}		
	}
}
