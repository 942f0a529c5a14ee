/*
 * Holds the visual settings for drawing a workflow chart: text font, bar size, shape, border and
 * colors, connector line width, shape and color, arrow type, background color and image width.
 * Fields start at sentinel values (-1, null, Color.Empty), and each constructor then fills the
 * font, bar and line settings from built-in defaults, a stored configuration record, or explicit
 * arguments. Hex color strings become Color values through GetColorFromString, which the first two
 * constructors use. The background color and image width are set by no constructor, so they keep
 * White and 0 until their setters are called.
 */
using System;
using System.Drawing;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	public class Appear
	{
        /// <summary>
        /// The initial -1, null and Color.Empty values in this group are replaced by each of the
        /// three constructors.
        /// </summary>
        private string m_strFontFamily = null;
        private float m_fFontSize = -1;
        private Color m_colorFontColor = Color.Empty;

        private Color m_colorBarColor = Color.Empty;
        private int m_iBarWidth = -1;
        private int m_iBarHeight = -1;
        private int m_iBarDistance = -1;
        private string m_strBarShape = null;
        private float m_fBarBorder = -1;
        private Color m_colorBarBackColor = Color.Empty;

        private float m_fLineWide = -1;
        private string m_strLineShape = null;
        private Color m_colorLineColor = Color.Empty;
        private string m_strArrowType = null;
        /// <summary>
        /// Unlike the fields above, these two are assigned by no constructor: the background stays
        /// White and the image width stays 0 unless set.
        /// </summary>
        private Color m_colorBackground  = Color.White;
        private int m_iImageWidth;
		
        public string GetFontFamily()
        {
            return m_strFontFamily;
        }

        public float GetFontSize()
        {
            return m_fFontSize;
        }

        public Color GetFontColor()
        {
            return m_colorFontColor;
        }

        public Color GetBarColor()
        {
            return   m_colorBarColor;
        }

        public int GetBarWidth()
        {
            return   m_iBarWidth;
        }

        public int GetBarHeight()
        {
            return m_iBarHeight;

        }

        public int GetBarDistance()
        {
           return   m_iBarDistance;
        }

        public string GetBarShape()
        {
            return m_strBarShape;
        }

        public float GetBarBorder()
        {
            return  m_fBarBorder;
        }

        public Color GetBarBackColor()
        {
            return   m_colorBarBackColor;
        }

        public float GetLineWide()
        {
            return m_fLineWide;
        }

        public string GetLineShape()
        {
            return m_strLineShape;
        }

        public Color GetLineColor()
        {
            return   m_colorLineColor;
        }

        public string GetArrowType()
        {
            return m_strArrowType;
        }

        public Color GetBackgroundColor()
        {
            return m_colorBackground;
        }

        public int GetImageWidth()
        {
            return   m_iImageWidth;
        }


		
        public void SetFontFamily(string strFontFamily)
        {
            m_strFontFamily = strFontFamily;
        }

        public void SetFontSize(float fontSize)
        {
            m_fFontSize = fontSize;
        }

        public void SetFontColor(Color color)
        {
            m_colorFontColor = color;
        }

        public void SetBarColor(Color color)
        {
            m_colorBarColor = color;
        }

        public void SetBarWidth(int barWidth)
        {
            m_iBarWidth = barWidth;
        }

        public void SetBarHeight(int barHeight)
        {
            m_iBarHeight    = barHeight;
        }

        public void SetBarDistance(int iBarDistance)
        {
            m_iBarDistance  = iBarDistance;
        }

        public void SetBarShape(string strBarShape)
        {
            m_strBarShape   = strBarShape;
        }

        public void SetBarBorder(float fBarBorder)
        {
            m_fBarBorder    = fBarBorder;
        }

        public void SetBarBackColor(Color color)
        {
            m_colorBarBackColor = color;
        }

        public void SetLineWide(float fLineWide)
        {
            m_fLineWide     = fLineWide;
        }

        public void SetLineShape(string strBarShape)
        {
            m_strLineShape = strBarShape;
        }

        public void SetLineColor(Color color)
        {
            m_colorLineColor = color;
        }

        public void SetArrowType(string strArrowType)
        {
            m_strArrowType  = strArrowType;
        }

        public void SetBackgroundColor(Color color)
        {
            m_colorBackground = color;
        }

        public void SetImageWidth(int iImageWidth)
        {
            m_iImageWidth = iImageWidth;
        }
		#region Constructor

		public Appear()
		{
            m_strFontFamily     =   "Verdana";
            m_fFontSize         =   10;
            m_colorFontColor    =   GetColorFromString("#400040");

            m_strBarShape       =   "Rectangle";
            m_iBarHeight        =   30;
            m_iBarWidth         =   60;
            m_iBarDistance      =   30;
            m_fBarBorder        =   1.5f;
            m_colorBarColor     =   GetColorFromString("#94C794");
            m_colorBarBackColor =   GetColorFromString("#CEE3CE");

            m_fLineWide         =   2;
            m_colorLineColor    =   GetColorFromString("#6B9AFF");
            m_strLineShape      =   "Beeline";
            m_strArrowType      =   "Triangle";
		}
		/// <summary>
		/// Loads every setting from the configuration record DataProvider.GetCustomizeConfig
		/// returns for the id. int.Parse and float.Parse use the current culture and throw on text
		/// that is not a number, so a malformed record makes construction fail rather than fall
		/// back to defaults. Color strings not in a recognized hex form become Color.Empty instead
		/// of throwing.
		/// </summary>
		public Appear(int iAppearId)
		{
            CustomizeConfig config = DataProvider.GetCustomizeConfig(iAppearId);
            m_strFontFamily     =   config.FontFamily.Value;
            m_fFontSize         =   float.Parse( config.FontSize.Value);
            m_colorFontColor    =   GetColorFromString(config.FontColor.Value);

            m_strBarShape       =   config.BarShape.Value ;
            m_iBarHeight        =   int.Parse(config.BarHeight.Value);
            m_iBarWidth         =   int.Parse(config.BarWidth.Value);
            m_iBarDistance      =   int.Parse(config.BarDistance.Value);
            m_fBarBorder        =   float.Parse( config.BarBorder.Value);
            m_colorBarColor     =   GetColorFromString(config.BarColor.Value);
            m_colorBarBackColor =   GetColorFromString(config.BarBackColor.Value);

            m_fLineWide         =   float.Parse(config.LineWide.Value);
            m_colorLineColor    =   GetColorFromString(config.LineColor.Value);
            m_strLineShape      =   config.LineShape.Value;
            m_strArrowType      =   config.ArrowType.Value;
		}

        /// <summary>
        /// Takes every font, bar and line setting directly, with no parsing or validation; the
        /// height argument comes before the width.
        /// </summary>
        public Appear(string strFontFamily, float fFontSize, Color FontColor,
             string strBarShape, int iBarHeight, int iBarWidth, int iBarDistance, 
            float fBarBorder, Color BarColor, Color BarBackColor, float fLineWide,
             Color LineColor, string strLineShape, string strArrowType)
		{
            m_strFontFamily     =   strFontFamily;
            m_fFontSize         =   fFontSize;
            m_colorFontColor    =   FontColor;
            
            m_strBarShape       =   strBarShape;
            m_iBarHeight        =   iBarHeight;
            m_iBarWidth         =   iBarWidth;
            m_iBarDistance      =   iBarDistance;
            m_fBarBorder        =   fBarBorder;
            m_colorBarColor     =   BarColor;
            m_colorBarBackColor =   BarBackColor;

            m_fLineWide         =   fLineWide;
            m_colorLineColor    =   LineColor;
            m_strLineShape      =   strLineShape;
            m_strArrowType      =   strArrowType;
		}

		#endregion
        
        /// <summary>
        /// Accepts "#RRGGBB" or bare "RRGGBB" hex text and splits the 24-bit value into channels by
        /// division: "#94C794" parses to 0x94C794, so red = value / 65536 = 148, green = (value /
        /// 256) % 256 = 199 and blue = value % 256 = 148. Color.FromArgb with three arguments gives
        /// a fully opaque color.
        /// </summary>
        public Color GetColorFromString(string strColor)
        {
            int iRed;
            int iGreen;
            int iBlue;
            // The default Color equals Color.Empty, which is returned for any string whose length
            // is neither 7 with a leading '#' nor 6.
            Color color = new Color();
            // IndexOf must be 0, so a seven-character string with '#' elsewhere is rejected rather
            // than parsed.
            if (strColor.Length == 7 && strColor.IndexOf("#") == 0)
            {
                try
                {
                    long lColor = long.Parse(strColor.Substring(1, 6), System.Globalization.NumberStyles.HexNumber);
                    iRed = (int)(lColor / 256 / 256);
                    iGreen = (int)((lColor / 256) % 256);
                    iBlue = (int)(lColor % 256);

                    color = Color.FromArgb(iRed, iGreen, iBlue);
                }
                catch (Exception ex)
                {
                    string strMessage = ex.Message;
                    // Non-hex digits make long.Parse throw; the exception is caught here and the
                    // result becomes Color.Empty instead of propagating.
                    color = Color.Empty;
                }
            }
            else if (strColor.Length == 6)
            {
                try
                {
                    // Same channel arithmetic as above for text without the '#' prefix; for
                    // example "FF0000" gives red 255, green 0, blue 0.
                    long lColor = long.Parse(strColor.Substring(0, 6), System.Globalization.NumberStyles.HexNumber);
                    iRed = (int)(lColor / 256 / 256);
                    iGreen = (int)((lColor / 256) % 256);
                    iBlue = (int)(lColor % 256);

                    color = Color.FromArgb(iRed, iGreen, iBlue);
                }
                catch (Exception exp)
                {
                    string strMessage = exp.Message;
                    color = Color.Empty;

                }
            }
            return color;
        }
	}
}
