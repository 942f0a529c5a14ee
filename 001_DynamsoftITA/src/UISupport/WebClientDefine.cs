namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// this class is to store those constants which only are used in UserControls and aspx and ascx.cs
    /// </summary>
    public class WebClientDefine
    {
        /// <summary>
        /// constructor
        /// </summary>
        private WebClientDefine()
        {
        }

        /// <summary>
        /// prefix is used when render html id for the input for field value
        /// </summary>
        private static string strITAPrefix_FieldControl = "_ITA_Field_";

        /// <summary>
        /// prefix is used when render javascript variable name for the input for field value
        /// </summary>
        private static string strITAPrefix_FieldObjectVariableName = "objITAField_";

        /// <summary>
        /// prefix is used when render javascript variable name for the datepicker table
        /// </summary>
        private static string strITAPrefix_DatePickerTable = "objITADP_";

        /// <summary>
        /// prefix is used when render html id for the div for field
        /// </summary>
        private static string strITAPrefix_FieldDiv = "_ITA_DIV_";

        /// <summary>
        /// prefix is used when render html id for the div for field name
        /// </summary>
        private static string strITAPrefix_FieldNameDiv = "_ITA_DIV_FieldName_";

        /// <summary>
        /// html id for the div for field error message
        /// </summary>
        private static string strITA_FieldErrorMessageDiv = "_ITA_DIV_FieldErrorMessage";

        /// <summary>
        /// field id of the workflow state field, whose client variable carries the workflow rules
        /// </summary>
        public const int INT_FIELD_ID_FOR_WORKFLOW_STATE = (int)Dynamsoft.ITA.Framework.EnumSystemAndCommonField.enumState;

        /// <summary>
        /// get client script variable name for the control bound to the field
        /// </summary>
        /// <param name="iFieldId"></param>
        /// <returns></returns>
        public static string GetFieldClientVariableName(int iFieldId)
        {
            // the result is used as a script variable name, so the prefix must stay a valid
            // identifier start; a negative id would add "-" and break it
            return strITAPrefix_FieldObjectVariableName + iFieldId.ToString();
        }
        
        /// <summary>
        /// get client id for the field error message
        /// </summary>
        /// <returns></returns>
        public static string GetFieldErrorMessageClientId()
        {
            // a single fixed id, not per field, so a page can hold only one such error div
            return strITA_FieldErrorMessageDiv;
        }
        
        /// <summary>
        /// get variable name for datepicker table in client script
        /// </summary>
        /// <returns></returns>
        public static string GetDatePickerTableClientName(int iFieldId)
        {
            return strITAPrefix_DatePickerTable + iFieldId.ToString();
        }
		
        /// <summary>
        /// get client id for the control bound to the field
        /// </summary>
        /// <param name="iFieldId"></param>
        /// <returns></returns>
        public static string GetFieldClientId(int iFieldId)
        {
            return strITAPrefix_FieldControl + iFieldId.ToString();
        }

        /// <summary>
        /// get client id for the div of the control
        /// </summary>
        /// <param name="iFieldId"></param>
        /// <returns></returns>
        public static string GetFieldDivClientId(int iFieldId)
        {
            // "_ITA_DIV_" is also the start of "_ITA_DIV_FieldName_", so script matching ids by
            // prefix alone would catch both kinds of div
            return strITAPrefix_FieldDiv + iFieldId.ToString();
        }

        /// <summary>
        /// get div client id for the field name
        /// </summary>
        /// <param name="iFieldId"></param>
        /// <returns></returns>
        public static string GetFieldNameDivClientId(int iFieldId)
        {
            return strITAPrefix_FieldNameDiv + iFieldId.ToString();
        }
        
        /// <summary>
        /// return the ajax client function page path
        /// </summary>
        /// <returns></returns>
        public static string GetAjaxPagePath()
        {
            // application-relative path, so a site hosted under a virtual directory would need
            // this path adjusted
            return "/UserControls/AjaxFunctions.aspx";
        }
    }
}
