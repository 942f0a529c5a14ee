/*
 * Serves an image's raw bytes. GetImage takes the name from the ImageName query value, or
 * otherwise from UserRegistrationType, then loads the bytes through Image.GetImageByImageName.
 * Bytes are kept in the ASP.NET Cache under that name with no expiry, so later requests for the
 * same name skip the database. A name with no image gets the 'DefaultImage' bytes, and those are
 * cached under the requested name.
 */
using System;
using System.Web;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using System.Web.UI;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Writes a stored image to the response.
	/// </summary>
	public class ReadImage : Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
				GetImage();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion


		public void GetImage()
		{
			string strImageName = "";
			if (Request.QueryString["ImageName"] != null && Request.QueryString["ImageName"] != "")
			{
				strImageName = Request.QueryString["ImageName"];
			}
			else if (Request.QueryString["UserRegistrationType"] != null && Request.QueryString["UserRegistrationType"] != "")
			{
				strImageName = Request.QueryString["UserRegistrationType"];
			}
            
			byte[] bytImage = null;
			DbProvider conn = null;
			try
			{
				if(Cache[strImageName] != null)
				{
					bytImage = (byte[])Cache[strImageName];
				}
				else
				{
					conn = new DbProvider();
					Image newImage = new Image(conn);
					bytImage = newImage.GetImageByImageName(strImageName);
					if (bytImage == null||bytImage.Length == 0)
					{
						bytImage = newImage.GetImageByImageName("DefaultImage");
					}
                
					Cache.Add(strImageName, bytImage, null, DateTime.MaxValue,
						TimeSpan.Zero, 
						System.Web.Caching.CacheItemPriority.Normal, null);
				}
			}
			catch (Exception e)
			{
				// Exceptions are swallowed; when no bytes were loaded, the response ends with an
				// empty body.
				string s = e.Message;
			}
			finally
			{
				if (conn != null)
				{
					conn.CloseConnection();
					conn.Dispose();
					conn = null;
				}
			}
			if (bytImage != null)
			{
				Response.OutputStream.Write(bytImage, 0, bytImage.Length);
			}
			// Response.End stops the page after the bytes, so nothing else is added to the output.
			Response.End();
		}
	}
}
