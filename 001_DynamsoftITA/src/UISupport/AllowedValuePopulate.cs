/*
 * Builds grid data for the allowed values of one rule, chosen by the rule id and DbProvider given
 * at construction. GetAllowdValue handles plain values: it picks a sort direction from the sort
 * string and the rule field's data type, chooses numeric or text headers, and then LoadValues
 * reads, sorts and stores the rows. GetAllowdValueUser does the same for allowed users and groups,
 * but it parses sorting through PopulatePublic.DoSortForGrid and always uses text headers. Every
 * row holds the allowed value id, the shown text, a constant "1" and the rule id. Each load builds
 * a fresh Rule from the database.
 */
using System;
using System.Collections;
using System.Data;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for AllowedValuePopulate.
	/// </summary>
	public class AllowedValuePopulate
	{
		private User m_objCurrentUser;
		/// <summary>
		/// Identifies the rule whose values are listed. Every load method reloads the Rule from
		/// this id.
		/// </summary>
		private int m_iRuleId;
		private DbProvider m_objDbProvider;

		public AllowedValuePopulate(User objCurrentUser, int iRuleId, DbProvider objDbProvider)
		{
			// Only the provider is checked; the user and the rule id are stored as given.
			AssertHelper.Assert((objDbProvider != null),"DbProvider cannot be null.");
			m_objCurrentUser = objCurrentUser;
			m_objDbProvider = objDbProvider;
			m_iRuleId = iRuleId;
		}

		/// <summary>
		/// get Allowed Value records
		/// </summary>
		/// <param name="strSortInfo"></param>
		/// <returns></returns>
		public GridInfo GetAllowdValue(string strSortInfo)
		{
			GridInfo objGridInfo = new GridInfo();

			//get the rule entity
			Rule rl = new Rule(m_iRuleId, m_objDbProvider);
			//get the data type of rule 
			EnumFieldDataType en_dt = rl.GetField().GetFieldDataType();
			
			EnumSortType enumSortType = EnumSortType.enumAsc;;
			// The sort column is fixed at 1, the Values column, whatever the first part of
			// strSortInfo holds.
			int nCurrentColumnIndex = 1;
			// A non-empty strSortInfo must contain a comma, because the text after it is read with
			// Split(',')[1]. Only "DESC" or "DESCBYNUM" there gives descending order; any other
			// text gives ascending.
			if (strSortInfo != null && strSortInfo != "")
			{
				if (strSortInfo.Split(',')[1] == "DESC" || strSortInfo.Split(',')[1] == "DESCBYNUM")
				{
					// Integer and decimal fields use the ByNum sort types. For example, "x,DESC"
					// gives enumDescByNum on an integer field but enumDesc on a text field.
					if (en_dt == EnumFieldDataType.enumInteger || en_dt == EnumFieldDataType.enumDecimal)
						enumSortType = EnumSortType.enumDescByNum;
					else
						enumSortType = EnumSortType.enumDesc;
				}
				else
				{
					if (en_dt == EnumFieldDataType.enumInteger || en_dt == EnumFieldDataType.enumDecimal)
						enumSortType = EnumSortType.enumAscByNum;
					else
						enumSortType = EnumSortType.enumAsc;
				}
			}
			else
			{
				if (en_dt == EnumFieldDataType.enumInteger || en_dt == EnumFieldDataType.enumDecimal)
					enumSortType = EnumSortType.enumAscByNum;
				else
					enumSortType = EnumSortType.enumAsc;
			}
			
			objGridInfo.SetSortColumnIndex(nCurrentColumnIndex.ToString());

			
			ArrayList headerList = null;
			
			// Uses the same numeric test as the sort choice, so the header type and the sort type
			// always agree.
			if(en_dt == EnumFieldDataType.enumInteger || en_dt == EnumFieldDataType.enumDecimal)
				headerList = GetGridHeaderListByNum(enumSortType);
			else
				headerList = GetGridHeaderList(enumSortType);

			objGridInfo.SetHeaderList(headerList);
			objGridInfo = LoadValues(objGridInfo, nCurrentColumnIndex, enumSortType);

			return objGridInfo;
		}
		private ArrayList GetGridHeaderListByNum(EnumSortType enumSortType)
		{
			ArrayList headerList = new ArrayList();
			GridHeader header = null;
			int i;
			i = 0;
			header = new GridHeader(i, "", EnumDisplayFormat.enumPlainText);
			header.SetIsVisible(false);
			header.SetWidth(0, EnumWidthType.enumAbosolute);
			headerList.Add(header);

			header = new GridHeader(1, "Values", EnumDisplayFormat.enumPlainText);
			header.SetWidth(80);
			header.SetSortType(enumSortType);
			// This int sort data type is the only difference from GetGridHeaderList.
			header.SetSortDataType(EnumDataType.enumInt);
			header.SetColumnName("1");
			headerList.Add(header);

			string strDataProperty = "Delete";	
			string strLink = "FieldRuleAllowedValuesDelete.aspx";
			// With i still 0, this builds "AllowedValueId, 0|RuleId,3". That names row slots 0 and
			// 3, where LoadValues puts the allowed value id and the rule id.
			string strLinkParam = "AllowedValueId, " + i  + "|RuleId," + 3;
			header = new ImageGridHeader(strDataProperty, strLink, strLinkParam, PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 2);
			headerList.Add(header);

			return headerList;
		}
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList headerList = new ArrayList();
			GridHeader header = null;
			int i;
			i = 0;
			header = new GridHeader(i, "", EnumDisplayFormat.enumPlainText);
			header.SetIsVisible(false);
			header.SetWidth(0, EnumWidthType.enumAbosolute);
			headerList.Add(header);

			header = new GridHeader(1, "Values", EnumDisplayFormat.enumPlainText);
			header.SetWidth(80);
			header.SetSortType(enumSortType);
			header.SetColumnName("1");
			headerList.Add(header);

			string strDataProperty = "Delete";	
			string strLink = "FieldRuleAllowedValuesDelete.aspx";
			string strLinkParam = "AllowedValueId, " + i  + "|RuleId," + 3;
			header = new ImageGridHeader(strDataProperty, strLink, strLinkParam, PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 2);
			headerList.Add(header);

			return headerList;
		}
		public GridInfo LoadValues(GridInfo objGridInfo,int iSortColumIndex, EnumSortType enumSortType)
		{
			ArrayList valueList = new ArrayList();

			int recordsCount = 0;
			Rule rl = new Rule(m_iRuleId, m_objDbProvider);
			// Each value is a string, and its id is looked up separately on the same Rule inside
			// the loop.
			System.Collections.IList values = rl.GetAllowedValues();
			recordsCount = values.Count;

			for (int i = 0; i < recordsCount; i++)
			{
				string alloweValue = (string)values[i];
				AssertHelper.Assert(alloweValue != null, "the Allowed Value cannot be null in AllowedValueList.");

				String[] strValues = new String[4];
				
				strValues[0] = rl.GetAllowedValueIdByValue(alloweValue).ToString();
				strValues[1] = alloweValue;
				strValues[2] = "1";
				strValues[3] = rl.GetRuleId().ToString();

				valueList.Add(strValues);
			}

			// Rows are built in the Rule's order and then sorted by the chosen column.
			// recordsCount comes from the list read before sorting and becomes the footer total.
			valueList = PopulatePublic.SortData(valueList, iSortColumIndex, enumSortType);
			objGridInfo.SetValueList(valueList);
			objGridInfo.GetFooter().SetTotalRecords(recordsCount);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}
		public GridInfo GetAllowdValueUser(string strSortInfo)
		{
			GridInfo objGridInfo = new GridInfo();

			int nCurrentColumnIndex = 1;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			// DoSortForGrid may overwrite both the column index and the sort type from
			// strSortInfo. If it leaves them unchanged, the result is column 1 ascending.
			PopulatePublic.DoSortForGrid(strSortInfo, ref nCurrentColumnIndex, ref enumSortType);
			objGridInfo.SetSortColumnIndex(nCurrentColumnIndex.ToString());

			// Always uses the text header list, because every shown entry is a user or group name
			// with a suffix.
			ArrayList headerList = GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(headerList);
			objGridInfo = LoadValuesUser(objGridInfo, nCurrentColumnIndex, enumSortType);

			return objGridInfo;
		}

		public GridInfo LoadValuesUser(GridInfo objGridInfo,int iSortColumIndex, EnumSortType enumSortType)
		{
			ArrayList valueList = new ArrayList();

			int recordsCount = 0;
			Rule rl = new Rule(m_iRuleId, m_objDbProvider);
			System.Collections.IList values = rl.GetAllowedUsersOrGroups();
			recordsCount = values.Count;

			for (int i = 0; i < recordsCount; i++)
			{
				AllowUserOrGroup auog = (AllowUserOrGroup)values[i];
				AssertHelper.Assert(auog != null, "the Allowed Value cannot be null in AllowedValueList.");

				String[] strValues = new String[4];
				
				strValues[0] = auog.GetAllowedValueId().ToString();
				// Each row loads a User or Group by id to get its name. The "(User)" or "(Group)"
				// suffix tells them apart in the single Values column, so a group named Dev shows
				// as "Dev(Group)".
				if(auog.GetIsUser())
				{
					User objUser = new User(auog.GetUserOrGroupId(), m_objDbProvider);
					strValues[1] = objUser.GetUserName() + "(User)";
				}
				else
				{
					Group objGroup = new Group(auog.GetUserOrGroupId(), m_objDbProvider);
					strValues[1] = objGroup.GetName() + "(Group)";
				}
				strValues[2] = "1";
				strValues[3] = rl.GetRuleId().ToString();

				valueList.Add(strValues);
			}

			valueList = PopulatePublic.SortData(valueList, iSortColumIndex, enumSortType);
			objGridInfo.SetValueList(valueList);
			objGridInfo.GetFooter().SetTotalRecords(recordsCount);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}
	}
}
