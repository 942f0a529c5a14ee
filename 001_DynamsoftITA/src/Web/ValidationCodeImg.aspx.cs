using System;


using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Web;

using System.IO;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for ValidationCodeImg.
	/// </summary>
	public class ValidationCodeImg : System.Web.UI.Page
	{
		Bitmap validateimage;
		Graphics g;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				string vnum = MakeValidateCode();

                // The code is stored in session before the image is written, because Response.End
                // inside ValidateCode stops the request and nothing after that call runs.
                Session["VNum"] = vnum;
				ValidateCode(vnum);
			}
		}
		public void ValidateCode(string VNum)
		{
			
			validateimage = new Bitmap(100,25,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			g = Graphics.FromImage(validateimage);

			LinearGradientBrush brush = new LinearGradientBrush(new Point(0,0),new Point(110,20),Color.FromArgb(255,58,110,165),Color.FromArgb(255,58,110,165));
			g.FillRectangle(brush,0,0,120,30);
					
			g.DrawString(VNum,new Font("Verdana",15),new SolidBrush(Color.White),new PointF(8,0));	
			g.Save();
			MemoryStream ms = new MemoryStream();
			validateimage.Save(ms,ImageFormat.Png);
			// Clears any buffered page output so the response body holds only the PNG bytes.
			Response.ClearContent();
			Response.ContentType = "image/png";
			Response.BinaryWrite(ms.ToArray());
			Response.End();			
		}
		private string MakeValidateCode()
		{
			char[] chRand = new char[]{'0','1','2','3','4','5','6','7','8','9'};
			string strValidateCode = "";
			using (RandomNumberGenerator rdm = RandomNumberGenerator.Create())
			{
				byte[] buffer = new byte[1];
				// Rejection sampling. With 10 digits the limit is 256 - 256 % 10 = 250, so bytes
				// 250 to 255 are redrawn. Each digit then comes from exactly 25 byte values and
				// none is favoured.
				int limit = 256 - (256 % chRand.Length);
				for(int i=0;i<5;i++)
				{
					do
					{
						rdm.GetBytes(buffer);
					}
					while (buffer[0] >= limit);
					strValidateCode+= chRand[buffer[0] % chRand.Length].ToString();
				}
			}

			return strValidateCode;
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
	}
}
