using System;
using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
    /// <summary>
    /// Summary description for CustomizeConfig.
    /// </summary>
   

    [Serializable]
    [XmlRoot("CustomizeConfig")]
    public class CustomizeConfig
    {

        /// <summary>
        /// XmlSerializer maps id to an attribute named "id" on the CustomizeConfig root; each
        /// remaining public field becomes a child element named after the field.
        /// </summary>
        [XmlAttribute("id")]
        public string id;

        //font
        public GraphFontFamily FontFamily;
        /// <summary>
        /// Each style setting is a separate Graph* type, so a missing element leaves that field
        /// null after deserialization.
        /// </summary>
        public GraphFontSize FontSize;
        public GraphFontColor FontColor;

        //barcolor
        public GraphBarColor BarColor;
		//bar distance
        public GraphBarDistance BarDistance; 
		//bar width
		public GraphBarWidth BarWidth;
		//bar height
		public GraphBarHeight BarHeight;
		//bar shape
		public GraphBarShape BarShape;
		//bar border
        public GraphBarBorder BarBorder;
		//bar back color
		public GraphBarBackColor BarBackColor;

		//line wide
		public GraphLineWide LineWide;
		// line shape
		public GraphLineShape LineShape;
		// line color
		public GraphLineColor LineColor;
		//arrow type
		public GraphArrowType ArrowType;
       

    }

}
