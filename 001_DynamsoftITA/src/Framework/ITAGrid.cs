/*
 * Renders an HTML grid from a GridInfo source, with paging, sorting and editable cells, and uses
 * hidden page TextBoxes to carry cell state between browser script and postbacks. Render first
 * clears per-render hidden state, then copies header metadata into parallel per-column arrays and
 * row values into a string DataTable. It then writes the header row, an optional column-move row,
 * one row per record chosen by each column's display format, and finally the pager footer. While
 * rows are written, the hidden checkBoxValue, Key, RadioValue, DropDownListValueInGrid and
 * TextBoxValueInGrid boxes are read for values posted back and then rebuilt. When
 * IsPostBackCheckBoxClick is set, a hidden button added during Load turns a checkbox click into a
 * server postback that reports the changed entry to the CheckBoxClick handler.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Collections;
using Dynamsoft.ITA.Web;
using System.Collections.Generic;

namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// Designer markup places the grid next to the hidden TextBoxes it needs. Their IDs must match
    /// the literal strings the code passes to FindControl, such as checkBoxValue, Key and
    /// RadioValue. Renaming one here without changing the lookups means its state is silently not
    /// read or written.
    /// </summary>
    [ToolboxData("<{0}:NewGrid runat =\"server\" id=\"viDataGrid\"></{0}:NewGrid>" +
                "<asp:TextBox ID=\"txtCurrentPageIndex\" Runat=\"server\" style='display:none' text=\"1\"></asp:TextBox>" +
                "<asp:TextBox ID=\"txtSortExpression\" Runat=\"server\" style='display:none' text=\"\"></asp:TextBox>" +
                "<asp:TextBox ID=\"checkBoxValue\" Runat=\"server\" style='display:none'></asp:TextBox>" +
                "<asp:TextBox ID=\"Key\" Runat=\"server\" style='display:none'></asp:TextBox>" +
                "<asp:TextBox ID=\"changeColumnSeatInfo\" Runat=\"server\" style='display:none'></asp:TextBox>" +
                "<asp:TextBox ID=\"RadioValue\" Runat=\"server\" style='display:none'></asp:TextBox>" +
                "<asp:TextBox ID=\"DropDownListValueInGrid\" Runat=\"server\" style='display:none'></asp:TextBox>" +
                "<asp:TextBox ID=\"changeRowSeatInfo\" Runat=\"server\" style='display:none'></asp:TextBox>" +
                "<asp:TextBox ID=\"oldcheckBoxValue\" Runat=\"server\" style='display:none'></asp:TextBox>" +
                "<asp:TextBox ID=\"TextBoxValueInGrid\" Runat=\"server\" style='display:none'></asp:TextBox>")]
    [DefaultProperty("Text")]
    public class ITAGrid : WebControl
    {
        /// <summary>
        /// Returns the application root followed by a slash. Header arrows, row-order arrows, blank
        /// images and column-move icons are built from this prefix, for example root plus
        /// "Images/dn.gif".
        /// </summary>
        private string GetPath()
        {
            return UrlHelper.GetApplicationPath() + "/";
        }
        /// <summary>
        /// Read as a percentage unless IsAbsoluteTableWidth is true, in which case it is read as
        /// pixels. With the default "99", Render writes width:99% on the outer table; with the flag
        /// set it writes width:99px.
        /// </summary>
        private string tableWidth = "99";
        
		/// <summary>
		/// Passed to the client TDclick call on sortable header cells. The server-side sort
		/// expression update in SetGridHead looks up the literal ID txtSortExpression, whatever
		/// this is set to.
		/// </summary>
		private string sortControlID = "txtSortExpression";

		public ITAGrid()
		{
			
		}
        /// <summary>
        /// The data source for the whole render. When it is null, Render skips header, rows and
        /// footer and echoes the HTML saved in a TextboxSaveHtml control instead.
        /// </summary>
        private GridInfo source;
        private bool isAbsoluteTableWidth = false;
        public GridInfo Source
        {
            get { return source; }
            set { source = value; }
        }
        /// <summary>
        /// The setter stores the value with a leading ampersand, so rendering can append the field
        /// directly after a generated link's query string. If it is never set the field stays null,
        /// and concatenating it adds nothing to the href.
        /// </summary>
        private string newUrlString;
        public string NewUrlString
        {
            get { return "&" + newUrlString; }
            set { newUrlString = "&" + value; }
        }
        /// <summary>
        /// Render overwrites gridClientId with a new random number on every call and uses it as the
        /// inner table's id. A value assigned through this property therefore lasts only until the
        /// next render.
        /// </summary>
        private string gridClientId;
        public string GridClientId
        {
            get { return gridClientId; }
            set
            {
                if (gridClientId != "")
                {
                    gridClientId = value;
                }
                else
                {
                    gridClientId = this.ClientID + "1";
                }
            }
        }
        /// <summary>
        /// Write-only. It changes only the control ID that the client TDclick handler is told to
        /// fill with the chosen sort.
        /// </summary>
        public string SortControlID
        {
            set { sortControlID = value; }
        }
        public string TableWidth
        {
            get { return tableWidth; }
            set { tableWidth = value; }
        }
        public bool IsAbsoluteTableWidth
        {
            get { return isAbsoluteTableWidth; }
            set { isAbsoluteTableWidth = value; }
        }
        /// <summary>
        /// When true, rows do not add their keys to the Key textbox or their checkbox states to
        /// checkBoxValue. Cell inputs are still written.
        /// </summary>
        private bool isReadOnly = false;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        /// <summary>
        /// When false, checkbox and radio cells are written with a Disabled attribute. Their click
        /// handlers are still attached.
        /// </summary>
        private bool childControlChageType = true;
        public bool ChildControlChageType
        {
            get { return childControlChageType; }
            set { childControlChageType = value; }
        }
        /// <summary>
        /// SetGridValue replaces this with a new array sized to the row count on every render, and
        /// the entries are left null.
        /// </summary>
        private string[] idArray;
        /// <summary>
        /// 主键
        /// </summary>
        public string[] IdKey
        {
            get { return idArray; }
            set { idArray = value; }
        }
        /// <summary>
        /// Enables two things: an extra header row of move-left, delete and move-right buttons, and
        /// copying the posted changeColumnSeatInfo text into ViewState at the start of Render.
        /// </summary>
        private bool isEnableChangeColumnSeat;
        /// <summary>
        /// 是否可以拖动列的顺序
        /// </summary>
        public bool IsEnableChangeColumnSeat
        {
            set { isEnableChangeColumnSeat = value; }
        }
        /// <summary>
        /// Kept in ViewState so the column order the client sent survives later postbacks. It
        /// returns an empty string until something has been stored.
        /// </summary>
        public string ChangeColumnSeatInfo
        {
            get
            {
                object changeColumnSeatInfo = ViewState["ChangeColumnSeatInfo"];
                if (changeColumnSeatInfo != null)
                    return (string)changeColumnSeatInfo;
                return string.Empty;
            }
            set { ViewState["ChangeColumnSeatInfo"] = value; }
        }
        /// <summary>
        /// ID of a naming container on the page. When IsHaveParentControl is true, the Key,
        /// RadioValue and TextBoxValueInGrid boxes are looked up inside that container instead of
        /// at page level, so nested grids do not share them.
        /// </summary>
        private string preID = "";
        public string PreID
        {
            get { return preID; }
            set { preID = value; }
        }
        /// <summary>
        /// 判断表格是否在一个嵌套表格中
        /// </summary>
        private bool isHaveParentControl = false;
        public bool IsHaveParentControl
        {
            get { return isHaveParentControl; }
            set { isHaveParentControl = value; }
        }
        /// <summary>
        /// Set as soon as any radio cell is rendered. Render uses it to call SetRadioValue after
        /// all rows, which regroups the flat radio list that the rows built.
        /// </summary>
        private bool isHaveRadioBox = false;
        /// <summary>
        /// 表单对于表格的初始化数据源
        /// </summary>
        private IList dropDownListSourse;
        /// <summary>
        /// SetDropDownListValue casts this to an ArrayList of string arrays. Entry 0 holds option
        /// texts and entry 1 holds option values, paired by position, for example {"Low","High"}
        /// and {"1","2"}. With fewer than two entries no options are written.
        /// </summary>
        public IList DropDownListSourse
        {
            get { return dropDownListSourse; }
            set { dropDownListSourse = value; }
        }
        private string dropDownListWidth = "80px";
        public string DropdownlistWidth
        {
            get { return dropDownListWidth; }
            set { dropDownListWidth = value; }
        }
        /// <summary>
        /// Both separators are filled from GridInfo in GetHeaderInfo. The big one splits a cell
        /// into lines and the small one splits a line into sub-values in the multi-line display
        /// formats and in GetMultiLineLinkUrl.
        /// </summary>
        private string bigSeparator = "";
        private string smallSeparator = "";
        /// <summary>
        /// Chooses where TextboxSaveHtml is looked up when there is no source: on the Page when
        /// true, on the grid's Parent when false.
        /// </summary>
        private bool htmlValueControlId = true;
        public bool HtmlValueControlId
        {
            get { return htmlValueControlId; }
            set { htmlValueControlId = value; }
        }      
        /// <summary>
        /// 这个主要是给特殊grid进行用这个的，当点击grid时，需要进行post时，做判断用的
        /// </summary>
        private bool isPostBackCheckBoxClick = false;
        public bool IsPostBackCheckBoxClick
        {
            get { return isPostBackCheckBoxClick; }
            set { isPostBackCheckBoxClick = value; }
        }
        /// <summary>
        /// Invoked by btnCheckBoxEvent_Click after the changed checkbox entry has been worked out.
        /// It has to be assigned before such a postback arrives, because the call is made without a
        /// null check.
        /// </summary>
        private EventHandler eventCheckBoxClick;
        public EventHandler CheckBoxClick
        {
            get { return eventCheckBoxClick; }
            set { eventCheckBoxClick = value; }
        }
        /// <summary>
        /// Fixed ID of the hidden button created in MyInit. Checkbox cells pass it to the client
        /// changeCheck function so that script can locate that button.
        /// </summary>
        private string btnPostBackCheckBoxID = "gridbtnPostBackCheckBoxID";
        private string strCheckBoxChangedValue="";
        public string CheckBoxChangedValue
        {
            get { return strCheckBoxChangedValue; }
            set { strCheckBoxChangedValue = value; }
        }
        /// <summary>
        /// Runs when the hidden button posts back. oldcheckBoxValue holds the checkbox list as the
        /// last Render wrote it, and checkBoxValue holds the list after client edits. Comparing
        /// them gives the entry the user changed, which is stored in CheckBoxChangedValue before
        /// the handler runs. When either box is missing, the previous CheckBoxChangedValue is kept.
        /// </summary>
        private void btnCheckBoxEvent_Click(object sender, EventArgs e)
        {
            if (this.Page.FindControl("oldcheckBoxValue") != null && this.Page.FindControl("checkBoxValue") != null)
            {
                string oldValue = ((TextBox)this.Page.FindControl("oldcheckBoxValue")).Text;
                string newValue = ((TextBox)this.Page.FindControl("checkBoxValue")).Text;
                CheckBoxChangedValue = GetChangedValues(oldValue, newValue);
            }
            eventCheckBoxClick(sender, e);
        }
        /// <summary>
        /// 捕捉所有改变的值
        /// </summary>
        /// <param name="strOldValues"></param>
        /// <param name="strNewValues"></param>
        /// <returns></returns>
        private string GetChangedValues(string strOldValues, string strNewValues)
        {
            // Both inputs are comma lists of "key|true" or "key|false" entries in row order.
            // Entries are compared by position, ignoring case, and the last differing new entry is
            // returned in lower case, or an empty string if none differ. For example, old
            // "5|true,6|false" and new "5|true,6|TRUE" give "6|true". The new list needs at least
            // as many entries as the old one.
            string strResult = "";
            string[] oldValuesArray = strOldValues.Split(',');
            string[] newValuesArray = strNewValues.Split(',');
            for (int i = 0; i < oldValuesArray.Length; i++)
            {
                if (oldValuesArray[i].ToLower() != newValuesArray[i].ToLower())
                {
                    strResult = newValuesArray[i].ToLower();
                }
            }
            return strResult;
        }
        /// <summary>
        /// Returns the current comma list of "key|state" checkbox entries, or an empty string when
        /// the page has no checkBoxValue box.
        /// </summary>
        public string GetCheckBoxValue()
        {
            if ((TextBox)this.Page.FindControl("checkBoxValue") != null)
            {
                return ((TextBox)this.Page.FindControl("checkBoxValue")).Text;
            }
            return string.Empty;
        }

        /// <summary>
        /// 传入想要组成的GRID的对象集合 用两个参数 一个headerList，一个是valueList
        /// </summary>
        #region header信息
        private string[] columnName;
        /// <summary>
        /// Header caption for each display column. Combined with the column position, it also
        /// builds element IDs for links, images, pickers, radios and text boxes, so duplicate
        /// captions can produce duplicate IDs in different columns.
        /// </summary>
        private string[] friendlyName;
        /// <summary>
        /// EnumDisplayFormat stored as an int. It selects which switch branch in SetGridValue
        /// renders the cells of that column.
        /// </summary>
        private int[] displayFormat;
        /// <summary>
        /// Maps each display column to a DataTable column position. Entry 0 is used throughout as
        /// the row key for checkboxes, radios, drop-downs, text boxes, the Key list and the issue
        /// highlight.
        /// </summary>
        private int[] columnIndex;
        /// <summary>
        /// Pipe-separated parameter specs such as "Id,0|Mode". A "name,position" pair becomes
        /// name=value from that row, and a single token is appended as it is.
        /// </summary>
        private string[] urlParameters;
        /// <summary>
        /// EnumSortType stored as an int. enumNone marks a column that is not sortable; the other
        /// values pick the arrow image and the sort-expression suffix.
        /// </summary>
        private int[] sortType;
        /// <summary>
        /// Only compared with EnumDataType.enumString. A string column gets ASC/DESC suffixes and
        /// nAsc 0; any other data type gets ASCBYNUM/DESCBYNUM and nAsc 1.
        /// </summary>
        private int[] sortDataType;
        private string[] baseUrl;
        private string[] imageLinkUrl;
        private bool[] isCanCumulative;
        /// <summary>
        /// Hidden columns are still written as display:none cells, so cell positions in the header,
        /// move row and data rows stay aligned.
        /// </summary>
        private bool[] isVisible;
        /// <summary>
        /// columnWidth and widthType are read together. Width type "0" writes the width as it is,
        /// type "1" appends a percent sign, and a width of "0" writes no style at all.
        /// </summary>
        private string[] columnWidth;
        private string[] widthType;
        /// <summary>
        /// DataTable column whose value controls the image formats. -1 shows the image on every
        /// row; otherwise a row shows it only when that column parses to 1.
        /// </summary>
        private int[] controlIndex;
        /// <summary>
        /// Holds two DataTable positions as "idColumn,nameColumn", which GetIdAndName reads for
        /// picker cells.
        /// </summary>
        private string[] pickerValue;
        private string[] columnAlign;
        private string[] linkTarget;
        /// <summary>
        /// Copies each GridHeader into the parallel arrays at the same index and sets colNum to the
        /// header count. When the list or its header list is null or empty, the arrays and colNum
        /// are left as they were. Every array must have the same length, because the render loops
        /// index all of them by the same column position.
        /// </summary>
        private void GetHeaderInfo(GridInfo list)
        {
            if (list != null)
            {
                // The separators are set whenever a source exists, even if it has no headers, so
                // multi-line parsing still has them.
                bigSeparator = GridInfo.GetBigSeparator();
                smallSeparator = GridInfo.GetSmallSeparator();

                IList headerList = list.GetHeaderList();
                if (headerList != null)
                {
                    if (headerList.Count > 0)
                    {
                        colNum = headerList.Count;
                        columnName = new string[headerList.Count];
                        friendlyName = new string[headerList.Count];
                        displayFormat = new int[headerList.Count];
                        columnIndex = new int[headerList.Count];
                        sortType = new int[headerList.Count];
                        sortDataType = new int[headerList.Count];
                        baseUrl = new string[headerList.Count];
                        isCanCumulative = new bool[headerList.Count];
                        isVisible = new bool[headerList.Count];
                        urlParameters = new string[headerList.Count];
                        imageLinkUrl = new string[headerList.Count];
                        columnWidth = new string[headerList.Count];
                        widthType = new string[headerList.Count];
                        controlIndex = new int[headerList.Count];
                        pickerValue = new string[headerList.Count];
                        columnAlign = new string[headerList.Count];
                        linkTarget = new string[headerList.Count];

                        for (int i = 0; i < headerList.Count; i++)
                        {
                            columnName[i] = ((GridHeader)headerList[i]).GetColumnName();
                            friendlyName[i] = ((GridHeader)headerList[i]).GetFriendlyName();
                            displayFormat[i] = ((int)((GridHeader)headerList[i]).GetDisplayFormat());
                            columnIndex[i] = ((GridHeader)headerList[i]).GetColumnIndex();
                            urlParameters[i] = ((GridHeader)headerList[i]).GetUrlParameters();
                            sortType[i] = ((int)((GridHeader)headerList[i]).GetSortType());
                            sortDataType[i] = ((int)((GridHeader)headerList[i]).GetSortDataType());
                            baseUrl[i] = ((GridHeader)headerList[i]).GetBaseUrl();
                            imageLinkUrl[i] = ((GridHeader)headerList[i]).GetImageLinkUrl();
                            isCanCumulative[i] = ((GridHeader)headerList[i]).GetIsCanCumulative();
                            isVisible[i] = ((GridHeader)headerList[i]).GetIsVisible();
                            columnWidth[i] = ((GridHeader)headerList[i]).GetColumnWidth().ToString();
                            widthType[i] = ((int)((GridHeader)headerList[i]).GetWidthType()).ToString();
                            //处理图片显示控制
                            if (((GridHeader)headerList[i]).GetControlIndex() != null)
                            {
                                controlIndex[i] = ((GridHeader)headerList[i]).GetControlIndex();
                            }

                            if (((GridHeader)headerList[i]).GetPickerValue() != null)
                            {
                                pickerValue[i] = ((GridHeader)headerList[i]).GetPickerValue().ToString();
                            }

                            columnAlign[i] = ((GridHeader)headerList[i]).GetColumnAlign();
                            linkTarget[i] = ((GridHeader)headerList[i]).GetLinkTarget();
                        }
                    }
                }
            }
        }
        #region 得到表格的footer信息
        /// <summary>
        /// Returns the source's footer, or null when no source is set. Callers that call methods on
        /// the result directly depend on source being non-null at that point.
        /// </summary>
        private GridFooter GetFooterInfo(GridInfo list)
        {
            GridFooter thisFooter = new GridFooter();
            if (list != null)
            {
                thisFooter = list.GetFooter();
            }
            else
            {
                thisFooter = null;
            }
            return thisFooter;
        }
        #endregion
        #endregion
        #region 取得表格的值
        ///GRID所使用的DataTable
        DataTable valueDataTable;
        /// <summary>
        /// colNum comes from the header count and rowNum from the value list count. Both stay 0
        /// until data has been read, and a rowNum of 0 switches the header to carry the column
        /// widths.
        /// </summary>
        private int colNum;
        private int rowNum;
        /// <summary>
        /// Builds a new all-string DataTable on every call, with columns named column0, column1 and
        /// so on. The column count comes from the first value entry read as a string array, and
        /// each row is then read as an IList. When the list is null or empty the table stays empty
        /// and rowNum is not changed.
        /// </summary>
        private void GetValueInfo(GridInfo list)
        {
            valueDataTable = new DataTable();
            if (list != null)
            {
                IList valueList = list.GetValueList();
                if (valueList != null)
                {
                    if (valueList.Count > 0)
                    {
                        rowNum = valueList.Count;

                        //首先建表格结构
                        for (int headerIndex = 0; headerIndex < ((string[])valueList[0]).Length; headerIndex++)
                        {
                            // Every column is typed as string, so later code compares numbers as
                            // text. For example, a key 12 must match the string "12" coming from a
                            // hidden box.
                            Type dtStringType = System.Type.GetType("System.String");
                            DataColumn dc = new DataColumn("column" + headerIndex.ToString(), dtStringType);
                            valueDataTable.Columns.Add(dc);
                        }

                        //根据数据来源Vector填表格内容
                        for (int i = 0; i < rowNum; i++)
                        {
                            DataRow dvalue = valueDataTable.NewRow();

                            IList list1 = (IList)valueList[i];
                            for (int k = 0; k < ((string[])valueList[0]).Length; k++)
                            {
                                // A null cell is stored as an empty string, so later ToString
                                // calls on row values do not run into nulls.
                                if (list1[k] != null)
                                {
                                    dvalue[k] = list1[k].ToString();
                                }
                                else
                                {
                                    dvalue[k] = "";
                                }
                            }
                            valueDataTable.Rows.Add(dvalue);
                        }
                    }
                }
            }
        }
        #endregion
        #region 设置表格的头
        /// <summary>
        /// 设置表头列
        /// </summary>
        /// <param name="count"></param>
        /// <param name="output"></param>
        private void SetGridHead(int count, HtmlTextWriter output)
        {
            // Writes one header cell per column, including hidden ones. A sortable column becomes
            // clickable only when there is more than one row or more than one page; otherwise it
            // is rendered like an unsortable column, with resize handlers but no sort click.
            for (int i = 0; i < colNum; i++)
            {
                string cssWidth = "";
                // Header widths are written only when there are no data rows, because the data
                // cells carry the widths otherwise. For example, with widthType "1" and
                // columnWidth "30" the header cell gets style='width:30%'.
                if ((rowNum == 0) && (widthType[i] != null) && (columnWidth[i] != null))
                {
                    if (widthType[i].Trim() == "0" && columnWidth[i] != "0")
                    {
                        cssWidth = " style='width:" + columnWidth[i] + "'";
                    }
                    else if (widthType[i].Trim() == "1" && columnWidth[i] != "0")
                    {
                        cssWidth = " style='width:" + columnWidth[i] + "%'";
                    }
                }

                if (isVisible[i])
                {
                    if (sortType[i] != (int)EnumSortType.enumNone)
                    {
                        // The footer is read here without a null check, so reaching this branch
                        // needs a source, which Render guarantees by calling SetGridHead only when
                        // source is set.
                        if ((rowNum > 1 || GetFooterInfo(this.source).GetTotalPages() > 1))
                        {
                            // num becomes the position of the column whose index equals the
                            // current sort column, with the last match winning, and stays 0 when
                            // none matches. It is passed to the client showimg and hiddenimg calls
                            // to show or hide that column's arrow.
                            int num = 0;
                            for (int j = 0; j < columnIndex.Length; j++)
                            {
                                if (GetFooterInfo(this.source) != null && columnIndex[j].ToString() != null && columnIndex[j].ToString() != "" && source.GetSortColumnIndex() == columnIndex[j].ToString().Trim())
                                {
                                    num = j;
                                }
                            }
                            // nAsc tells the client TDclick whether to sort as text (0) or by
                            // number (1), and selects the suffix family written into
                            // txtSortExpression below.
                            int nAsc;
                            if(sortDataType[i] == (int)EnumDataType.enumString)
                                nAsc = 0;
                            else
                                nAsc = 1;
                            // The currently sorted column also writes its expression into
                            // txtSortExpression, looked up on the Page first and then on the
                            // Parent. For example, column index 3 with enumAsc on a string column
                            // gives "3,ASC", and with enumDescByNum on a numeric column gives
                            // "3,DESCBYNUM".
                            if (source.GetSortColumnIndex() == columnIndex[i].ToString().Trim())
                            {
                                output.Write("<TD title='Sort " + Common.SetString(friendlyName[i]) + "'  align=\"left\" " + cssWidth +
                                    " onclick=\"TDclick(this,'" + columnIndex[i] + "','" + nAsc + "','" + sortControlID + "')\" onmousedown=\"MouseDownToResize(this)\""+
                                    " onmousemove=\"showimg(this," + num + ")\" onmouseup=\"MouseUpToResize(this)\" onmouseout=\"hiddenimg(this," + num + ")\">"
                                    + "<NOBR>");
                                if (nAsc == 0)
                                {
                                    if (this.Page.FindControl("txtSortExpression") != null)
                                    {
                                        ((TextBox)this.Page.FindControl("txtSortExpression")).Text = columnIndex[i].ToString().Trim() + (sortType[i] == (int)EnumSortType.enumAsc ? ",ASC" : ",DESC");
                                    }
                                    else if (this.Parent.FindControl("txtSortExpression") != null)
                                    {
                                        ((TextBox)this.Parent.FindControl("txtSortExpression")).Text = columnIndex[i].ToString().Trim() + (sortType[i] == (int)EnumSortType.enumAsc ? ",ASC" : ",DESC");
                                    }
                                }
                                else
                                {
                                    if (this.Page.FindControl("txtSortExpression") != null)
                                    {
                                        ((TextBox)this.Page.FindControl("txtSortExpression")).Text = columnIndex[i].ToString().Trim() + (sortType[i] == (int)EnumSortType.enumAscByNum ? ",ASCBYNUM" : ",DESCBYNUM");
                                    }
                                    else if (this.Parent.FindControl("txtSortExpression") != null)
                                    {
                                        ((TextBox)this.Parent.FindControl("txtSortExpression")).Text = columnIndex[i].ToString().Trim() + (sortType[i] == (int)EnumSortType.enumAscByNum ? ",ASCBYNUM" : ",DESCBYNUM");
                                    }
                                }
                            }
                            else
                            {
                                output.Write("<TD title='Sort " + Common.SetString(friendlyName[i]) + "' align=\"left\" " + cssWidth +
                                    " onclick=\"TDclick(this,'" + columnIndex[i] + "','" + nAsc + "','" + sortControlID + "')\" onmousedown=\"MouseDownToResize(this)\""+
                                    " onmousemove=\"showimg(this," + num + ")\" onmouseup=\"MouseUpToResize(this)\" onmouseout=\"hiddenimg(this," + num + ")\">"
                                    + "<NOBR>");
                            }
                            output.Write("<A  style='CURSOR: hand;TEXT-ALIGN: center' >" + Common.SetString(friendlyName[i]));

                            
                            GridFooter footer = new GridFooter();
                            //添加sort的对应箭头图片
                            if ((sortType[i] == (int)EnumSortType.enumAsc) || (sortType[i] == (int)EnumSortType.enumAscByNum))
                            {
                                if (GetFooterInfo(this.source) != null)
                                {
                                    if (source.GetSortColumnIndex() != "")
                                    {
                                        if (source.GetSortColumnIndex() == columnIndex[i].ToString().Trim())
                                        {
                                            output.Write(string.Format("<img width=\"10\" id=\"linkbutton\" src=\"{0}Images/dn.gif\">",GetPath()));
                                        }
                                        else
                                        {
                                            output.Write(string.Format("<img style=\"DISPLAY:none\" id=\"linkbutton\" src=\"{0}Images/dn.gif\">", GetPath()));
                                        }
                                    }
                                    else
                                    {
                                        output.Write(string.Format("<img width=\"10\" id=\"linkbutton\" src=\"{0}Images/dn.gif\">", GetPath()));
                                    }
                                }
                            }
                            if ((sortType[i] == (int)EnumSortType.enumDesc) || (sortType[i] == (int)EnumSortType.enumDescByNum))
                            {
                                if (GetFooterInfo(source) != null)
                                {
                                    if (source.GetSortColumnIndex() != "")
                                    {
                                        if (source.GetSortColumnIndex() == columnIndex[i].ToString().Trim())
                                        {
                                            output.Write(string.Format("<img width=\"10\" id=\"linkbutton\" src=\"{0}Images/up.gif\" >", GetPath()));
                                        }
                                        else
                                        {
                                            output.Write(string.Format("<img style=\"DISPLAY:none\" id=\"linkbutton\" src=\"{0}Images/up.gif\" >", GetPath()));
                                        }
                                    }
                                    else
                                    {
                                        output.Write(string.Format("<img width=\"10\" id=\"linkbutton\" src=\"{0}Images/up.gif\" >", GetPath()));
                                    }
                                }
                            }
                            output.Write("</A>");
                            output.Write("</NOBR></TD>");
                            // continue skips the shared closing tags below, because this branch
                            // has already closed its own NOBR and TD.
                            continue;
                        }
                    }
                    //没有排序要求，可以被拖动
                    if ((sortType[i] == (int)EnumSortType.enumNone) || (rowNum <= 1))
                    {
                        output.Write("<TD align=\"left\" " + cssWidth
                            +" onmousedown=\"MouseDownToResize(this)\" onmousemove=\"MouseMoveToResize(this)\" onmouseup=\"MouseUpToResize(this)\">");
                        output.Write("<NOBR>");
                        output.Write(Common.SetString(friendlyName[i]));
                    }
                }
                else
                {
                    // Placeholder cell for a hidden column; it keeps the header aligned with data
                    // cells at the same position.
                    output.Write("<TD style='display:none'>");
                    output.Write("<NOBR>");
                }
                output.Write("</NOBR></TD>");
            }
        }
        #endregion        
        #region 向表格中填入数据
        /// <summary>
        /// 向表格中填入数据
        /// </summary>
        /// <param name="rowcount"></param>
        /// <param name="columncount"></param>
        /// <param name="output"></param>
        private void SetGridValue(int rowcount, int columncount, HtmlTextWriter output)
        {
            // Writes one TR per DataTable row and one TD per header column, choosing the cell
            // content by displayFormat. While doing so it reads client state posted back in the
            // hidden boxes and rewrites them with the values this render shows. The columncount
            // argument is not read; the column loop uses colNum.
            idArray = new string[rowcount];
            string getvalue = "";
            // Makes sure RadioValue is read and cleared only once per render, on the first row,
            // even when several radio columns exist.
            bool flagConstructRadioAraay = true;
            // Stays "false" without a picker column. Otherwise it becomes "true*" followed by the
            // first picker column's position, for example "true*2", and is passed to the client
            // dblRow handler on every row.
            string isReallyReadOnly = "false";//是否真正的readOnly

            for (int i = 0; i < rowcount; i++)
            {
                for (int k = 0; k < colNum; k++)
                {
                    if (displayFormat[k] == (int)EnumDisplayFormat.enumPicker)
                    {
                        isReallyReadOnly = "true"+"*"+k.ToString();
                        break;
                    }
                }

                // issueId stays 0 if creating or reading IssueGridParameter throws. A row whose
                // key, read through columnIndex[0], equals that number as text gets the #FDEFDD
                // background so it stands out.
                long issueId = 0;
                try
                {
                    IssueGridParameter issueGridPara=new IssueGridParameter();
                    issueId = issueGridPara.IssueId;//editTable不会promt报错保存信息
                }
                catch{ }

                //只选择一行进行操作
                if (i % 2 == 0)
                {
                    // Even rows use DataGrid_ItemStyle and odd rows DataGrid_AlternatingStyle, so
                    // row 0 is an item row and row 1 an alternating row. Each row gets client
                    // handlers for hover, click and double-click.
                    if (Common.SetString(valueDataTable.Rows[i][columnIndex[0]].ToString()) == issueId.ToString())
                    {
                        output.Write("<TR class='DataGrid_ItemStyle' style='background-color:#FDEFDD' onmousemove=\"moveChangeRowColor(this)\" onclick=\"clickChangeRowColor(this)\" ondblClick=\"dblRow(this,'" + isReallyReadOnly + "')\">");
                    }
                    else
                    {
                        output.Write("<TR class='DataGrid_ItemStyle' onmousemove=\"moveChangeRowColor(this)\" onclick=\"clickChangeRowColor(this)\" ondblClick=\"dblRow(this,'" + isReallyReadOnly + "')\">");
                    }
                }
                else
                {
                    if (Common.SetString(valueDataTable.Rows[i][columnIndex[0]].ToString()) == issueId.ToString())
                    {
                        output.Write("<TR class='DataGrid_AlternatingStyle' style='background-color:#FDEFDD' onmousemove=\"moveChangeRowColor(this)\" onclick=\"clickChangeRowColor(this)\" ondblClick=\"dblRow(this,'" + isReallyReadOnly + "')\">");
                    }
                    else
                    {
                        output.Write("<TR class='DataGrid_AlternatingStyle' onmousemove=\"moveChangeRowColor(this)\" onclick=\"clickChangeRowColor(this)\" ondblClick=\"dblRow(this,'" + isReallyReadOnly + "')\">");
                    }
                }
                for (int j = 0; j < colNum; j++)
                {
                    string cssWidth = "";
                    // Data cells use the same width rule as the header, but they apply it on every
                    // render rather than only when the grid is empty.
                    if ((widthType[j] != null) && (columnWidth[j] != null))
                    {
                        if (widthType[j].Trim() == "0" && columnWidth[j] != "0")
                        {
                            cssWidth = " style='width:" + columnWidth[j] + "'";
                        }
                        else if (widthType[j].Trim() == "1" && columnWidth[j] != "0")
                        {
                            cssWidth = " style='width:" + columnWidth[j] + "%'";
                        }
                    }
                    if (isVisible[j])
                    {
                        // Cells are top-aligned, and horizontal alignment defaults to left when
                        // the column has no alignment set.
                        if (columnAlign[j] == null || columnAlign[j] == "")
                        {
                            output.Write("<TD valign=top align=\"left\"" + cssWidth + ">");
                        }
                        else
                        {
                            output.Write("<TD valign=top align=\"" + columnAlign[j] + "\"" + cssWidth + ">");
                        }
                    }
                    else
                    {
                        output.Write("<TD style='display:none'>");
                    }

                    // A display format not listed here leaves the cell empty, apart from its TD
                    // tags.
                    switch (displayFormat[j])
                    {

                        // A visible plain-text column is written through DisplayMultiLineString. A
                        // hidden one is written as a hidden input with id caption plus column
                        // position, so client script can still read the value.
                        case (int)EnumDisplayFormat.enumPlainText:
                            //default string type,multi-line
                            if (isVisible[j])
                            {
                                output.Write(Common.DisplayMultiLineString(valueDataTable.Rows[i][columnIndex[j]].ToString()));
                            }
                            else
                            {
                                output.Write("<input style=\"display:none\" type=\"hidden\" id='" + friendlyName[j] + j.ToString() + "' value='" + Common.SetString(valueDataTable.Rows[i][columnIndex[j]].ToString()) + "'>");
                            }

                            // flagReadKey is false only on the last row, which tells
                            // SetKeyValueArray to trim the trailing comma from the Key list.
                            bool flagReadKey = true;
                            if (i == rowcount - 1)
                            {
                                flagReadKey = false;
                            }

                            // Only the first display column, and only when the grid is not
                            // read-only, adds the row key to the Key box. This requires column 0
                            // to use the plain-text format for the Key list to be built at all.
                            if (j == 0 && !isReadOnly)
                            {
                                SetKeyValueArray(valueDataTable.Rows[i][columnIndex[0]].ToString(), flagReadKey, j, i);
                            }

                            break;
                        // The href is the URL built by GetLinkUrl followed by newUrlString. A
                        // target attribute is added only when the column has a link target.
                        case (int)EnumDisplayFormat.enumHyperLink:
                            //添加链接时能指定要打开窗口
                            string linkUrl = linkTarget[j];
                            if (linkUrl == null || linkUrl == "")
                            {
                                output.Write("<A id='" + friendlyName[j] + j.ToString() + "' href='" + GetLinkUrl(j, i) + newUrlString + "'>" + Common.DisplayMultiLineString(valueDataTable.Rows[i][columnIndex[j]].ToString()) + "</A>");
                            }
                            else
                            {
                                output.Write("<A id='" + friendlyName[j] + j.ToString() + "' href='" + GetLinkUrl(j, i) + newUrlString + "' target='" + linkUrl + "'>" + Common.DisplayMultiLineString(valueDataTable.Rows[i][columnIndex[j]].ToString()) + "</A>");
                            }
                            break;
                        // Image source URLs come from GetLinkUrl, so they include the row's
                        // parameters and a PageIndex query value.
                        case (int)EnumDisplayFormat.enumImage:
                            output.Write("<img id='" + friendlyName[j] + j.ToString() + "' src='" + GetLinkUrl(j, i) + "' disable>");
                            break;
                        case (int)EnumDisplayFormat.enumImageLink:
                            // With controlIndex -1 the link image is shown on every row. Otherwise
                            // it is shown only when the control column is 1, and a non-numeric
                            // control value makes Convert.ToInt32 throw a FormatException.
                            if (Convert.ToInt32(controlIndex[j])==-1 || Convert.ToInt32(valueDataTable.Rows[i][controlIndex[j]].ToString()) == 1)
                            {
                                string tempUrl = GetLinkUrl(j, i);
                                string setColumnLinkStr;
                                setColumnLinkStr = "<A title='" + Common.SetString(friendlyName[j]) + "' href='" + tempUrl + newUrlString
                                    + "'><img src= \"" + imageLinkUrl[j]
                                    + "\" ></A>";
                                output.Write(setColumnLinkStr);
                            }
                            break;
                        case (int)EnumDisplayFormat.enumMultiLinePlainText:
                            // Each piece separated by the big separator goes inside its own NOBR,
                            // with BR between pieces. For example, two pieces A and B render as
                            // <NOBR>A</NOBR><BR><NOBR>B</NOBR>.
                            string[] tempStrList = Common.SplitString(valueDataTable.Rows[i][columnIndex[j]].ToString(), this.bigSeparator);
                            if (tempStrList != null)
                            {
                                if (tempStrList.Length > 0)
                                {
                                    for (int strIndex = 0; strIndex < tempStrList.Length; strIndex++)
                                    {
                                        if (strIndex == 0)
                                        {
                                            output.Write("<NOBR>");
                                            output.Write(Common.DisplayMultiLineString(tempStrList[strIndex]));
                                            output.Write("</NOBR>");
                                        }
                                        else
                                        {
                                            output.Write("<BR>");
                                            output.Write("<NOBR>");
                                            output.Write(Common.DisplayMultiLineString(tempStrList[strIndex]));
                                            output.Write("</NOBR>");

                                        }
                                    }
                                }
                            }
                            break;
                        case (int)EnumDisplayFormat.enumCheckBox:
                            //这里需要对checkbox进行处理 1.在初始载入表单的时候，写入InputHidden 2.postback 时，要增加step1 里面选中的记录 3.选中的记录值放入hidden里面
                            string chekboxValue = Common.FilterHtmlAndScript(valueDataTable.Rows[i][columnIndex[j]].ToString());
                            if (this.Page.IsPostBack)
                            {
                                //原因：如果改变是在child table中，这里需要特殊处理。在应用程序里加一个ParentControl
                                if (this.Parent.FindControl("checkBoxValue") != null && ((TextBox)this.Parent.FindControl("checkBoxValue")).Text != "")
                                {
                                    if (i == 0)
                                    {
                                        getvalue = ((TextBox)this.Parent.FindControl("checkBoxValue")).Text;
                                        ((TextBox)this.Parent.FindControl("checkBoxValue")).Text = "";
                                    }
                                    // getvalue is one variable shared by the checkbox, radio and
                                    // drop-down branches, so a later branch that re-reads its own
                                    // hidden box on row 0 replaces what an earlier one stored.
                                    string[] allvalue = getvalue.Split(',');
                                    for (int arrayindex = 0; arrayindex < allvalue.Length; arrayindex++)//对每行进行判断
                                    {
                                        if (valueDataTable.Rows[i][columnIndex[0]].ToString() == allvalue[arrayindex].Split('|')[0])
                                        {
                                            chekboxValue = allvalue[arrayindex].Split('|')[1];//如果true或false相同的话
                                            break;
                                        }
                                    }
                                }
                                else if (this.Page.FindControl("checkBoxValue") != null && ((TextBox)this.Page.FindControl("checkBoxValue")).Text != "")
                                {
                                    if (i == 0)
                                    {
                                        getvalue = ((TextBox)this.Page.FindControl("checkBoxValue")).Text;
                                        ((TextBox)this.Page.FindControl("checkBoxValue")).Text = "";
                                    }
                                    string[] allvalue = getvalue.Split(',');
                                    for (int arrayindex = 0; arrayindex < allvalue.Length; arrayindex++)//对每行进行判断
                                    {
                                        if (valueDataTable.Rows[i][columnIndex[0]].ToString() == allvalue[arrayindex].Split('|')[0])
                                        {
                                            chekboxValue = allvalue[arrayindex].Split('|')[1];//如果true或false相同的话
                                            break;
                                        }
                                    }
                                }
                            }
                            // Only "true" and "false", compared without case, produce a checkbox.
                            // Any other value leaves the cell empty, but it is still recorded in
                            // checkBoxValue below.
                            if (chekboxValue.ToLower() == "true")
                            {
                                string thiskey = valueDataTable.Rows[i][0].ToString();
                                
                                if (childControlChageType)//当前单元格可以正常状态下给点增加事件
                                {
                                    // With postback mode on, changeCheck also receives the hidden
                                    // button's ID so the client can trigger that button and raise
                                    // CheckBoxClick on the server.
                                    if (isPostBackCheckBoxClick)
                                    {
                                        output.Write("<input type=\"checkbox\" onclick=\"changeCheck(this," + i + ",'" + btnPostBackCheckBoxID + "')\" checked=\"true\">");
                                    }
                                    else
                                    {
                                        output.Write("<input type=\"checkbox\" onclick=\"changeCheck(this," + i + ")\" checked=\"true\">");
                                    }
                                }
                                else
                                {
                                    if (isPostBackCheckBoxClick)
                                    {
                                        output.Write("<input type=\"checkbox\" Disabled=\"false\" onclick=\"changeCheck(this," + i + ",'" + btnPostBackCheckBoxID + "')\" checked=\"true\">");
                                    }
                                    else
                                    {
                                        output.Write("<input type=\"checkbox\" Disabled=\"false\" onclick=\"changeCheck(this," + i + ")\" checked=\"true\">");
                                    }
                                }
                            }
                            else if (chekboxValue.ToLower() == "false")
                            {
                                string thiskey = valueDataTable.Rows[i][0].ToString();
                                if (childControlChageType)
                                {
                                    if (isPostBackCheckBoxClick)
                                    {
                                        output.Write("<input type=\"checkbox\" onclick=\"changeCheck(this," + i + ",'" + btnPostBackCheckBoxID + "')\">");
                                    }
                                    else
                                    {
                                        output.Write("<input type=\"checkbox\" onclick=\"changeCheck(this," + i + ")\">");
                                    }
                                }
                                else
                                {
                                    if (isPostBackCheckBoxClick)
                                    {
                                        output.Write("<input type=\"checkbox\" Disabled=\"false\" onclick=\"changeCheck(this," + i + ",'" + btnPostBackCheckBoxID + "')\">");
                                    }
                                    else
                                    {
                                        output.Write("<input type=\"checkbox\" Disabled=\"false\" onclick=\"changeCheck(this," + i + ")\">");
                                    }
                                }
                            }
                            // False only on the last row, so SetCheckBoxValueArray drops the
                            // trailing comma and leaves a clean "key|state" list.
                            bool flagConstructCheckboxAraay = true;//结束字符串连接
                            if (i == rowcount - 1)
                            {
                                flagConstructCheckboxAraay = false;
                            }
                            // In read-only mode checkBoxValue is not rebuilt, which also leaves
                            // the oldcheckBoxValue snapshot taken at the end of Render with
                            // nothing new.
                            if (!isReadOnly)
                            {
                                SetCheckBoxValueArray(chekboxValue, valueDataTable.Rows[i][columnIndex[0]].ToString(), flagConstructCheckboxAraay);
                            }
                            break;
                        case (int)EnumDisplayFormat.enumPicker:
                            // The hidden input carries "id,name" for the row, taken from the
                            // positions in pickerValue, next to a Select button that calls the
                            // client AddItem.
                            output.Write("<input type=\"hidden\" value=\"" + GetIdAndName(j, i) + "\">");
                            output.Write(" <input type='button' id='" + friendlyName[j] + j.ToString() + "' class='Button' onclick='AddItem(this)' value='Select'> ");
                            break;
                        case (int)EnumDisplayFormat.enumMultiLineLinkText:
                            // Each big-separator piece is split again by the small separator. The
                            // first sub-value is shown, followed by a (Del) link built by
                            // GetMultiLineLinkUrl for that piece's position. Pieces whose first
                            // sub-value is blank are skipped, and a BR goes before every piece
                            // after the first.
                            string allString =valueDataTable.Rows[i][columnIndex[j]].ToString().Trim();
                            string[] allStringList = Common.SplitString(allString,this.bigSeparator);
                            if (allString != "" && allStringList != null && allStringList.Length > 0)
                            {
                                if (allStringList[0] != null || allStringList[0] != "")
                                {
                                    for (int strIndex = 0; strIndex < allStringList.Length; strIndex++)
                                    {
                                        string[] thisStringList = Common.SplitString(allStringList[strIndex].ToString(), this.smallSeparator);
                                        if (thisStringList[0].Trim() != "" && thisStringList != null && thisStringList.Length > 0)
                                        {
                                            if (strIndex > 0)//从第一个分行显示内容
                                            {
                                                output.Write("<BR>");
                                            }
                                            output.Write("<NOBR>");
                                            output.Write(Common.SetString(thisStringList[0]));
                                            output.Write("</NOBR>");
                                            output.Write("&nbsp;<A id='" + friendlyName[j] + strIndex.ToString() + "' href='" + GetMultiLineLinkUrl(j, i, strIndex) + newUrlString + "'>(Del)</A>");
                                        }
                                    }
                                }
                                else
                                {
                                    if (allStringList.Length > 1)
                                    {
                                        for (int strIndex = 1; strIndex < allStringList.Length; strIndex++)
                                        {
                                            if (strIndex > 1)
                                            {
                                                output.Write("<BR>");
                                            }
                                            output.Write(HttpUtility.HtmlEncode(allStringList[strIndex]));
                                        }
                                    }
                                }
                            }
                            break;
                        case (int)EnumDisplayFormat.enumRadio:
                            // On postback RadioValue holds one group per row, separated by '#',
                            // each group being a comma list of "key|state" entries. The key is the
                            // row key joined directly with the column index, so row key 7 in
                            // column index 3 gives "73". Row i reads group i by position, and a
                            // matching entry such as "73|true" overrides the stored value.
                            string radioValue = Common.FilterHtmlAndScript(valueDataTable.Rows[i][columnIndex[j]].ToString());
                            string radioValueResult = radioValue;
                            isHaveRadioBox = true;
                            if (this.Page.IsPostBack)
                            {
                                //原因：如果改变是在child table中，这里需要特殊处理。在应用程序里加一个ParentControl
                                if (this.Parent.FindControl("RadioValue") != null && ((TextBox)this.Parent.FindControl("RadioValue")).Text != "")
                                {
                                    if (i == 0)
                                    {
                                        // The box is read and cleared only on the first row and
                                        // only once. With a parent control, it is read inside the
                                        // container named by preID.
                                        if (flagConstructRadioAraay)
                                        {
                                            if (this.isHaveParentControl)
                                            {
                                                getvalue = ((TextBox)this.Page.FindControl(preID).FindControl("RadioValue")).Text;
                                                ((TextBox)this.Page.FindControl(preID).FindControl("RadioValue")).Text = "";
                                                flagConstructRadioAraay = false;
                                            }
                                            else
                                            {
                                                getvalue = ((TextBox)this.Page.FindControl("RadioValue")).Text;
                                                ((TextBox)this.Page.FindControl("RadioValue")).Text = "";
                                                flagConstructRadioAraay = false;
                                            }
                                        }
                                    }
                                    string[] allRadioInputvalue = getvalue.Split('#');
                                    if (i < allRadioInputvalue.Length)//取得单选框初始化时的值
                                    {
                                        string[] oneRadioInputValue;
                                        string radioKey;
                                        for (int arrayindex = 0; arrayindex < allRadioInputvalue[i].Split(',').Length; arrayindex++)
                                        {
                                            radioKey = "";
                                            radioKey = valueDataTable.Rows[i][columnIndex[0]].ToString() + columnIndex[j].ToString();
                                            oneRadioInputValue = allRadioInputvalue[i].Split(',');
                                            if (radioKey == oneRadioInputValue[arrayindex].Split('|')[0])
                                            {
                                                radioValueResult = oneRadioInputValue[arrayindex].Split('|')[1];//如果true或false相同的话
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (this.Page.FindControl("RadioValue") != null && ((TextBox)this.Page.FindControl("RadioValue")).Text != "")
                                {
                                    if (i == 0)
                                    {
                                        if (flagConstructRadioAraay)
                                        {
                                            if (this.isHaveParentControl)
                                            {
                                                getvalue = ((TextBox)this.Page.FindControl(preID).FindControl("RadioValue")).Text;
                                                ((TextBox)this.Page.FindControl(preID).FindControl("RadioValue")).Text = "";
                                                flagConstructRadioAraay = false;
                                            }
                                            else
                                            {
                                                getvalue = ((TextBox)this.Page.FindControl("RadioValue")).Text;
                                                ((TextBox)this.Page.FindControl("RadioValue")).Text = "";
                                                flagConstructRadioAraay = false;
                                            }
                                        }
                                    }
                                    string[] allRadioInputvalue = getvalue.Split('#');
                                    if (i < allRadioInputvalue.Length)//取得单选框初始化时的值
                                    {
                                        string[] oneRadioInputValue;
                                        string radioKey;
                                        for (int arrayindex = 0; arrayindex < allRadioInputvalue[i].Split(',').Length; arrayindex++)
                                        {

                                            radioKey = "";
                                            radioKey = valueDataTable.Rows[i][columnIndex[0]].ToString() + columnIndex[j].ToString();
                                            oneRadioInputValue = allRadioInputvalue[i].Split(',');
                                            if (radioKey == oneRadioInputValue[arrayindex].Split('|')[0])
                                            {
                                                radioValueResult = oneRadioInputValue[arrayindex].Split('|')[1];//如果true或false相同的话
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // parentParam tells the client changeRadioChecked which container
                            // holds RadioValue, or "none" for the page. After the radio is
                            // written, ",key|true" is appended to RadioValue; SetRadioValue later
                            // regroups that flat list into the '#' form that this branch reads on
                            // the next postback.
                            if (radioValueResult.ToLower() == "true")
                            {
                                string parentParam = "";
                                if (this.isHaveParentControl)
                                {
                                    parentParam = this.preID;
                                }
                                else
                                {
                                    parentParam = "none";
                                }
                                string radioChickedValue = valueDataTable.Rows[i][columnIndex[0]].ToString() + columnIndex[j].ToString();
                                if (childControlChageType)//允许当前单元格状态
                                {
                                    output.Write("<input type=\"radio\" onclick=\"changeRadioChecked(this," + i + ",'" + parentParam + "'," + radioChickedValue + ")\" id=\"" + friendlyName[j] + j.ToString() + "\" checked=\"true\">");
                                }
                                else
                                {
                                    output.Write("<input type=\"radio\" Disabled=\"false\" onclick=\"changeRadioChecked(this," + i + ",'" + parentParam + "'," + radioChickedValue + ")\" id=\"" + friendlyName[j] + j.ToString() + "\" checked=\"true\">");
                                }

                                if (this.isHaveParentControl)
                                {
                                    TextBox radioTextBox = (TextBox)this.Page.FindControl(preID).FindControl("RadioValue");
                                    string str = radioTextBox.Text;
                                    radioTextBox.Text = str + "," + valueDataTable.Rows[i][columnIndex[0]].ToString() + columnIndex[j].ToString() + "|true";
                                }
                                else
                                {
                                    TextBox radioTextBox = (TextBox)this.Page.FindControl("RadioValue");
                                    string str = radioTextBox.Text;
                                    radioTextBox.Text = str + "," + valueDataTable.Rows[i][columnIndex[0]].ToString() + columnIndex[j].ToString() + "|true";
                                }

                            }
                            else if (radioValueResult.ToLower() == "false")
                            {
                                // Mirrors the checked branch, writing an unchecked radio and
                                // appending a "|false" entry, so every rendered radio ends up in
                                // RadioValue.
                                string parentParam = "";
                                if (this.isHaveParentControl)
                                {
                                    parentParam = this.preID;
                                }
                                else
                                {
                                    parentParam = "none";
                                }
                                string radioChickedValue = valueDataTable.Rows[i][columnIndex[0]].ToString() + columnIndex[j].ToString();
                                if (childControlChageType)//当前单元格允许状态
                                {
                                    output.Write("<input type=\"radio\" onclick=\"changeRadioChecked(this," + i + ",'" + parentParam + "'," + radioChickedValue + ")\" id=\"" + friendlyName[j] + j.ToString() + "\">");
                                }
                                else
                                {
                                    output.Write("<input type=\"radio\" Disabled=\"false\" onclick=\"changeRadioChecked(this," + i + ",'" + parentParam + "'," + radioChickedValue + ")\" id=\"" + friendlyName[j] + j.ToString() + "\">");
                                }
                                if (this.isHaveParentControl)
                                {
                                    TextBox radioTextBox = (TextBox)this.Page.FindControl(preID).FindControl("RadioValue");
                                    string str = radioTextBox.Text;
                                    radioTextBox.Text = str + "," + valueDataTable.Rows[i][0].ToString() + columnIndex[j].ToString() + "|false";
                                }
                                else
                                {
                                    TextBox radioTextBox = (TextBox)this.Page.FindControl("RadioValue");
                                    string str = radioTextBox.Text;
                                    radioTextBox.Text = str  + "," + valueDataTable.Rows[i][0].ToString() + columnIndex[j].ToString() + "|false";
                                }
                            }
                            break;
                        case (int)EnumDisplayFormat.enumDropDownList:
                            // On postback DropDownListValueInGrid holds "key|value" pairs
                            // separated by commas. Row 0 copies them into getvalue and clears the
                            // box, and each row takes the value paired with its own key. For
                            // example, "12|1,15|2" selects value 2 for row key 15.
                            string dropDownListValue = Common.FilterHtmlAndScript(valueDataTable.Rows[i][columnIndex[j]].ToString());
                            if (this.Page.IsPostBack)
                            {
                                //原因：如果改变是在child table中，这里需要特殊处理。在应用程序里加一个ParentControl
                                if (this.Parent.FindControl("DropDownListValueInGrid") != null && ((TextBox)this.Parent.FindControl("DropDownListValueInGrid")).Text != "")
                                {
                                    if (i == 0)
                                    {
                                        getvalue = ((TextBox)this.Parent.FindControl("DropDownListValueInGrid")).Text;
                                        ((TextBox)this.Parent.FindControl("DropDownListValueInGrid")).Text = "";
                                    }
                                    string[] allvalue = getvalue.Split(',');
                                    for (int arrayindex = 0; arrayindex < allvalue.Length; arrayindex++)//对每行进行判断
                                    {
                                        if (valueDataTable.Rows[i][columnIndex[0]].ToString() == allvalue[arrayindex].Split('|')[0])
                                        {
                                            dropDownListValue = allvalue[arrayindex].Split('|')[1];
                                            break;
                                        }
                                    }
                                }
                                else if (this.Page.FindControl("DropDownListValueInGrid") != null && ((TextBox)this.Page.FindControl("DropDownListValueInGrid")).Text != "")
                                {
                                    if (i == 0)
                                    {
                                        getvalue = ((TextBox)this.Page.FindControl("DropDownListValueInGrid")).Text;
                                        ((TextBox)this.Page.FindControl("DropDownListValueInGrid")).Text = "";
                                    }
                                    string[] allvalue = getvalue.Split(',');
                                    for (int arrayindex = 0; arrayindex < allvalue.Length; arrayindex++)//对每行进行判断
                                    {
                                        if (valueDataTable.Rows[i][columnIndex[0]].ToString() == allvalue[arrayindex].Split('|')[0])
                                        {
                                            dropDownListValue = allvalue[arrayindex].Split('|')[1];
                                            break;
                                        }
                                    }
                                }
                            }
                            // SetDropDownListValue both returns the select markup and appends this
                            // row's key and value to DropDownListValueInGrid.
                            output.Write(SetDropDownListValue(dropDownListValue, valueDataTable.Rows[i][columnIndex[0]].ToString(), i));
                            break;
                        case (int)EnumDisplayFormat.enumOrder:
                            // With a single row no arrows are written. The first row gets only a
                            // down arrow (changeRowSeat with 0), the last row only an up arrow
                            // (with 1), and middle rows get both.
                            if (rowcount > 1)
                            {
                                if (i == 0 && rowcount > 1)
                                {
                                    output.Write("<A style='CURSOR: hand' onclick='changeRowSeat(\"" + i + "\",0)'><img src='" + GetPath() + "Images/dn.gif' ></A>");
                                }
                                else if (i == rowcount - 1)
                                {
                                    output.Write("<A style='CURSOR: hand' onclick='changeRowSeat(\"" + i + "\",1)'><img src='" + GetPath() + "Images/up.gif' ></A>");
                                }
                                else
                                {
                                    output.Write("<A style='CURSOR: hand' onclick='changeRowSeat(\"" + i + "\",0)'><img src='" + GetPath() + "Images/dn.gif'></A>");
                                    output.Write("<A style='CURSOR: hand' onclick='changeRowSeat(\"" + i + "\",1)'><img src='" + GetPath() + "Images/up.gif'></A>");
                                }
                            }
                            break;
                        case (int)EnumDisplayFormat.enumHttp:
                            // The href is passed through Common.GetUrl and attribute-encoded, the
                            // visible text is HTML-encoded, and the link opens in a new window.
                            // The element ID uses the row index rather than the column position.
                            output.Write("<A id=\"" + friendlyName[j] + i.ToString() + "\" href='" + HttpUtility.HtmlAttributeEncode(Common.GetUrl(valueDataTable.Rows[i][columnIndex[j]].ToString())) + "' target='_blank' style='CURSOR: hand;'>" + HttpUtility.HtmlEncode(valueDataTable.Rows[i][columnIndex[j]].ToString()) + "</A>");
                            break;
                        case (int)EnumDisplayFormat.enumTextBox:
                            // The key and value are filtered before being placed in the input and
                            // in the hidden box. The onblur handler receives the key, the column
                            // position and, for nested grids, preID.
                            string thisKey = Common.FilterHtmlAndScript(valueDataTable.Rows[i][columnIndex[0]].ToString());
                            string textBoxValue = Common.FilterHtmlAndScript(valueDataTable.Rows[i][columnIndex[j]].ToString());
                            if (isHaveParentControl)
                            {
                                output.Write("<input type='text' class='ShortTextBox' onblur=changeTextBox(this,'" + thisKey + "','" + j + "','" + preID + "') id='" + friendlyName[j] + j.ToString() + "' value='" + textBoxValue + "'>");
                            }
                            else
                            {
                                output.Write("<input type='text' class='ShortTextBox' onblur=changeTextBox(this,'" + thisKey + "','" + j + "') id='" + friendlyName[j] + j.ToString() + "' value='" + textBoxValue + "'>");
                            }

                            // TextBoxValueInGrid, cleared at the start of Render, collects
                            // "column*key~value" entries separated by commas. For example, column
                            // 4, key 12 and value abc give "4*12~abc". On row 0 a comma is added
                            // first only when an earlier text-box column has already written an
                            // entry.
                            TextBox hiddenTextBox = null;
                            if (isHaveParentControl)
                            {
                                hiddenTextBox = (TextBox)this.Page.FindControl(preID).FindControl("TextBoxValueInGrid");
                            }
                            else
                            {
                                hiddenTextBox = (TextBox)this.Page.FindControl("TextBoxValueInGrid");
                            }
                            if (i == 0 && hiddenTextBox != null)
                            {
                                if (hiddenTextBox.Text != "")
                                {
                                    hiddenTextBox.Text += ",";
                                }
                                hiddenTextBox.Text += j + "*" + thisKey + "~" + textBoxValue;
                            }
                            else if (hiddenTextBox != null)
                            {
                                hiddenTextBox.Text += "," + j + "*" + thisKey + "~" + textBoxValue;
                            }
                            break;
                        case (int)EnumDisplayFormat.enumImageAndPlainText:
                            output.Write("<nobr>");
                            //1.先显示状态图片。
                            if (Convert.ToInt32(controlIndex[j]) == -1 || Convert.ToInt32(valueDataTable.Rows[i][controlIndex[j]].ToString()) == 1)
                            {
                                string setColumnImage = "<img src= \"" + imageLinkUrl[j] + "\" align=\"texttop\">";
                                output.Write(setColumnImage);
                            }
                            else if (Convert.ToInt32(valueDataTable.Rows[i][controlIndex[j]].ToString()) == 0)
                            {
                                string setColumnImage = "<img src= \"" + GetPath() + "Images/Blank.gif\" align=\"texttop\">";
                                output.Write(setColumnImage);
                            }
                            //2.显示和图片相关的字符串
                            output.Write(Common.DisplayMultiLineString(valueDataTable.Rows[i][columnIndex[j]].ToString()));
                            output.Write("</nobr>");
                            break;
                        case (int)EnumDisplayFormat.enumImageAndTextLink:
                            output.Write("<nobr>");

                            // Same image rule as the image-and-text format, followed by a link
                            // built like the hyperlink format, with a target only when one is set.
                            if (Convert.ToInt32(controlIndex[j]) == -1 || Convert.ToInt32(valueDataTable.Rows[i][controlIndex[j]].ToString()) == 1)
                            {
                                string setColumnImage = "<img src= \"" + imageLinkUrl[j] + "\" align=\"texttop\">";
                                output.Write(setColumnImage);
                            }
                            else if (Convert.ToInt32(valueDataTable.Rows[i][controlIndex[j]].ToString()) == 0)
                            {
                                string setColumnImage = "<img src= \"" + GetPath() + "Images/Blank.gif\" align=\"texttop\">";
                                output.Write(setColumnImage);
                            }

                            //添加可以链接时能指定要打开窗口
                            string stringLinkUrl = linkTarget[j];
                            if (stringLinkUrl == null || stringLinkUrl == "")
                            {
                                output.Write("<A id='" + friendlyName[j] + j.ToString() + "' href='" + GetLinkUrl(j, i) + newUrlString + "'>" + Common.DisplayMultiLineString(valueDataTable.Rows[i][columnIndex[j]].ToString()) + "</A>");
                            }
                            else
                            {
                                output.Write("<A id='" + friendlyName[j] + j.ToString() + "' href='" + GetLinkUrl(j, i) + newUrlString + "' target='" + stringLinkUrl + "'>" + Common.DisplayMultiLineString(valueDataTable.Rows[i][columnIndex[j]].ToString()) + "</A>");
                            }

                            output.Write("</nobr>");
                            break;
                    }
                    output.Write("</TD>");
                }
                output.Write("</TR>");
            }
        }
        #endregion
        #region 设置resio初始化时的值
        private void SetRadioValue()
        {
            // Runs after all rows. RadioValue then holds ",key|state,key|state..." with a leading
            // comma, which is dropped. The number of "true" entries is taken as the row count, and
            // the total divided by it gives the group length. For example,
            // ",73|true,74|false,83|false,84|true" gives 4 entries, 2 trues and groups of 2, so
            // the result is "73|true,74|false#83|false,84|true". With no "true" entries the box
            // ends up empty.
            string tempStr = "";
            if(isHaveParentControl)
            {
                tempStr = ((TextBox)this.Page.FindControl(preID).FindControl("RadioValue")).Text.Trim().Substring(1, ((TextBox)this.Page.FindControl(preID).FindControl("RadioValue")).Text.Trim().Length - 1);
            }
            else
            {
                tempStr = ((TextBox)this.Page.FindControl("RadioValue")).Text.Trim().Substring(1, ((TextBox)this.Page.FindControl("RadioValue")).Text.Trim().Length - 1);
            }
            string[] radioAllRows = tempStr.Split(',');
            int truelength = 0;
            int rowNumber;
            int raioVaueLength;
            string newEditRadioValue = "";
            for (int i = 0; i < radioAllRows.Length; i++)
            {
                if (radioAllRows[i].Split('|')[1] == "true")
                {
                    truelength++;
                }
            }
            rowNumber = truelength;
            // The division assumes one checked radio per row, so that the number of trues equals
            // the number of rows. Integer division drops any remainder entries.
            raioVaueLength = truelength > 0 ? radioAllRows.Length / truelength : 0;
            for (int rowIndex = 0; rowIndex < rowNumber; rowIndex++)
            {
                if (rowIndex > 0)
                {
                    newEditRadioValue += "#";
                }
                for (int raioVaueIndex = 0; raioVaueIndex < raioVaueLength; raioVaueIndex++)
                {
                    if (raioVaueIndex == 0)
                    {
                        newEditRadioValue += radioAllRows[rowIndex * raioVaueLength + raioVaueIndex].ToString();
                    }
                    else
                    {
                        newEditRadioValue += "," + radioAllRows[rowIndex * raioVaueLength + raioVaueIndex].ToString();
                    }
                }
            }
            if(isHaveParentControl)
            {
                ((TextBox)this.Page.FindControl(preID).FindControl("RadioValue")).Text = newEditRadioValue;
            }
            else
            {
                ((TextBox)this.Page.FindControl("RadioValue")).Text = newEditRadioValue;
            }
        }
        #endregion
        #region 取得表格的图标名字
        private string GetIdAndName(int col, int rows)
        {
            // For pickerValue "0,2", the result is the filtered text of DataTable column 0 and
            // column 2 of the row, joined by a comma. It is empty when the column has no picker
            // setting, and a non-numeric position makes int.Parse throw.
            string idAndName = "";
            if (pickerValue[col] != null)
            {
                string[] pickers = pickerValue[col].Split(',');
                //pickers[0]为id，pickers[1]为name
                string id = Common.FilterHtmlAndScript(valueDataTable.Rows[rows][int.Parse(pickers[0])].ToString());
                string name = Common.FilterHtmlAndScript(valueDataTable.Rows[rows][int.Parse(pickers[1])].ToString());
                idAndName = id + "," + name;
            }
            return idAndName;
        }
        #endregion
        #region 取得指定行、列的URL
        /// <summary>
        /// 取得指定行、列的URL,apply for Content Checker/Link column.
        /// </summary>
        /// <param name="col">列索引</param>
        /// <param name="rows">行索引</param>
        /// <returns></returns>
        private string GetLinkUrl(int col, int rows)
        {
            // Adds "?" when the base URL has no query and there are parameters, and "&" when it
            // already has a query. Each "name,position" pair adds name=URL-encoded value, and a
            // single token is copied as it is. For example, base Edit.aspx, parameters
            // "Id,0|View", row value 42 and page index 2 give "Edit.aspx?Id=42&View&PageIndex=3".
            string tempUrl = baseUrl[col];
            if (baseUrl[col].IndexOf("?") < 0)
            {
                if (urlParameters[col] != null && urlParameters[col].Length > 0)
                {
                    tempUrl += "?";
                }
            }
            else
            {
                tempUrl += "&";
            }
            //concat the url with the parameters of each line
            string[] urlParaPairs = urlParameters[col] != null ? urlParameters[col].Split('|') : new string[0];//get the parameter-pair
            for (int i = 0; i < urlParaPairs.Length; i++)
            {
                if (i > 0)
                {
                    tempUrl += "&";
                }
                string[] pair = urlParaPairs[i].Split(',');//eg: "Id,0"
                if (pair.Length == 2)//one key-value pair
                {
                    // The position in the pair indexes the DataTable directly, not through
                    // columnIndex.
                    string urlValue = HttpUtility.UrlEncode(valueDataTable.Rows[rows][int.Parse(pair[1])].ToString());
                    tempUrl += pair[0] + "=" + urlValue;

                }
                else if (pair.Length == 1)
                {
                    tempUrl += pair[0];
                }
                else
                {
                    // A spec with more than two comma parts, such as "a,1,2", stops the whole
                    // render with this exception.
                    throw new Exception("URL parameter in grid is illegal.");
                }
            }
            //concat the url with extra pageindex
            int thisPageIndex = GetFooterInfo(this.source).GetPageIndex() + 1;
            string tempPageIndex = thisPageIndex.ToString();
            return tempUrl + (tempUrl.IndexOf("?") < 0 ? "?" : "&") + "PageIndex=" + tempPageIndex;
        }
        /// <summary>
        /// 取得指定行、列的URL,apply for multi-data with Delete function
        /// </summary>
        /// <param name="col">列索引</param>
        /// <param name="row">行索引</param>
        /// <param name="lineIndex">反面参数行的索引，如果反面参数行中为组合参数，即用smallSeparator分割的多个值，可以用引号,引起来</param>
        /// <returns></returns>
        private string GetMultiLineLinkUrl(int col, int row, int lineIndex)
        {
            // The cell is split by the big separator, piece lineIndex by the small one, and the
            // pair's number is a one-based position among those sub-values. For example, params
            // "DelId,2" with piece 1 holding sub-values Beta and 9 gives DelId=9. When the piece
            // or position is missing nothing is added for that pair, and any spec without exactly
            // two parts throws.
            string tempUrl = baseUrl[col];
            if (baseUrl[col].IndexOf("?") < 0)
            {
                if (urlParameters[col] != null && urlParameters[col].Length > 0)
                {
                    tempUrl += "?";
                }
            }
            else
            {
                tempUrl += "&";
            }

            //取得要显示的多值类型的列的值，根据："#name,testid|Delete,0" 类型格式拼成链接
            string[] urlParaPairs = urlParameters[col] != null ? urlParameters[col].Split('|') : new string[0];//得到参数对

            for (int i = 0; i < urlParaPairs.Length; i++)//逐对
            {
                if (i > 0)
                {
                    tempUrl += "&";
                }
                string[] pair = urlParaPairs[i].Split(',');//eg: "Id,0"
                if (pair.Length == 2)
                {
                    string[] params1 = Common.SplitString(valueDataTable.Rows[row][columnIndex[col]].ToString(), bigSeparator);
                    if (params1 != null)
                    {
                        if (params1.Length > lineIndex)
                        {
                            string[] para2 = Common.SplitString(params1[lineIndex].ToString(), this.smallSeparator);//可能要格外分割
                            if (para2 != null)
                            {
                                if (para2.Length >= int.Parse(pair[1]))
                                {
                                    string urlValue = System.Web.HttpUtility.UrlEncode(para2[int.Parse(pair[1]) - 1]);
                                    tempUrl += pair[0] + "=" + urlValue;
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception("Multi-Line linking URL parameter in grid are illegal.");
                }
            }
            //concat the url with extra pageindex
            int thisPageIndex = GetFooterInfo(this.source).GetPageIndex() + 1;
            string tempPageIndex = thisPageIndex.ToString();
            return tempUrl + (tempUrl.IndexOf("?") < 0 ? "?" : "&") + "PageIndex=" + tempPageIndex;
        }
        #endregion
        #region 设定改变显示页的toolbar
        private void SetChagePageButton(GridInfo list, HtmlTextWriter output)
        {
            // Writes nothing when there is no footer or the page index is negative. Otherwise it
            // writes an optional record/page summary row, a set of numbered page links grouped
            // eight per row, and a hidden page-number input used by client paging script.
            GridFooter thisFooter = new GridFooter();
            thisFooter = GetFooterInfo(this.source);
            if (thisFooter != null)
            {
                if (thisFooter.GetPageIndex() >= 0)
                {
                    if (GetFooterInfo(this.source).GetIsPageAndRecordsVisible() == true)
                    {
                        output.Write("<TR>");
                        output.Write("<TD align=left valign=top>");
                        output.Write("<table width=100% cellSpacing=0 cellPadding=0 border=0 style='FONT-SIZE: x-small'>");
                        output.Write("<TR>");
                        output.Write("<TD align=left valign=top width=50%>");

                        if (GetFooterInfo(this.source) != null)
                        {
                            if (thisFooter.GetTotalPages() > 1)
                            {
                                // Record range for a multi-page grid: with page index 2, page size
                                // 20 and 15 rows on this page, start is 41 and end is 55, shown as
                                // "Record 41-55 of total".
                                int thisPageCount = list.GetValueList().Count;
                                int thisIndex = thisFooter.GetPageIndex() + 1;
                                int start = (thisIndex - 1) * GetFooterInfo(this.source).GetPageSize() + 1;
                                int end = start + thisPageCount - 1;
                                output.Write("<A class=\"label\"><nobr>Record&nbsp;&nbsp;" + start + "-" + end + "&nbsp;of&nbsp;" + GetFooterInfo(this.source).GetTotalRecords() + "</nobr></a>");
                            }
                            else
                            {
                                long totalRecord = GetFooterInfo(this.source).GetTotalRecords();
                                // On a single page the singular label is used for exactly one
                                // record, and nothing is written when there are no rows.
                                if (totalRecord == 1 && rowNum > 0)
                                    output.Write("<A class=\"label\"><nobr>Total " + totalRecord + " Record</nobr></a>");
                                else if (rowNum > 0)
                                    output.Write("<A class=\"label\"><nobr>Total " + totalRecord + " Records</nobr></a>");
                            }
                        }

                        output.Write("</TD>");
                        output.Write("<TD width=\"50%\" align=\"right\" valign=\"top\">");

                        if (thisFooter.GetTotalPages() > 1)
                        {
                            int thisIndex = thisFooter.GetPageIndex() + 1;
                            output.Write("<A class=label><nobr>Page&nbsp;&nbsp;" + thisIndex.ToString() + "&nbsp;of&nbsp;" + thisFooter.GetTotalPages() + "</nobr><A>");
                        }

                        output.Write("</TD>");
                        output.Write("</TR>");
                        output.Write("</table>");
                        output.Write("</TD>");
                        output.Write("</TR>");
                    }
                    output.Write("<TR>");
                    output.Write("<TD align=\"center\">");
                    output.Write("<TABLE width=\"100%\">");
                    int divresult;
                    // One table row per group of eight pages, and only the group holding the
                    // current page is visible, and only when there is more than one page. With 20
                    // pages and page index 9, groups 0 to 2 are written and group 1 (pages 9 to
                    // 16) is shown. The << and >> links call changepage222 with the group index.
                    for (divresult = 0; divresult <= thisFooter.GetTotalPages() / 8; divresult++)
                    {
                        if (thisFooter.GetPageIndex() / 8 == divresult && thisFooter.GetTotalPages() > 1)
                        {
                            output.Write("<TR>");
                            output.Write("<TD align=\"center\">");
                        }
                        else
                        {
                            output.Write("<TR style=\"display:none\">");
                            output.Write("<TD align=\"center\">");
                        }
                        if (divresult > 0)
                        {
                            output.Write("<A  id=changebutton onclick=changepage222(this,0," + divresult + ") href='#' >&lt;&lt;</A>&nbsp;");
                        }
                        int radioIndex = (divresult + 1) / 8;

                        int start = 8 * divresult + 1;
                        int end = 8 * (divresult + 1);//最大不超过八页
                        // The last group is clipped to the total page count. When the total is a
                        // multiple of eight, the loop writes one more group with no page numbers,
                        // which stays hidden.
                        if (end > thisFooter.GetTotalPages())
                        {
                            end = thisFooter.GetTotalPages();
                        }
                        for (int i = start; i <= end; i++)
                        {
                            // The current page is styled and has no click handler; every other
                            // number calls changepage111 with its one-based page number.
                            if (thisFooter.GetPageIndex() == i - 1)
                            {
                                output.Write("<A class=\"DataGridFootPageIndex\" id=\"changebutton\"  href='#' >" + i + "</A>&nbsp;");
                            }
                            else
                            {
                                output.Write("<A id=\"changebutton\" onclick=\"changepage111(this," + i + ")\" href='#' >" + i + "</A>&nbsp;");
                            }
                        }
                        if (divresult < (thisFooter.GetTotalPages() - 1) / 8)
                        {
                            output.Write("<A  id=\"changebutton\" onclick=\"changepage222(this,1," + divresult + ")\" href='#' >&gt;&gt;</A>&nbsp;");
                        }
                        output.Write("</TD>");
                        output.Write("</TR>");
                    }
                    output.Write("</TABLE>");
                    output.Write("</TD>");
                    output.Write("</TR>");
                    output.Write("<TR>");
                    output.Write("<TD align=\"center\">");
                    // The hidden input starts at the current one-based page. checkvalue receives
                    // the current page and the total so it can validate an entry before changepage
                    // uses it.
                    output.Write("<input type=\"text\" id=\"pagenum\"  value=\"" + (thisFooter.GetPageIndex() + 1).ToString() + "\" runat=\"server\" onblur =\"checkvalue(" + (thisFooter.GetPageIndex() + 1) + ",this," + thisFooter.GetTotalPages() + ")\" style=\"display:none\">");
                    output.Write("<A id=\"changebutton\" onclick=\"changepage(this," + thisFooter.GetTotalPages() + ")\" href='#'></A>");
                    output.Write("</TD>");
                    output.Write("</TR>");
                }
            }
        }
        #endregion

        #region 设置行能否拖动列
        private void SetRowAbleToChangeColumnSeat(HtmlTextWriter output)
        {
            // The first and last visible column positions are found by listing the visible
            // positions. The first visible column gets delete and move-right, the last gets
            // move-left and delete, and the others get all three. visibleIndex counts only visible
            // columns, so the client receives positions that skip hidden ones. For example, with
            // visibility {false,true,true,true} column 2 passes 1.
            int firstAble = 0;
            int lastAble = 0;
            string changeAbleColum = "";
            int visibleIndex=-1;
            for (int i = 0; i < colNum; i++)
            {
                if (isVisible[i])
                {
                    changeAbleColum += ("," + i);
                }
            }
            if (changeAbleColum != "")
            {
                changeAbleColum = changeAbleColum.Substring(1, changeAbleColum.Length - 1);
                string[] firstLastRow = changeAbleColum.Split(',');
                firstAble = int.Parse(firstLastRow[0]);
                lastAble = int.Parse(firstLastRow[firstLastRow.Length - 1]);
            }
            for (int i = 0; i < colNum; i++)
            {
                if (isVisible[i])//只有为true时
                {
                    visibleIndex++;
                    if (i == firstAble)
                    {
                        output.Write(string.Format("<TD><A style='CURSOR: hand' onclick=\"changeColunmSeat(0,2)\"><img src=\"{0}Images/Trash.gif\" ></A>",GetPath()));
                        // The colNum checks count every column, hidden ones included. A single
                        // visible column matches firstAble first and is written by the first
                        // branch.
                        if (colNum > 1)
                        {
                            output.Write(string.Format("<A style='CURSOR: hand' onclick=\"changeColunmSeat(0,1)\"><img src=\"{0}Images/MoveRight.gif\" ></A></TD>",GetPath()));
                        }
                    }
                    else if (i == lastAble)
                    {
                        if (colNum > 1)
                        {
                            output.Write(string.Format("<TD><A style='CURSOR: hand' onclick=changeColunmSeat(\"" + visibleIndex + "\",0)><img src=\"{0}Images/MoveLeft.gif\" ></A>",GetPath()));
                        }
                        output.Write(string.Format("<A style='CURSOR: hand' onclick=changeColunmSeat(\"" + visibleIndex + "\",2)><img src=\"{0}Images/Trash.gif\" ></A></TD>",GetPath()));
                    }
                    else
                    {
                        if (colNum > 1)
                        {
                            output.Write(string.Format("<TD><A style='CURSOR: hand' onclick=changeColunmSeat(\"" + visibleIndex + "\",0)><img src=\"{0}Images/MoveLeft.gif\" ></A>",GetPath()));
                        }
                        output.Write(string.Format("<A style='CURSOR: hand' onclick=changeColunmSeat(\"" + visibleIndex + "\",2)><img src=\"{0}Images/Trash.gif\" ></A>",GetPath()));
                        if (colNum > 1)
                        {
                            output.Write(string.Format("<A style='CURSOR: hand' onclick=changeColunmSeat(\"" + visibleIndex + "\",1)><img src=\"{0}Images/MoveRight.gif\" ></A></TD>",GetPath()));
                        }
                    }
                }
                else
                {
                    output.Write("<TD style='display:none'></TD>");
                }
            }
        }
        #endregion
        #region 设置CheckBoxValue
        protected void SetCheckBoxValueArray(string values, string key, bool flag)
        {
            // Appends "key|state," to checkBoxValue and trims the last comma on the final row. For
            // example, rows 12 true and 15 false give "12|true,15|false". The box must exist on
            // the page, because its Text is read without a null check.
            TextBox tCheckBoxValue = ((TextBox)this.Page.FindControl("checkBoxValue"));
            tCheckBoxValue.Text = tCheckBoxValue.Text + key + "|" + values + ",";
            if (flag == false)
            {
                ((TextBox)this.Page.FindControl("checkBoxValue")).Text = ((TextBox)this.Page.FindControl("checkBoxValue")).Text.Trim().Substring(0, ((TextBox)this.Page.FindControl("checkBoxValue")).Text.Trim().Length - 1);
            }
        }
        #endregion
        #region 设置IDKey
        protected void SetKeyValueArray(string key, bool flag,int col,int row)
        {
            // The first cell of the first row resets the Key list, each row then appends "key,",
            // and the last row trims the comma, giving for example "12,15". With
            // IsHaveParentControl the box inside the preID container is used instead.
            if (col == 0 && row == 0)
            {
                if (isHaveParentControl)
                {
                    ((TextBox)this.Page.FindControl(preID).FindControl("Key")).Text = "";
                }
                else
                {
                    ((TextBox)this.Page.FindControl("Key")).Text = "";
                }
            }
            if (isHaveParentControl)
            {
                TextBox tb = (TextBox)this.Page.FindControl(preID).FindControl("Key");
                tb.Text = tb.Text + key + ",";
            }
            else
            {
                TextBox tb = (TextBox)this.Page.FindControl("Key");
                tb.Text = tb.Text + key + ",";
            }
            if (flag == false)
            {
                if (isHaveParentControl)
                {
                    ((TextBox)this.Page.FindControl(preID).FindControl("Key")).Text = ((TextBox)this.Page.FindControl(preID).FindControl("Key")).Text.Trim().Substring(0, ((TextBox)this.Page.FindControl(preID).FindControl("Key")).Text.Trim().Length - 1);
                }
                else
                {
                    ((TextBox)this.Page.FindControl("Key")).Text = ((TextBox)this.Page.FindControl("Key")).Text.Trim().Substring(0, ((TextBox)this.Page.FindControl("Key")).Text.Trim().Length - 1);
                }
            }
        }
        #endregion
        protected string SetDropDownListValue(string values, string key, int rowNum)
        {
            // Builds a select whose change handler receives the row index. Option count comes from
            // the text array, and each value is paired with the text at the same position; the
            // option whose value equals values is marked selected.
            string returnValue = "<select name=DropDownListInGrid style='width:"+DropdownlistWidth+"' Class=DropDownList onchange=changeDropDownListValue(this," + rowNum.ToString() + ")>";
            if (dropDownListSourse != null )
            {
                if (((ArrayList)dropDownListSourse).Count > 1)
                {
                    if (((string[])dropDownListSourse[0]).Length > 0)
                    {
                        int length = ((string[])dropDownListSourse[0]).Length;
                        for (int i = 0; i < length; i++)
                        {
                            string dropDownList = "";
                            if (((string[])dropDownListSourse[1])[i].ToString() == values)
                            {
                                dropDownList = "<option selected='true'  value=" + ((string[])dropDownListSourse[1])[i].ToString() + ">" + ((string[])dropDownListSourse[0])[i].ToString() + "</option>";
                            }
                            else
                            {
                                dropDownList = "<option value=" + ((string[])dropDownListSourse[1])[i].ToString() + ">" + ((string[])dropDownListSourse[0])[i].ToString() + "</option>";
                            }
                            returnValue += dropDownList;
                        }
                    }
                }
            }
            if (dropDownListSourse != null)
            {
                // Row 0 overwrites DropDownListValueInGrid with its "key|value" pair, which drops
                // the list read at the start of the branch, and later rows append ",key|value".
                // For rows 12 and 15 with values 1 and 2 the box ends as "12|1,15|2".
                if (rowNum == 0 && this.Page.FindControl("DropDownListValueInGrid")!=null)
                {
                    ((TextBox)this.Page.FindControl("DropDownListValueInGrid")).Text = key + "|" + values;
                }
                else if(this.Page.FindControl("DropDownListValueInGrid")!=null)
                {
                    TextBox radioTextBox = (TextBox)this.Page.FindControl("DropDownListValueInGrid");
                    string str = radioTextBox.Text;
                    radioTextBox.Text = str + "," + key + "|" + values;
                }
            }
            returnValue += "</option>";
            return returnValue;
        }
        /// <summary>Render this control to the output parameter specified.</summary>
        /// <param name="output"> The HTML writer to write out to </param>
        protected override void Render(HtmlTextWriter output)
        {
            // base.Render writes the control's own tag and its child controls, including the
            // hidden postback button from MyInit, before any grid markup.
            base.Render(output);
            if (source != null)
            {
                // Key is cleared here, and SetKeyValueArray clears it again on the first cell, so
                // a render never appends to an earlier render's keys.
                if (this.Page.FindControl("Key") != null)
                {
                    ((TextBox)this.Page.FindControl("Key")).Text = "";
                }
            }
            #region 清空TextBoxValueInGrid
            // Cleared before the rows run, because the text-box branch only appends, and without
            // this the entries would grow on each postback.
            TextBox thisTextBox = null;
            if (isHaveParentControl)
            {
                thisTextBox = (TextBox)this.Page.FindControl(preID).FindControl("TextBoxValueInGrid");
            }
            else
            {
                thisTextBox = (TextBox)this.Page.FindControl("TextBoxValueInGrid");
            }
            if (thisTextBox != null)
            {
                thisTextBox.Text = "";
            }
            #endregion
            // Copies the column order posted by the client into ViewState before anything is
            // written.
            if (this.isEnableChangeColumnSeat)
            {
                //readout
                if (this.Page.FindControl("changeColumnSeatInfo") != null)
                {
                    this.ChangeColumnSeatInfo=((TextBox)this.Page.FindControl("changeColumnSeatInfo")).Text;
                }
            }
            // Header info must be read before values and rows, because it sets colNum and the
            // separators that the row rendering depends on.
            GetHeaderInfo(this.source);
            GetValueInfo(this.source);
            // The script path is relative to the page, so pages in other folder depths resolve it
            // differently.
            output.Write("<script src='../js/ITAGrid.js' type='text/javascript'></script>");
            // For example, a table width of "99" gives width:99%, or width:99px when
            // IsAbsoluteTableWidth is true.
            string tempTableWidth = isAbsoluteTableWidth ? tableWidth + "px" : tableWidth + "%";
            output.Write(string.Format("<Table id={0}Grid cellSpacing=0 cellPadding=0 border=0 style='FONT-SIZE: x-small;width:{1}' >",this.ClientID,tempTableWidth));
                output.Write("<TR>");
                    output.Write("<TD width=100%>");
                    // A fresh Random gives the inner table a new numeric id on each render, which
                    // replaces any GridClientId value set earlier.
                    System.Random r =new System.Random();
                    this.gridClientId = r.Next().ToString();
                    string thisDataGridId = this.gridClientId;
            if (source != null)
            {
                    output.Write("<Table width=100% id=" + thisDataGridId + " class='DataGrid' style='BORDER-COLLAPSE: collapse; ' cellSpacing='0' rules='all' border='1'>");
                    // The header row is written only when headers were found. The data rows are
                    // written next, and the radio state is regrouped only after all of them.
                    if (colNum > 0)
                    {
                        //产生Grid 的Header
                        output.Write("<TR class='DataGrid_HeaderStyle'>");
                        SetGridHead(colNum, output);
                        output.Write("</TR>");
                    }
                    //产生控制行拖动列的Row
                    if (isEnableChangeColumnSeat)
                    {
                        output.Write("<TR class='DataGrid_HeaderStyle'>");
                        SetRowAbleToChangeColumnSeat(output);
                        output.Write("</TR>");
                    }
                    //产生grid的value
                    SetGridValue(rowNum, colNum, output);
                    //set单选框初始化
                    if (isHaveRadioBox)
                    {
                        // Must run after SetGridValue, because it reshapes the flat list that the
                        // radio cells just appended into the per-row '#' form that the next
                        // postback reads.
                        SetRadioValue();
                    }
                    output.Write("</Table>");
                    output.Write("</TD>");
                output.Write("</TR>");
                //产生Grid Footer
                    SetChagePageButton(source, output);
            }
            else
            {
                // Without a source the inner cell echoes the HTML saved in TextboxSaveHtml, taken
                // from the Page or the Parent depending on HtmlValueControlId. If that text is
                // empty, the cell is left empty.
                if (htmlValueControlId && this.Page.FindControl("TextboxSaveHtml") != null && ((TextBox)this.Page.FindControl("TextboxSaveHtml")).Text != "")
                {
                    string strWriteHtml = ((TextBox)this.Page.FindControl("TextboxSaveHtml")).Text;
                    output.Write(strWriteHtml);
                }
                else if (!htmlValueControlId && this.Parent.FindControl("TextboxSaveHtml") != null && ((TextBox)this.Parent.FindControl("TextboxSaveHtml")).Text != "")
                {
                    string strWriteHtml = ((TextBox)this.Parent.FindControl("TextboxSaveHtml")).Text;
                    output.Write(strWriteHtml);
                }
            }
                    output.Write("</TD>");
                output.Write("</TR>");
            output.Write("</Table>");            
            
            // The checkbox list as rendered is copied into oldcheckBoxValue, so on the next
            // postback btnCheckBoxEvent_Click can compare it with the client-edited checkBoxValue.
            // When oldcheckBoxValue exists, checkBoxValue must exist as well.
            if (this.Page.FindControl("oldcheckBoxValue") != null)
            {
                ((TextBox)this.Page.FindControl("oldcheckBoxValue")).Text = ((TextBox)this.Page.FindControl("checkBoxValue")).Text;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The hidden button is added during Load, which comes before the page's postback event
            // phase, so its Click can still be raised on the same request.
            MyInit();
            base.OnLoad(e);
        }

        private void MyInit()
        {
            // The button is added only when IsPostBackCheckBoxClick is true; otherwise checkbox
            // clicks stay on the client. It uses the fixed ID given to changeCheck, is hidden with
            // display:none, and its click runs btnCheckBoxEvent_Click.
            if (isPostBackCheckBoxClick)
            {
                Button btnCached = new Button();
                btnCached.ID = btnPostBackCheckBoxID;
                btnCached.Click += new System.EventHandler(btnCheckBoxEvent_Click);
                btnCached.Attributes.Add("Style","display:none");
                this.Controls.Add(btnCached);
            }
        }
    }
}
