/*
 * Builds one issue field from an XML node and hands back its value in a typed form. The
 * constructor reads the "id" attribute, walks the child elements to set the data type and the
 * flags, and only after that converts the raw "Value" text through ConvertValue. GetValue then
 * picks what to return: null for an Empty field, the current system time in ticks or the current
 * user name for a server default, and otherwise the converted value. The DateTimeHelper passed in
 * is used only during conversion, while the user name is kept for later GetValue calls.
 */
using System;
using System.Reflection;
using System.Xml;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// This class defines an issue's field.
    /// </summary>
    public class IssueField
    {
        /// <summary>
        /// -1 is a placeholder set before the "id" attribute is parsed; if parsing fails the
        /// constructor rethrows, so a constructed field carries the parsed id.
        /// </summary>
        private int m_iFieldId;

        /// <summary>
        /// Chooses the ConvertValue branch and which server default GetValue accepts; it stays
        /// enumString when the node has no DataType child.
        /// </summary>
        private EnumFieldDataType m_enumFieldDataType;
        /// <summary>
        /// These four flags become true merely because a child element of the matching name exists;
        /// that element's text is never read.
        /// </summary>
        private bool m_isEmpty;
        private bool m_isRequired;
        private bool m_isReadOnly;
        private bool m_isServerDefault;
        /// <summary>
        /// Read only when m_isServerDefault is true, so the enumCurrentUser default has no effect
        /// on fields without a ServerDefault element.
        /// </summary>
        private EnumServerDefaultType m_enumServerDefaultType;
        /// <summary>
        /// Holds the ConvertValue result: long ticks for date and datetime types, decimal, int, or
        /// the decoded string for any other type; null when Value was absent or empty.
        /// </summary>
        private object m_objValue;
        private string m_strCurrentUserName;
        /// <summary>
        /// Supplies the date and datetime format parsing and the shift to system time used in
        /// ConvertValue.
        /// </summary>
        private DateTimeHelper m_objDateTimeHelper;

        /// <summary>
        /// Gets the field identification.
        /// </summary>
        /// <returns>The field Id of the current field.</returns>
        public int GetFieldId()
        {
            return m_iFieldId;
        }
           
        /// <summary>
        /// This method is used to get the field value based on its data type.
        /// </summary>
        /// <returns>The value of current field.</returns>
        public object GetValue()
        {
            //Empty type, value is null
            if (m_isEmpty)
            {
                // Empty takes precedence over a server default and over any stored value.
                return null;
            }
            //Server default type, return specilized value.
            if (m_isServerDefault)
            {
                //Clock type, return server time
                if (m_enumServerDefaultType == EnumServerDefaultType.enumClock)
                {
                    AssertHelper.Assert(m_enumFieldDataType == EnumFieldDataType.enumDate || m_enumFieldDataType == EnumFieldDataType.enumDateTime,"Only date field type can be set server default clock.");
                    // Evaluated on every call rather than at construction, so two calls can give
                    // different ticks; it is a long, the same form ConvertValue stores for dates.
                    return DateTimeHelper.GetSystemNow().Ticks;
                }
                //Current user type, return current user name
                else if (m_enumServerDefaultType == EnumServerDefaultType.enumCurrentUser)
                {
                    AssertHelper.Assert(m_enumFieldDataType == EnumFieldDataType.enumUser, "Only user field type can be set server default current user.");
                    // The user name captured when the field was built, not looked up again.
                    return m_strCurrentUserName;
                }
                else
                {
                    // If this assertion does not throw, control falls through to return
                    // m_objValue.
                    AssertHelper.Assert(false, "Error server default type.");
                }
            }
            //Use user input as the field value
            return m_objValue;
        }

        /// <summary>
        /// Every member gets a default first, so any element missing from the node leaves a known
        /// value rather than depending on element order.
        /// </summary>
        public IssueField(XmlNode objFieldNode, DateTimeHelper objDateTimeHelper, string strCurrentUserName)
        {
            m_iFieldId = -1;
            m_enumFieldDataType = EnumFieldDataType.enumString;
            m_isEmpty = false;
            m_isRequired = false;
            m_isReadOnly = false;
            m_isServerDefault = false;
            m_enumServerDefaultType = EnumServerDefaultType.enumCurrentUser;
            m_objValue = null;

            m_strCurrentUserName = strCurrentUserName;
            m_objDateTimeHelper = objDateTimeHelper;
            try
            {
                // A missing "id" attribute or non-numeric text throws here and reaches the catch
                // below, which logs and rethrows.
                m_iFieldId = int.Parse(objFieldNode.Attributes["id"].Value);
                XmlNodeList nodeList = objFieldNode.ChildNodes;
                int iNodeCount = nodeList.Count;
                // The value is held as raw text until the loop ends, so a Value element that comes
                // before DataType is still converted with the right type.
                string strValue = null;
                for (int i = 0; i < iNodeCount; i++)
                {
                    XmlNode node = nodeList[i];
                    switch (node.Name)
                    {
                        case "DataType":
                            // The element text is an integer cast straight to the enum; a number
                            // with no named member still casts without error.
                            m_enumFieldDataType = (EnumFieldDataType)(int.Parse(node.InnerText));
                            break;
                        case "Empty":
                            m_isEmpty = true;
                            break;
                        case "Required":
                            m_isRequired = true;
                            break;
                        case "ReadOnly":
                            m_isReadOnly = true;
                            break;
                        case "ServerDefault":
                            // The "type" attribute is parsed the same way as DataType and is
                            // required whenever a ServerDefault element is present.
                            m_enumServerDefaultType = (EnumServerDefaultType)(int.Parse(node.Attributes["type"].Value));
                            m_isServerDefault = true;
                            break;
                        case "Value":
                            // Empty text leaves strValue null, which ConvertValue turns into a
                            // null value.
                            if (node.InnerText != null && node.InnerText != "")
                            {
                                strValue = Common.DecodeValueInXml(node.InnerText);
                            }
                            break;
                        default:
                            // Any element name not handled above reaches this assertion.
                            AssertHelper.Assert(false, "Error getting xml field node.");
                            break;
                    }                    
                }
                //Make the object value after got all the data type node.
                ConvertValue(strValue);

            }
            catch (Exception e)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Runs once from the constructor after m_enumFieldDataType is final, and writes its result
        /// into m_objValue.
        /// </summary>
        private void ConvertValue(string strValue)
        {
            //If empty, set null value.
            if (strValue == null || strValue == "")
            {
                m_objValue = null;
                return;
            }
            if (m_enumFieldDataType == EnumFieldDataType.enumDate)
            {
                #region Insert new issue date，according to the date format

                try
                {
                    // The text is trimmed and parsed with the helper's date format, then converted
                    // to system time before its ticks are stored.
                    DateTime parseDateTime = m_objDateTimeHelper.ParseDate(strValue.Trim());
                    DateTime systemDateTime = m_objDateTimeHelper.ToSystemDateTime(parseDateTime);
                    m_objValue = systemDateTime.Ticks;
                }
                catch (ITAException e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw new ITAException("date field", e);
                }
                catch (Exception e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw e;
                }
                #endregion
            }
            else if (m_enumFieldDataType == EnumFieldDataType.enumDateTime)
            {
                #region Insert new issue date，according to the datetime format

                try
                {
                    // Same path as the date branch but with the helper's datetime format, so a
                    // time part in the text is kept.
                    DateTime parseDateTime = m_objDateTimeHelper.ParseDateTime(strValue.Trim());
                    DateTime systemDateTime = m_objDateTimeHelper.ToSystemDateTime(parseDateTime);
                    m_objValue = systemDateTime.Ticks;
                }
                catch (ITAException e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw new ITAException("date time field", e);
                }
                catch (Exception e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw e;
                }
                #endregion
            }
            else if (m_enumFieldDataType == EnumFieldDataType.enumDecimal)
            {
                #region Insert new issue decimal

                try
                {
                    // Convert.ToDecimal follows the current culture's number format; text that
                    // does not parse throws FormatException, which the general catch logs and
                    // rethrows.
                    m_objValue = System.Convert.ToDecimal(strValue.Trim());
                }
                catch (ITAException e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw new ITAException("date field", e);
                }
                catch (Exception e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw e;
                }
                #endregion
            }
            else if (m_enumFieldDataType == EnumFieldDataType.enumInteger)
            {
                #region Insert new issue integer

                try
                {
                    // Trimming lets " 42 " give 42; a value outside the Int32 range throws
                    // OverflowException, which is rethrown like a format error.
                    m_objValue = System.Convert.ToInt32(strValue.Trim());
                }
                catch (ITAException e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw new ITAException("date field", e);
                }
                catch (Exception e)
                {
                    LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                    throw e;
                }
                #endregion
            }
            else
            {
                // String, user and any other types keep the decoded text unchanged.
                m_objValue = strValue;
            }
        }
    }
}
