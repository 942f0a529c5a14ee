// Stand-in for the ZedGraph web control (ZedGraph.ZedGraphWeb), which ZedGraph 5.2.1 does not hold.
// On render it raises RenderGraph with a ZedGraph 5.2.1 MasterPane and a Graphics, lets ZedGraph
// draw the panes into a bitmap of Width x Height, and writes the image (OutputFormat) as the response.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.UI;

namespace ZedGraph
{
	/// <summary>
	/// Handler of ZedGraphWeb.RenderGraph: fills the master pane, drawing with g.
	/// </summary>
	public delegate void ZedGraphWebControlEventHandler(Graphics g, MasterPane mPane);

	/// <summary>
	/// A web control whose output is the chart image itself.
	/// </summary>
	public class ZedGraphWeb : Control
	{
		/// <summary>
		/// The image formats the control can write.
		/// </summary>
		public enum ZedGraphWebFormat
		{
			Png,
			Jpeg
		}

		private int m_iWidth = 400;
		private int m_iHeight = 300;
		private ZedGraphWebFormat m_enumOutputFormat = ZedGraphWebFormat.Png;

		/// <summary>
		/// Raised on render, before ZedGraph draws the master pane.
		/// </summary>
		public event ZedGraphWebControlEventHandler RenderGraph;

		/// <summary>
		/// Width of the image in pixels.
		/// </summary>
		public int Width
		{
			get { return m_iWidth; }
			set { m_iWidth = value; }
		}

		/// <summary>
		/// Height of the image in pixels.
		/// </summary>
		public int Height
		{
			get { return m_iHeight; }
			set { m_iHeight = value; }
		}

		/// <summary>
		/// Format of the image written to the response.
		/// </summary>
		public ZedGraphWebFormat OutputFormat
		{
			get { return m_enumOutputFormat; }
			set { m_enumOutputFormat = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			byte[] image;
			MasterPane mPane = new MasterPane(string.Empty, new RectangleF(0, 0, m_iWidth, m_iHeight));
			using (Bitmap bitmap = new Bitmap(m_iWidth, m_iHeight))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					if (RenderGraph != null)
					{
						RenderGraph(g, mPane);
					}
					mPane.Draw(g);
				}
				using (MemoryStream stream = new MemoryStream())
				{
					bitmap.Save(stream, m_enumOutputFormat == ZedGraphWebFormat.Jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
					image = stream.ToArray();
				}
			}

			HttpResponse response = Context.Response;
			response.Clear();
			response.ContentType = m_enumOutputFormat == ZedGraphWebFormat.Jpeg ? "image/jpeg" : "image/png";
			response.BinaryWrite(image);
			response.End();
		}
	}
}
