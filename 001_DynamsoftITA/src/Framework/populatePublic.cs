/*
 * Shared helpers for grid pages: image URLs served by ReadImage.aspx, sorting of row lists and
 * object collections, and parsing of the grid's sort setting. Rows are string arrays. They are
 * sorted by sorting a parallel array of keys together with the row positions, then rebuilding the
 * list in that order. The class is its own IComparer for the descending cases, and DoSortForGrid
 * produces the column index and sort type that SortData takes.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace Dynamsoft.ITA.Framework
{
	public class PopulatePublic:IComparer
	{
		int IComparer.Compare( Object x, Object y )
		{
			// Arguments are swapped, so this ranks y against x without regard to case, which gives
			// descending order when passed to Array.Sort.
			return( (new CaseInsensitiveComparer()).Compare( y, x ) );
		}		


		#region public methods
		//get images' url
		public static string GetImageUrl(EnumImageName enum_ImageName)
		{
			string str = UrlHelper.GetApplicationPath() + "/ReadImage.aspx?ImageName=";
			
			switch(enum_ImageName)
			{
				case EnumImageName.enumView:
					return str + "View";
				
				case EnumImageName.enumConfigure:
					return str + "Configure";

				case EnumImageName.enumUpdate:
					return str + "Update";
				
				case EnumImageName.enumCopy:
					return str + "Copy";

				case EnumImageName.enumDelete:
					return str + "Delete";

				case EnumImageName.enumExternal:
					return str + "External";

				case EnumImageName.enumGuest:
					return str + "Guest";

				case EnumImageName.enumInternal:
					return str + "Internal";

				default:
					return str + "DefaultImage";
			}
		}

		public static ArrayList SortData(ArrayList dataList, int sortIndex, EnumSortType sortType)
		{
			ArrayList retVal = new ArrayList();
			IComparer cmb = (IComparer)(new PopulatePublic());
						
			if (dataList != null && dataList.Count > 0) 
			{
				int count = dataList.Count;
				// index starts as 0..count-1 and is reordered alongside the keys; for keys b, a, c
				// it ends as 1, 0, 2, and rows are returned in that order.
				int[] index = new int[count];

				if(sortType == EnumSortType.enumAsc || sortType == EnumSortType.enumDesc)
				{
					string[] values = new string[count];
					for (int i = 0; i<count; i++) 
					{
						string[] items = (string[])dataList[i];			
						values[i] = items[sortIndex];
						index[i] = i;		
					}

					if(sortType == EnumSortType.enumAsc)
					{
						// Ascending string order uses the default comparer, while the descending
						// case goes through the case-insensitive reversed comparer above.
						Array.Sort(values, index);
					}
					else if(sortType == EnumSortType.enumDesc)
					{
						Array.Sort(values, index, cmb);
					}
				}
                #region Modification
                else  //for priority sort asc/desc
                {
                    decimal[] values = new decimal[count];
                    for (int i = 0; i<count; i++) 
					{
						 string[] items = (string[])dataList[i];			
						 // Every cell in the sort column must parse as a decimal here, or
						 // Convert.ToDecimal throws; if the sort type is neither numeric kind,
						 // index keeps the input order.
						 values[i] = Convert.ToDecimal(items[sortIndex]);
						 index[i] = i;		
					}

                    if (sortType == EnumSortType.enumAscByNum)
					{
						Array.Sort(values, index);
					}
                    else if (sortType == EnumSortType.enumDescByNum)
					{
						Array.Sort(values, index, cmb);
					}
                }
                #endregion

				for(int i=0;i<index.Length;i++)
				{
					retVal.Add(dataList[index[i]]);
				}
			}
			return retVal;
		}

        public static ArrayList Sort(CollectionBase aryObject, System.Type type, string key)
        {
            ArrayList retVal = new ArrayList();

            int count = aryObject.Count;
            object[] values = new Object[count];
            object[] arr = new Object[count];
            
            int i = 0;
            foreach (object item in aryObject)
            {
                // Calls the public instance method named key, with no arguments, on each item. The
                // results become sort keys and must be comparable with each other for Array.Sort
                // to succeed.
                values[i] = type.InvokeMember(key,
                  System.Reflection.BindingFlags.Instance |
                  System.Reflection.BindingFlags.Public |
                  System.Reflection.BindingFlags.InvokeMethod,null, item, null);
                arr[i] = item;

                i++;
            }

            Array.Sort(values, arr);
            for (i = 0; i < arr.Length; i++)
            {
                retVal.Add(arr[i]);
            }

            return retVal;
        }

		public static string SortData(string sortStr)
		{
			string theSortInfo = "";

			string separator = GridInfo.GetBigSeparator();

			string[] tempSortRecs = Common.SplitString(sortStr,separator);
			
			ArrayList sortRecs = new ArrayList();

			for(int i=0;i<tempSortRecs.Length;i++)
			{
				if(tempSortRecs[i] != "")
				{
					// Each non-empty piece is wrapped in a one-element array so it has the row
					// shape SortData expects, with the piece itself at sort index 0.
					string[] theSortRec = new string[1];
					theSortRec[0] = tempSortRecs[i].ToString();
					sortRecs.Add(theSortRec);
				}
			}

			sortRecs = PopulatePublic.SortData(sortRecs,0,EnumSortType.enumAsc);
			
			for(int i=0;i<sortRecs.Count;i++)
			{
				if(theSortInfo != "")
				{
					theSortInfo += separator;
				}
				string[] theSortRec = (string[])sortRecs[i];
				theSortInfo += theSortRec[0] ;
			}
			return theSortInfo;
		}

	

		public static void DoSortForGrid(string strSortInfo,ref int iSortColumIndex,ref EnumSortType enumSortType)
		{		
					
			// Expects text like 3,DESC, which gives index 3 and enumDesc; any second part other
			// than DESC gives enumAsc. Null or empty input leaves both ref values as the caller
			// set them. Text without a comma makes the [1] access throw, and a non-numeric index
			// makes Convert.ToInt32 throw.
			if(strSortInfo != null && strSortInfo!="")
			{
				//get column index
				string sortColumnIndex = strSortInfo.Split(',')[0];			
					
				//get sort type
				string sortType = strSortInfo.Split(',')[1];
				if(sortType == "DESC")
				{
					enumSortType = EnumSortType.enumDesc;					
				}
				else
				{
					enumSortType = EnumSortType.enumAsc;					
				}

				iSortColumIndex = Convert.ToInt32(sortColumnIndex);			
			}
		}
		#endregion
	}
}
