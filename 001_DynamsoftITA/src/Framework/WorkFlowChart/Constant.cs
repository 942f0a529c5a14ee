/*
 * Drawing constants for the workflow chart: arrow, bar shape, direction and line type enums,
 * workflow error codes, and small structs that each map one appearance setting to XML. Each struct
 * is the root of an element whose single value attribute holds the setting as text, so
 * XmlSerializer reads or writes an element such as BarColor with a value attribute. Any parsing of
 * these strings into colors or sizes happens outside these types.
 */
using System;
using System.Xml.Serialization;

namespace Dynamsoft.ITA.Framework.WorkFlowChart
{
	/**
     * Enum class
     */ 
    internal enum EnumArrowType
	{
		/// <summary>
		/// The four drawing enums are internal and so visible only inside this assembly, unlike the
		/// public exception codes and structs below.
		/// </summary>
		Line = 1,
		Triangle = 2
	}

    internal enum EnumBarShape
    {
        Rectangle = 1,
        Ellipse = 2,
        Lozenge = 3
    }

    internal enum EnumDirection
    {
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4
    }

    internal enum EnumLineType
    {
        Beeline = 1,
        Arc = 2
    }

    /**
     * Exception Constant
     */
    public enum EnumWorkFlowException
    {
        /// <summary>
        /// Workflow error codes start at 101, below the 1001 that begins EnumITAException, so the
        /// two sets of numbers do not overlap.
        /// </summary>
        enumLoadAppearanceError = 101,
        enumCustomizeFileNotFound = 102
        
    }

    /**
     * Struct class
     */
    [XmlRoot("ArrowType")]
    public struct GraphArrowType
    {
        /// <summary>
        /// XmlAttribute maps this field to an attribute named value; with XmlRoot above, the struct
        /// reads or writes an element holding only that attribute, and the other Graph structs
        /// follow the same pattern.
        /// </summary>
        [XmlAttribute("value")]
        public string Value;
    }


    [XmlRoot("BarBackColor")]
    public struct GraphBarBackColor
    {
        [XmlAttribute("value")]
        public string Value;
    }


    [XmlRoot("BarBorder")]
    public struct GraphBarBorder
    {
        [XmlAttribute("value")]
        public string Value;
    }


    [XmlRoot("BarColor")]
    public struct GraphBarColor
    {
        [XmlAttribute("value")]
        public string Value;
    }


    [XmlRoot("BarDistance")]
    public struct GraphBarDistance
    {
        [XmlAttribute("value")]
        public string Value;
    }


    [XmlRoot("BarHeight")]
    public struct GraphBarHeight
    {
        [XmlAttribute("value")]
        public string Value;
    }
    

    [XmlRoot("BarShape")]
    public struct GraphBarShape
    {
        [XmlAttribute("value")]
        public string Value;
    }
    

    [XmlRoot("BarWidth")]
    public struct GraphBarWidth
    {
        [XmlAttribute("value")]
        public string Value;
    }
    

    [XmlRoot("FontColor")]
    public struct GraphFontColor
    {
        [XmlAttribute("value")]
        public string Value;
    }
   

    [XmlRoot("FontFamily")]
    public struct GraphFontFamily
    {
        [XmlAttribute("value")]
        public string Value;
    }


    [XmlRoot("FontSize")]
    public struct GraphFontSize
    {
        [XmlAttribute("value")]
        public string Value;
    }
    

    [XmlRoot("LineColor")]
    public struct GraphLineColor
    {
        [XmlAttribute("value")]
        public string Value;
    }
   

    [XmlRoot("LineShape")]
    public struct GraphLineShape
    {
        [XmlAttribute("value")]
        public string Value;
    }
   

    [XmlRoot("LineWide")]
    public struct GraphLineWide
    {
        [XmlAttribute("value")]
        public string Value;
    }
   
}
