/*
 * Turns a saved issue query into page-ready grid data and into CSV text. Each instance is bound to
 * one query, user and DbProvider, and its constructors read the query's stored default order field
 * and direction. GetIssueList, GetIssuePickerList and Export fall back to those defaults when no
 * sort is requested. The two list methods parse the sort request and hand off to
 * PopulateIssueGrid, which builds headers from the query's display columns, runs the paged query
 * and fills string rows. Export repeats the header and formatting logic itself and writes
 * comma-separated quoted values. Grid rows reserve slots 0 and 1 for the issue ID and an
 * attachment flag, with field values from slot 2 on.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;


namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for IssueListPopulate.
	/// </summary>
	public class IssueListPopulate
	{
		/// <summary>
		/// Every constructor overwrites this with the direction stored for the query, so the
		/// initial descending value is never read.
		/// </summary>
		private EnumOrderType m_iDefaultOrderType = EnumOrderType.enumDescending;

		/// <summary>
		/// Icon shown beside the issue ID in the ID column headers built by PopulateIssueGrid.
		/// </summary>
		private string _ImagePath_Attachment = "../Images/attachment.gif";

		#region fields

		private User m_objCurrentUser;
		private int m_iQueryId;
		private int m_iDefaultOrderFieldId;
		private DbProvider m_objDbProvider;
		/// <summary>
		/// Set only by the constructors that take isPrint and false otherwise; while false, the ID
		/// and field-7 columns render as links outside picker mode.
		/// </summary>
		private bool m_isPrint;
        /// <summary>
        /// Extra conditions handed to Query.Run and RunForExport; null when the instance comes from
        /// a constructor without them.
        /// </summary>
        private QueryConditionArray m_withOtherConditions;

		#endregion

		#region constructors
		/// <summary>
		/// Loads the query's default sort field and direction once, so later calls reuse them
		/// without rereading QueryOrder; print mode is off and no extra conditions are set.
		/// </summary>
		public IssueListPopulate(User objCurrentUser, int iQueryId, DbProvider objDbProvider)
		{
			m_objCurrentUser = objCurrentUser;
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
			QueryOrder objQueryOrder = new QueryOrder(m_iQueryId, m_objDbProvider);
			m_iDefaultOrderFieldId = objQueryOrder.GetFieldId();
			m_iDefaultOrderType = objQueryOrder.GetOrderType();
		}

		/// <summary>
		/// Same as the first constructor, plus the print flag that turns the ID and URL columns
		/// into unlinked text or icon columns.
		/// </summary>
		public IssueListPopulate(User objCurrentUser, int iQueryId, bool isPrint,  DbProvider objDbProvider)
		{
			m_objCurrentUser = objCurrentUser;
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
			QueryOrder objQueryOrder = new QueryOrder(m_iQueryId, m_objDbProvider);
			m_iDefaultOrderFieldId = objQueryOrder.GetFieldId();
			m_isPrint = isPrint;
			m_iDefaultOrderType = objQueryOrder.GetOrderType();
		}

		/// <summary>
		/// Same as the first constructor, plus conditions that are passed along whenever the query
		/// runs.
		/// </summary>
		public IssueListPopulate(User objCurrentUser, int iQueryId,  QueryConditionArray withOtherConditions, DbProvider objDbProvider)
		{
			m_objCurrentUser = objCurrentUser;
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
			m_withOtherConditions = withOtherConditions;
			QueryOrder objQueryOrder = new QueryOrder(m_iQueryId, m_objDbProvider);
			m_iDefaultOrderFieldId = objQueryOrder.GetFieldId();
			m_iDefaultOrderType = objQueryOrder.GetOrderType();
		}

		/// <summary>
		/// Combines the extra conditions with the print flag; otherwise identical to the first
		/// constructor.
		/// </summary>
		public IssueListPopulate(User objCurrentUser, int iQueryId,  QueryConditionArray withOtherConditions, bool isPrint, DbProvider objDbProvider)
		{
			m_objCurrentUser = objCurrentUser;
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
			m_withOtherConditions = withOtherConditions;
			QueryOrder objQueryOrder = new QueryOrder(m_iQueryId, m_objDbProvider);
			m_iDefaultOrderFieldId = objQueryOrder.GetFieldId();
			m_isPrint = isPrint;
			m_iDefaultOrderType = objQueryOrder.GetOrderType();
		}
		#endregion

		/// <summary>
		/// Builds one page of the issue grid for a 1-based page index; the GridInfo receives the
		/// index minus one, so page 1 becomes 0. iTableWidth is added to rather than reset, so
		/// callers pass the starting width. aryIssueId receives the IDs Query.Run reports.
		/// </summary>
		public GridInfo GetIssueList(int iCurrentPageIndex, string strSortInfo, ref int iTableWidth, out LongArray aryIssueId)
		{
			Query objQuery = new Query(m_iQueryId, m_objDbProvider);
			GridInfo objGridInfo = new GridInfo(iCurrentPageIndex - 1, objQuery.GetRecordsPerPage());
			
			//Sorting hasn't been performed yet just after clicking the "sort group"  buttons, this means 
			//"strSortInfo" is null; Otherwise, had been sorted.
			int iSortColumnIndex = 0;
			// A column index of 0 means no column was requested; PopulateIssueGrid then picks the
			// column of the stored default field, and only the direction is taken from the default
			// here.
			EnumSortType enumSortType = EnumSortType.enumAsc;
			if(strSortInfo.Trim() != "")
				PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumnIndex, ref enumSortType);
			else
			{
				if(m_iDefaultOrderType == EnumOrderType.enumAscending)
					enumSortType = EnumSortType.enumAsc;
				else
					enumSortType = EnumSortType.enumDesc;
			}

			// isPicker is false, so no Select column is added and the ID column links to the issue
			// page unless print mode is on.
			return PopulateIssueGrid(objGridInfo, iSortColumnIndex, enumSortType, iCurrentPageIndex, false, ref iTableWidth, out aryIssueId);
		}
        
		/// <summary>
		/// Shared by both list methods. Grid column numbering: 0 holds the issue ID copied from the
		/// ID field, 1 holds a 1/0 attachment flag, and display columns start at 2 in the query's
		/// display order. For example, display fields 1, 3 and 5 map to grid columns 2, 3 and 4,
		/// and iTotalColumnCount becomes 5.
		/// </summary>
		private GridInfo PopulateIssueGrid(GridInfo objGridInfo, int iSortColumnIndex, EnumSortType enumSortType, int iCurrentPageIndex, bool isPicker, ref int iTableWidth, out LongArray aryIssueId)
		{
			const int AttachmentColumnIndex = 0;
			int iRealSortColumnIndex = 0;
			const int IdColumnIndex = 1;
			int iTotalColumnCount = 0;
			const int iValueBeginPoint = 2;	
			int iSortFieldId = 0;
			int iAttachmentIndex = 0;
			
			// Maps grid column index to field data type so the row loop can tell which values are
			// date numbers to format.
			Hashtable dict = new Hashtable();
			
			aryIssueId = new LongArray();
        
			ArrayList aryHeaders = new ArrayList();
			GridHeader objHeader = null;
            
			int iColCount = iValueBeginPoint;
			int iColIndex = iColCount;

			QueryDisplayColumns objQueryDisplayColumns = new QueryDisplayColumns(m_iQueryId, m_objDbProvider);

			iRealSortColumnIndex = iSortColumnIndex;
			iSortFieldId = 0;
			//Load Headers
			QueryDisplayColumnArray aryQueryDisplayColumn = objQueryDisplayColumns.GetQueryDisplayColumns();
			foreach(QueryDisplayColumn objQueryDispColumn in aryQueryDisplayColumn)
			{
				Field objField = null;
				try
				{
					objField = new Field(objQueryDispColumn.GetFieldId(), m_objDbProvider);
				}
				catch(ITAException ex)
				{
					if(ex.GetExceptionEnum() == EnumITAException.enumFieldNotExist)
					{
						throw new ITAException(EnumITAException.enumQueryDisplayColumnFieldNotExist);
					}
					throw ex;
				}
				
				// Keyed by the same index the row loop uses, so values are matched to their field
				// types purely by position in the returned row.
				dict.Add(iColIndex, objField.GetFieldDataType());

				//FieldId，the first column "ID" is ITAPath.ISSUE_ID_IN_ISSUE_TABLE, so that sorting by ID 
				//in this list  acturally sort data by ITAPath.ISSUE_ID_IN_ISSUE_TABLE
				if(objField.GetFieldId() == 1)
				{
					//Set value for hidden column: including Issue ID and Issue Attachment count
					objHeader = new GridHeader(0, "", EnumDisplayFormat.enumPlainText);
					// The two hidden headers for slots 0 and 1 are added only when field 1 is
					// displayed, just ahead of its own visible header.
					objHeader.SetIsVisible(false);
					aryHeaders.Add(objHeader);

					objHeader = new GridHeader(IdColumnIndex, "", EnumDisplayFormat.enumPlainText);
					objHeader.SetIsVisible(false);
					aryHeaders.Add(objHeader);

					// Records which grid column carries the ID value. If field 1 is not displayed
					// this stays 0, and since values start at column 2 the attachment lookup in
					// the row loop is skipped.
					iAttachmentIndex = iColIndex;
				}

				if(objField.GetFieldId() == 1)
				{
					// In picker or print mode the ID column shows the attachment icon without a
					// link; otherwise it links to IssueInfo.aspx, taking IssueId from column 0.
					// Both headers are given IdColumnIndex, the column holding the attachment
					// flag.
					if(isPicker || m_isPrint)
						objHeader = new ImageTextGridHeader(iColIndex, objField.GetFieldName(), this._ImagePath_Attachment, 100, IdColumnIndex);
					else
						objHeader = new ImageTextLinkGridHeader(iColIndex, objField.GetFieldName(), 
							"../Issue/IssueInfo.aspx", "IssueId," + AttachmentColumnIndex, 
							this._ImagePath_Attachment, 100, IdColumnIndex);
					objHeader.SetColumnAlign("left");
				}
				else if(objField.GetFieldId() == 7)//fields show web url 
				{
					// Field 7 gets the same issue link as the ID column, and plain text in picker
					// or print mode.
					if(isPicker || m_isPrint)
						objHeader = new GridHeader(iColIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
					else
					{
						objHeader = new GridHeader(iColIndex, objField.GetFieldName(), EnumDisplayFormat.enumHyperLink);
						objHeader.SetBaseUrl("../Issue/IssueInfo.aspx");
						objHeader.SetUrlParameters("IssueId," + AttachmentColumnIndex);
					}
				}
				else
				{
					objHeader = new GridHeader(iColIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
				}

				objHeader.SetWidth((int)objQueryDispColumn.GetColumnWidth(), EnumWidthType.enumAbosolute);
				// Each display column's configured width is added to the caller's running total;
				// the picker Select column's width is not included.
				iTableWidth = iTableWidth + (int)objQueryDispColumn.GetColumnWidth();

				//HTML or PlainText content can't be sorted here.
				if(objField.GetFieldDataType() != EnumFieldDataType.enumHTML
					&& objField.GetFieldDataType() != EnumFieldDataType.enumPlainText)
				{
					// With iSortColumnIndex 0, the column of the default order field is chosen;
					// otherwise the requested column is chosen only if it is a sortable type, else
					// iSortFieldId stays 0 and the defaults apply below. Example: default field 3
					// shown at column 3 with no request gives iRealSortColumnIndex 3 and
					// iSortFieldId 3.
					objHeader.SetSortType(enumSortType);
					if(iSortColumnIndex == 0)//still not sorted, this colum will be sorted the first time
					{
						if(m_iDefaultOrderFieldId == objField.GetFieldId())
						{
							iRealSortColumnIndex = iColIndex;
							iSortFieldId = objField.GetFieldId();
						}
					}
					else if(iSortColumnIndex == iColIndex)//had been sorted
					{
						iRealSortColumnIndex = iSortColumnIndex;
						iSortFieldId = objField.GetFieldId();
					}
				}

				aryHeaders.Add(objHeader);
				iColIndex ++;
			}

			
			// Two reserved slots plus one per display column; this sizes each row array.
			iTotalColumnCount = iColIndex;

			if(isPicker)
			{
				objHeader = new GridHeader(iColIndex+1, "Select", EnumDisplayFormat.enumPicker);
				objHeader.SetWidth(100, EnumWidthType.enumAbosolute);
				aryHeaders.Add(objHeader);
			}

			objGridInfo.SetHeaderList(aryHeaders);
			// Stored as text; when nothing matched it keeps the requested index, or 0 with no
			// request.
			objGridInfo.SetSortColumnIndex(iRealSortColumnIndex.ToString());

			//invoke query strores procedure, bind grid
			ArrayList aryQueryResults = new ArrayList();
			DataResultTable objResultRows = new DataResultTable();
			EnumOrderType enumCurrentOrderType;
			
			long iAllRecords = 0;
			
			Query objCurrentQuery = new Query(m_iQueryId, m_objDbProvider);

			//build current order information
			if(iSortFieldId == 0)
			{
				// No sortable column matched, so the stored default field and direction are used,
				// even if a different column was requested.
				enumCurrentOrderType = m_iDefaultOrderType;
				iSortFieldId = m_iDefaultOrderFieldId;
			}
			else
			{
				// enumAscByNum also counts as ascending; every other sort type runs descending.
				if(enumSortType == EnumSortType.enumAsc || enumSortType == EnumSortType.enumAscByNum)
					enumCurrentOrderType = EnumOrderType.enumAscending;
				else
					enumCurrentOrderType = EnumOrderType.enumDescending;
			}

			// Passes the 1-based page index, unlike the GridInfo, which holds it minus one;
			// iAllRecords receives the total count used in the footer.
			objResultRows = objCurrentQuery.Run(m_objCurrentUser.GetUserId(), iCurrentPageIndex, iSortFieldId, enumCurrentOrderType, m_withOtherConditions, out iAllRecords, out aryIssueId );

			if(objResultRows!=null && objResultRows.GetRows().Count > 0)
			{
				// Date and time formats and the time zone come from the general configuration and
				// are read once per call, only when there are rows.
				GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(m_objDbProvider);
				DateTimeHelper objDateTimeHelper = new DateTimeHelper(objGeneralConfiguration.GetDateFormat(), 
					objGeneralConfiguration.GetTimeFormat(), objGeneralConfiguration.GetDecTimeZone() );
			
				foreach(DataResultRow dr in objResultRows.GetRows())
				{
					// Values are copied in by position starting at index 2; the picker Select
					// column has no slot here.
					string[] strResultRow = new string[iTotalColumnCount];

					//add for attachment symbol
					if(iTotalColumnCount> iValueBeginPoint)
					{
						// Reserved slots start empty and keep that value when field 1 is not
						// displayed or its value is empty.
						strResultRow[0] = "";
						strResultRow[IdColumnIndex] = "";
					}
					int iInCridColIndex = iValueBeginPoint;
					foreach(object objFieldValue in dr.GetValues())
					{
						string strRealValue = objFieldValue.ToString();
						if((EnumFieldDataType)dict[iInCridColIndex] == EnumFieldDataType.enumDate
							||(EnumFieldDataType)dict[iInCridColIndex] == EnumFieldDataType.enumDateTime)
						{
							if(strRealValue!="")
							{
								// Date fields arrive as integer values converted by
								// DateTimeHelper.ToDate, shifted to the configured zone, then
								// formatted as date only or as date and time; an empty value stays
								// empty.
								DateTime time = DateTimeHelper.ToDate(Convert.ToInt64(strRealValue));
								DateTime localTime = objDateTimeHelper.ToLocalDateTime(time);
								
								if((EnumFieldDataType)dict[iInCridColIndex] == EnumFieldDataType.enumDate)
									strRealValue = objDateTimeHelper.ToDateString(localTime);
								else
									strRealValue = objDateTimeHelper.ToDateTimeString(localTime);
							}
						}

						strResultRow[iInCridColIndex] = strRealValue;
						if(iInCridColIndex == iAttachmentIndex)
						{
							// Slot 0 gets the issue ID, which the ID and field-7 links read as
							// their IssueId parameter.
							strResultRow[AttachmentColumnIndex] = strRealValue;
							if(strRealValue != "")
							{
								// If the ID cannot be parsed or the attachments cannot be loaded,
								// the exception is dropped and slot 1 keeps its empty string.
								try
								{
									long lIssueId = Convert.ToInt64(strRealValue); 
									IssueAttachments objIssueAttachments=new IssueAttachments(lIssueId,m_objDbProvider);
									int iAttachmentCount = 0;

									// The flag is 1 when the issue has any attachment and 0
									// otherwise, not the actual count.
									if (objIssueAttachments.GetAttachmentCount() > 0)
									{
										iAttachmentCount = 1;
									}
					 
									strResultRow[IdColumnIndex]=iAttachmentCount.ToString();
								}
								catch(Exception e)
								{
								}
							}
						}
						iInCridColIndex ++;
					}
					aryQueryResults.Add(strResultRow);
				}
			}

			objGridInfo.SetValueList(aryQueryResults);

			// The footer shows the overall record count from Query.Run, not the number of rows on
			// this page.
			objGridInfo.GetFooter().SetTotalRecords(iAllRecords);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);
					
			return objGridInfo;
		}

		/// <summary>
		/// Same sort parsing as GetIssueList but with isPicker true, which adds a Select column and
		/// renders the ID column as an unlinked icon.
		/// </summary>
		public GridInfo GetIssuePickerList(int iCurrentPageIndex, string strSortInfo, ref int iTableWidth, out LongArray aryIssueId)
		{
			Query objQuery = new Query(m_iQueryId, m_objDbProvider);
			GridInfo objGridInfo = new GridInfo(iCurrentPageIndex - 1, objQuery.GetRecordsPerPage());
			int iSortColumnIndex = 0;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			if(strSortInfo.Trim() != "")
				PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumnIndex, ref enumSortType);
			else
			{
				if(m_iDefaultOrderType == EnumOrderType.enumAscending)
					enumSortType = EnumSortType.enumAsc;
				else
					enumSortType = EnumSortType.enumDesc;
			}

			return PopulateIssueGrid(objGridInfo, iSortColumnIndex, enumSortType, iCurrentPageIndex, true, ref iTableWidth, out aryIssueId);
		}

		/// <summary>
		/// Returns all result rows as CSV text: a header line of quoted field names, then one line
		/// per row, each value quoted and followed by a comma, with every line ending in CRLF.
		/// Column indexes start at 2 as in the grid, so a grid sort string resolves to the same
		/// column.
		/// </summary>
		public string Export(string strSortInfo)
		{
			System.Text.StringBuilder stbResults = new System.Text.StringBuilder();

			int iSortFieldId = m_iDefaultOrderFieldId;
			// Overwritten below from enumSortType alone, so with an empty strSortInfo the export
			// runs ascending (enumAsc) on the default field.
			EnumOrderType enumCurrentOrderType = m_iDefaultOrderType;
			int iSortColumnIndex = 0;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			Hashtable dict = new Hashtable();
			if(strSortInfo.Trim() != "")
				PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumnIndex, ref enumSortType);

			//Header for export
			int iRealSortColumnIndex = 2;
			int iColIndex = iRealSortColumnIndex;


			QueryDisplayColumns objQueryDisplayColumns = new QueryDisplayColumns(m_iQueryId, m_objDbProvider);

			//Load Headers
			QueryDisplayColumnArray aryQueryDisplayColumn = objQueryDisplayColumns.GetQueryDisplayColumns();
			foreach(QueryDisplayColumn objQueryDispColumn in aryQueryDisplayColumn)
			{
				Field objField = null;
				try
				{
					objField = new Field(objQueryDispColumn.GetFieldId(), m_objDbProvider);
				}
				catch(ITAException ex)
				{
					if(ex.GetExceptionEnum() == EnumITAException.enumFieldNotExist)
					{
						throw new ITAException(EnumITAException.enumQueryDisplayColumnFieldNotExist);
					}
					throw ex;
				}

				
				// Keys start at 0 here because export rows are read from index 0; key i belongs to
				// the i-th display column.
				dict.Add(iColIndex-iRealSortColumnIndex, objField.GetFieldDataType());

				//HTML or PlainText content can't be sorted here.
				if(objField.GetFieldDataType() != EnumFieldDataType.enumHTML
					&& objField.GetFieldDataType() != EnumFieldDataType.enumPlainText)
				{
					// Chooses the sort field only; a request that matches no sortable column
					// leaves iSortFieldId at the default field.
					if(iSortColumnIndex == 0)
					{
						if(m_iDefaultOrderFieldId == objField.GetFieldId())
						{
							iSortColumnIndex = iColIndex;
							iSortFieldId = objField.GetFieldId();
						}
					}
					else if(iSortColumnIndex == iColIndex)
					{
						iSortColumnIndex = iColIndex;
						iSortFieldId = objField.GetFieldId();
					}
				}

				// Names pass through Common.SingleTurnDouble and are wrapped in double quotes; a
				// comma follows every field, including the last.
				stbResults.AppendFormat("\"{0}\",", Common.SingleTurnDouble(objField.GetFieldName()));
				iColIndex ++;
			}

			stbResults.Append("\r\n");

			//invoke query strores procedure, bind grid
			ArrayList aryQueryResults = new ArrayList();
			DataResultTable objResultRows = new DataResultTable();

			Query objCurrentQuery = new Query(m_iQueryId, m_objDbProvider);

			//build current order information
			if(enumSortType == EnumSortType.enumAsc || enumSortType == EnumSortType.enumAscByNum)
				enumCurrentOrderType = EnumOrderType.enumAscending;
			else
				enumCurrentOrderType = EnumOrderType.enumDescending;


			// Uses page argument 1 and returns no total count, unlike Run.
			objResultRows = objCurrentQuery.RunForExport(m_objCurrentUser.GetUserId(), 1, iSortFieldId, enumCurrentOrderType, m_withOtherConditions );

			if(objResultRows!=null && objResultRows.GetRows().Count > 0)
			{
				GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(m_objDbProvider);
				DateTimeHelper objDateTimeHelper = new DateTimeHelper(objGeneralConfiguration.GetDateFormat(), 
					objGeneralConfiguration.GetTimeFormat(), objGeneralConfiguration.GetDecTimeZone() );
			

				foreach(DataResultRow dr in objResultRows.GetRows())
				{
					int iInCridColIndex = 0;
					foreach(object objFieldValue in dr.GetValues())
					{
						string strRealValue = objFieldValue.ToString();
						if((EnumFieldDataType)dict[iInCridColIndex] == EnumFieldDataType.enumDate
							||(EnumFieldDataType)dict[iInCridColIndex] == EnumFieldDataType.enumDateTime)
						{
							if(strRealValue!="")
							{
								DateTime time = DateTimeHelper.ToDate(Convert.ToInt64(strRealValue));
								DateTime localTime = objDateTimeHelper.ToLocalDateTime(time);
								
								if((EnumFieldDataType)dict[iInCridColIndex] == EnumFieldDataType.enumDate)
									strRealValue = objDateTimeHelper.ToDateString(localTime);
								else
									strRealValue = objDateTimeHelper.ToDateTimeString(localTime);
							}
						}
						// Embedded CRLF pairs become LF, so only record ends carry CRLF.
						strRealValue = strRealValue.Replace("\r\n", "\n");
						stbResults.AppendFormat("\"{0}\",", Common.SingleTurnDouble(strRealValue));
						iInCridColIndex ++;
					}
					stbResults.Append("\r\n");
				}
			}

			return stbResults.ToString();
		}
	}
}
