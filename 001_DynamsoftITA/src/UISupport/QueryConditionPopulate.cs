/*
 * Builds the condition grid and a one-line text summary for the conditions stored under one query
 * id. GetQueryConditions loads the query, stores whether it is a "my watch" query in m_iIsMyWatch,
 * builds the header columns and then fills the rows through LoadValues. That flag is shared state:
 * GetGridHeaderList, LoadValues and GetCurrentConditionString all read it, but only
 * GetQueryConditions sets it, so the other public methods see false until GetQueryConditions has
 * run. LoadValues and GetCurrentConditionString each reload the conditions through the DbProvider.
 */
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
namespace Dynamsoft.ITA.UISupport
{
	public class QueryConditionPopulate
	{
		private int m_iQueryId;
		private bool m_iIsMyWatch;
		private DbProvider m_objDbProvider;

		public QueryConditionPopulate(int iQueryId, DbProvider objDbProvider)
		{
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
		}

		public GridInfo GetQueryConditions()
		{
			GridInfo objGridInfo = new GridInfo();

			Query objQuery = new Query(m_iQueryId, m_objDbProvider);
			if (objQuery.GetQueryType() == EnumQueryType.enumMyWatch)
			{
				m_iIsMyWatch = true;
			}
			else
			{
				m_iIsMyWatch = false;
			}
			ArrayList objGridHeaderList = this.GetGridHeaderList();
			objGridInfo.SetHeaderList(objGridHeaderList);
			// Runs after the headers are set so each row array lines up with header columns 0 to
			// 6.
			objGridInfo = LoadValues(objGridInfo);
			return objGridInfo;
		}

		private ArrayList GetGridHeaderList()
		{
			ArrayList objList = new ArrayList();

			int i = 0;
			GridHeader objGridHeader = null;
			// Column 0 is hidden with zero absolute width; each row's slot 0 holds the condition
			// id.
			objGridHeader = new GridHeader(i, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			objList.Add(objGridHeader);

			objGridHeader = new GridHeader(1, "And/Or", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(20);
			objList.Add(objGridHeader);

			objGridHeader = new GridHeader(2, "(", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(5);
			objList.Add(objGridHeader);

			objGridHeader = new GridHeader(3, "Field", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(20);
			objList.Add(objGridHeader);

			objGridHeader = new GridHeader(4, "Operator", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(5);
			objList.Add(objGridHeader);

			objGridHeader = new GridHeader(5, "Value", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(20);
			objList.Add(objGridHeader);

			objGridHeader = new GridHeader(6, ")", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(5);
			objList.Add(objGridHeader);

			// Watch queries get no Edit or Delete columns. i is still 0 here, so both link
			// parameters read "QueryConditionId,0", pointing at the hidden id column.
			if (!m_iIsMyWatch)
			{
				objGridHeader = new ImageGridHeader("Edit", "QueryConditionEdit.aspx", "QueryConditionId," + i, PopulatePublic.GetImageUrl(EnumImageName.enumUpdate), 5, 7);
				objList.Add(objGridHeader);
				objGridHeader = new ImageGridHeader("Delete", "QueryConfigureDelete.aspx", "QueryConditionId," + i, PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 8);
				objList.Add(objGridHeader);
			}
			return objList;
		}


		public string GetCurrentConditionString()
		{
			string sCurrentConditionString = "";
			QueryConditions objQueryConditions = new QueryConditions(m_iQueryId, m_objDbProvider);
			IList queryConditions = null;
			queryConditions = objQueryConditions.GetQueryConditions();
			int iListCount = queryConditions.Count;
			for (int i = 0; i < iListCount; i++)
			{
				QueryCondition objCondition = (QueryCondition)queryConditions[i];
				// The first condition gets no And/Or. With two conditions Name=x and Priority>2
				// and no parentheses, the result is " Name=x And Priority>2 ".
				sCurrentConditionString += (i == 0 ? string.Empty : objCondition.GetAndOr());
				sCurrentConditionString += " ";
				sCurrentConditionString += objCondition.GetOpenParenthesis();
				int iFieldName = objCondition.GetFieldId();
				// An unresolvable field id shows "?????" instead of stopping the whole summary.
				try
				{
					Field field = new Field(iFieldName, m_objDbProvider);
					sCurrentConditionString += field.GetFieldName().ToString();
				}
				catch
				{
					sCurrentConditionString += "?????";
				}
				sCurrentConditionString += objCondition.GetOperator();
				sCurrentConditionString += objCondition.GetValue();
				sCurrentConditionString += objCondition.GetCloseParenthesis();
				sCurrentConditionString += " ";
			}
			// Watch queries get an implied condition. After the example above this gives " Name=x
			// And(Watch)=@me"; with no stored conditions it is just "(Watch)=@me".
			if(m_iIsMyWatch)
			{
				if(iListCount>0)
				{
					sCurrentConditionString += "And";
				}
				else
				{
					sCurrentConditionString = sCurrentConditionString +  "";
				}
				sCurrentConditionString += "(Watch)=@me";
			}
			return sCurrentConditionString;
		}

		/// <summary>
		/// Each row is nine strings in header order. Stored conditions set slots 7 and 8 to "1";
		/// the extra watch row uses id "0" and "0" in both of those slots.
		/// </summary>
		public GridInfo LoadValues(GridInfo objGridInfo)
		{
			ArrayList objList = new ArrayList();

			int iIssueCount = 0;
			QueryConditions objQueryConditions = new QueryConditions(m_iQueryId, m_objDbProvider);
			IList queryConditions = null;
			queryConditions = objQueryConditions.GetQueryConditions();
			iIssueCount = queryConditions.Count;
			for (int k = 0; k < iIssueCount; k++)
			{
				QueryCondition objCondition = (QueryCondition)queryConditions[k];
				AssertHelper.Assert(objCondition != null, "the Query Condition cannot be null in QueryConditionList.");
				string[] aValue = new string[9];
				aValue[0] = objCondition.GetQueryConditionId().ToString();
				// As in the summary string, the first row leaves And/Or blank.
				if (k == 0)
				{
					aValue[1] = "";
				}
				else
				{
					aValue[1] = objCondition.GetAndOr();
				}
				aValue[2] = objCondition.GetOpenParenthesis();

				int iFieldName = objCondition.GetFieldId();
				try
				{
					Field field = new Field(iFieldName, m_objDbProvider);
					aValue[3] = field.GetFieldName().ToString();
				}
				catch
				{
					aValue[3] = "?????";
				}
				aValue[4] = objCondition.GetOperator();
				aValue[5] = objCondition.GetValue();
				aValue[6] = objCondition.GetCloseParenthesis();
				aValue[7] = "1";
				aValue[8] = "1";
				objList.Add(aValue);
			}
            if (m_iIsMyWatch)
			{
				string[] aValue = new string[9];
				aValue[0] = "0";
				// The watch row is joined with And only when stored rows come before it.
				if(objList.Count > 0)
				{
					aValue[1] = "And";
				}
				else
				{
					aValue[1] = "";
				}

				aValue[2] = "";
				aValue[3] = "(Watch)";			
				aValue[4] =	"=";
				aValue[5] = "@me";
				aValue[6] = "";
				aValue[7] = "0";
				aValue[8] = "0";
				objList.Add(aValue);
			}

			objGridInfo.SetValueList(objList);
			// Paging and record counts are hidden, because every condition is shown on one page.
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);
			return objGridInfo;
		}
	}
}
