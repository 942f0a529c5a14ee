/*
 * Builds issue-form markup for one issue type from its stored layout controls, in three shapes: a
 * server Table that previews the layout, an HTML string of empty inputs for creating or editing an
 * issue, and an HTML string of read-only values for viewing one. The two string builders share the
 * m_strbHTML field. Each public entry point resets that field, and the private Create* helpers
 * append to it, so the helpers only make sense inside those calls and one instance must not build
 * two forms at once. Controls arrive ordered by position and are grouped into rows by Y position,
 * and blank cells fill the missing half of a row that has only a left or only a right control. The
 * tab part loads comment, link, history and attachment user controls into at most four tabs. It
 * also emits client script that switches tabs and posts the whole form as XML to an Ajax page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for FormLayoutControlsPopulate.
	/// </summary>
	public class FormLayoutControlsPopulate
	{
		/// <summary>
		///  Clients' database connector
		/// </summary>
		private DbProvider m_objDbProvider = null;
        
        /// <summary>
        /// Shared output buffer for GetEditIssueForm and GetFormForViewIssue; each of them replaces
        /// it with a new builder, then CreateBlankTwoCells, CreateFieldTableCell,
        /// CreateViewFieldTableCell, CreateHTMLControl and CreateDateTimePicker append to it, so
        /// calling a helper on its own writes into whatever buffer the last public call left
        /// behind.
        /// </summary>
        StringBuilder m_strbHTML = null;

        /// <summary>
        /// Relative paths written into emitted markup; the browser resolves them against the page
        /// URL, so they point at the images folder only from pages one folder below the application
        /// root.
        /// </summary>
        string _ImagePath_Calendar = "../images/calendar/calendar.gif";
        string _ImagePath_Attachment = "../images/attachment.gif";

        /// <summary>
        /// Editor page shown in an iframe by CreateHTMLControl, which adds the instance name and
        /// toolbar name to it as a query string.
        /// </summary>
        string _strFCKEditorPath = "../UserControls/FCKeditor/editor/fckeditor.html";

		#region Constructor
		/// <summary>
		/// Every later query, and the BeginTransaction/CommitTransaction/RollbackTransaction calls
		/// in the string builders, go through this provider.
		/// </summary>
		public FormLayoutControlsPopulate(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		#endregion
	

		#region Layout 

		/// <summary>
		/// Builds a preview Table of the layout: a header row, then one row per full-line or left
		/// control, with a right control joining the last row when its Y position is not greater
		/// than that row's number. Fields with allowed values, plus field 4, get an empty
		/// drop-down, and the rest get a textbox at the stored height. A footer row is added after
		/// the controls, so a type with no controls yields only the header and footer rows.
		/// </summary>
		public Table GetEditLayoutControlForm(int iIssueTypeId)
		{
			try
			{
                // Grid lines on both axes give every cell of the preview a visible border.
                Table tbForm = new Table();

                tbForm.BorderWidth = Unit.Pixel(1);//set border width
                tbForm.CellPadding = 0;
                tbForm.CellSpacing = 0;
                tbForm.GridLines = GridLines.Both;//set border
                tbForm.Attributes.Add("class", "Form_Table");
                tbForm.Attributes.Add("style", "width:100%");

                //Create header
                tbForm.Rows.Add(new TableRow());
                // Header has a Row column plus two headings that each span two cells, matching the
                // name cell and body cell that every left or right control adds, so header and
                // body rows both come to five columns.
                tbForm.Rows[0].Cells.Add(new TableCell());
                tbForm.Rows[0].Cells[0].Text = "Row";
                tbForm.Rows[0].Cells[0].HorizontalAlign = HorizontalAlign.Left;
                tbForm.Rows[0].Cells[0].Attributes.Add("class", "Form_Table_HeadTD");
                tbForm.Rows[0].Cells[0].Attributes.Add("style", "width:5%");

                tbForm.Rows[0].Cells.Add(new TableCell());
                tbForm.Rows[0].Cells[1].Text = "Left Column";
                tbForm.Rows[0].Cells[1].Wrap = false;
                tbForm.Rows[0].Cells[1].ColumnSpan = 2;
                tbForm.Rows[0].Cells[1].HorizontalAlign = HorizontalAlign.Left;
                tbForm.Rows[0].Cells[1].Attributes.Add("class", "Form_Table_HeadTD");
                tbForm.Rows[0].Cells[1].Attributes.Add("style", "width:48%");
   
                tbForm.Rows[0].Cells.Add(new TableCell());
                tbForm.Rows[0].Cells[2].Text = "Right Column";
                tbForm.Rows[0].Cells[2].Wrap = false;
                tbForm.Rows[0].Cells[2].ColumnSpan = 2;
                tbForm.Rows[0].Cells[2].HorizontalAlign = HorizontalAlign.Left;
                tbForm.Rows[0].Cells[2].Attributes.Add("class", "Form_Table_HeadTD");
                tbForm.Rows[0].Cells[2].Attributes.Add("style", "width:48%");


                /////////////////////////////////////////////////
                LayoutControls objLayoutControls = new LayoutControls(iIssueTypeId, m_objDbProvider);
                // Only layout entries of the control kind, ordered by position; the order matters
                // because a right control attaches to whatever row was built last.
                LayoutControlArray objLayoutControlArray = objLayoutControls.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumControl);
                // Loaded once so each control's field name can be looked up by field id inside the
                // loop.
                FieldNodeArray objFieldNodeArray = new FieldNodeArray(iIssueTypeId, m_objDbProvider);

                // A null or empty list skips straight to the footer row.
                if (objLayoutControlArray != null)
                {
                    if (objLayoutControlArray.Count > 0)
                    {
                        FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(iIssueTypeId, m_objDbProvider);
                        IntArray objAryFieldIdsWithAllowedValue = objFieldsInIssueType.GetAllowedValuesFieldId();
                        // Field 4 is added to the allowed-value ids so it previews as a drop-down,
                        // matching the explicit id 4 check in CreateFieldTableCell.
                        objAryFieldIdsWithAllowedValue.Add(4);
                        foreach (LayoutControl objLayoutControl in objLayoutControlArray)
                        {
                            // The X position is cast to the nested enum: 0 is a full line, 1 the
                            // left half, 2 the right half; any other value matches no case, and
                            // the control adds nothing.
                            EnumLayoutPosition enumLayoutPosition = (EnumLayoutPosition)objLayoutControl.GetXPosition();
                            int iFieldId = objLayoutControl.GetFieldId();
                            FieldNode objFieldNode = objFieldNodeArray.GetFieldNodeByFieldId(iFieldId);
                            string strFieldName = objFieldNode.GetFieldName();

                            switch (enumLayoutPosition)
                            {
                                case EnumLayoutPosition.enumLine:
                                    TableRow objRow1 = new TableRow();
                                    TableCell objRowCell0 = new TableCell();
                                    // The row number is the row count before this row is added, so
                                    // with the header as row 0 the first control row shows "1";
                                    // the right-control case later parses this text back as a
                                    // number.
                                    objRowCell0.Text = tbForm.Rows.Count.ToString();
                                    objRowCell0.Attributes.Add("class", "Form_Table_RowCountTD");
                                    objRowCell0.Style.Add("width", "4%");
                                    objRow1.Cells.Add(objRowCell0);
                                    TableCell objRowCell1 = new TableCell();
                                    objRowCell1.Attributes.Add("class", "Form_Table_FieldNameTD");
                                    objRowCell1.Style.Add("width", "12%");
                                    HtmlGenericControl div1 = new HtmlGenericControl();
                                    div1.InnerText = strFieldName + ":";
                                    div1.Style.Add("width", "100%");
                                    objRowCell1.Controls.Add(div1);
                                    objRow1.Cells.Add(objRowCell1);
                                    TableCell objCell1 = new TableCell();
                                    objCell1.Attributes.Add("class", "Form_Table_FieldBodyTD");
                                    objCell1.Style.Add("width", "84%");
                                    // The body spans three cells, so a full-line row has row, name
                                    // and body cells that equal the five columns of a
                                    // left-plus-right row.
                                    objCell1.ColumnSpan = 3;
                                    // The drop-down is left without items; the preview only shows
                                    // which kind of input the field gets.
                                    if (objAryFieldIdsWithAllowedValue.Exists(objLayoutControl.GetFieldId()))
                                    {
                                        DropDownList ddl1 = new DropDownList();
                                        ddl1.Style.Add("width", "100%");
                                        ddl1.Attributes.Add("class", "DropDownList");
                                        objCell1.Controls.Add(ddl1);
                                    }
                                    else
                                    {
                                        TextBox tb1 = new TextBox();
                                        tb1.Text = "";
                                        tb1.Style.Add("width", "100%");
                                        // The stored height becomes a pixel value, e.g. a height
                                        // of 40 gives "height:40px".
                                        tb1.Style.Add("height", objLayoutControl.GetHeight() + "px");
                                        tb1.Attributes.Add("class", "TextBox");
                                        objCell1.Controls.Add(tb1);
                                    }
                                    objRow1.Cells.Add(objCell1);
                                    tbForm.Rows.Add(objRow1);
                                    break;
                                // A left control fills only the row number, name and 36% body,
                                // which leaves room for a following right control to append its
                                // own name and body to this same row.
                                case EnumLayoutPosition.enumLeft:
                                    TableRow objRow2 = new TableRow();
                                    TableCell objRowCell2 = new TableCell();
                                    objRowCell2.Text = tbForm.Rows.Count.ToString();
                                    objRowCell2.Attributes.Add("class", "Form_Table_RowCountTD");
                                    objRowCell2.Style.Add("width", "4%");
                                    objRow2.Cells.Add(objRowCell2);
                                    TableCell objCell2f = new TableCell();
                                    objCell2f.Style.Add("width", "12%");
                                    objCell2f.Attributes.Add("class", "Form_Table_FieldNameTD");
                                    HtmlGenericControl div2f = new HtmlGenericControl();
                                    div2f.InnerText = strFieldName + ":";
                                    div2f.Style.Add("width", "100%");
                                    objCell2f.Controls.Add(div2f);
                                    objRow2.Cells.Add(objCell2f);
                                    TableCell objCell2 = new TableCell();
                                    objCell2.Style.Add("width", "36%");
                                    objCell2.Attributes.Add("class", "Form_Table_FieldBodyTD");
                                    if (objAryFieldIdsWithAllowedValue.Exists(objLayoutControl.GetFieldId()))
                                    {
                                        DropDownList ddl1 = new DropDownList();
                                        ddl1.Style.Add("width", "100%");
                                        ddl1.Attributes.Add("class", "DropDownList");
                                        objCell2.Controls.Add(ddl1);
                                    }
                                    else
                                    {
                                        TextBox tb2 = new TextBox();
                                        tb2.Text = "";
                                        tb2.Style.Add("width", "100%");
                                        tb2.Style.Add("height", objLayoutControl.GetHeight() + "px");
                                        tb2.Attributes.Add("class", "TextBox");
                                        objCell2.Controls.Add(tb2);
                                    }
                                    objRow2.Cells.Add(objCell2);
                                    tbForm.Rows.Add(objRow2);
                                    break;
                                case EnumLayoutPosition.enumRight:
                                    TableRow objRow3 = null;
                                    // A new row starts when only the header exists or when the Y
                                    // position exceeds the number shown in the last row's first
                                    // cell. Example: with the header and two rows, the last row
                                    // reads "2"; a right control at Y 2 joins that row, while one
                                    // at Y 3 gets a new row numbered "3".
                                    if (tbForm.Rows.Count == 1 || objLayoutControl.GetYPosition() > Convert.ToInt32(tbForm.Rows[tbForm.Rows.Count - 1].Cells[0].Text))
                                    {
                                        // The new row gets a row-number cell and two empty cells
                                        // that stand in for the missing left name and body, so the
                                        // right pair lines up under the Right Column heading.
                                        objRow3 = new TableRow();
                                        TableCell objRowCell3 = new TableCell();
                                        objRowCell3.Text = tbForm.Rows.Count.ToString();
                                        objRowCell3.Attributes.Add("class", "Form_Table_RowCountTD");
                                        objRow3.Cells.Add(objRowCell3);
                                        objRow3.Cells.Add(new TableCell());
                                        objRow3.Cells.Add(new TableCell());
                                        tbForm.Rows.Add(objRow3);
                                    }
                                    else
                                    {
                                        // Reuses the last row; after a left control this places
                                        // the right name and body after the left pair.
                                        objRow3 = tbForm.Rows[tbForm.Rows.Count - 1];
                                    }
                                    TableCell objCell3d = new TableCell();
                                    objCell3d.Attributes.Add("class", "Form_Table_FieldNameTD");
                                    objCell3d.Style.Add("width", "12%");
                                    HtmlGenericControl div3d = new HtmlGenericControl();
                                    div3d.InnerText = strFieldName + ":";
                                    div3d.Style.Add("width", "100%");
                                    objCell3d.Controls.Add(div3d);
                                    objRow3.Cells.Add(objCell3d);
                                    TableCell objCell3 = new TableCell();
                                    objCell3.Attributes.Add("class", "Form_Table_FieldBodyTD");
                                    objCell3.Style.Add("width", "36%");
                                    if (objAryFieldIdsWithAllowedValue.Exists(objLayoutControl.GetFieldId()))
                                    {
                                        DropDownList ddl3 = new DropDownList();
                                        ddl3.Style.Add("width", "100%");
                                        ddl3.Attributes.Add("class", "DropDownList");
                                        objCell3.Controls.Add(ddl3);
                                    }
                                    else
                                    {
                                        TextBox tb3 = new TextBox();
                                        tb3.Text = "";
                                        tb3.Style.Add("width", "100%");
                                        tb3.Style.Add("height", objLayoutControl.GetHeight() + "px");
                                        tb3.Attributes.Add("class", "TextBox");
                                        objCell3.Controls.Add(tb3);
                                    }
                                    // The right pair is appended, but the row is not added again,
                                    // because it is already in the table either from the branch
                                    // above or from earlier.
                                    objRow3.Cells.Add(objCell3);
                                    break;
                            }
                        }
                    }
                }
                // Footer row: a row number plus one empty cell spanning the four remaining
                // columns.
                TableRow objRow5 = new TableRow();
                TableCell objRow5Cell1 = new TableCell();
                objRow5Cell1.Text = tbForm.Rows.Count.ToString();
                objRow5.Cells.Add(objRow5Cell1);
                TableCell objRow5Cell2 = new TableCell();
                objRow5Cell2.ColumnSpan = 4;
                objRow5.Cells.Add(objRow5Cell2);
                tbForm.Rows.Add(objRow5);

                /////////////////////////////////////////////////
                return tbForm;
            }
            catch (ITAException ex)
            {
                // ITAException and other SystemException types are logged with the current method
                // and rethrown; exceptions outside those two families pass through without being
                // logged.
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
		 
		}

		#endregion

		#region Issue Form
        /// <summary>
        /// Builds the editable issue form as an HTML string inside one transaction: a first row
        /// with the error div and the Save and Cancel buttons, then the field rows grouped by Y
        /// position. The buttons call OnSubmit and OnCancel, which GetSubmitScript defines, so a
        /// page that uses this markup also needs that script from the tab builder.
        /// </summary>
        public string GetEditIssueForm(int iIssueTypeId)
        {
            m_strbHTML = new StringBuilder("");
            try
            {
                // All lookups below run in one transaction; it is committed after the markup is
                // complete and rolled back in both catch blocks.
                m_objDbProvider.BeginTransaction();
                FieldNodeArray objFieldNodeArray = new FieldNodeArray(iIssueTypeId, m_objDbProvider);
                FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(iIssueTypeId, m_objDbProvider);
                // CreateFieldTableCell renders these field ids, and also field 4, as drop-downs.
                IntArray aryFieldIdsWithAllowedValue = objFieldsInIssueType.GetAllowedValuesFieldId();
                LayoutControls objLayoutControls = new LayoutControls(iIssueTypeId, m_objDbProvider);
                LayoutControlArray objLayoutControlArray = objLayoutControls.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumControl);

                m_strbHTML.Append("<table class=\"IssueForm_Table\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" width=\"100%\">");

                // Error Message and Submit Button
                m_strbHTML.Append("<tr>");
                m_strbHTML.Append("<td height=\"20\" style=\"width:90%\" colspan=\"3\">");
                // The Ajax callback in GetSubmitScript writes server errors into the element with
                // id "_ITA_DIV_FieldErrorMessage", or "lblErrMessage" if that is missing, so
                // errors appear in this div only when the id produced here matches that name.
                m_strbHTML.AppendFormat("<div id=\"{0}\" class=\"ErrorLabel\"></div>", WebClientDefine.GetFieldErrorMessageClientId());
                m_strbHTML.Append("</td>");
                m_strbHTML.Append("<td align=\"right\">");
                // OnSubmit finds this button by the id "ITA_SubmitButton_top" and disables it
                // while the post is running.
                m_strbHTML.Append("<input id=\"ITA_SubmitButton_top\" style=\"WIDTH:70px;\" type=\"button\" class=\"Button\" onclick=\"javascript:OnSubmit();\" value=\"Save\">");
                m_strbHTML.Append("&nbsp;");
                m_strbHTML.Append("<input style=\"WIDTH:70px;\" type=\"button\" class=\"Button\" onclick=\"javascript:OnCancel();\" value=\"Cancel\">");
                m_strbHTML.Append("</td>");

                // The button row opened above is left open on purpose: the first control with a Y
                // position of 0 or more closes it and opens the first field row, and with no
                // controls the closing tag after the loop closes it instead.
                if (objLayoutControlArray != null)
                {
                    if (objLayoutControlArray.Count > 0)
                    {
                        // Starting from a full line means no padding goes in before the first
                        // field row, and starting from -1 means the first control always opens a
                        // new row.
                        EnumLayoutPosition enumLastLayoutPosition = EnumLayoutPosition.enumLine;
                        int iLastYPosition = -1;
                        foreach (LayoutControl objLayoutControl in objLayoutControlArray)
                        {
                            // The list was already requested for the control kind, so this check
                            // filters the same kind a second time.
                            if (objLayoutControl.GetLayoutControlType() == EnumLayoutControlType.enumControl)
                            {
                                int iFieldId = objLayoutControl.GetFieldId();
                                objLayoutControl.GetHeight();
                                objLayoutControl.GetFieldControlType();
                                EnumLayoutPosition enumCurrentLayoutPosition = (EnumLayoutPosition)objLayoutControl.GetXPosition();
                                int iYPosition = objLayoutControl.GetYPosition();

                                // new row
                                if (iYPosition > iLastYPosition)
                                {
                                    // add blank cell to fill with
                                    if (enumLastLayoutPosition == EnumLayoutPosition.enumLeft)
                                    {
                                        // The finished row holds only a left pair, so two blank
                                        // cells fill its right half before it is closed.
                                        CreateBlankTwoCells();
                                    }
                                    m_strbHTML.Append("</tr>");
                                    m_strbHTML.Append("<tr>");
                                    // add blank cell to fill first.
                                    if (enumCurrentLayoutPosition == EnumLayoutPosition.enumRight)
                                    {
                                        // A row that starts with a right control gets a blank left
                                        // half first, so the field stays in the right column.
                                        CreateBlankTwoCells();
                                    }
                                    iLastYPosition = iYPosition;
                                }

                                FieldNode objFieldNode = objFieldNodeArray.GetFieldNodeByFieldId(iFieldId);
                                // Writes the name cell and input cell for this field into
                                // m_strbHTML.
                                CreateFieldTableCell(objFieldNode, objLayoutControl, aryFieldIdsWithAllowedValue);

                                enumLastLayoutPosition = enumCurrentLayoutPosition;
                            }
                        }
                        // add blank cell to fill last
                        if (enumLastLayoutPosition == EnumLayoutPosition.enumLeft)
                        {
                            // The last row is padded the same way if it ended on a left control.
                            CreateBlankTwoCells();
                        }
                    }
                }
                // Closes the last field row, or the button row if no control opened a new row.
                m_strbHTML.Append("</tr>");
                m_strbHTML.Append("</table>");
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                // ITAException is wrapped with a short context message; any other exception is
                // rethrown as is, after the same rollback and logging.
                throw new ITAException("init issue form", ex);
            }
            catch (Exception ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            // Reached only when the transaction committed; on failure the partial buffer is never
            // returned.
            return m_strbHTML.ToString();
        }

        /// <summary>
        /// Two empty cells with the same 10% and 40% widths as a half-width field's name and body,
        /// so padding keeps the columns aligned.
        /// </summary>
        void CreateBlankTwoCells()
        {
            m_strbHTML.Append("<td style=\"width:10%\">&nbsp;</td><td style=\"width:40%\">&nbsp;</td>");
        }

		/// <summary>
		/// Writes one field as a right-aligned name cell and a body cell holding its input. The
		/// input is chosen in this order: allowed-value fields and field 4 get an empty SELECT,
		/// plain text gets a TEXTAREA, HTML gets the editor, date and date-time get the picker, and
		/// every other type gets a one-line input with a length limit. Each input takes its id from
		/// WebClientDefine by field id and reports edits through _ITA_Function_OnChange.
		/// </summary>
		void CreateFieldTableCell(FieldNode objFieldNode, LayoutControl objLayoutControl, IntArray aryFieldIdsWithAllowedValue)
        {
            int iFieldId = objFieldNode.GetFieldId();
            EnumFieldDataType enumFieldDataType = objFieldNode.GetFieldDataType();
            objLayoutControl.GetFieldControlType();
            int iFieldHeight = objLayoutControl.GetHeight();
            EnumLayoutPosition enumLayoutPosition = (EnumLayoutPosition)objLayoutControl.GetXPosition();

            // A full line spans three columns at 90%, so with its 10% name cell it covers the same
            // width as a left pair plus a right pair (10% + 40% each).
            int iTDColspan = 1;
            string strTDWidth = "";
            if (enumLayoutPosition == EnumLayoutPosition.enumLine)
            {
                iTDColspan = 3;
                strTDWidth = "90%";
            }
            else
            {
                iTDColspan = 1;
                strTDWidth = "40%";
            }

            string strFieldName = objFieldNode.GetFieldName();
            // Fields 23 and 24 get "(hours)" added to their label; the suffix goes on before
            // filtering, so it passes through the same filtering as the name.
            if (iFieldId == 23 || iFieldId == 24)
            {
                strFieldName += "(hours)";
            }
            // The name is filtered for markup and then has its spaces replaced before being
            // written inside nobr, which stops the label from wrapping.
            strFieldName = Common.FilterHtmlAndScript(strFieldName);
            strFieldName = Common.ReplaceSpaces(strFieldName);
            m_strbHTML.AppendFormat("<td class=\"IssueForm_TableHeader\" align=\"right\" style=\"width:10%\"><div id=\"{0}\"><nobr>{1}</nobr></div></td>", WebClientDefine.GetFieldNameDivClientId(iFieldId), strFieldName);

            m_strbHTML.AppendFormat("<td colspan=\"{0}\" style=\"width:{1}\">", iTDColspan, strTDWidth);
            m_strbHTML.AppendFormat("<div id=\"{0}\">", WebClientDefine.GetFieldDivClientId(iFieldId));

            string strCliendControlId = WebClientDefine.GetFieldClientId(iFieldId);

            if (aryFieldIdsWithAllowedValue.Exists(iFieldId) || (iFieldId == 4))
            {
                m_strbHTML.AppendFormat("<SELECT id=\"{0}\" class=\"IssueControl_DropDownList\" style=\"width:100%\" onchange=\"javascript:_ITA_Function_OnChange(this);\"></SELECT>", strCliendControlId);
            }
            else
            {
                if (enumFieldDataType == EnumFieldDataType.enumPlainText)
                {
                    // The TEXTAREA uses the client id as both id and name, and its height comes
                    // from the layout control.
                    m_strbHTML.AppendFormat("<TEXTAREA id=\"{0}\" name=\"{0}\" class=\"IssueControl_MultiLineTextBox\" style=\"width:100%;height:{1}\" onchange=\"javascript:_ITA_Function_OnChange(this);\"></TEXTAREA>", strCliendControlId, iFieldHeight);
                }
                else if (enumFieldDataType == EnumFieldDataType.enumHTML)
                {
                    // HTML fields get an editor iframe plus a hidden input instead of a plain
                    // input.
                    CreateHTMLControl(iFieldId, iFieldHeight);
                }
                else if (enumFieldDataType == EnumFieldDataType.enumDate || enumFieldDataType == EnumFieldDataType.enumDateTime)
                {
                    CreateDateTimePicker(iFieldId, enumFieldDataType);
                }
                else
                {
                    // Length limits by type: string and user fields 256, integers 11 (enough for
                    // "-2147483648"), decimals 20; any other type keeps 0.
                    int iMaxInputSize = 0;
                    if (enumFieldDataType == EnumFieldDataType.enumString || enumFieldDataType == EnumFieldDataType.enumUser)
                    {
                        iMaxInputSize = 256;
                    }
                    else if (enumFieldDataType == EnumFieldDataType.enumInteger)
                    {
                        iMaxInputSize = 11;
                    }
                    else if (enumFieldDataType == EnumFieldDataType.enumDecimal)
                    {
                        iMaxInputSize = 20;
                    }
                    m_strbHTML.AppendFormat("<input id=\"{0}\" maxlength=\"{1}\" class=\"IssueControl_TextBox\" value=\"\" style=\"width:100%\" onchange=\"javascript:_ITA_Function_OnChange(this);\">", strCliendControlId, iMaxInputSize);
                }
            }
            m_strbHTML.Append("</div></td>");
        }

        /// <summary>
        /// Writes a rich-text field as a table holding the editor iframe and a hidden input. The
        /// editor instance name and the hidden input id are both the field's client id, and the
        /// table id reuses the date-picker table name for this field.
        /// </summary>
        void CreateHTMLControl(int iFieldId, int iFieldHeight)
        {
            string strTableName = WebClientDefine.GetDatePickerTableClientName(iFieldId);
            string strTextBoxId = WebClientDefine.GetFieldClientId(iFieldId);
            string strInstanceName = strTextBoxId;
            string strHiddenFieldId = strTextBoxId;
            // The ampersand is written as "&amp;" because the URL goes into an HTML src attribute;
            // the browser decodes it to "&" before requesting the page.
            string strFCKPath = _strFCKEditorPath + "?InstanceName=" + strInstanceName + "&amp;Toolbar=ITAToolbar";

            m_strbHTML.AppendFormat("<DIV><TABLE id=\"{0}\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" align=\"left\" class=\"NoBorderTable\" width=\"100%\">", strTableName);
            m_strbHTML.Append("<TR><TD>");
            m_strbHTML.AppendFormat("<iframe src=\"{0}\" width=\"100%\" height=\"{1}\" frameborder=\"no\" scrolling=\"no\"></iframe>", strFCKPath, iFieldHeight);
            m_strbHTML.Append("</TD></TR>");
            m_strbHTML.Append("<TR><TD>");
            m_strbHTML.AppendFormat("<input id=\"{0}\" type=\"hidden\" value=\"\" />", strHiddenFieldId);
            m_strbHTML.Append("</TD></TR>");
            m_strbHTML.Append("</TABLE></DIV>");
        }

        /// <summary>
        /// Writes a date or date-time field as a text input next to a calendar image whose mouse
        /// handlers call the dp_ client functions, which the page script must supply.
        /// </summary>
        void CreateDateTimePicker(int iFieldId, EnumFieldDataType enumFieldDataType)
        {

            string strTableName = WebClientDefine.GetDatePickerTableClientName(iFieldId);
            string strTextBoxId = WebClientDefine.GetFieldClientId(iFieldId);

            m_strbHTML.AppendFormat("<DIV><TABLE border=\"0\" cellpadding=\"0\" cellspacing=\"0\" align=\"left\" class=\"NoBorderTable\" id=\"{0}\"><TR>", strTableName);

            // Limits are 11 characters for a date and 23 for a date-time; the 0 fallback is never
            // used here, since CreateFieldTableCell only calls this for those two types.
            int iMaxInputSize = 0;
            if (enumFieldDataType == EnumFieldDataType.enumDate)
            {
                iMaxInputSize = 11;
            }
            else if (enumFieldDataType == EnumFieldDataType.enumDateTime)
            {
                iMaxInputSize = 23;
            }
            m_strbHTML.Append("<TD>");
            // The change handler calls onkeyup(), which inside an inline handler resolves to this
            // element's own onkeyup, so a change also runs _ITA_Function_OnChange as typing does.
            m_strbHTML.AppendFormat("<input id=\"{0}\" style=\"width:160px\" maxlength=\"{1}\" class=\"IssueControl_DateTime\" value=\"\" onchange=\"javascript:onkeyup();\" onkeyup=\"javascript:_ITA_Function_OnChange(this);\">", strTextBoxId, iMaxInputSize);
            m_strbHTML.Append("</TD>");

            m_strbHTML.Append("<TD>");
            m_strbHTML.AppendFormat("<img title=\"Select Date\" style=\"filter:Alpha(Opacity=80), style=0;cursor:hand\" onclick=\"dp_DropClick(this,event);return false;\" onmouseover=\"dp_over(this);return false;\" onmouseout=\"dp_out(this);return false;\" onmousedown=\"dp_down(this);return false;\" onmouseup=\"dp_over(this);return false;\" width=\"16px\" height=\"17px\" border=\"0\" src=\"{0}\">", _ImagePath_Calendar);
            m_strbHTML.Append("</TD>");
            m_strbHTML.Append("</TR></TABLE></DIV>");
        }
		#endregion

        /// <summary>
        /// Builds the read-only view of an issue as an HTML string, using the same row grouping and
        /// padding as the edit form but with formatted values in place of inputs. The table is
        /// emitted only when the type has at least one layout control; otherwise the result is an
        /// empty string. All reads share one transaction, which is committed on success and rolled
        /// back in both catch blocks.
        /// </summary>
        public string GetFormForViewIssue(Issue objIssue)
        {
            m_strbHTML = new StringBuilder("");
            try
            {
                m_objDbProvider.BeginTransaction();
                int iIssueTypeId = objIssue.GetIssueTypeId();
                LayoutControls objLayoutControls = new LayoutControls(iIssueTypeId, m_objDbProvider);
                LayoutControlArray objLayoutControlArray = objLayoutControls.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumControl);

                if (objLayoutControlArray != null)
                {
                    if (objLayoutControlArray.Count > 0)
                    {
                        m_strbHTML.Append("<table class=\"IssueViewForm_Table\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" width=\"100%\">");

                        FieldNodeArray objFieldNodeArray = new FieldNodeArray(iIssueTypeId, m_objDbProvider);
                        // One helper is shared by all date cells and handles the conversion to
                        // local time and the formatting.
                        DateTimeHelper objDateTimeHelper = new DateTimeHelper();

                        EnumLayoutPosition enumLastLayoutPosition = EnumLayoutPosition.enumLine;
                        int iLastYPosition = -1;
                        foreach (LayoutControl objLayoutControl in objLayoutControlArray)
                        {
                            if (objLayoutControl.GetLayoutControlType() == EnumLayoutControlType.enumControl)
                            {
                                int iFieldId = objLayoutControl.GetFieldId();
                                objLayoutControl.GetHeight();
                                objLayoutControl.GetFieldControlType();
                                EnumLayoutPosition enumCurrentLayoutPosition = (EnumLayoutPosition)objLayoutControl.GetXPosition();
                                int iYPosition = objLayoutControl.GetYPosition();

                                // new row
                                if (iYPosition > iLastYPosition)
                                {
                                    // add blank cell to fill with
                                    if (enumLastLayoutPosition == EnumLayoutPosition.enumLeft)
                                    {
                                        CreateBlankTwoCells();
                                    }
                                    // Unlike the edit form, this form has no leading button row,
                                    // so a closing tag is written only after a row has been
                                    // opened, which iLastYPosition above -1 indicates.
                                    if (iLastYPosition > -1)
                                    {
                                        m_strbHTML.Append("</tr>");
                                    }
                                    m_strbHTML.Append("<tr>");
                                    // add blank cell to fill first.
                                    if (enumCurrentLayoutPosition == EnumLayoutPosition.enumRight)
                                    {
                                        CreateBlankTwoCells();   
                                    }
                                    iLastYPosition = iYPosition;
                                }

                                // The value is read per field from the issue, and
                                // CreateViewFieldTableCell formats it for display.
                                object objValue = objIssue.GetFieldValue(iFieldId);
                                FieldNode objFieldNode = objFieldNodeArray.GetFieldNodeByFieldId(iFieldId);
                                CreateViewFieldTableCell(objFieldNode, objLayoutControl, objValue, objDateTimeHelper);

                                enumLastLayoutPosition = enumCurrentLayoutPosition;
                            }
                        }
                        // add blank cell to fill last
                        if (enumLastLayoutPosition == EnumLayoutPosition.enumLeft)
                        {
                            CreateBlankTwoCells();
                        }
                        // Closes the last row only if a control opened one.
                        if (iLastYPosition > -1)
                        {
                            m_strbHTML.Append("</tr>");
                        }
                        m_strbHTML.Append("</table>");
                    }
                }
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw new ITAException("init issue form", ex);
            }
            catch (Exception ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            return m_strbHTML.ToString();
        }

        /// <summary>
        /// Writes one read-only field: a name cell ending in a colon, then a body cell whose inner
        /// table holds the formatted value. A null or empty value gives an empty cell. Plain text
        /// goes through DisplayMultiLineString, strings and users are filtered for markup, and
        /// numeric date values are converted to local time and formatted. Integers, decimals and
        /// HTML values are written unchanged.
        /// </summary>
        void CreateViewFieldTableCell(FieldNode objFieldNode, LayoutControl objLayoutControl, object objValue, DateTimeHelper objDateTimeHelper)
        {
            int iFieldId = objFieldNode.GetFieldId();
            EnumFieldDataType enumFieldDataType = objFieldNode.GetFieldDataType();
            objLayoutControl.GetFieldControlType();
            int iFieldHeight = objLayoutControl.GetHeight();
            EnumLayoutPosition enumLayoutPosition = (EnumLayoutPosition)objLayoutControl.GetXPosition();

            // Same span rule as the edit form: a full line takes three columns at 90%, and a
            // half-width field takes one column at 40%.
            int iTDColspan = 1;
            string strTDWidth = "";
            if (enumLayoutPosition == EnumLayoutPosition.enumLine)
            {
                iTDColspan = 3;
                strTDWidth = "90%";
            }
            else
            {
                iTDColspan = 1;
                strTDWidth = "40%";
            }

            string strFieldName = objFieldNode.GetFieldName();
            // Fields 23 and 24 get the same "(hours)" suffix as in the edit form.
            if (iFieldId == 23 || iFieldId == 24)
            {
                strFieldName += "(hours)";
            }
            strFieldName = Common.FilterHtmlAndScript(strFieldName);
            strFieldName = Common.ReplaceSpaces(strFieldName);
            m_strbHTML.AppendFormat("<td class=\"IssueForm_TableHeader\" align=\"right\" style=\"width:10%\"><div><nobr>{0}:</nobr></div></td>", strFieldName);

            m_strbHTML.AppendFormat("<td colspan=\"{0}\" style=\"width:{1}\">", iTDColspan, strTDWidth);
            // The stored layout height is written as a height attribute on the wrapping div.
            m_strbHTML.AppendFormat("<div height=\"{0}px\"><table class=\"IssueViewForm_InnerTable\"><tr><td>", iFieldHeight);

            //Create Control
            string strValue = "";
            if (objValue != null)
            {
                strValue = objValue.ToString();
            }
            // Only a non-empty value is formatted; an empty one is written as nothing.
            if (strValue != "")
            {
                if (enumFieldDataType == EnumFieldDataType.enumPlainText)
                {
                    strValue = Common.DisplayMultiLineString(strValue);
                }
                else if (enumFieldDataType == EnumFieldDataType.enumString || enumFieldDataType == EnumFieldDataType.enumUser)
                {
                    strValue = Common.FilterHtmlAndScript(strValue);
                }
                else if (enumFieldDataType == EnumFieldDataType.enumDate)
                {
                    try
                    {
                        // A date is stored as a whole number; text that is not numeric, or a value
                        // that fails to convert, leaves the cell blank instead of raising an
                        // error.
                        long lUtcTime = Convert.ToInt64(strValue);
                        DateTime UtcDate = DateTimeHelper.ToDate(lUtcTime);
                        DateTime LocalDate = objDateTimeHelper.ToLocalDateTime(UtcDate);
                        strValue = objDateTimeHelper.ToDateString(LocalDate);
                    }
                    catch (Exception)
                    {
                        strValue = "";
                    }
                }
                // This is a separate if rather than an else-if, but the data types exclude each
                // other, so at most one date branch runs.
                if (enumFieldDataType == EnumFieldDataType.enumDateTime)
                {
                    try
                    {
                        long lUtcTime = Convert.ToInt64(strValue);
                        DateTime UtcDate = DateTimeHelper.ToDate(lUtcTime);
                        DateTime LocalDate = objDateTimeHelper.ToLocalDateTime(UtcDate);
                        strValue = objDateTimeHelper.ToDateTimeString(LocalDate);
                    }
                    catch (Exception)
                    {
                        strValue = "";
                    }
                }
            }
            // The value is appended after any formatting above; types with no branch go out
            // exactly as ToString produced them.
            m_strbHTML.Append(strValue);
            m_strbHTML.Append("</td></tr></table></div></td>");
        }    

        #region IA issue tab

        /// <summary>
        /// Edit mode: takes the issue, type and project ids from the existing issue and passes them
        /// to GetIssueTab.
        /// </summary>
        public HtmlTable GetIssueTabForEdit(TemplateControl objCurrentPage, Issue objIssue, int iCurrentUserId)
        {
            long lIssueId = objIssue.GetIssueId();
            int iIssueTypeId=objIssue.GetIssueTypeId();
            int iProjectId=objIssue.GetProjectId();
            return GetIssueTab(objCurrentPage, EnumControlState.enumEdit, lIssueId, iIssueTypeId, iProjectId, iCurrentUserId);
        }

        /// <summary>
        /// Create mode: no issue exists yet, so the issue id is 0, and the type and project come
        /// from the issue type.
        /// </summary>
        public HtmlTable GetIssueTabForCreate(TemplateControl objCurrentPage, IssueTypeNode objIssueTypeNode, int iCurrentUserId)
        {
            long lIssueId = 0;
            int iIssueTypeId = objIssueTypeNode.GetIssueTypeId();
            int iProjectId = objIssueTypeNode.GetProjectId();
            return GetIssueTab(objCurrentPage, EnumControlState.enumCreate, lIssueId, iIssueTypeId, iProjectId, iCurrentUserId);
        }

        /// <summary>
        /// View mode passes user id 0; only GetSubmitScript uses the user id, and it returns an
        /// empty string in view mode.
        /// </summary>
        public HtmlTable GetIssueTabForView(TemplateControl objCurrentPage, Issue objIssue)
        {
            long lIssueId = objIssue.GetIssueId();
            int iIssueTypeId = objIssue.GetIssueTypeId();
            int iProjectId = objIssue.GetProjectId();
            int iCurrentUserId = 0;
            return GetIssueTab(objCurrentPage, EnumControlState.enumView, lIssueId, iIssueTypeId, iProjectId, iCurrentUserId);
        }

        /// <summary>
        /// Builds an outer table with three rows: the tab strip, the container of tab panels, and
        /// the scripts. Tab layout controls, ordered by position, fill up to four slots. Each one
        /// gets a title, an onclick that switches tabs, and a user control loaded through the page
        /// and told the current mode. Flags record which attachment, link and comment tabs were
        /// added, so the submit script collects data only from those.
        /// </summary>
        private HtmlTable GetIssueTab(TemplateControl objCurrentPage, EnumControlState enumControlState, long lIssueId, int iIssueTypeId, int iProjectId, int iCurrentUserId)
        {
            if (enumControlState == EnumControlState.enumCreate)
            {
                // Create mode always works with issue id 0, whatever the caller passed.
                lIssueId = 0;
            }
            HtmlTable tbResult = new HtmlTable();
            tbResult.CellPadding = 0;
            tbResult.CellSpacing = 0;
            tbResult.Border = 0;
            tbResult.Width = "100%";
            tbResult.Attributes.Add("class", "IssueTab_Table");

            // Holds one panel div per slot; it becomes the middle row of the outer table.
            HtmlGenericControl divTabContainer = new HtmlGenericControl("div");

            // Collects the tab-switching script; it stays empty when there are no tab controls.
            StringBuilder strbHTML = new StringBuilder("");

            // flag for displaying tab
            bool isDisplayAttachmentTab = false;
            bool isDisplayLinkTab = false;
            bool isDisplayCommentTab = false;

            LayoutControls objLayoutControls = new LayoutControls(iIssueTypeId, m_objDbProvider);
            LayoutControlArray objLayoutControlArray = objLayoutControls.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumTab);
            // With no tab controls the strip is hidden and no panels or tab script are made, but
            // the submit script is still produced below with every flag false, so Save and Cancel
            // keep working.
            if (objLayoutControlArray == null || objLayoutControlArray.Count <= 0)
            {
                tbResult.Visible = false;
            }
            else
            {
                HtmlTableRow trTab = new HtmlTableRow();
                string strTabIdFront = "tab_td_";
                string strDivIdFront = "tab_div_";
                //Each element has two elements, one is for tab title, the other is for tab Panel
                const int iMaxItemCount = 4;
                // Number of tab layout controls, which may be more than the four slots.
                int iAvaiTabCount = objLayoutControlArray.Count;
                //Set collection to store the relations between elements and element's id.
                Hashtable htElemId = new Hashtable();
                //Create two arrays to store tab title elements and tab Panel Elements.
                for (int j = 0; j < iMaxItemCount; j++)
                {
                    HtmlTableCell tdTab = new HtmlTableCell();
                    tdTab.ID = strTabIdFront + j;
                    // Slot 0 starts active, other slots that will hold a tab get the inactive
                    // style, and unused slots get the plain style and keep only a non-breaking
                    // space. Example: with two tabs, slot 0 is active, slot 1 inactive, and slots
                    // 2 and 3 plain.
                    if (j == 0)
                    {
                        tdTab.Attributes.Add("class", "IssueTab_TdActive");
                    }
                    else if (j < iAvaiTabCount)
                    {
                        tdTab.Attributes.Add("class", "IssueTab_TdHidden");
                    }
                    else
                    {
                        tdTab.Attributes.Add("class", "IssueTab_Td");
                    }
                    tdTab.Align = "center";
                    tdTab.InnerHtml = "&nbsp;";
                    trTab.Controls.Add(tdTab);
                    //Save the relation of the element and it's current id.
                    htElemId.Add(strTabIdFront + j, tdTab);

                    HtmlGenericControl divTab = new HtmlGenericControl("div");
                    divTab.ID = strDivIdFront + j;
                    divTab.Attributes.Add("class", "IssueTab_Div");
                    // Only panel 0 is visible at first, matching the active first tab.
                    if (j != 0)
                    {
                        //Initial current avialable number of tab.
                        divTab.Style.Add("display", "none");
                    }
                    divTabContainer.Controls.Add(divTab);
                    htElemId.Add(strDivIdFront + j, divTab);
                }
                tbResult.Rows.Add(trTab);

                //Create tab items asc-ordered by position.
                for (int i = 0; i < iAvaiTabCount; i++)
                {
                    LayoutControl objLayoutControl = objLayoutControlArray.Get(i);
                    HtmlTableCell tdTab = (HtmlTableCell)htElemId[strTabIdFront + i];
                    HtmlGenericControl divTab = (HtmlGenericControl)htElemId[strDivIdFront + i];
                    // The Hashtable indexer returns null for a key that was never added, which
                    // happens for tab index 4 and above, so those controls are skipped.
                    if (tdTab == null || divTab == null)
                    {
                        continue;
                    }
                    // A control type not listed below leaves its slot with a blank title and an
                    // empty panel.
                    switch (objLayoutControl.GetFieldControlType())
                    {
                        case EnumFieldControlType.enumCommentControl:
                            tdTab.InnerHtml = "Comment";
                            // In create and edit modes the comment tab first calls the comment
                            // control's switch-to-edit function, if the page defines it, and then
                            // switches tabs.
                            if (enumControlState == EnumControlState.enumCreate || enumControlState == EnumControlState.enumEdit)
                            {
                                tdTab.Attributes.Add("onclick", "javascript:if(ITA_LocalFunction_CommentControl_SwitchToEditMode)ITA_LocalFunction_CommentControl_SwitchToEditMode();handleTabEvent('" + i + "');");
                            }
                            else
                            {
                                tdTab.Attributes.Add("onclick", "javascript:handleTabEvent('" + i + "');");
                            }
                            // The control is loaded through the current page from an
                            // application-relative path, and the cast requires the .ascx to derive
                            // from ITACustomControl.
                            ITACustomControl CommentControl = (ITACustomControl)objCurrentPage.LoadControl("~/UserControls/Comment.ascx");
                            if (enumControlState == EnumControlState.enumCreate)
                            {
                                CommentControl.FireLoadedControlEventWhenCreateIssue(iProjectId, iIssueTypeId);
                            }
                            else if (enumControlState == EnumControlState.enumEdit)
                            {
                                CommentControl.FireLoadedControlEventWhenEditIssue(lIssueId);
                            }
                            else if (enumControlState == EnumControlState.enumView)
                            {
                                CommentControl.FireLoadedControlEventWhenViewIssue(lIssueId);
                            }
                            // View state is turned on for the comment control only; the other tab
                            // controls keep their default setting.
                            CommentControl.EnableViewState = true;
                            divTab.Controls.Add(CommentControl);
                            isDisplayCommentTab = true;
                            break;
                        case EnumFieldControlType.enumLinksControl:
                            tdTab.InnerHtml = "Links";
                            tdTab.Attributes.Add("onclick", "javascript:handleTabEvent('" + i + "');");
                            ITACustomControl LinksControl = (ITACustomControl)objCurrentPage.LoadControl("~/UserControls/Link.ascx");
                            if (enumControlState == EnumControlState.enumCreate)
                            {
                                LinksControl.FireLoadedControlEventWhenCreateIssue(iProjectId, iIssueTypeId);
                            }
                            else if (enumControlState == EnumControlState.enumEdit)
                            {
                                LinksControl.FireLoadedControlEventWhenEditIssue(lIssueId);
                            }
                            else if (enumControlState == EnumControlState.enumView)
                            {
                                LinksControl.FireLoadedControlEventWhenViewIssue(lIssueId);
                            }
                            divTab.Controls.Add(LinksControl);
                            isDisplayLinkTab = true;
                            break;
                        // The history tab sets no flag, because it adds nothing to the submitted
                        // XML.
                        case EnumFieldControlType.enumHistoryControl:
                            tdTab.InnerHtml = "History";
                            tdTab.Attributes.Add("onclick", "javascript:handleTabEvent('" + i + "');");
                            ITACustomControl HistoryControl = (ITACustomControl)objCurrentPage.LoadControl("~/UserControls/History.ascx");
                            if (enumControlState == EnumControlState.enumCreate)
                            {
                                HistoryControl.FireLoadedControlEventWhenCreateIssue(iProjectId, iIssueTypeId);
                            }
                            else if (enumControlState == EnumControlState.enumEdit)
                            {
                                HistoryControl.FireLoadedControlEventWhenEditIssue(lIssueId);
                            }
                            else if (enumControlState == EnumControlState.enumView)
                            {
                                HistoryControl.FireLoadedControlEventWhenViewIssue(lIssueId);
                            }
                            divTab.Controls.Add(HistoryControl);
                            break;
                        case EnumFieldControlType.enumAttachmentsControl:
                            // The paper-clip icon is shown only in view mode, for a saved issue
                            // (id above 0) that has at least one attachment; create and edit modes
                            // always show the plain title.
                            bool bHasAttachments = false;
                            if (enumControlState == EnumControlState.enumView)
                            {
                                if (lIssueId > 0)
                                {
                                    IssueAttachments objAttachments = new IssueAttachments(lIssueId, m_objDbProvider);
                                    bHasAttachments = objAttachments.GetAttachmentCount() > 0;
                                }
                            }
                            if (bHasAttachments)
                            {
                                tdTab.InnerHtml = "Attachments <img src=\"" + _ImagePath_Attachment + "\">";
                            }
                            else
                            {
                                tdTab.InnerHtml = "Attachments";
                            }
                            tdTab.Attributes.Add("onclick", "javascript:handleTabEvent('" + i + "');");
                            ITACustomControl AttachmentControl = (ITACustomControl)objCurrentPage.LoadControl("~/UserControls/Attachment.ascx");
                            if (enumControlState == EnumControlState.enumCreate)
                            {
                                AttachmentControl.FireLoadedControlEventWhenCreateIssue(iProjectId, iIssueTypeId);
                            }
                            else if (enumControlState == EnumControlState.enumEdit)
                            {
                                AttachmentControl.FireLoadedControlEventWhenEditIssue(lIssueId);
                            }
                            else if (enumControlState == EnumControlState.enumView)
                            {
                                AttachmentControl.FireLoadedControlEventWhenViewIssue(lIssueId);
                            }
                            divTab.Controls.Add(AttachmentControl);
                            isDisplayAttachmentTab = true;
                            break;
                    }
                }

                //Create script for tab switch.
                strbHTML.Append("<script language=\"javascript\">");
                strbHTML.Append("function ActiveTab(tabName, divName)");
                strbHTML.Append("{");
                strbHTML.Append("\tvar tab=document.getElementById(tabName);");
                strbHTML.Append("\ttab.className = \"IssueTab_TdActive\";");
                strbHTML.Append("\tvar div=document.getElementById(divName);");
                strbHTML.Append("\tdiv.style.display = \"\";");
                strbHTML.Append("}");
                strbHTML.Append("function InActiveTab(tabName, divName)");
                strbHTML.Append("{");
                strbHTML.Append("\tvar tab=document.getElementById(tabName);");
                strbHTML.Append("\ttab.className = \"IssueTab_TdHidden\";");
                strbHTML.Append("\tvar div=document.getElementById(divName);");
                strbHTML.Append("\tdiv.style.display = \"none\";");
                strbHTML.Append("}");
                strbHTML.Append("function handleTabEvent(i)");
                strbHTML.Append("{");

                //Inactive other tabs
                for (int i = 0; i < iAvaiTabCount; i++)
                {
                    // One call per tab control. Example: with two tabs this emits
                    // InActiveTab("tab_td_0","tab_div_0");InActiveTab("tab_td_1","tab_div_1");
                    // followed by the activation of "tab_td_"+i.
                    strbHTML.AppendFormat("InActiveTab(\"{0}{2}\",\"{1}{2}\");", strTabIdFront, strDivIdFront, i);
                }

                // The index is joined to the id prefixes in the browser at click time, so one
                // function serves every tab.
                strbHTML.AppendFormat("ActiveTab(\"{0}\"+i,\"{1}\"+i);", strTabIdFront, strDivIdFront);
                strbHTML.Append("}");
                strbHTML.Append("</script>");
            }


            //Combine SubmitScript
            HtmlTable tbResultParent = new HtmlTable();
            tbResultParent.CellPadding = 0;
            tbResultParent.CellSpacing = 0;
            tbResultParent.Border = 0;
            tbResultParent.Width = "100%";

            HtmlTableRow trTab0 = new HtmlTableRow();
            HtmlTableCell tdTab0 = new HtmlTableCell();
            HtmlGenericControl divTab0 = new HtmlGenericControl("div");
            divTab0.Controls.Add(tbResult);
            tdTab0.Controls.Add(divTab0);
            trTab0.Controls.Add(tdTab0);
            tbResultParent.Rows.Add(trTab0);

            HtmlTableRow trTab1 = new HtmlTableRow();
            HtmlTableCell tdTab1 = new HtmlTableCell();
            tdTab1.Controls.Add(divTabContainer);
            trTab1.Controls.Add(tdTab1);
            tbResultParent.Rows.Add(trTab1);

            HtmlTableRow trTab2 = new HtmlTableRow();
            HtmlTableCell tdTab2 = new HtmlTableCell();
            HtmlGenericControl div2 = new HtmlGenericControl("div");
            div2.InnerHtml = strbHTML.ToString();
            tdTab2.Controls.Add(div2);
            HtmlGenericControl div1 = new HtmlGenericControl("div");
            // The submit script depends on which tabs were actually added, so it must be built
            // after the tab loop has set the flags.
            div1.InnerHtml = GetSubmitScript(enumControlState, isDisplayAttachmentTab, isDisplayLinkTab, isDisplayCommentTab, lIssueId, iProjectId, iIssueTypeId, iCurrentUserId);
            tdTab2.Controls.Add(div1);
            trTab2.Controls.Add(tdTab2);
            tbResultParent.Rows.Add(trTab2);
            return tbResultParent;
        }

        /// <summary>
        /// The scripts to handle submit event of the form.
        /// </summary>
        /// <param name="isDisplayAttachmentTab">indicate whether to display attachment tab</param>
        /// <param name="isDisplayLinkTab">indicate whether to display link tab</param>
        /// <returns></returns>
        private string GetSubmitScript(EnumControlState enumControlState, bool isDisplayAttachmentTab, bool isDisplayLinkTab, bool isDisplayCommentTab, long lIssueId, int iProjectId, int iIssueTypeId, int iCurrentUserId)
        {
            // View mode needs no save or cancel handling, so no script is emitted.
            if (enumControlState == EnumControlState.enumView)
            {
                return "";
            }
            StringBuilder strbHTML = new StringBuilder("");
            strbHTML.Append("<script language=\"javascript\">");
            strbHTML.Append("function OnCancel()");
            strbHTML.Append("{");
            // Cancel on create goes to the application path plus the user's last tree path; cancel
            // on edit goes back to IssueInfo.aspx for this issue. Both use location.replace, so
            // the form page does not stay in the browser history.
            if (enumControlState == EnumControlState.enumCreate)
            {
                User objUser = new User(iCurrentUserId, m_objDbProvider);
                string strDefaultPage = UrlHelper.GetApplicationPath() + "/" + objUser.GetLastTreePath();
                strbHTML.Append(string.Format("window.location.replace(\"{0}\");", strDefaultPage));
            }
            else
            {
                strbHTML.Append(string.Format("window.location.replace(\"IssueInfo.aspx?IssueId={0}\");", lIssueId));
            }
            strbHTML.Append("}");

            strbHTML.Append("function OnSubmit()");
            DebugScript.AppendEnter(strbHTML);
            strbHTML.Append("{");
            // The whole submit body runs only if the page defines _ITA_Function_GetAllFieldsInXML;
            // without it, clicking Save does nothing.
            strbHTML.Append("if(_ITA_Function_GetAllFieldsInXML)");
            strbHTML.Append("{");
            DebugScript.AppendEnter(strbHTML);
            strbHTML.Append("try{");
            DebugScript.AppendEnter(strbHTML);

            // The readiness and field checks run before the buttons are disabled, so a failed
            // check returns with the buttons still usable.
            strbHTML.Append("if(!_ITA_Function_CheckReadyWhenSubmit()) return;");
            strbHTML.Append("if(!_ITA_Function_CheckAllFieldsWhenSubmit()) return;");

            // Only a form with an attachment tab checks the attachment control.
            if (isDisplayAttachmentTab)
            {
                strbHTML.Append("if(!_ITA_AttachmentControl_CheckWhenSubmit()) return;");
            }
            // Both buttons are disabled and collected into arySubmit, so the catch block below and
            // the Ajax callback can enable them again.
            strbHTML.Append("var btnSubmit_top=document.getElementById(\"ITA_SubmitButton_top\");");
            strbHTML.Append("var btnSubmit_bottom=document.getElementById(\"ITA_SubmitButton_bottom\");");
            strbHTML.Append("btnSubmit_top.disabled=true;");
            strbHTML.Append("btnSubmit_bottom.disabled=true;");
            strbHTML.Append("var arySubmit=new Array();");
            strbHTML.Append("if(btnSubmit_top) arySubmit.push(btnSubmit_top);");
            strbHTML.Append("if(btnSubmit_bottom) arySubmit.push(btnSubmit_bottom);");
            // The XML has ITARoot, then GlobalInfo with the date format, date-time format, time
            // zone and issue revision, then the field XML, then SysControls. Every inserted value
            // passes through _ITA_Function_EncodeXmlString.
            strbHTML.Append("var strXml=\"<ITARoot>\";");
            strbHTML.Append("strXml+=\"<GlobalInfo>\";");
            strbHTML.Append("strXml+=\"<DateFormat>\";");
            strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(ITA_ConstValue_DateFormat);");
            strbHTML.Append("strXml+=\"</DateFormat>\";");
            strbHTML.Append("strXml+=\"<DateTimeFormat>\";");
            strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(ITA_ConstValue_DateTimeFormat);");
            strbHTML.Append("strXml+=\"</DateTimeFormat>\";");
            strbHTML.Append("strXml+=\"<TimeZone>\";");
            strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(ITA_ConstValue_TimeZone);");
            strbHTML.Append("strXml+=\"</TimeZone>\";");
            strbHTML.Append("strXml+=\"<IssueRev>\";");
            strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(ITA_ConstValue_IssueRev);");
            strbHTML.Append("strXml+=\"</IssueRev>\";");
            strbHTML.Append("strXml+=\"</GlobalInfo>\";");
            // The field data comes from the page's own collector function and is added without
            // further encoding.
            strbHTML.Append("var strSubmitFields = _ITA_Function_GetAllFieldsInXML();");
            strbHTML.Append("strXml+=strSubmitFields;");
            DebugScript.AppendEnter(strbHTML);

            // SysControls holds one Control element for each tab kind that was added, and it stays
            // empty when there are none.
            strbHTML.Append("strXml+=\"<SysControls>\";");
            if (isDisplayAttachmentTab)
            {
                strbHTML.Append("var strAttachmentInsertIds = GetInsertedAttachmentIDs();");
                strbHTML.Append("var strAttachmentDeleteIds = GetDeletedAttachmentIDs();");
                // The escaped C# string emits \" into the script, so the browser builds the text
                // <Control name="Attachment"> inside the JavaScript string.
                strbHTML.Append("strXml+=\"<Control name=\\\"Attachment\\\">\";");
                strbHTML.Append("strXml+=\"<Add>\";");
                strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(strAttachmentInsertIds);");
                strbHTML.Append("strXml+=\"</Add>\";");
                strbHTML.Append("strXml+=\"<Delete>\";");
                strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(strAttachmentDeleteIds);");
                strbHTML.Append("strXml+=\"</Delete>\";");
                strbHTML.Append("strXml+=\"</Control>\";");
            }
            DebugScript.AppendEnter(strbHTML);
            if (isDisplayLinkTab)
            {
                // GetAddedLinkInfo returns a pair: index 0 goes into the ID element and index 1
                // into Description.
                strbHTML.Append("var objLinkAddInfo = GetAddedLinkInfo();");
                strbHTML.Append("var strLinkDeleteList = GetDeletedLinkIDs();");
                strbHTML.Append("strXml+=\"<Control name=\\\"Link\\\">\";");
                strbHTML.Append("strXml+=\"<Add>\";");
                strbHTML.Append("strXml+=\"<ID>\";");
                strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(objLinkAddInfo[0]);");
                strbHTML.Append("strXml+=\"</ID>\";");
                strbHTML.Append("strXml+=\"<Description>\";");
                strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(objLinkAddInfo[1]);");
                strbHTML.Append("strXml+=\"</Description>\";");
                strbHTML.Append("strXml+=\"</Add>\";");
                strbHTML.Append("strXml+=\"<Delete>\";");
                strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(strLinkDeleteList);");
                strbHTML.Append("strXml+=\"</Delete>\";");
                strbHTML.Append("strXml+=\"</Control>\";");
            }
            DebugScript.AppendEnter(strbHTML);
            if (isDisplayCommentTab)
            {
                // The comment text is posted only as an Add, with no Delete part.
                strbHTML.Append("var strCommentText = GetCommentText();");
                strbHTML.Append("strXml+=\"<Control name=\\\"Comment\\\">\";");
                strbHTML.Append("strXml+=\"<Add>\";");
                strbHTML.Append("strXml+=_ITA_Function_EncodeXmlString(strCommentText);");
                strbHTML.Append("strXml+=\"</Add>\";");
                strbHTML.Append("strXml+=\"</Control>\";");
            }
            strbHTML.Append("strXml+=\"</SysControls>\";");
            DebugScript.AppendEnter(strbHTML);
            strbHTML.Append("strXml+=\"</ITARoot>\";");
            DebugScript.AppendEnter(strbHTML);
            strbHTML.Append("}");
            DebugScript.AppendEnter(strbHTML);
            // Any exception while building the XML enables the buttons again and ends the submit
            // silently, with no post and no message.
            strbHTML.Append("catch (e){");
            DebugScript.AppendEnter(strbHTML);
            strbHTML.Append("for(var j=0; j<arySubmit.length; j++){");
            strbHTML.Append("arySubmit[j].disabled = false;");
            strbHTML.Append("}");
            DebugScript.AppendEnter(strbHTML);
            strbHTML.Append("return;}");
            DebugScript.AppendEnter(strbHTML);

            string strAppName = UrlHelper.GetApplicationPath();
            string strAjaxPagePath = WebClientDefine.GetAjaxPagePath();
            // The Ajax URL is the application path followed by the Ajax page path from
            // WebClientDefine.
            strbHTML.AppendFormat("var AjaxFunctionUrl = \"{0}{1}\";", strAppName, strAjaxPagePath);

            if (enumControlState == EnumControlState.enumCreate)
            {
                // Create posts the method name with the user, project and issue type ids; edit
                // posts the method name with the user and issue ids.
                strbHTML.AppendFormat("var body = \"ITA_AjaxMethod=CreateIssue&CurrentUserId={0}&ProjectId={1}&IssueTypeId={2}\";", iCurrentUserId, iProjectId, iIssueTypeId);
            }
            else
            {
                strbHTML.AppendFormat("var body = \"ITA_AjaxMethod=EditIssue&CurrentUserId={0}&IssueId={1}\";", iCurrentUserId, lIssueId);
            }
            // The XML is passed through escape() so it survives as one form-encoded parameter of
            // the POST body.
            strbHTML.Append("body += \"&Xml=\" + escape(strXml);");

            // Create and edit both use the same callback, which receives the button list so it can
            // enable them again.
            strbHTML.Append("_ITA_Function_AjaxPOST(AjaxFunctionUrl, body, _ITA_Function_ParseCreateIssue, arySubmit);");

            strbHTML.Append("}");
            DebugScript.AppendEnter(strbHTML);
            strbHTML.Append("}"); 

            // The callback reads ErrorType and Body from the ITARoot response and decodes Body.
            // Type "0" navigates to Body, "1" shows Body as the error, and "2" sends the top
            // window to Body. Any other type, or a failed request, shows the error message passed
            // to the callback. Errors appear in "_ITA_DIV_FieldErrorMessage" or else
            // "lblErrMessage", and the buttons are enabled again; in the verbatim string, doubled
            // quotes emit single ones.
            strbHTML.Append(@"
			function _ITA_Function_ParseCreateIssue(xmlHttpRequestObject, arySubmit, isSuccess, a_strErrorMsg)
			{
				var strErrorMsg=a_strErrorMsg;
				if(isSuccess)
				{
					var responseXML = xmlHttpRequestObject.responseXML;
					if(responseXML!=null){
						var xmlDoc = responseXML.documentElement;				
						if(xmlDoc!=null){
							var xmlRoot = responseXML.getElementsByTagName(""ITARoot"").item(0);
							var strErrorType = xmlRoot.getElementsByTagName(""ErrorType"").item(0).firstChild.data;
							var strEncodeBody = xmlRoot.getElementsByTagName(""Body"").item(0).firstChild.data;
							var strBody = _ITA_Function_DecodeXmlString(strEncodeBody);

							if(strErrorType == ""0""){
								// no error
								window.location.replace(strBody);
								return;
							}
							else if(strErrorType == ""1""){
								// show errors
								strErrorMsg=strBody;
								// enable submit button later
							}
							else if(strErrorType == ""2""){
								// redirect parent page
								top.window.location.replace(strBody);
								return;
							}
						}
					}
				}

				var objErrorMsgInFieldTable = document.getElementById(""_ITA_DIV_FieldErrorMessage"");
				if(objErrorMsgInFieldTable)
				{
					objErrorMsgInFieldTable.innerHTML = strErrorMsg;
				}
				else
				{
					var objErrorMsg = document.getElementById(""lblErrMessage"");
					if(objErrorMsg)
					{
						objErrorMsg.innerHTML = strErrorMsg;
					}
				}

				// enable submit button
				for(var j=0; j<arySubmit.length; j++)
				{
					arySubmit[j].disabled = false;
				}
			}");

            // The result is one script block holding OnCancel, OnSubmit and the callback.
            strbHTML.Append("</script>");
            return strbHTML.ToString();
        }
        #endregion

        /// <summary>
        /// The code casts the stored X position straight to this type, so the numbers matter: 0 is
        /// a full-width line, 1 the left half and 2 the right half.
        /// </summary>
        public enum EnumLayoutPosition : int
        {
            enumLine = 0,
            enumLeft = 1,
            enumRight = 2,
        }
    }
}
