/*
 * Builds an editable grid of the display columns set up for one query, whose id is held in
 * m_iQueryId. GetQueryDisplayColumns parses the sort string, builds the headers with
 * GetGridHeaderList and builds the rows with LoadValues. Slots 0 to 2 of each row hold hidden ids:
 * display column id, field id and query id. Slots 3 to 5 hold the field name, then the width and
 * order shown in text boxes. Slot 6 flags whether the row may be removed. Rows keep the order in
 * which GetQueryDisplayColumns returns them, because LoadValues takes a sort type but has no sort
 * step.
 */
using System.Web.UI;
using System.Collections;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
	public class QueryDisplayColumnPopulate 
	{
		private int  m_iQueryId;
		private DbProvider m_objDbProvider;
		public QueryDisplayColumnPopulate(int iQueryId, DbProvider objDbProvider)
		{
			m_iQueryId = iQueryId;
			m_objDbProvider = objDbProvider;
		}
		public GridInfo GetQueryDisplayColumns(string strSortInfo)
		{
			GridInfo objGridInfo = new GridInfo();
			int iSortColumIndex = 1;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			PopulatePublic.DoSortForGrid(strSortInfo, ref iSortColumIndex, ref enumSortType);

			objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());
			ArrayList arrGridHeaderList = GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(arrGridHeaderList);
			objGridInfo = LoadValues(objGridInfo, enumSortType);
			return objGridInfo;
		}
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList aListGridHeader = new ArrayList();
			GridHeader objGridHeader = null;
			// The first of three hidden, zero-width columns, indexes 0 to 2, that carry the ids
			// the Remove link reads.
			int i = 0;
			objGridHeader = new GridHeader(i, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			aListGridHeader.Add(objGridHeader);

			int j = 1;
			objGridHeader = new GridHeader(j, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			aListGridHeader.Add(objGridHeader);

			int k = 2;
			objGridHeader = new GridHeader(k, "", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0, EnumWidthType.enumAbosolute);
			aListGridHeader.Add(objGridHeader);


			// header 3: Column Name
			objGridHeader = new GridHeader(3, "Column Name", EnumDisplayFormat.enumPlainText);
			// The visible headers here get no sort type, unlike the hidden-id columns, which get
			// none either.
			objGridHeader.SetWidth(30);
			aListGridHeader.Add(objGridHeader);

			// header 4: Width
			objGridHeader = new GridHeader(4, "Width", EnumDisplayFormat.enumTextBox);
			objGridHeader.SetWidth(30);
			aListGridHeader.Add(objGridHeader);

			// header 5: Order
			objGridHeader = new GridHeader(5, "Order", EnumDisplayFormat.enumTextBox);
			objGridHeader.SetWidth(30);
			aListGridHeader.Add(objGridHeader);

			

			// Remove
			objGridHeader = new ImageGridHeader("Remove", "QueryConfigureDelete.aspx",
				"QueryDisplayColumnId," + i + "|QueryId," + k, 
				PopulatePublic.GetImageUrl(EnumImageName.enumDelete), 5, 6);
            // The Remove link above is built with i = 0 and k = 2, so its spec is
            // "QueryDisplayColumnId,0|QueryId,2": the display column id comes from slot 0 and the
            // query id from slot 2.
            aListGridHeader.Add(objGridHeader);

			return aListGridHeader;

		}
		public GridInfo LoadValues(GridInfo objGridInfo, EnumSortType enumSortType)
		{
			ArrayList aListValue = new ArrayList();


			QueryDisplayColumns queryDisplayColumns = 
				new QueryDisplayColumns(m_iQueryId, m_objDbProvider);
			
			IList queryDisplayColumnList = queryDisplayColumns.GetQueryDisplayColumns();
			for(int i=0; i<queryDisplayColumnList.Count; i++)
			{
				QueryDisplayColumn queryDisplayColumn = (QueryDisplayColumn)(queryDisplayColumnList[i]);
				if (queryDisplayColumn == null)
					AssertHelper.Assert(false, "the Query Display Column cannot be null in QueryDisplayColumnList.");

				bool bIsSystemProperty = false;
				Field field;
				// All seven slots are filled, in the header index order 0 to 6.
				string[] strRow = new string[7];
				strRow[0] = queryDisplayColumn.GetQueryDisplayColumnId().ToString();
				
				int iFieldId = queryDisplayColumn.GetFieldId();
				strRow[1] = iFieldId.ToString();
				strRow[2] = queryDisplayColumn.GetQueryId().ToString();

				// If the Field lookup fails, the failure is swallowed. The name becomes a
				// placeholder and the row is still added, and because bIsSystemProperty stays
				// false the row is marked removable.
				try
				{
					field = new Field(iFieldId, m_objDbProvider);
					// Only field id 1 counts as a system property. For example, a display column
					// bound to field 1 gets slot 6 = "0", while any other field gets "1".
					if (field.GetFieldId() == 1)
					{
						bIsSystemProperty = true;
					}
					strRow[3] = field.GetFieldName().ToString();
				}
				catch
				{
					strRow[3] = "?????";
				}
				strRow[4] = queryDisplayColumn.GetColumnWidth().ToString();
				strRow[5] = queryDisplayColumn.GetPostion().ToString();
				if (bIsSystemProperty)
				{
					strRow[6] = "0";//is sysProperty, can not delete.
				}
				else
				{
					strRow[6] = "1";//is userProperty, can delete.
				}
				
				aListValue.Add(strRow);
			}
			objGridInfo.SetValueList(aListValue);
			// The footer hides paging and the record count, and no total is set here.
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);

			return objGridInfo;
		}

	}
}
