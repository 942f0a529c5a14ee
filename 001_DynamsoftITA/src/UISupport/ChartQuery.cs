/*
 * Builds SQL for chart data from the ITA_Issue and ITA_Issue_History tables, runs it, and turns
 * the result rows into string arrays for display. GetChartData runs one grouped SELECT. The trend,
 * aging and time charts each create a session temp table, fill it with one INSERT…SELECT per
 * period, bucket or issue, read it back sorted, and then drop it. All of those statements must go
 * through the one DbProvider in exactly that order. The query shape comes from ChartInfo:
 * ColumnIndexToProperty codes 1, 3, 5 and 7 choose the aggregate, the horizontal-axis column and
 * two legend columns, while the interval, dates, issue types and states set the filters. The paged
 * overloads format every row first and then cut out the requested page.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Every public method builds its SQL from scratch out of the ChartInfo it receives and runs it
    /// through the provider given to the constructor. The chart methods write their result into
    /// that same ChartInfo and return it.
    /// </summary>
    public class ChartQuery
    {
        /// <summary>
        /// Runs every statement. The temp-table methods need all of their Run, Select and
        /// SelectTable calls to reach the same database session, because the tables they create
        /// exist only there.
        /// </summary>
        private DbProvider m_objDbProvider;

        /// <summary>
        /// Holds the sort expression passed to the two-argument constructor. It is empty, not null,
        /// when the one-argument constructor is used.
        /// </summary>
        private string m_strSortExpression;


        /// <summary>
        /// Returns the provider given to the constructor, so callers can run further statements
        /// through the same object.
        /// </summary>
        public DbProvider GetDbProvider()
        { 
            return this.m_objDbProvider;
        }

        /// <summary>
        /// Sets the sort expression to string.Empty, so the field never starts out null through
        /// this constructor.
        /// </summary>
        public ChartQuery(DbProvider objDbProvider)
        {
            this.m_objDbProvider = objDbProvider;
            this.m_strSortExpression = string.Empty;
        }

        public ChartQuery(DbProvider objDbProvider, string strSortExpression)
        {
            m_objDbProvider = objDbProvider;
            m_strSortExpression = strSortExpression;
        }

        /// <summary>
        /// Runs one grouped SELECT built by GetSelectString and converts each cell to text with
        /// FilterList. It stores the rows on DataSource, so the argument is changed in place and
        /// the returned object is that same instance.
        /// </summary>
        public ChartInfo GetChartData(ChartInfo objChartInfo)
        {
            string strSelectString = GetSelectString(objChartInfo);

            SqlStatement objSqlStatement = new SqlStatement(strSelectString);

            // FilterList casts every element of this list to object[]. Any other row shape coming
            // back from the provider would make that cast throw.
            IList aryList = m_objDbProvider.Select(objSqlStatement);

            IList aryFinalList = FilterList(aryList);

            objChartInfo.DataSource = aryFinalList;

            return objChartInfo;
        }

        /// <summary>
        /// Copies each object[] row into a string[] of the same length. Null cells become empty
        /// strings and every other cell becomes its ToString text. Row order is kept, and an empty
        /// input gives an empty list.
        /// </summary>
        private IList FilterList(IList aryList)
        {
            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length; j++)
                {
                    value[j] = values[j] == null ? "" : values[j].ToString();
                }

                aryListResult.Add(value);
            }
            return aryListResult;
        }

        /// <summary>
        /// Adds one column to an ORDER BY clause and a GROUP BY clause that the caller builds up
        /// over several calls. On the first use it writes the keyword, and on later uses it adds a
        /// comma first. Example: empty strings, name X, Desc give " ORDER BY  X Desc " and " GROUP
        /// BY X". A second call with Y, Asc then gives " ORDER BY  X Desc , Y Asc " and " GROUP BY
        /// X,Y".
        /// </summary>
        private void ComposeQuerySection(ref string strOrderby, ref string strGroupby
            , int fieldId, EnumSortType enumSorttype, string strSelectfieldName)
        {
            

            // Any sort value other than Desc or Asc gives a single space. The column then goes in
            // with no direction, so the database's default ascending order applies.
            string strSorttype = GetSortType(enumSorttype);
            // The keyword is written only when the clause is still null or empty. Every later call
            // sees a longer string and adds a comma separator instead.
            if (strOrderby == null || strOrderby == string.Empty)
            {
                strOrderby = strOrderby + " ORDER BY ";
            }

            // A clause longer than the bare keyword already holds an item, so a comma must come
            // before the next one.
            if (strOrderby.Length > " ORDER BY ".Length)
            {
                strOrderby = strOrderby + ",";
            }

            if (strGroupby == null || strGroupby == string.Empty)
            {
                strGroupby = strGroupby + " GROUP BY ";
            }

            if (strGroupby.Length > " GROUP BY ".Length)
            {
                strGroupby = strGroupby + ",";
            }
            string strFormat = " {0} {1} ";

            // Field ids 9 and 4 and every other non-zero id all add the same " name direction "
            // item to ORDER BY and the bare name to GROUP BY. The name passed in is used exactly
            // as written, so any table prefix must already be part of it.
            if (fieldId == 9)
            {
                strOrderby = strOrderby + string.Format(strFormat, strSelectfieldName, strSorttype);
                strGroupby = strGroupby + strSelectfieldName;
                return;
            }
            else if (fieldId == 4)
            {
                strOrderby = strOrderby + string.Format(strFormat, strSelectfieldName, strSorttype);
                strGroupby = strGroupby + strSelectfieldName;
                return;
            }
            else if (fieldId == 0)
            {
                // Field id 0 adds no column. These steps remove the comma that was just added
                // after an earlier item, so the clause does not end in a separator.
                if (strOrderby.Length > " ORDER BY ".Length)
                {
                    strOrderby = strOrderby.Substring(0, strOrderby.Length - 1);
                }
                if (strGroupby.Length > " GROUP BY ".Length)
                {
                    strGroupby = strGroupby.Substring(0, strGroupby.Length - 1);
                }
                return;
            }
            else
            {
                Field fieldElement = new Field(fieldId, this.m_objDbProvider);

                string strColumnName = StringHelper.GetFieldColumnById(fieldId);

                if (fieldElement.GetFieldDataType() == EnumFieldDataType.enumUser)
                {
                    strOrderby = strOrderby + string.Format(strFormat, strSelectfieldName, strSorttype);
                    strGroupby = strGroupby + strSelectfieldName;
                    return;
                }
                else
                {
                    strOrderby = strOrderby + string.Format(strFormat, strSelectfieldName, strSorttype);
                    strGroupby = strGroupby + strSelectfieldName;
                    return;
                }
            }
        }

       
        /// <summary>
        /// Turns the sort enum into the SQL keyword Desc or Asc. Any other value gives " ", so the
        /// column carries no direction.
        /// </summary>
        private string GetSortType(EnumSortType enumSortType)
        {
            if (enumSortType == EnumSortType.enumDesc)
            {
                return "Desc";
            }
            else if (enumSortType == EnumSortType.enumAsc)
            {
                return "Asc";
            }

            return " ";
        }

        /// <summary>
        /// Builds the SELECT for GetChartData. It goes through ColumnIndexToProperty in order,
        /// adding the aggregate for code 1, the horizontal-axis column for code 3 and the legend
        /// columns for codes 5 and 7. Codes 3, 5 and 7 also go into GROUP BY and ORDER BY. Any
        /// other code is ignored.
        /// </summary>
        private string GetSelectString(ChartInfo objChartInfo)
        {
            string strSelectString = "";
            
            string strIssueTypeIdList = "";
            // Joins the issue-type ids with commas, so {3, 7} gives "3,7". A null list becomes
            // "0", so the IN list still holds a value.
            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }

            // strGroupBy holds the SELECT column list despite its name. strWhereClausure receives
            // the GROUP BY clause that ComposeQuerySection builds, and strOrderby receives the
            // ORDER BY clause.
            string strGroupBy = string.Empty;

            string strWhereClausure = string.Empty;
            // When ProjectId is 0, the WHERE part below is only blanks and every issue row is
            // charted. Otherwise rows are limited to the joined issue-type ids.
            string strOrderby = string.Empty;

            //Where ITA_Issue.IssueTypeId in <> 
            string strWhere = string.Format(" {0}"
                , objChartInfo.ProjectId == 0 ? " " : string.Format(" Where ITA_Issue.IssueTypeId in ({0})", strIssueTypeIdList));

            // Columns appear in the SELECT list in the order of ColumnIndexToProperty. The legend
            // codes 5 and 7 are skipped entirely when their field id is 0, so they add nothing to
            // any clause.
            for (int i = 0; i < objChartInfo.ColumnIndexToProperty.Length; i++)
            {
                if (objChartInfo.ColumnIndexToProperty[i] == 1)
                {
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += ",";
                    }

                    // Field id 14 keeps IssueId as the aggregated column. Any other id is turned
                    // into a column name by StringHelper.GetFieldColumnById and then qualified
                    // with ITA_Issue below.
                    string strPie_Y_FieldName = "IssueId";

                    if (objChartInfo.VerticalAxisY_FieldId != 14)
                    {
                        strPie_Y_FieldName = StringHelper.GetFieldColumnById(objChartInfo.VerticalAxisY_FieldId);

                    }

                    // The aggregate is given the alias Count, Maximum or Minimum. The Y column
                    // never goes into GROUP BY, so it is the only aggregated column, and every
                    // other column must be grouped.
                    if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumCount)
                    {
                        strGroupBy += string.Format(" Count(ITA_Issue.{0}) AS 'Count' ", strPie_Y_FieldName);
                    }
                    else if (objChartInfo.VerticalAxisY_Function
                        == EnumChartFunction.enumMaximum)
                    {
                        strGroupBy += string.Format(" Max(ITA_Issue.{0}) AS 'Maximum' ", strPie_Y_FieldName);
                    }
                    else if (objChartInfo.VerticalAxisY_Function
                        == EnumChartFunction.enumMinimum)
                    {
                        strGroupBy += string.Format(" Min(ITA_Issue.{0}) AS 'Minimum' ", strPie_Y_FieldName);
                    }
                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 3)
                {

                    // The axis column goes into the SELECT list, and through ComposeQuerySection
                    // also into GROUP BY and ORDER BY. This keeps each non-aggregate column
                    // grouped, as SQL requires.
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strPie_X_FieldName = "IssueId";
                    // Field id 14 uses the bare IssueId column. Any other id becomes "
                    // ITA_Issue.<column>", and that exact text, including the leading space, is
                    // reused in GROUP BY and ORDER BY.
                    if (objChartInfo.HorizontalAxisX_FieldId != 14)
                    {
                        strPie_X_FieldName 
                            = string.Format(" ITA_Issue.{0}"
                            , StringHelper.GetFieldColumnById(objChartInfo.HorizontalAxisX_FieldId) );
                    }
                    strGroupBy += strPie_X_FieldName ;

                    ComposeQuerySection(ref strOrderby, ref strWhereClausure
                        , objChartInfo.HorizontalAxisX_FieldId, objChartInfo.HorizontalAxisX_SortType
                        , strPie_X_FieldName);

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 5 && objChartInfo.Legends_fieldId1 !=0 )
                {

                    // The first legend column is handled like the axis column. It is added to the
                    // SELECT list and then to GROUP BY and ORDER BY with the legend's own sort
                    // direction.
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_1_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId1 != 14)
                    {
                        strLegend_1_FieldName
                            = string.Format(" ITA_Issue.{0}",
                            StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId1) );
                    }
                    strGroupBy +=   strLegend_1_FieldName ;


                    ComposeQuerySection(ref strOrderby, ref strWhereClausure
                        , objChartInfo.Legends_fieldId1, objChartInfo.Legends_fieldId1_SortType
                        , strLegend_1_FieldName);

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 7 && objChartInfo.Legends_fieldId2 !=0 )
                {

                    // The second legend follows the same steps with its own field id and sort
                    // direction. Its column comes after any columns added earlier in the loop.
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_2_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId2 != 14)
                    {
                        strLegend_2_FieldName 
                            = string.Format(" ITA_Issue.{0}",
                            StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId2));
                    }
                    strGroupBy += strLegend_2_FieldName;


                    ComposeQuerySection(ref strOrderby, ref strWhereClausure
                         , objChartInfo.Legends_fieldId2, objChartInfo.Legends_fieldId2_SortType
                         , strLegend_2_FieldName);

                }
            }

            // The placeholders take, in order, the select list, the optional issue-type WHERE, the
            // GROUP BY and the ORDER BY. Example: codes {3, 1}, Count, X column C and an Asc sort
            // give roughly "select  ITA_Issue.C , Count(ITA_Issue.IssueId) AS 'Count'  from
            // ITA_Issue  Where … GROUP BY  ITA_Issue.C  ORDER BY  ITA_Issue.C Asc ".
            strSelectString = "select {0} from ITA_Issue {1} {2} {3}";

            strSelectString = string.Format(strSelectString,
                strGroupBy
                , strWhere
                , strWhereClausure
                , strOrderby);

            return strSelectString;
        }

        /// <summary>
        /// Gets the trend chart data.
        /// </summary>
        /// <param name="objChartInfo">The obj chart info.</param>
        /// <returns>return result</returns>
        public ChartInfo GetTrendChartData(int displayPageIndex, int pageSize, ChartInfo objChartInfo)
        {
            // The temp table columns must line up by position with the INSERT…SELECT built by
            // GetTrendSelectString. That order is StartTime, the axis value, Field2 when a first
            // legend is set, then Count, so the codes in ColumnIndexToProperty need to come in
            // that same order.
            SqlStatement objSqlStatement = null;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                // #TempTableName is a SQL Server local temp table, visible only to the session
                // that created it. The inserts, the read and the drop below therefore have to run
                // in that same session.
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime bigint,State nvarchar(256),Count int)");
            }
            else
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime bigint,State nvarchar(256),Field2 nvarchar(256),Count int)");
            }

            // The table must exist before the interval methods run, because each of them only
            // inserts into it.
            m_objDbProvider.Run(objSqlStatement);

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            // A StartDate whose date part equals default(DateTime) means no start was chosen. In
            // that case the start becomes the earliest issue creation time, moved back one
            // interval by GetMinCreateTime, converted to local time and cut to its date.
            DateTime dtStartDate = objChartInfo.StartDate.Date == new DateTime() ? dateTimeHelper.ToLocalDateTime(GetMinCreateTime(objChartInfo)).Date : objChartInfo.StartDate;
            EnumInterval enumInterval = objChartInfo.Interval;

            // Each interval method runs one INSERT per period into the temp table. An interval
            // outside these four inserts nothing, and the chart comes back empty.
            switch (enumInterval)
            {
                case EnumInterval.enumDay:
                    GetInfoWithDay(objChartInfo, dtStartDate);
                    break;
                case EnumInterval.enumWeek:
                    GetInfoWithWeek(objChartInfo, dtStartDate);
                    break;
                case EnumInterval.enumMonth:
                    GetInfoWithMonth(objChartInfo, dtStartDate);
                    break;
                case EnumInterval.enumYear:
                    GetInfoWithYear(objChartInfo, dtStartDate);
                    break;                
            }

            // The rows are read without any ORDER BY, so they come back in whatever order the
            // database returns them from the temp table.
            SqlStatement objSqlStatement2 = new SqlStatement("Select * from  #TempTableName");

            IList aryList2 = m_objDbProvider.Select(objSqlStatement2);

            // The formatted page becomes DataSource before the table is dropped. The same
            // ChartInfo is then returned.
            IList aryFinalList2 = FilterDateTimeList(displayPageIndex, pageSize, aryList2);

            objChartInfo.DataSource = aryFinalList2;

            SqlStatement objSqlStatement3 = new SqlStatement("Drop table #TempTableName");
            m_objDbProvider.Run(objSqlStatement3);

            return objChartInfo;
        }

        /// <summary>
        /// Filter the date time list.
        /// </summary>
        /// <param name="displayPageIndex">The display page index.</param>
        /// <param name="iPageSize">Size of the i page.</param>
        /// <param name="aryList">The ary list.</param>
        /// <returns>return result</returns>
        private IList FilterDateTimeList(int displayPageIndex, int iPageSize, IList aryList)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length; j++)
                {
                    if (j == 0)
                    {
                        // Convert.ToInt64 throws on a null or non-numeric first cell. This column
                        // is expected to always hold the StartTime ticks that GetTrendSelectString
                        // writes.
                        long lTime = Convert.ToInt64(values[0]);     
                        DateTime dtUser = (DateTimeHelper.ToDate(lTime));
                        DateTime dtLocal = dateTimeHelper.ToLocalDateTime(dtUser);
                        string strDisplayTime = dateTimeHelper.ToDateString(dtLocal);

                        value[0] = strDisplayTime;
                    }
                    else
                    {
                        value[j] = values[j] == null ? "" : values[j].ToString();
                    }
                }

                aryListResult.Add(value);
            }

            IList aryListShow = new ArrayList();

            // Pages are numbered from 1. Example: page 2 with size 10 gives index 10 and end 19,
            // so rows 10 to 19 are returned. A page index below 1 or a size of 0 returns every
            // row. A negative size puts end below index, so the page comes back empty.
            if (displayPageIndex >= 1 && iPageSize != 0)
            {
                int index = (displayPageIndex - 1) * iPageSize;
                int end = index + iPageSize - 1;

                int iCount = aryListResult.Count;

                for (int i = 0; i < iCount; i++)
                {
                    if (i >= index && i <= end)
                    {
                        aryListShow.Add(aryListResult[i]);
                    }
                    else if (i > end)
                    {
                        break;
                    }
                }
                return aryListShow;
            }
            else
            {
                return aryListResult;
            }
        }

        /// <summary>
        /// Gets the trend chart data.
        /// </summary>
        /// <param name="objChartInfo">The obj chart info.</param>
        /// <returns>return result</returns>
        public ChartInfo GetTrendChartData(ChartInfo objChartInfo)
        {
            SqlStatement objSqlStatement=null ;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime bigint,State nvarchar(256),Count int)");
            }
            else
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime bigint,State nvarchar(256),Field2 nvarchar(256),Count int)");
            }

            m_objDbProvider.Run(objSqlStatement);

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            DateTime dtStartDate = objChartInfo.StartDate.Date == new DateTime() ? dateTimeHelper.ToLocalDateTime(GetMinCreateTime(objChartInfo)).Date : objChartInfo.StartDate;
            EnumInterval enumInterval = objChartInfo.Interval;

            switch (enumInterval)
            {
                case EnumInterval.enumDay:
                    GetInfoWithDay(objChartInfo, dtStartDate);
                    break;
                case EnumInterval.enumWeek:
                    GetInfoWithWeek(objChartInfo, dtStartDate);
                    break;
                case EnumInterval.enumMonth:
                    GetInfoWithMonth(objChartInfo, dtStartDate);
                    break;
                case EnumInterval.enumYear:
                    GetInfoWithYear(objChartInfo, dtStartDate);
                    break;                
            }

            SqlStatement objSqlStatement2 = new SqlStatement("Select * from  #TempTableName");
            
            IList aryList2 = m_objDbProvider.Select(objSqlStatement2);

            IList aryFinalList2 = FilterDateTimeList(aryList2);

            objChartInfo.DataSource = aryFinalList2;

            SqlStatement objSqlStatement3 = new SqlStatement("Drop table #TempTableName") ;
            m_objDbProvider.Run(objSqlStatement3);

            return objChartInfo;
        }

        /// <summary>
        /// Goes through the date range one calendar year at a time and runs one INSERT per year.
        /// Each period ends at 1 January of the following year.
        /// </summary>
        private void GetInfoWithYear(ChartInfo objChartInfo, DateTime dtStartDate)
        {
            if (dtStartDate.Day != 1 && dtStartDate.Month != 1)
            {
                dtStartDate = new DateTime(dtStartDate.Year + 1, 1, 1);
            }
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            // Both ends go through ToSystemDateTime before their ticks are taken, so they are in
            // the same form. Only the date part of EndDate counts, and a period is processed while
            // its start is on or before that day.
            dtStartDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtEndDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date);
            
            long lStartDate = dtStartDate.Ticks;
            long lEndDate = dtEndDate.Ticks;

            long time = lStartDate;
            DateTime dateIncrement = dtStartDate;
            while (time <= lEndDate)
            {
                dateIncrement = new DateTime(dateIncrement.Year + 1, 1, 1);

                string strSelectString = "";
                // When counting transitions, the window is just this period, [time, next
                // boundary). Otherwise the lower bound is 0, so counts build up from the start of
                // the history to the end of the period. In both cases the row is labelled with
                // this period's start ticks.
                if (objChartInfo.HowToCount == EnumTrendChartFunction.enumTransitions)
                {
                    strSelectString = GetTrendSelectString(objChartInfo, time, dateIncrement.Ticks, time);  
                }
                else
                {
                    strSelectString = GetTrendSelectString(objChartInfo, 0, dateIncrement.Ticks, time);
                }
                SqlStatement objSqlStatement = new SqlStatement(strSelectString);
                m_objDbProvider.Run(objSqlStatement);

                // Moving time to the next boundary ends the loop once it passes the end date. The
                // last period can therefore extend past EndDate.
                time = dateIncrement.Ticks;
            }
        }

        /// <summary>
        /// Goes through the range by calendar month. A start date that is not the 1st moves to the
        /// first day of the next month, so 15 March becomes 1 April and every period covers a whole
        /// month.
        /// </summary>
        private void GetInfoWithMonth(ChartInfo objChartInfo, DateTime dtStartDate)
        {
            if (dtStartDate.Day != 1)
            {
                dtStartDate = new DateTime(dtStartDate.Year, dtStartDate.Month, 1);
                dtStartDate = dtStartDate.AddMonths(1);
            }

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            dtStartDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtEndDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date);

            long lStartDate = dtStartDate.Ticks;
            long lEndDate = dtEndDate.Ticks;

            long time = lStartDate;
            DateTime dateIncrement = dtStartDate;
            while (time <= lEndDate)
            {
                // Setting the date to the 1st before adding a month keeps every step on a month
                // boundary. From 1 April the next bound is 1 May, and the loop then moves time to
                // 1 May.
                dateIncrement = new DateTime(dateIncrement.Year , dateIncrement.Month, 1);
                dateIncrement =  dateIncrement.AddMonths(1);

                string strSelectString = "";
                if (objChartInfo.HowToCount == EnumTrendChartFunction.enumTransitions)
                {
                    strSelectString = GetTrendSelectString(objChartInfo, time, dateIncrement.Ticks, time);   
                }
                else
                {
                    strSelectString = GetTrendSelectString(objChartInfo, 0, dateIncrement.Ticks, time);
                }
                SqlStatement objSqlStatement = new SqlStatement(strSelectString); 
                m_objDbProvider.Run(objSqlStatement);

                time = dateIncrement.Ticks;
            }
        }

        /// <summary>
        /// Goes through the range in seven-day periods. The start date is first moved back to the
        /// Monday of its week.
        /// </summary>
        private void GetInfoWithWeek(ChartInfo objChartInfo, DateTime dtStartDate)
        {

            // The enum names that ToString returns do not depend on culture, so these English day
            // names always match. A Thursday moves back 3 days to its Monday, and a Sunday moves
            // back 6 days.
            switch (dtStartDate.DayOfWeek.ToString())
            {
                case "Monday":
                    {
                        break;
                    }
                case "Tuesday":
                    {
                        dtStartDate = dtStartDate.AddDays(-1);
                        break;
                    }
                case "Wednesday":
                    {
                        dtStartDate = dtStartDate.AddDays(-2);
                        break;
                    }
                case "Thursday":
                    {
                        dtStartDate = dtStartDate.AddDays(-3);
                        break;
                    }
                case "Friday":
                    {
                        dtStartDate = dtStartDate.AddDays(-4);
                        break;
                    }
                case "Saturday":
                    {
                        dtStartDate = dtStartDate.AddDays(-5);
                        break;
                    }
                case "Sunday":
                    {
                        dtStartDate = dtStartDate.AddDays(-6);
                        break;
                    }
            }

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            dtStartDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtEndDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date);

            long lStartDate = dtStartDate.Ticks;
            long lEndDate = dtEndDate.Ticks;

            long time = lStartDate;
            DateTime dateIncrement = dtStartDate;

            while (time <= lEndDate)
            {
                // Each boundary is exactly seven days after the previous one, so every period runs
                // from a Monday midnight to the next Monday midnight in the converted time.
                dateIncrement = dateIncrement.AddDays(7);

                string strSelectString = "";
                if (objChartInfo.HowToCount == EnumTrendChartFunction.enumTransitions)
                {
                    strSelectString = GetTrendSelectString(objChartInfo, time, dateIncrement.Ticks, time);   
                }
                else
                {
                    strSelectString = GetTrendSelectString(objChartInfo, 0, dateIncrement.Ticks, time);
                }
                SqlStatement objSqlStatement = new SqlStatement(strSelectString) ;
                m_objDbProvider.Run(objSqlStatement);

                time = dateIncrement.Ticks;

            }
        }

        /// <summary>
        /// Runs one INSERT per day, from the start date through the date of EndDate inclusive. A
        /// start on the 1st and an end on the 3rd give three periods, each ending at the following
        /// midnight.
        /// </summary>
        private void GetInfoWithDay(ChartInfo objChartInfo, DateTime dtStartDate)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            dtStartDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtEndDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date);
            long lStartDate = dtStartDate.Ticks;
            long lEndDate = dtEndDate.Ticks;

            long time = lStartDate;
            DateTime dateIncrement = dtStartDate;
            while (time <= lEndDate)
            {
                dateIncrement = dateIncrement.AddDays(1);
                string strSelectString = "";
                if (objChartInfo.HowToCount == EnumTrendChartFunction.enumTransitions)
                {
                    strSelectString = GetTrendSelectString(objChartInfo, time, dateIncrement.Ticks, time); 
                }
                else
                {
                    strSelectString = GetTrendSelectString(objChartInfo, 0, dateIncrement.Ticks, time);
                }
                SqlStatement objSqlStatement = new SqlStatement(strSelectString);
                m_objDbProvider.Run(objSqlStatement);
                time = dateIncrement.Ticks;

            }

        }

        /// <summary>
        /// Filters the date time list.
        /// </summary>
        /// <param name="aryList">The ary list.</param>
        /// <returns>return result</returns>
        private IList FilterDateTimeList(IList aryList)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length; j++)
                {
                    if (j == 0)
                    {
                        long lTime = Convert.ToInt64(values[0]);
                        DateTime dtUser = (DateTimeHelper.ToDate(lTime));
                        DateTime dtLocal = dateTimeHelper.ToLocalDateTime(dtUser);
                        string strDisplayTime = dateTimeHelper.ToDateString(dtLocal);
                        value[0] = strDisplayTime;
                    }
                    else
                    {
                        value[j] = values[j] == null ? "" : values[j].ToString();
                    }
                }

                aryListResult.Add(value);
            }
            return aryListResult;
        }

        /// <summary>
        /// Builds one INSERT…SELECT that adds a period's counts to #TempTableName. The period is
        /// given as [lStartDate, lEndDate) in ticks and labelled with lSelectDate. The select list
        /// follows ColumnIndexToProperty, and the axis and legend columns also go into GROUP BY and
        /// ORDER BY through ComposeQuerySection.
        /// </summary>
        private string GetTrendSelectString(ChartInfo objChartInfo, long lStartDate, long lEndDate, long lSelectDate)
        {
            string strSelectString = "";
            string strIssueTypeIdList = "";

            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }


            // Builds an OR list of states for the IssueHistory alias used in the subquery below.
            // Example: states {"A", "B's"} give " IssueHistory.State = 'A'  or  IssueHistory.State
            // = 'B''s' ", and a null list gives 1=1.
            string strStateNameList = "";
            if (objChartInfo.StateIdList != null)
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    // An empty-string state means all states. The condition becomes 1=1 and the
                    // loop stops, which throws away any states joined before it.
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStateNameList = "1=1";
                        break;
                    }
                    if (strStateNameList != "")
                    {
                        strStateNameList += " or ";
                    }

                    String state = SingleTurnDouble(objChartInfo.StateIdList[i]);

                    strStateNameList = strStateNameList + " IssueHistory.State = '" + state + "' ";
                }
            }
            else
            {
                strStateNameList = "1=1";
            }

            
            // Builds the same state list a second time, qualified with ITA_Issue_History, for the
            // outer WHERE. The first list belongs only to the correlated subquery.
            string strStartDateWhere = "";
            if (objChartInfo.StateIdList != null)
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStartDateWhere = "1=1";
                        break;
                    }
                    if (strStartDateWhere != "")
                    {
                        strStartDateWhere += " or ";
                    }

                    String state = SingleTurnDouble(objChartInfo.StateIdList[i]);

                    strStartDateWhere = strStartDateWhere + " ITA_Issue_History.State = '" + state + "' ";
                }
            }
            else
            {
                strStartDateWhere = "1=1";
            }


            string strGroupBy = string.Empty;
            string strWhereClausure = string.Empty;
            string strOrderby = string.Empty;

            // The outer filter keeps issue types when ProjectId is non-zero (otherwise 1=1), the
            // chosen states, ChangedDate in [lStartDate, lEndDate), and only rows flagged as state
            // changes.
            string strWhere = string.Format(" {0} AND ({1}) AND ITA_Issue_History.ChangedDate >={2}"
                + " AND ITA_Issue_History.ChangedDate < {3} And ITA_Issue_History.IsStateChange = '1'"
                , objChartInfo.ProjectId == 0 ? " Where 1=1 " : string.Format(" Where ITA_Issue_History.IssueTypeId in ({0})", strIssueTypeIdList)
                , strStartDateWhere, lStartDate, lEndDate
                );

            
            // This filter mirrors the outer one on the IssueHistory alias, so the Max(Rev)
            // subquery looks only at the same kind of rows in the same window.
            string strWhereInner = string.Format(" {0} AND ({1}) AND IssueHistory.ChangedDate >={2}"
                + " AND IssueHistory.ChangedDate < {3} And IssueHistory.IsStateChange ='1'"
                , objChartInfo.ProjectId == 0 ? " Where 1=1 " : string.Format(" Where IssueHistory.IssueTypeId in ({0})", strIssueTypeIdList)
                , strStateNameList , lStartDate, lEndDate
                );

            for (int i = 0; i < objChartInfo.ColumnIndexToProperty.Length; i++)
            {
                if (objChartInfo.ColumnIndexToProperty[i] == 1)
                {
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += ",";
                    }

                    // Counts distinct history rows, not distinct issues. An issue with several
                    // matching changes in the window is counted once per change, unless the
                    // cumulative-state filter below applies.
                    string strPie_Y_FieldName = "HistoryId";

                    strGroupBy += string.Format(" Count(Distinct ITA_Issue_History.{0}) AS 'Count' ", strPie_Y_FieldName);

                    // In cumulative-state mode, each issue keeps only the row whose Rev is the
                    // highest among its matching changes in the window. Outside transition mode
                    // the lower bound is 0, so each issue is counted once, in its latest matching
                    // state as of the end of the period.
                    if (objChartInfo.HowToCount == EnumTrendChartFunction.enumStateCalculative)
                    {
                        strWhere = string.Format(" {0} AND ITA_Issue_History.Rev =(Select Max(IssueHistory.Rev) from ITA_Issue_History As IssueHistory " +
                            " {1} AND ITA_Issue_History.IssueId = IssueHistory.IssueId) "
                            , strWhere, strWhereInner);
                    }

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 3)
                {


                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    // The axis column is read from ITA_Issue_History. Field id 14 uses HistoryId
                    // instead of a mapped column.
                    string strPie_X_FieldName = "HistoryId";
                    if (objChartInfo.HorizontalAxisX_FieldId != 14)
                    {
                        strPie_X_FieldName = string.Format(" ITA_Issue_History.{0}", StringHelper.GetFieldColumnById(objChartInfo.HorizontalAxisX_FieldId));
                    }
                    strGroupBy += strPie_X_FieldName;

                    ComposeQuerySection(ref strOrderby, ref strWhereClausure
                        , objChartInfo.HorizontalAxisX_FieldId, objChartInfo.HorizontalAxisX_SortType
                        , strPie_X_FieldName);

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 5 && objChartInfo.Legends_fieldId1 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    // The legend columns come from ITA_Issue. The IssueId equality added to
                    // strWhere below joins each history row to its issue.
                    string strLegend_1_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId1 != 14)
                    {
                        strLegend_1_FieldName = string.Format("  ITA_Issue.{0}", StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId1));
                    }
                    strGroupBy += strLegend_1_FieldName;


                    // This join condition is appended to the outer WHERE after whatever it already
                    // holds, including any cumulative-state subquery added by code 1 earlier in
                    // the loop.
                    strWhere = strWhere + string.Format(" AND  ITA_Issue_History.IssueId =  ITA_Issue.IssueId ");

                    ComposeQuerySection(ref strOrderby, ref strWhereClausure
                        , objChartInfo.Legends_fieldId1, objChartInfo.Legends_fieldId1_SortType
                        , strLegend_1_FieldName);

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 7 && objChartInfo.Legends_fieldId2 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_2_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId2 != 14)
                    {
                        strLegend_2_FieldName = string.Format("  ITA_Issue.{0}",
                            StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId2));
                    }
                    strGroupBy +=   strLegend_2_FieldName ;


                    strWhere = strWhere + string.Format(" AND  ITA_Issue_History.IssueId =  ITA_Issue.IssueId ");
                    ComposeQuerySection(ref strOrderby, ref strWhereClausure
                        , objChartInfo.Legends_fieldId2, objChartInfo.Legends_fieldId2_SortType
                        , strLegend_2_FieldName);

                }
            }

            // With two or fewer codes and no cumulative-state subquery, ITA_Issue is left out of
            // FROM. Otherwise both tables are listed, and the legend branches' IssueId condition
            // joins them.
            if (objChartInfo.ColumnIndexToProperty.Length <= 2 
                && objChartInfo.HowToCount != EnumTrendChartFunction.enumStateCalculative)
            {//Just for prefomance
                strSelectString = "insert into #TempTableName"
                + " select {4}, {0} "
                + " from ITA_Issue_History {1} {2} {3}";
            }
            else
            {
                strSelectString = "insert into #TempTableName"
                   + " select {4}, {0} "
                   + " from ITA_Issue_History, ITA_Issue {1} {2} {3}";
            }

            // Placeholder {4} puts the quoted period label first, for example "'1000'  As
            // 'StartTime' ". SQL Server converts that numeric string into the bigint StartTime
            // column.
            strSelectString = string.Format(strSelectString
                , strGroupBy
                , strWhere
                , strWhereClausure
                , strOrderby
                , "'" + lSelectDate + "'  As 'StartTime' ");

            return strSelectString;
        }

        /// <summary>
        /// Finds the earliest CreatedDate among issues of the chosen types and moves it back by one
        /// chart interval. If no issue matches, it returns the current client time passed through
        /// ToSystemDateTime. Trend chart callers use it as the default start.
        /// </summary>
        public DateTime GetMinCreateTime(ChartInfo objChartInfo)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            DateTime dtResult = dateTimeHelper.ToSystemDateTime((dateTimeHelper.GetClientDateNow()));

            string strIssueTypeIdList = "";
            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }
            // HAVING Min(CreatedDate) is not null makes the query return no row when no issue
            // matches. That empty case is handled below.
            string strSelectString = string.Format("Select Min(CreatedDate)  as CreatedDate from  ITA_Issue Where IssueTypeId in ({0}) Having Min(CreatedDate) is not null"
                , strIssueTypeIdList);

            SqlStatement objSqlStatement = new SqlStatement(strSelectString);

            DataResultTable objData = m_objDbProvider.SelectTable(objSqlStatement);

            DataResultRow objDataRow;

            if (objData.GetRows().Count == 0)
            {
                dtResult = dateTimeHelper.ToSystemDateTime((dateTimeHelper.GetClientDateNow()));
            }
            else
            {
                objDataRow = objData.GetRow(0);

                // Going back one interval from the earliest creation makes the first period start
                // before any issue existed. For a weekly chart that is seven days earlier. An
                // interval outside these four keeps the current time set above.
                switch (objChartInfo.Interval)
                {
                    case EnumInterval.enumDay:
                        {
                            DateTime dtJudgement7 = DateTimeHelper.ToDate(objDataRow.GetInt64("CreatedDate"));
                            dtResult = dtJudgement7.AddDays(-1);
                            break;
                        }
                    case EnumInterval.enumWeek:
                        {
                            DateTime dtJudgement7 = DateTimeHelper.ToDate(objDataRow.GetInt64("CreatedDate"));
                            dtResult = dtJudgement7.AddDays(-7);
                            break;
                        }
                    case EnumInterval.enumMonth:
                        {
                            DateTime dtJudgement7 = DateTimeHelper.ToDate(objDataRow.GetInt64("CreatedDate"));
                            dtResult = dtJudgement7.AddMonths(-1);
                            break;
                        }
                    case EnumInterval.enumYear:
                        {
                            dtResult = (DateTimeHelper.ToDate(objDataRow.GetInt64("CreatedDate")).AddYears(-1));
                            break;
                        }

                }
            }
            return dtResult;
        }
    
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, turning
        /// it's into it''s. A null argument throws NullReferenceException.
        /// </summary>
        private string SingleTurnDouble(string strSingle)
        {
            return strSingle = strSingle.Replace("'", "''");
        }
    
        /// <summary>
        /// Gets the aging chart data.
        /// </summary>
        /// <param name="displayPageIndex">Index of the display page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="objChartInfo">The obj chart info.</param>
        /// <returns>return result</returns>
        public ChartInfo GetAgingChartData(int displayPageIndex, int pageSize, ChartInfo objChartInfo)
        {
            SqlStatement objSqlStatement=null ;
            SqlStatement objSqlStatement4 = null;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                // In the output table, StartTime and EndTime hold bucket tick bounds as text,
                // Display holds the bucket label and Count holds the issue count. #TempTableMaxRev
                // holds the latest state-change row per issue. Both tables gain a Field2 column
                // when a first legend is set.
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime nvarchar(256),EndTime nvarchar(256),Display nvarchar(256),State nvarchar(256),Count int)");
                objSqlStatement4 = new SqlStatement("create table #TempTableMaxRev(IssueId bigint,ChangedDate bigint,State nvarchar(256))");
            }
            else
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime nvarchar(256),EndTime nvarchar(256),Display nvarchar(256),State nvarchar(256),Field2 nvarchar(256),Count int)");
                objSqlStatement4 = new SqlStatement("create table #TempTableMaxRev(IssueId bigint,ChangedDate bigint,State nvarchar(256),Field2 nvarchar(256))");
            }


            m_objDbProvider.Run(objSqlStatement);
            m_objDbProvider.Run(objSqlStatement4);

            // The snapshot must be filled before the buckets are computed, because each bucket
            // query reads #TempTableMaxRev and cross-joins it.
            GetAgingNoteInfo(objChartInfo);

            GetAgingInfoDetail(objChartInfo);

            SqlStatement objSqlStatement2 = null;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                // Rows are ordered by State, then by Field2 in the first legend's direction when
                // one is set. Within those, larger StartTime values come first, and StartTime
                // holds each bucket's newer bound.
                objSqlStatement2 = new SqlStatement("Select * from  #TempTableName order by State,StartTime desc");
            }
            else
            {
                string strSortType = " Asc ";
                if (objChartInfo.Legends_fieldId1_SortType == EnumSortType.enumDesc)
                {
                    strSortType = " Desc ";
                }
                string strOrderBy = "Select * from  #TempTableName order by State,Field2 "
                    + strSortType + ",StartTime desc";
                objSqlStatement2 = new SqlStatement(strOrderBy);
            }

            IList aryList2 = m_objDbProvider.Select(objSqlStatement2);

            // The formatting shifts each row two cells to the left and turns the first three
            // columns into one label, as described at FilterDateTimeListForAging.
            IList aryFinalList2 = FilterDateTimeListForAging(displayPageIndex, pageSize, aryList2);

            objChartInfo.DataSource = aryFinalList2;

            // Both temp tables are dropped only after the read.
            SqlStatement objSqlStatement3 = new SqlStatement("Drop table #TempTableName");
            m_objDbProvider.Run(objSqlStatement3);

            SqlStatement objSqlStatement5 = new SqlStatement("Drop table #TempTableMaxRev");
            m_objDbProvider.Run(objSqlStatement5);
            
            return objChartInfo;
        }

        /// <summary>
        /// Gets the aging chart data.
        /// </summary>
        /// <param name="objChartInfo">The obj chart info.</param>
        /// <returns>return result</returns>
        public ChartInfo GetAgingChartData(ChartInfo objChartInfo)
        {
            SqlStatement objSqlStatement = null;
            SqlStatement objSqlStatement4 = null;

            if (objChartInfo.Legends_fieldId1 == 0)
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime nvarchar(256),EndTime nvarchar(256),Display nvarchar(256),State nvarchar(256),Count int)");
                objSqlStatement4 = new SqlStatement("create table #TempTableMaxRev(IssueId bigint,ChangedDate bigint,State nvarchar(256))");
            }
            else
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(StartTime nvarchar(256),EndTime nvarchar(256),Display nvarchar(256),State nvarchar(256),Field2 nvarchar(256),Count int)");
                objSqlStatement4 = new SqlStatement("create table #TempTableMaxRev(IssueId bigint,ChangedDate bigint,State nvarchar(256),Field2 nvarchar(256))");
            }
            
            m_objDbProvider.Run(objSqlStatement);
            m_objDbProvider.Run(objSqlStatement4);

            GetAgingNoteInfo(objChartInfo);
            

            GetAgingInfoDetail(objChartInfo);
            

            SqlStatement objSqlStatement2=null;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                objSqlStatement2 = new SqlStatement("Select * from  #TempTableName order by State,StartTime desc");
            }
            else
            {
                string strSortType = " Asc ";
                if (objChartInfo.Legends_fieldId1_SortType == EnumSortType.enumDesc)
                {
                    strSortType = " Desc ";
                }
                string strOrderBy = "Select * from  #TempTableName order by State,Field2 "
                    + strSortType + ",StartTime desc";
                objSqlStatement2 = new SqlStatement(strOrderBy) ;
            }

            IList aryList2 = m_objDbProvider.Select(objSqlStatement2);

            IList aryFinalList2 = FilterDateTimeListForAging(aryList2);

            objChartInfo.DataSource = aryFinalList2;

            SqlStatement objSqlStatement3 = new SqlStatement("Drop table #TempTableName");
            m_objDbProvider.Run(objSqlStatement3);
            
            SqlStatement objSqlStatement5 = new SqlStatement("Drop table #TempTableMaxRev");
            m_objDbProvider.Run(objSqlStatement5);

            return objChartInfo;


        }

        /// <summary>
        /// Gets the aging note info.
        /// </summary>
        /// <param name="objChartInfo">The obj chart info.</param>
        private void GetAgingNoteInfo(ChartInfo objChartInfo)
        {
            String strSelectString = GetAgingMaxRevSelectStringSQL(objChartInfo);

            SqlStatement objSqlStatement = new SqlStatement(strSelectString);
            m_objDbProvider.Run(objSqlStatement);
        }

        /// <summary>
        /// Builds the INSERT that snapshots one history row per issue into #TempTableMaxRev. It
        /// uses the latest state change of each issue between the start date and the end of
        /// EndDate's day, kept only when that row's state is one of the chosen states.
        /// </summary>
        private string GetAgingMaxRevSelectStringSQL(ChartInfo objChartInfo)
        {
            string strSelectString = "";

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            // An unset StartDate falls back to the earliest creation date from
            // GetMinCreateTimeForAgingAndTime. The end bound is EndDate plus one day, so the whole
            // of EndDate is included.
            DateTime dtStartDate = objChartInfo.StartDate.Date == new DateTime() ? dateTimeHelper.ToLocalDateTime(GetMinCreateTimeForAgingAndTime(objChartInfo)).Date : objChartInfo.StartDate;
            DateTime dtFromDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtToDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date.AddDays(1));

            long lStartDate = dtFromDate.Ticks;
            long lEndDate = dtToDate.Ticks;

            string strIssueTypeIdList = "";

            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }

            // These state conditions use the unqualified State column. They are applied to the
            // joined History row in the outer query.
            string strStateNameList = "";
            if ( objChartInfo.StateIdList != null )
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStateNameList = "1=1";
                        break;
                    }
                    if (strStateNameList != "")
                    {
                        strStateNameList += " or ";
                    }

                    string strState = SingleTurnDouble(objChartInfo.StateIdList[i]);
                    strStateNameList = strStateNameList + " State = '" + strState + "' ";
                }
            }
            else
            {
                strStateNameList = "1=1";
            }

            string strStartDateWhere = "";
            if (objChartInfo.StateIdList != null)
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStartDateWhere = "1=1";
                        break;
                    }
                    if (strStartDateWhere != "")
                    {
                        strStartDateWhere += " or ";
                    }

                    string state = SingleTurnDouble(objChartInfo.StateIdList[i]);
                    strStartDateWhere = strStartDateWhere + " ITA_Issue_History.State = '" + state + "' ";
                }
            }
            else
            {
                strStartDateWhere = "1=1";
            }


            // The select list always starts with the history row's HistoryId and ChangedDate, then
            // adds the axis and legend columns in code order. The INSERT has no column list, so
            // that order must match the columns of #TempTableMaxRev.
            string strGroupBy = string.Format(" History.HistoryId,History.ChangedDate ");

            // This filter always applies the issue-type list, even when ProjectId is 0, unlike the
            // other query builders.
            string strWhereClausure = string.Format(" Where IssueTypeId in ({0}) AND ChangedDate >={1}"
                + " AND ChangedDate < {2} And IsStateChange = 1 "
                , strIssueTypeIdList
                , lStartDate, lEndDate);

            for (int i = 0; i < objChartInfo.ColumnIndexToProperty.Length; i++)
            {
                // Only codes 3, 5 and 7 matter here. The snapshot stores raw column values, and
                // counting happens later in GetAgingSelectString.
                if (objChartInfo.ColumnIndexToProperty[i] == 3)
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strPie_X_FieldName = "HistoryId";
                    if (objChartInfo.HorizontalAxisX_FieldId != 14)
                    {
                        strPie_X_FieldName = string.Format(" History.{0}", StringHelper.GetFieldColumnById(objChartInfo.HorizontalAxisX_FieldId));
                    }
                    strGroupBy += strPie_X_FieldName;


                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 5 && objChartInfo.Legends_fieldId1 !=0)
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_1_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId1 != 14)
                    {
                        strLegend_1_FieldName = string.Format(" History.{0}", StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId1));
                    }
                    strGroupBy += strLegend_1_FieldName ;



                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 7 && objChartInfo.Legends_fieldId2 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_2_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId2 != 14)
                    {
                        strLegend_2_FieldName = string.Format(" History.{0}"
                            , StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId2));
                    }
                    strGroupBy +=  strLegend_2_FieldName;


                }
            }

            // Derived table b keeps the largest HistoryId per issue among the state changes in the
            // window. Joining back on it gives one full history row per issue, which is kept only
            // if its state passes the state filter.
            strSelectString = string.Format("insert into #TempTableMaxRev"
                + " select {0} from ITA_Issue_History History,"
                + " (select IssueId, max(HistoryId) HistoryId from ITA_Issue_History {1} group by IssueId) b"
                + " where History.HistoryId = b.HistoryId AND ({2})", strGroupBy ,strWhereClausure, strStateNameList );

            return strSelectString ;
        }
        
        /// <summary>
        /// Returns the distinct ids, in ascending order, of issues with a state change whose
        /// ChangedDate lies in [StartDate.Ticks, EndDate.Ticks). These ticks are used as stored,
        /// with no conversion and no extra day added. When nothing matches, the LongArray is empty.
        /// </summary>
        public LongArray GetIssueIDListForAging(ChartInfo objChartInfo)
        {
            LongArray objResult = new LongArray();

            string strIssueTypeIdList = "";
            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }

            string strSelectString = "";

            strSelectString = string.Format("Select distinct IssueId from  ITA_Issue_History"
                + " Where IssueTypeId in ({0}) AND ChangedDate >={1}"
                + " AND ChangedDate < {2} And IsStateChange = '1' order by IssueId"                
                , strIssueTypeIdList
                , objChartInfo.StartDate.Ticks, objChartInfo.EndDate.Ticks);

            SqlStatement objSqlStatement = new SqlStatement(strSelectString);

            DataResultTable objData = m_objDbProvider.SelectTable(objSqlStatement);
            if (objData.GetRows().Count > 0)
            {
                for(int i = 0;  i<objData.GetRows().Count;i++)
                {
                    DataResultRow objDataRow = objData.GetRow(i);
                    objResult.Add(objDataRow.GetInt64("IssueId"));
                }
            }
            return objResult;
        }
        
        /// <summary>
        /// Per-issue version of the snapshot INSERT. Top 1, ordered by Rev descending, together
        /// with the condition that Rev equals the issue's highest Rev, inserts at most one row.
        /// That happens only when the latest revision lies in [start, EndDate's date) and matches
        /// the chosen states.
        /// </summary>
        private string GetAgingMaxRevSelectString(ChartInfo objChartInfo, long lIssueId)
        {
            string strSelectString = "";

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            DateTime dtStartDate = objChartInfo.StartDate.Date == new DateTime() ? dateTimeHelper.ToLocalDateTime(GetMinCreateTimeForAgingAndTime(objChartInfo)).Date : objChartInfo.StartDate;
            DateTime dtFromDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtToDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date);

            long lStartDate = dtFromDate.Ticks;
            long lEndDate = dtToDate.Ticks;

            string strIssueTypeIdList = "";

            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }

            string strStateNameList = "";
            if (objChartInfo.StateIdList != null)
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStateNameList = "1=1";
                        break;
                    }
                    if (strStateNameList != "")
                    {
                        strStateNameList += " or ";
                    }
                    string strState = SingleTurnDouble(objChartInfo.StateIdList[i]);
                    strStateNameList = strStateNameList + " IssueHistory.State = '" + strState + "' ";
                }
            }
            else
            {
                strStateNameList = "1=1";
            }

            string strStartDateWhere = "";
            if (objChartInfo.StateIdList != null)
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStartDateWhere = "1=1";
                        break;
                    }
                    if (strStartDateWhere != "")
                    {
                        strStartDateWhere += " or ";
                    }

                    string state = SingleTurnDouble(objChartInfo.StateIdList[i]);

                    strStartDateWhere = strStartDateWhere + " ITA_Issue_History.State = '" + state + "' ";
                }
            }
            else
            {
                strStartDateWhere = "1=1";
            }


            // The inserted columns are IssueId and ChangedDate, followed by the axis and legend
            // columns in code order. The legend columns here are unqualified column names.
            string strGroupBy = string.Format(" ITA_Issue_History.IssueId,ITA_Issue_History.ChangedDate ");
            string strOrderBy = string.Format(" ORDER BY ITA_Issue_History.Rev desc");

            // Placeholder {4} is used twice: once for the outer issue match, and once inside the
            // subquery that finds that issue's highest Rev over its whole history.
            string strWhereClausure = string.Format(" {0} AND ({1}) AND ITA_Issue_History.ChangedDate >={2}"
                + " AND ITA_Issue_History.ChangedDate < {3} And ITA_Issue_History.IsStateChange = '1'"
                + " And ITA_Issue_History.IssueId ={4}"
                + " AND ITA_Issue_History.Rev = (Select Max(Temp1.Rev) from ITA_Issue_History as Temp1 where Temp1.IssueId = {4}) "                
                , objChartInfo.ProjectId == 0 ? " " : string.Format(" Where ITA_Issue_History.IssueTypeId in ({0})", strIssueTypeIdList)
                , strStartDateWhere, lStartDate, lEndDate,lIssueId);

            for (int i = 0; i < objChartInfo.ColumnIndexToProperty.Length; i++)
            {
                if (objChartInfo.ColumnIndexToProperty[i] == 3)
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strPie_X_FieldName = "HistoryId";
                    if (objChartInfo.HorizontalAxisX_FieldId != 14)
                    {
                        strPie_X_FieldName = string.Format(" ITA_Issue_History.{0}", StringHelper.GetFieldColumnById(objChartInfo.HorizontalAxisX_FieldId));
                    }
                    strGroupBy += strPie_X_FieldName;


                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 5 && objChartInfo.Legends_fieldId1 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_1_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId1 != 14)
                    {
                        strLegend_1_FieldName = string.Format(" {0}", StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId1));
                    }
                    strGroupBy += strLegend_1_FieldName;



                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 7 && objChartInfo.Legends_fieldId2 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_2_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId2 != 14)
                    {
                        strLegend_2_FieldName = string.Format(" {0}",
                            StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId2));
                    }
                    strGroupBy += strLegend_2_FieldName;


                }
            }

            strSelectString = string.Format("insert into #TempTableMaxRev select Top 1 {0}  from ITA_Issue_History {1} {2} "
                , strGroupBy, strWhereClausure, strOrderBy);

            return strSelectString;
        }

        /// <summary>
        /// Inserts one set of output rows per age bucket, walking backwards from the exclusive end
        /// bound. Example: weekly interval, IntervalNum 2, NumberOf 3, not cumulative. This gives
        /// the buckets "0 - 2" for the last 14 days, "2 - 4" for the 14 days before that, and "&gt;
        /// 4" for everything from the start date up to that point.
        /// </summary>
        private void GetAgingInfoDetail(ChartInfo objChartInfo)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            DateTime dtStartDate = objChartInfo.StartDate.Date == new DateTime() ? dateTimeHelper.ToLocalDateTime(GetMinCreateTimeForAgingAndTime(objChartInfo)).Date : objChartInfo.StartDate;
            DateTime dtFromDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtToDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date.AddDays(1));

            // Sets the bucket width in days, negative so that AddDays steps backwards. Weeks count
            // 7 days, months a fixed 30 and years a fixed 365. An interval outside the four leaves
            // -1, so each step is one day.
            double iNum = -1;
            int iAgingNum = objChartInfo.IntervalNum;
            EnumInterval enumAgingType = objChartInfo.Interval;

            switch (enumAgingType)
            {
                case EnumInterval.enumDay:
                    iNum = -iAgingNum;
                    break;
                case EnumInterval.enumWeek:
                    iNum = -(iAgingNum * 7);
                    break;
                case EnumInterval.enumMonth:
                    iNum = -(iAgingNum * 30);
                    break;
                case EnumInterval.enumYear:
                    iNum = -(iAgingNum * 365);
                    break;                

            }

            long lStartDate = dtFromDate.Ticks;

            // lLastDate is the newer, exclusive edge of the current bucket. After every insert it
            // moves to the older edge, so the buckets touch without overlapping.
            long lLastDate = dtToDate.Ticks;
            DateTime dateIncrement = dtToDate;

            string strSelectString;

            for (int i = 0; i < objChartInfo.NumberOf; i++)
            {
                dateIncrement = dateIncrement.AddDays(iNum);

                strSelectString = "";
                string strDisplay = "";
                // The label numbers count interval units, not days. With IntervalNum 2, bucket i
                // runs from 2i to 2(i+1).
                int iBeginNum = i * iAgingNum;
                // In non-cumulative mode each bucket covers [older edge, lLastDate), except the
                // last one, which reaches down to the overall start. In cumulative mode every
                // bucket covers [overall start, lLastDate) and is labelled "> n", so each one
                // holds the issues that have been unchanged for longer than that age.
                if (!objChartInfo.IsCumulative)
                {
                    int iEndNum = (i + 1) * iAgingNum;
                    if (i == objChartInfo.NumberOf - 1)
                    {
                        strDisplay = "> " + iBeginNum;

                        strSelectString = GetAgingSelectString(objChartInfo, lLastDate, lStartDate, lLastDate, lStartDate, strDisplay);
                    }
                    else
                    {
                        strDisplay = iBeginNum + " - " + iEndNum;
                        strSelectString = GetAgingSelectString(objChartInfo, lLastDate, dateIncrement.Ticks, lLastDate, lStartDate, strDisplay);

                    }
                }
                else
                {
                    strDisplay = "> " + iBeginNum;
                    strSelectString = GetAgingSelectString(objChartInfo, lLastDate, lStartDate, lLastDate, lStartDate, strDisplay);
                }
                SqlStatement objSqlStatement = new SqlStatement(strSelectString);
                m_objDbProvider.Run(objSqlStatement);


                lLastDate = dateIncrement.Ticks;
            }

        }

        /// <summary>
        /// Builds the INSERT for one age bucket. A left join from every combination of the grouped
        /// values in #TempTableMaxRev to the grouped counts inside the bucket makes combinations
        /// with no issues still produce a row with Count 0. The parameters are named from the
        /// caller's side: lStartDate is the newer exclusive bound and lEndDate the older inclusive
        /// one.
        /// </summary>
        private string GetAgingSelectString(ChartInfo objChartInfo, long lStartDate, long lEndDate, long lSelectDate, long lSelectStartDate, string strDisplay)
        {
            string strSelectString = "";

            string strGroupBy = string.Empty;
            string strLeftJoin = string.Empty;
            string strSelectColName = string.Empty;
            string strOnClausure = string.Empty;
            string strOrderby = string.Empty;
            string strGroupByClausure = string.Empty;
            string strCrossJoin = string.Empty;
            //Where ChangedDate < lStartDate AND ChangedDate >= lEndDate
            string strWhere = string.Format(" Where ChangedDate < {0} AND ChangedDate >={1} ", lStartDate, lEndDate);


            // The WHERE above keeps ChangedDate in [lEndDate, lStartDate). Each code below adds to
            // five parallel fragments: the grouped select list, the Temp1 column list, the ON
            // condition, the cross-join list and the FROM list.
            for (int i = 0; i < objChartInfo.ColumnIndexToProperty.Length; i++)
            {

                if (objChartInfo.ColumnIndexToProperty[i] == 1)
                {
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += ",";
                    }

                    string strPie_Y_FieldName = "IssueId";

                    // Code 1 counts distinct issues, so each snapshot row belongs to one issue,
                    // and an issue counts at most once per group in a bucket.
                    strGroupBy += string.Format(" Count(Distinct {0}) AS 'Count' "
                        , strPie_Y_FieldName);

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 3)
                {
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strPie_X_FieldName = "HistoryId";
                    if (objChartInfo.HorizontalAxisX_FieldId != 14)
                    {
                        strPie_X_FieldName = string.Format(" {0}", StringHelper.GetFieldColumnById(objChartInfo.HorizontalAxisX_FieldId));
                    }
                    strGroupBy = strGroupBy + strPie_X_FieldName;
                    // Temp1 takes the axis column from alias T1 of the snapshot. The ON condition
                    // pairs Temp1 and Temp2 rows on that column.
                    strSelectColName = strSelectColName + ", Temp1." + strPie_X_FieldName + " as " + strPie_X_FieldName;
                    // The first ON term has no leading "and". Later legend terms start with "
                    // and", so the axis code has to come before the legend codes for the condition
                    // to read correctly.
                    strOnClausure = strOnClausure + "Temp1." + strPie_X_FieldName + "= Temp2." + strPie_X_FieldName;
                    strCrossJoin = strCrossJoin + "T1." + strPie_X_FieldName + " as " + strPie_X_FieldName;
                    strLeftJoin = strLeftJoin + "#TempTableMaxRev as T1";


                    ComposeQuerySection(ref strOrderby, ref strGroupByClausure
                        , objChartInfo.HorizontalAxisX_FieldId, objChartInfo.HorizontalAxisX_SortType
                        , strPie_X_FieldName);
                }
                else if ((objChartInfo.ColumnIndexToProperty[i] == 5) && objChartInfo.Legends_fieldId1 !=0 )
                {
                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_1_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId1 != 14)
                    {
                        // A first legend is always read from the snapshot's fixed Field2 column,
                        // whatever its field id maps to, because the snapshot table names that
                        // column Field2.
                        strLegend_1_FieldName = string.Format("Field2");
                    }
                    strGroupBy = strGroupBy + strLegend_1_FieldName;
                    strSelectColName = strSelectColName + " ,Temp1." + strLegend_1_FieldName + " as " + strLegend_1_FieldName;
                    strOnClausure = strOnClausure + " and Temp1." + strLegend_1_FieldName + " = Temp2." + strLegend_1_FieldName;
                    strCrossJoin = strCrossJoin + ", T3." + strLegend_1_FieldName + " as " + strLegend_1_FieldName;
                    // Listing the snapshot again as T3 makes "select distinct" over the
                    // comma-joined copies produce every pairing of an axis value with a legend
                    // value, even pairings that no single issue has.
                    strLeftJoin = strLeftJoin + ", #TempTableMaxRev as T3";


                    ComposeQuerySection(ref strOrderby, ref strGroupByClausure
                        , objChartInfo.Legends_fieldId1, objChartInfo.Legends_fieldId1_SortType
                        , strLegend_1_FieldName);

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 7 && objChartInfo.Legends_fieldId2 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_2_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId2 != 14)
                    {
                        strLegend_2_FieldName = string.Format("Field3");
                    }
                    strGroupBy = strGroupBy + strLegend_2_FieldName;
                    strSelectColName = strSelectColName + ", Temp1." + strLegend_2_FieldName + " as " + strLegend_2_FieldName;
                    strOnClausure = strOnClausure + " and Temp1." + strLegend_2_FieldName + " = Temp2." + strLegend_2_FieldName;
                    strCrossJoin = strCrossJoin + ", T4." + strLegend_2_FieldName + " as " + strLegend_2_FieldName;
                    strLeftJoin = strLeftJoin + ", #TempTableMaxRev as T4";


                    strWhere = strWhere + string.Format(" AND  ITA_Issue_History.IssueId =  ITA_Issue.IssueId ");


                    ComposeQuerySection(ref strOrderby, ref strGroupByClausure
                        , objChartInfo.Legends_fieldId2, objChartInfo.Legends_fieldId2_SortType
                        , strLegend_2_FieldName);
                }
            }



            // The template text is the same in both modes. Cumulative mode differs only through
            // the EndTime value passed in as {5} below.
            if (!objChartInfo.IsCumulative)
            {

                strSelectString = "insert into #TempTableName select " +
                        "case when Temp2.StartTime is null then '{4}' else Temp2.StartTime end as StartTime," +
                        "case when Temp2.EndTime is null then '{5}' else Temp2.EndTime end as EndTime," +
                        "case when Temp2.Display is null then '{6}'else Temp2.Display end as Display" +
                        "{10}, case when Temp2.Count is null then 0 else Temp2.Count end as 'Count' from (select distinct {8} from {9} ) as Temp1 left join (select '{4}' As 'StartTime' " +
                        ",'{5}' As 'EndTime','{6}' As 'Display',{0}  from #TempTableMaxRev {1} {2} ) as Temp2 " +
                        "on {7}" + "{3}";
            }
            else
            {
                strSelectString = "insert into #TempTableName select " +
                     "case when Temp2.StartTime is null then '{4}' else Temp2.StartTime end as StartTime," +
                     "case when Temp2.EndTime is null then '{5}' else Temp2.EndTime end as EndTime," +
                     "case when Temp2.Display is null then '{6}'else Temp2.Display end as Display" +
                     "{10}, case when Temp2.Count is null then 0 else Temp2.Count end as 'Count' from (select distinct {8} from {9} ) as Temp1 left join (select '{4}' As 'StartTime' " +
                     ",'{5}' As 'EndTime','{6}' As 'Display',{0}  from #TempTableMaxRev {1} {2} ) as Temp2 " +
                     "on {7}" + "{3}";
            }

            // The arguments map as follows: {0} select list with count, {1} WHERE, {2} GROUP BY,
            // {3} ORDER BY, {4} StartTime label, {5} EndTime label, {6} Display, {7} ON, {8}
            // distinct combination columns, {9} snapshot aliases, {10} Temp1 columns.
            strSelectString = string.Format(strSelectString
                , strGroupBy
                , strWhere
                , strGroupByClausure
                , strOrderby
                , lSelectDate
                , objChartInfo.IsCumulative ? lSelectStartDate : lEndDate
                , strDisplay
                , strOnClausure
                , strCrossJoin
                , strLeftJoin
                , strSelectColName);

            return strSelectString;
        }


        /// <summary>
        /// Reads output rows shaped StartTime, EndTime, Display, State, [Field2], Count. It writes
        /// the label and the data into the first Length−2 cells of an array of the original length,
        /// so the last two entries stay null. Example: {S, E, "0 - 2", "Open", 5} gives {"0 - 2(
        /// [e, s) )", "Open", "5", null, null}.
        /// </summary>
        private IList FilterDateTimeListForAging(int displayPageIndex, int iPageSize, IList aryList)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length - 2; j++)
                {
                    if (j == 0)
                    {
                        long lTimeStart = Convert.ToInt64(values[0]);
                        DateTime dtUserStart = (DateTimeHelper.ToDate(lTimeStart));
                        DateTime dtLocalStart = dateTimeHelper.ToLocalDateTime(dtUserStart);

                        long lTimeEnd = Convert.ToInt64(values[1]);
                        DateTime dtUserEnd = (DateTimeHelper.ToDate(lTimeEnd));
                        DateTime dtLocalEnd = dateTimeHelper.ToLocalDateTime(dtUserEnd);
                        // The older bound (EndTime) is printed first and the newer bound
                        // (StartTime) second. The label therefore reads as the half-open range
                        // [older, newer) that the bucket's WHERE used.
                        string strDisplayTime = values[2].ToString() + "( [" + dateTimeHelper.ToDateString(dtLocalEnd) + ", " + dateTimeHelper.ToDateString(dtLocalStart) + ") )";

                        value[0] = strDisplayTime;
                    }
                    else
                    {
                        // Every cell after the label is taken from two columns further right,
                        // which skips EndTime and Display now that they have been folded into the
                        // label.
                        value[j] = values[j + 2] == null ? "" : values[j + 2].ToString();
                    }
                }

                aryListResult.Add(value);
            }

            IList aryListShow = new ArrayList();

            // Paging works the same way as in FilterDateTimeList: page 2 with size 10 returns
            // formatted rows 10 to 19, and a page below 1 or a size of 0 returns all rows.
            if (displayPageIndex >= 1 && iPageSize != 0)
            {
                int index = (displayPageIndex - 1) * iPageSize;
                int end = index + iPageSize - 1;

                int iCount = aryListResult.Count;

                for (int i = 0; i < iCount; i++)
                {
                    if (i >= index && i <= end)
                    {
                        aryListShow.Add(aryListResult[i]);
                    }
                    else if (i > end)
                    {
                        break;
                    }
                }
                return aryListShow;
            }
            else
            {
                return aryListResult;
            }
        }

        /// <summary>
        /// Formats each row the same way as the paged overload, without slicing.
        /// </summary>
        private IList FilterDateTimeListForAging(IList aryList)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length - 2; j++)
                {
                    if (j == 0)
                    {
                        long lTimeStart = Convert.ToInt64(values[0]);
                        DateTime dtUserStart = (DateTimeHelper.ToDate(lTimeStart));
                        DateTime dtLocalStart = dateTimeHelper.ToLocalDateTime(dtUserStart);

                        long lTimeEnd = Convert.ToInt64(values[1]);
                        DateTime dtUserEnd = (DateTimeHelper.ToDate(lTimeEnd));
                        DateTime dtLocalEnd = dateTimeHelper.ToLocalDateTime(dtUserEnd);
                        string strDisplayTime = values[2].ToString() + "( [" + dateTimeHelper.ToDateString(dtLocalEnd) + ", " + dateTimeHelper.ToDateString(dtLocalStart) + ") )";

                        value[0] = strDisplayTime;
                    }
                    else
                    {
                        value[j] = values[j + 2] == null ? "" : values[j + 2].ToString();
                    }
                }

                aryListResult.Add(value);
            }
            return aryListResult;
        }

        /// <summary>
        /// Applies the same aging-row formatting as FilterDateTimeListForAging, without paging.
        /// Each result array keeps the input length, with the last two entries null.
        /// </summary>
        private IList AddListForAging(IList aryList)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length - 2; j++)
                {
                    if (j == 0)
                    {
                        long lTimeStart = Convert.ToInt64(values[0]);
                        DateTime dtUserStart = (DateTimeHelper.ToDate(lTimeStart));
                        DateTime dtLocalStart = dateTimeHelper.ToLocalDateTime(dtUserStart);

                        long lTimeEnd = Convert.ToInt64(values[1]);
                        DateTime dtUserEnd = (DateTimeHelper.ToDate(lTimeEnd));
                        DateTime dtLocalEnd = dateTimeHelper.ToLocalDateTime(dtUserEnd);
                        string strDisplayTime = values[2].ToString() + "( [" + dateTimeHelper.ToDateString(dtLocalEnd) + ", " + dateTimeHelper.ToDateString(dtLocalStart) + ") )";

                        value[0] = strDisplayTime;
                    }
                    else
                    {
                        value[j] = values[j + 2] == null ? "" : values[j + 2].ToString();
                    }
                }

                aryListResult.Add(value);
            }
            return aryListResult;
        }

        /// <summary>
        /// Returns the date of the earliest CreatedDate among issues of the chosen types. The aging
        /// and time charts use it as their default start. Unlike GetMinCreateTime, it does not
        /// subtract an interval.
        /// </summary>
        public DateTime GetMinCreateTimeForAgingAndTime(ChartInfo objChartInfo)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            DateTime dtResult = dateTimeHelper.ToSystemDateTime((dateTimeHelper.GetClientDateNow()));

            string strIssueTypeIdList = "";
            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }
            // The CASE makes the query always return a row, with '0' when no issue matches, so the
            // zero check below handles the empty case instead of a missing row.
            string strSelectString = string.Format("Select case When Min(CreatedDate) is not NULL "
                                          +"Then Min(CreatedDate) Else '0' End  as CreatedDate from"
                                          + "  ITA_Issue Where IssueTypeId in ({0})"
                , strIssueTypeIdList);

            SqlStatement objSqlStatement = new SqlStatement(strSelectString);

            DataResultTable objData = m_objDbProvider.SelectTable(objSqlStatement);

            DataResultRow objDataRow;

            if (objData.GetRows().Count == 0)
            {
                dtResult = dateTimeHelper.ToSystemDateTime((dateTimeHelper.GetClientDateNow()));
            }
            else
            {
                objDataRow = objData.GetRow(0);
                if (objDataRow.GetInt64("CreatedDate") != 0)
                {
                    dtResult = DateTimeHelper.ToDate(objDataRow.GetInt64("CreatedDate")).Date;
                }
                else
                {
                    // When no issue exists, a fixed fallback date is used so the window still has
                    // a lower bound.
                    dtResult = new DateTime(2008, 1, 1);  
  
                }
            }
            return dtResult;
        }

        /// <summary>
        /// Gets the time chart data.
        /// </summary>
        /// <param name="displayPageIndex">Index of the display page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="objChartInfo">The obj chart info.</param>
        /// <returns>return result</returns>
        public ChartInfo GetTimeChartData(int displayPageIndex, int pageSize, ChartInfo objChartInfo)
        {
            SqlStatement objSqlStatement = null;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                // Each row records one stretch of time that an issue spent in one state.
                // SettleTime holds the stretch length in ticks.
                objSqlStatement = new SqlStatement("create table #TempTableName(IssueId bigint,SettleTime bigint,State nvarchar(256))");
            }
            else
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(IssueId bigint,SettleTime bigint,State nvarchar(256),Field2 nvarchar(256))");
            }



            m_objDbProvider.Run(objSqlStatement);

            GetTimeNoteInfo(objChartInfo);


            SqlStatement objSqlStatement2 = null;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                // "Issue counts" is the number of distinct issues, and the last column is the
                // summed ticks. FilterDateTimeListForTime divides the sum by the count, so the
                // column holds the average that its header names once it is formatted.
                objSqlStatement2 = new SqlStatement("Select State, COUNT(distinct IssueId) as 'Issue counts',SUM(SettleTime) As 'average time(hour(s))'"
                + " from  #TempTableName GROUP BY State");
            }
            else
            {
                string strSortType = " Asc ";
                if (objChartInfo.Legends_fieldId1_SortType == EnumSortType.enumDesc)
                {
                    strSortType = " Desc ";
                }
                string strOrderBy = "Select State, Field2,"
                + "COUNT(distinct IssueId) as 'Issue counts', SUM(SettleTime) As 'average time(hour(s))'"
                + " from  #TempTableName GROUP BY State,Field2 Order by State,Field2 " + strSortType;
                objSqlStatement2 = new SqlStatement(strOrderBy);
            }
            IList aryList2 = m_objDbProvider.Select(objSqlStatement2);

            // A daily interval shows the average in days instead of hours.
            bool isShowHour = true;
            if (objChartInfo.Interval == EnumInterval.enumDay)
            {
                isShowHour = false;
            }
            IList aryFinalList2 = FilterDateTimeListForTime(displayPageIndex, pageSize, aryList2, isShowHour);

            objChartInfo.DataSource = aryFinalList2;

            SqlStatement objSqlStatement3 = new SqlStatement("Drop table #TempTableName");
            m_objDbProvider.Run(objSqlStatement3);

            return objChartInfo;
        }

        /// <summary>
        /// Gets the time chart data.
        /// </summary>
        /// <param name="objChartInfo">The obj chart info.</param>
        /// <returns>return result</returns>
        public ChartInfo GetTimeChartData(ChartInfo objChartInfo)
        {
            SqlStatement objSqlStatement = null;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(IssueId bigint,SettleTime bigint,State nvarchar(256))");
            }
            else
            {
                objSqlStatement = new SqlStatement("create table #TempTableName(IssueId bigint,SettleTime bigint,State nvarchar(256),Field2 nvarchar(256))");
            }
         

            m_objDbProvider.Run(objSqlStatement);

            GetTimeNoteInfo(objChartInfo);

            SqlStatement objSqlStatement2=null ;
            if (objChartInfo.Legends_fieldId1 == 0)
            {
                objSqlStatement2 = new SqlStatement("Select State, COUNT(distinct IssueId) as 'Issue counts' "
                    + ", SUM(SettleTime) As 'average time(hour(s))'"
                    + " from  #TempTableName GROUP BY State");
            }
            else
            {
                string strSortType = " Asc ";
                if (objChartInfo.Legends_fieldId1_SortType == EnumSortType.enumDesc)
                {
                    strSortType = " Desc ";
                }
                string strOrderBy = "Select State, Field2,"
                + "COUNT(distinct IssueId) as 'Issue counts', SUM(SettleTime) As 'average time(hour(s))'"
                + " from  #TempTableName GROUP BY State,Field2 Order by State,Field2 " + strSortType;
                objSqlStatement2 = new SqlStatement(strOrderBy);
            }

            IList aryList2 = m_objDbProvider.Select(objSqlStatement2);
            bool isShowHour = true;
            if (objChartInfo.Interval == EnumInterval.enumDay)
            {
                isShowHour = false;                
            }
            IList aryFinalList2 = FilterDateTimeListForTime(aryList2,isShowHour);

            objChartInfo.DataSource = aryFinalList2;

            SqlStatement objSqlStatement3 = new SqlStatement("Drop table #TempTableName");
            m_objDbProvider.Run(objSqlStatement3);

            return objChartInfo;
        }

        /// <summary>
        /// For each issue that has state changes in the window, it reads that issue's changes
        /// newest first and inserts one duration row per stretch. The newest change gets the time
        /// from that change up to the end of EndDate's day. Each older change gets the time until
        /// the next newer change, as long as that newer change left the state the older one
        /// entered.
        /// </summary>
        private void GetTimeNoteInfo(ChartInfo objChartInfo)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            DateTime dtStartDate = objChartInfo.StartDate.Date == new DateTime() ? dateTimeHelper.ToLocalDateTime(GetMinCreateTimeForAgingAndTime(objChartInfo)).Date : objChartInfo.StartDate;
            DateTime dtFromDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);

            DateTime dtToDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date.AddDays(1));

            // The issue ids come from GetIssueIDListForTime, which uses StartDate's raw ticks. An
            // unset StartDate therefore puts no real lower limit on CreatedDate.
            LongArray lIssueIdList = GetIssueIDListForTime(objChartInfo);

            foreach (long l in lIssueIdList)
            {
                string strSelectString = GetTimeSelectStringByIssueID(objChartInfo, l);

                ArrayList objTime = new ArrayList();

                SqlStatement objSqlStatement = new SqlStatement(strSelectString);

                DataResultTable objData = m_objDbProvider.SelectTable(objSqlStatement);

                if (objData.GetRows().Count > 0)
                {
                    for (int i = 0; i < objData.GetRows().Count; i++)
                    {
                        //time,lasttime
                        DataResultRow objDataRow = objData.GetRow(i);
                        // Status and OriginalStatus exist only when code 3 is in
                        // ColumnIndexToProperty, because only that branch adds them to the query.
                        // Field2 likewise needs code 5.
                        string strStatus = objDataRow.GetString("Status");
                        string strOriginalStatus = objDataRow.GetString("OriginalStatus");
                        long lChangedTime = objDataRow.GetInt64("ChangedDate");

                        string strInsert = "";

                        // The newest change is still in effect at the end of the window. Example:
                        // a change at t=30 into B with the window ending at 50 adds 20 ticks to B.
                        if (i == 0)
                        {
                            long lOverTime = dtToDate.Ticks - lChangedTime;
                            if (objChartInfo.Legends_fieldId1 == 0)
                            {

                                strInsert = "insert into #TempTableName select " + l + "," + lOverTime + ",'"
                                    + SingleTurnDouble(strStatus) + "'";
                            }
                            else
                            {
                                string strField2 = objDataRow.GetString("Field2");

                                strInsert = "insert into #TempTableName select " + l + "," + lOverTime + ",'"
                                    + SingleTurnDouble(strStatus) + "','" + SingleTurnDouble(strField2) + "'";
                            }
                        }
                        else
                        {
                            DataResultRow objDataRowLast = objData.GetRow(i - 1);
                            string strStatusLast = objDataRowLast.GetString("OriginalStatus");
                            long lChangedTimeLast = objDataRowLast.GetInt64("ChangedDate");
                            // Rows are sorted by ChangedDate descending, so row i−1 is the next
                            // newer change and the difference is never negative. Example: a change
                            // at t=10 into A, followed by t=30 with OriginalStatus A, adds 20
                            // ticks to A.
                            long lOverTime = lChangedTimeLast - lChangedTime;

                            // A row is inserted only when the newer change left the state this
                            // change entered. A stretch whose following change came from a
                            // different state adds nothing.
                            if (strStatusLast == strStatus)
                            {
                                if (objChartInfo.Legends_fieldId1 == 0)
                                {
                                    strInsert = "insert into #TempTableName select " + l + "," + lOverTime + ",'"
                                        + SingleTurnDouble(strStatus) + "'";
                                }
                                else
                                {
                                    string strField2 = objDataRow.GetString("Field2");

                                    strInsert = "insert into #TempTableName select " + l + "," + lOverTime + ",'"
                                        + SingleTurnDouble(strStatus) + "','" + SingleTurnDouble(strField2) + "'";
                                }
                            }

                        }

                        if (strInsert.Length != 0)
                        {
                            SqlStatement objSqlStatement2 = new SqlStatement(strInsert);
                            m_objDbProvider.Select(objSqlStatement2);
                            
                        }

                    }

                }

            }
      }

        /// <summary>
        /// Builds the per-issue SELECT that GetTimeNoteInfo walks. It returns IssueId, ChangedDate,
        /// the axis value as Status with OriginalStatus, and the legend values as Field2 and
        /// Field3. The rows are the state changes of one issue, ordered newest first.
        /// </summary>
        private string GetTimeSelectStringByIssueID(ChartInfo objChartInfo, long lIssueId)
        {
            string strSelectString = "";

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            DateTime dtStartDate = objChartInfo.StartDate.Date == new DateTime() ? dateTimeHelper.ToLocalDateTime(GetMinCreateTimeForAgingAndTime(objChartInfo)).Date : objChartInfo.StartDate;
            DateTime dtFromDate = dateTimeHelper.ToSystemDateTime(dtStartDate.Date);
            DateTime dtToDate = dateTimeHelper.ToSystemDateTime(objChartInfo.EndDate.Date.AddDays(1));

            long lStartDate = dtFromDate.Ticks;
            long lEndDate = dtToDate.Ticks;

            string strIssueTypeIdList = "";

            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }

            string strStateNameList = "";
            if (objChartInfo.StateIdList != null)
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStateNameList = "1=1";
                        break;
                    }
                    if (strStateNameList != "")
                    {
                        strStateNameList += " or ";
                    }

                    string strState = SingleTurnDouble(objChartInfo.StateIdList[i]);
                    strStateNameList = strStateNameList + " IssueHistory.State = '" + strState + "' ";
                }
            }
            else
            {
                strStateNameList = "1=1";
            }

            
            string strStartDateWhere = "";
            if (objChartInfo.StateIdList != null)
            {
                for (int i = 0; i < objChartInfo.StateIdList.Length; i++)
                {
                    if (objChartInfo.StateIdList[i] == "")
                    {
                        strStartDateWhere = "1=1";
                        break;
                    }
                    if (strStartDateWhere != "")
                    {
                        strStartDateWhere += " or ";
                    }

                    string state = SingleTurnDouble(objChartInfo.StateIdList[i]);

                    strStartDateWhere = strStartDateWhere + " ITA_Issue_History.State = '" + state + "' ";
                }
            }
            else
            {
                strStartDateWhere = "1=1";
            }

            string strGroupBy = string.Format(" ITA_Issue_History.IssueId As IssueId,ITA_Issue_History.ChangedDate As ChangedDate");
            string strOrderBy = string.Format(" Order by ChangedDate Desc");

            // The lower bound here tests CreatedDate and the upper bound tests ChangedDate, both
            // using the converted window ticks. The upper bound is inclusive, with <=, unlike the
            // other builders.
            string strWhereClausure = string.Format(" {0} AND ({1}) AND ITA_Issue_History.CreatedDate >={2}"
                + " AND ITA_Issue_History.ChangedDate <= {3} And ITA_Issue_History.IsStateChange = '1'"
                + " And ITA_Issue_History.IssueId ={4} "                
                , objChartInfo.ProjectId == 0 ? " Where 1=1 " : string.Format(" Where ITA_Issue_History.IssueTypeId in ({0})", strIssueTypeIdList)
                , strStartDateWhere, lStartDate, lEndDate, lIssueId);

            for (int i = 0; i < objChartInfo.ColumnIndexToProperty.Length; i++)
            {
                if (objChartInfo.ColumnIndexToProperty[i] == 3)
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strPie_X_FieldName = "HistoryId";
                    if (objChartInfo.HorizontalAxisX_FieldId != 14)
                    {
                        strPie_X_FieldName = string.Format(" ITA_Issue_History.{0}", StringHelper.GetFieldColumnById(objChartInfo.HorizontalAxisX_FieldId));
                    }
                    // The axis column gets the alias Status and is paired with OriginalStatus.
                    // GetTimeNoteInfo reads both names to chain the state stretches together.
                    strGroupBy = strGroupBy + strPie_X_FieldName + " As Status, ITA_Issue_History.OriginalStatus  As OriginalStatus";


                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 5 && objChartInfo.Legends_fieldId1 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_1_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId1 != 14)
                    {
                        strLegend_1_FieldName = string.Format(" {0}", StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId1));
                    }
                    // The first legend is given the alias Field2, the name GetTimeNoteInfo reads
                    // when a first legend is set.
                    strGroupBy = strGroupBy + strLegend_1_FieldName + " As Field2";

                }
                else if (objChartInfo.ColumnIndexToProperty[i] == 7 && objChartInfo.Legends_fieldId2 !=0 )
                {

                    if (strGroupBy.Length > 0)
                    {
                        strGroupBy += " ,";
                    }

                    string strLegend_2_FieldName = "IssueId";
                    if (objChartInfo.Legends_fieldId2 != 14)
                    {
                        strLegend_2_FieldName = string.Format(" {0}", StringHelper.GetFieldColumnById(objChartInfo.Legends_fieldId2));
                    }
                    strGroupBy = strGroupBy + strLegend_2_FieldName + " As Field3";


                }
            }


            strSelectString = string.Format("select {0}  from ITA_Issue_History {1} {2} "
                , strGroupBy, strWhereClausure, strOrderBy);

            return strSelectString;
        }




        /// <summary>
        /// Formats the aggregated rows. The last column of summed ticks is divided by 10,000,000 to
        /// get seconds, then by 3,600 to get hours, then by the count in the column before it, and
        /// finally by 24 when days are shown. Example: 72,000,000,000 ticks and 2 issues give 1
        /// hour, or 0.04 days after rounding to two places.
        /// </summary>
        private IList FilterDateTimeListForTime(int displayPageIndex, int iPageSize, IList aryList, bool isShowHour)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length; j++)
                {
                    if (j == values.Length - 1)
                    {
                        long lTime = values[j] == null? 0 :Convert.ToInt64(values[j]);
                        double dHour = lTime / 10000000d;
                        double dHourShow = dHour/3600d;
                        long lCount = 1;
                        // The count is taken from the column before the last one only when there
                        // are more than two columns. For a row with exactly two columns the
                        // divisor stays 1.
                        if (j > 1)
                        {
                            lCount = (values[j-1] == null)? 0 : Convert.ToInt64(values[j-1]);
                        }

                        if (isShowHour)
                        {
                            value[j] = System.Math.Round(dHourShow / lCount, 2).ToString();
                        }
                        else
                        {
                            value[j] = System.Math.Round(dHourShow / lCount/24, 2).ToString();
                        }
                    }
                    else
                    {
                        value[j] = values[j] == null ? "" : values[j].ToString();
                    }
                }
                aryListResult.Add(value);
            }

            IList aryListShow = new ArrayList();

            // Paging works as in FilterDateTimeList. Pages start at 1, and a page below 1 or a
            // size of 0 returns every row.
            if (displayPageIndex >= 1 && iPageSize != 0)
            {
                int index = (displayPageIndex - 1) * iPageSize;
                int end = index + iPageSize - 1;

                int iCount = aryListResult.Count;

                for (int i = 0; i < iCount; i++)
                {
                    if (i >= index && i <= end)
                    {
                        aryListShow.Add(aryListResult[i]);
                    }
                    else if (i > end)
                    {
                        break;
                    }
                }
                return aryListShow;
            }
            else
            {
                return aryListResult;
            }
        }

        /// <summary>
        /// Applies the same averaging and formatting as the paged overload, without slicing.
        /// </summary>
        private IList FilterDateTimeListForTime(IList aryList, bool isShowHour)
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length; j++)
                {
                    if (j == values.Length - 1)
                    {
                        long lTime = values[j] == null? 0 :Convert.ToInt64(values[j]);
                        double dHour = lTime / 10000000d;
                        double dHourShow = dHour/3600d;
                        long lCount = 1;
                        if (j>1)
                        {
                            lCount = (values[j-1] == null)? 0 : Convert.ToInt64(values[j-1]);
                        }

                        if (isShowHour)
                        {
                            value[j] = System.Math.Round(dHourShow / lCount, 2).ToString();
                        }
                        else
                        {
                            value[j] = System.Math.Round(dHourShow / lCount / 24, 2).ToString();
                        }
                    }
                    else
                    {
                        value[j] = values[j] == null ? "" : values[j].ToString();
                    }
                }
                aryListResult.Add(value);
            }
            return aryListResult;
        }

        /// <summary>
        /// Copies the first Length−2 cells of each row as text, with null as empty. The last two
        /// entries of each result array stay null.
        /// </summary>
        private IList AddListForTime(IList aryList, bool isShowHour )
        {
            DateTimeHelper dateTimeHelper = new DateTimeHelper();

            IList aryListResult = new ArrayList();

            for (int i = 0; i < aryList.Count; i++)
            {
                object[] values = (object[])aryList[i];

                String[] value = new String[values.Length];
                for (int j = 0; j < values.Length - 2; j++)
                {
                    if (j == values.Length - 1)
                    {
                        long lTime = values[j] == null? 0 :Convert.ToInt64(values[j]);
                        double dHour = lTime / 10000000d;
                        double dHourShow = dHour/3600d;
                        long lCount = 1;
                        if (j>1)
                        {
                            lCount = (values[j-1] == null)? 0 : Convert.ToInt64(values[j-1]);
                        }

                        if (isShowHour)
                        {
                            value[j] = System.Math.Round(dHourShow / lCount, 2).ToString();
                        }
                        else
                        {
                            value[j] = System.Math.Round(dHourShow / lCount / 24, 2).ToString();
                        }
                    }
                    else
                    {
                        value[j] = values[j] == null ? "" : values[j].ToString();
                    }
                }

                aryListResult.Add(value);
            }
            return aryListResult;
        }

        /// <summary>
        /// Returns the distinct ids, in ascending order, of issues with a state change, CreatedDate
        /// at or after StartDate's raw ticks, and ChangedDate before midnight after EndDate. When
        /// nothing matches, the LongArray is empty.
        /// </summary>
        public LongArray GetIssueIDListForTime(ChartInfo objChartInfo)
        {
            LongArray objResult = new LongArray();

            string strIssueTypeIdList = "";
            if (objChartInfo.IssueTypeIdList != null)
            {
                for (int i = 0; i < objChartInfo.IssueTypeIdList.Length; i++)
                {
                    if (strIssueTypeIdList != "")
                    {
                        strIssueTypeIdList += ",";
                    }
                    strIssueTypeIdList += objChartInfo.IssueTypeIdList[i].ToString();
                }
            }
            else
            {
                strIssueTypeIdList = "0";
            }

            string strSelectString = "";

            strSelectString = string.Format("Select distinct IssueId from  ITA_Issue_History"
                + " Where IssueTypeId in ({0}) AND ITA_Issue_History.CreatedDate >={1}"
                + " AND ITA_Issue_History.ChangedDate < {2} And ITA_Issue_History.IsStateChange = '1' order by IssueId"
                , strIssueTypeIdList
                , objChartInfo.StartDate.Ticks, objChartInfo.EndDate.Date.AddDays(1).Ticks);

            SqlStatement objSqlStatement = new SqlStatement(strSelectString);

            DataResultTable objData = m_objDbProvider.SelectTable(objSqlStatement);
            if (objData.GetRows().Count > 0)
            {
                for (int i = 0; i < objData.GetRows().Count; i++)
                {
                    DataResultRow objDataRow = objData.GetRow(i);
                    objResult.Add(objDataRow.GetInt64("IssueId"));
                }
            }
       
            return objResult;
        }
    }
}
