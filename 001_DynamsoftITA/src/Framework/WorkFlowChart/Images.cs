/*
 * Renders the workflow chart into a 24-bit bitmap, or renders an error message into one.
 * RenderImage and RenderImage1 read the state and transition counts from DataProvider and raise
 * the requested height and width to minimums derived from those counts and the Appear settings.
 * They store the width on the Appear object and let Graph draw on the canvas. When drawing returns
 * false, the bitmap is rebuilt with its width shifted by the change in the Appear bar width and
 * drawn again. The two methods differ in the width formula and in calling RenderGraphics versus
 * RenderGraphics1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	/// <summary>
	/// Summary description for Images.
	/// </summary>
	public class Images	{
		public Images()
		{}

		public Bitmap RenderImage(int iWidth,int iHeight,Appear objAprearance)
		{
			// A full garbage collection is forced before each new bitmap is allocated.
			GC.Collect();

			int m_StateCount			= DataProvider.GetStateList().Count;
			int m_TransitionCount		= DataProvider.GetTransitionList().Count;

			Graph graph					= new Graph();

			//initialize height in condition 1
			int iMinHeight				= objAprearance.GetBarHeight()*m_StateCount + objAprearance.GetBarDistance()*m_StateCount + 10;
			
			// The height must fit one bar plus one gap per state, plus 10 pixels. For example, bar
			// height 20, distance 10 and 3 states give 100.
			if (iHeight<iMinHeight)
			{
				iHeight					= iMinHeight;
			}

			// Condition 1 width is bar width + (states-1)*(states-2)*15 + 2*bar height + 20. With
			// bar width 100, bar height 20 and 4 states: 100 + 90 + 40 + 20 = 250.
			int iTransitionLength		= 15;

			//determine width in condition 1(2 states or more and 0 transition)
			int iShortestLength			= objAprearance.GetBarWidth() + (m_StateCount-1)*(m_StateCount-2)*iTransitionLength + objAprearance.GetBarHeight()*2+ 20;
			
			//determine width in condition 2(2 states or more and not 0 transition)
			if (m_TransitionCount != 0)
			{
				// When there are transitions, 15 per transition replaces the state term if that
				// gives a smaller width. For example, 5 transitions give 100 + 75 + 40 + 20 = 235,
				// which is less than 250.
				int m_TestLength		= objAprearance.GetBarWidth() + m_TransitionCount*iTransitionLength + objAprearance.GetBarHeight()*2+ 20;

				if (m_TestLength<iShortestLength)
				{
					iShortestLength		= m_TestLength;
				}

			}

			//determine width in condition 3 (1 state and 0 transition)
			if (m_TransitionCount==0)
			{
				// Runs only when there are no transitions, so the transition term is 0 and 5 per
				// extra state is used. For 4 states: 100 + 15 + 40 + 20 = 175, the smallest
				// candidate.
				int m_TestLength		= objAprearance.GetBarWidth() + m_TransitionCount*15 + (m_StateCount-1)*5 + objAprearance.GetBarHeight()*2+ 20;

				if (m_TestLength<iShortestLength)
				{
					iShortestLength		= m_TestLength;
				}

			}

			// The caller's width is kept unless it is below the chosen minimum.
			if (iWidth<iShortestLength)
			{
				iWidth					= iShortestLength;
			}

			// The chosen width is stored on Appear before drawing begins.
			objAprearance.SetImageWidth(iWidth);

			Bitmap objBitmap			= new Bitmap(iWidth,iHeight,PixelFormat.Format24bppRgb);

			Graphics objGraph			= Graphics.FromImage(objBitmap);//initialize the cavans

			bool bCanResize				= true;
			int m_iBarWidth				= objAprearance.GetBarWidth();
			// RenderGraphics reports whether the drawing fit; the width is recomputed only when it
			// returns false.
			bCanResize					= graph.RenderGraphics(objAprearance, objGraph);

			if (!bCanResize)
			{
				// The new width is the old width, minus the bar width saved before drawing, plus
				// the current bar width. For example, 400 - 100 + 130 = 430.
				objAprearance.SetImageWidth(iWidth-m_iBarWidth+objAprearance.GetBarWidth());
				objBitmap				= new Bitmap(objAprearance.GetImageWidth(),iHeight,PixelFormat.Format24bppRgb);
				objGraph				= Graphics.FromImage(objBitmap);
				graph.RenderGraphics(objAprearance, objGraph);
			}

			return objBitmap;
		}

		public Bitmap RenderImage1(int iWidth,int iHeight,Appear objAprearance)
		{
			GC.Collect();

			int m_StateCount=DataProvider.GetStateList().Count;
			int m_TransitionCount=DataProvider.GetTransitionList().Count;

			Graph graph=new Graph();

			//initialize height in condition 1
			int iMinHeight	= objAprearance.GetBarHeight()*m_StateCount + objAprearance.GetBarDistance()*m_StateCount + 10;
			
			if (iHeight<iMinHeight)
			{
				iHeight		= iMinHeight;
			}
			
			//determine width in condition 1(2 states or more and 0 transition)
			int m_Length	= objAprearance.GetBarWidth() + (m_StateCount-1)*(m_StateCount-2)*15 + (m_StateCount-1)*5 + objAprearance.GetBarHeight()*2+ 20;
			
			//determine width in condition 2(2 states or more and not 0 transition)
			if (m_TransitionCount != 0)
			{
				// Unlike RenderImage, condition 1 adds 5 per extra state and this condition adds
				// 20 per extra state. With bar 100, height 20, 4 states and 5 transitions these
				// give 265 and 295, so 265 is kept.
				int iTestLength		= objAprearance.GetBarWidth() + m_TransitionCount*15 + (m_StateCount-1)*20 + objAprearance.GetBarHeight()*2+ 20;
				if (iTestLength<m_Length)
				{
					m_Length		= iTestLength;
				}

			}

			//determine width in condition 3 (1 state and 0 transition)
			if (m_TransitionCount==0)
			{
				int iTestLength		= objAprearance.GetBarWidth() + m_TransitionCount*15 + (m_StateCount-1)*5 + objAprearance.GetBarHeight()*2+ 20;

				if (iTestLength<m_Length)
				{
					m_Length		= iTestLength;
				}

			}

			if (iWidth<m_Length)
			{
				iWidth					= m_Length;
			}

			objAprearance.SetImageWidth(iWidth);

			Bitmap objBitmap			= new Bitmap(iWidth,iHeight,PixelFormat.Format24bppRgb);
			Graphics objGraph			= Graphics.FromImage(objBitmap);		//initialize the canvas

			bool bCanResize				= true;
			int m_iBarWidth				= objAprearance.GetBarWidth();
			// Uses the same retry as RenderImage, but through RenderGraphics1.
			bCanResize					= graph.RenderGraphics1(objAprearance, objGraph);

			if (!bCanResize)
			{
				objAprearance.SetImageWidth(iWidth-m_iBarWidth+objAprearance.GetBarWidth());
				objBitmap				= new Bitmap(objAprearance.GetImageWidth(),iHeight,PixelFormat.Format24bppRgb);
				objGraph				= Graphics.FromImage(objBitmap);
				graph.RenderGraphics1(objAprearance, objGraph);
			}

			return objBitmap;
		}

		/// <summary>
		/// Draws the message in 10-point bold red Verdana on a white canvas of the given size,
		/// wrapping inside the full rectangle. It does not read DataProvider.
		/// </summary>
		public Bitmap RenderErrorImage(string strError,int iWidth,int iHeight)
		{
			GC.Collect();
			Bitmap	objBitmap				= new Bitmap(iWidth,iHeight,PixelFormat.Format24bppRgb);

			Font objFont					= new Font("Verdana",(float)10,FontStyle.Bold);
			SolidBrush objBrush				= new SolidBrush(Color.Red);
			Graphics objGraph				= Graphics.FromImage(objBitmap);
			objGraph.Clear(Color.White);
			RectangleF objRectangleF		= new RectangleF(0,0,Convert.ToSingle(iWidth),Convert.ToSingle(iHeight));

			objGraph.DrawString(strError,objFont,objBrush,objRectangleF);
			return objBitmap;

		}
	}
}
