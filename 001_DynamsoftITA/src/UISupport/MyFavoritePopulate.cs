/*
 * Builds the grid of the current user's favorites, each of which points at a saved query.
 * GetMyFavorites sets the headers first, then LoadValues fills one eight-string row per favorite
 * and looks up the query behind it for its project and public flag. Hidden columns 0 to 3 hold the
 * ids that the Name link and the Rename and Remove images place in their URLs, so header indexes
 * and row slots must stay in step.
 */
using System.Collections;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.UISupport
{
	public class MyFavoritePopulate
	{
        #region Private Members
        private Business.User m_objCurrentUser = null;
        private DbProvider m_objDbProvider = null;
        #endregion

        #region Constructor
        public MyFavoritePopulate( Business.User objCurrentUser, DbProvider objDbProvider):base()
        {
            m_objCurrentUser = objCurrentUser;
            m_objDbProvider = objDbProvider;
        }
        #endregion

		public GridInfo GetMyFavorites()
		{
			GridInfo objGridInfo=new GridInfo();
			ArrayList headerList=this.GetGridHeaderList();
			objGridInfo.SetHeaderList(headerList);	
			objGridInfo=this.LoadValues(objGridInfo);

			return objGridInfo;
		}
		
		private ArrayList GetGridHeaderList()
		{
			ArrayList headerList=new ArrayList();
            			
			GridHeader gridHeader=null;
			
			#region hide column
			
			//hide column to store Favorite Id,and not display 
			int favoriteIdColumnIndex=0;
			
			gridHeader=new GridHeader(favoriteIdColumnIndex,"",EnumDisplayFormat.enumPlainText);
			gridHeader.SetIsVisible(false);
			gridHeader.SetWidth(0,EnumWidthType.enumAbosolute);		
			headerList.Add(gridHeader);

			// Column 1 holds the favorite's source id, which the Name link passes on as QueryId.
			int queryIdColumnIndex=1;
			
			gridHeader=new GridHeader(queryIdColumnIndex,"",EnumDisplayFormat.enumPlainText);
			gridHeader.SetIsVisible(false);
			gridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
			headerList.Add(gridHeader);
			
			int projectIdColumnIndex =2;

			gridHeader=new GridHeader(projectIdColumnIndex,"",EnumDisplayFormat.enumPlainText);
			gridHeader.SetIsVisible(false);
			gridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
			headerList.Add(gridHeader);			
			
			int isPublicColumnIndex=3;
			gridHeader=new GridHeader(isPublicColumnIndex,"",EnumDisplayFormat.enumPlainText);
			gridHeader.SetIsVisible(false);
			gridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
			headerList.Add(gridHeader);
			
			#endregion

            //Name
			int columnIndex = 4;
            gridHeader = new GridHeader(columnIndex, "Name", EnumDisplayFormat.enumHyperLink);   
            gridHeader.SetWidth(30);
            gridHeader.SetBaseUrl("../Queries/QueryResult.aspx");
            // Builds the QueryId, IsPublic and ProjectId parameters from hidden columns 1, 3 and
            // 2, as name,column pairs joined by |.
            gridHeader.SetUrlParameters("QueryId," + queryIdColumnIndex + "|" + "IsPublic," + isPublicColumnIndex + "|" + "ProjectId," + projectIdColumnIndex);
			headerList.Add(gridHeader);

			//destination
			columnIndex = 5;
			gridHeader=new GridHeader(columnIndex,"Destination",EnumDisplayFormat.enumPlainText); 
			gridHeader.SetWidth(80);
			headerList.Add(gridHeader);
			
			//rename
			columnIndex = 6;
			// Rename and Remove both pass the favorite's own id from column 0, not the query id.
			gridHeader = new ImageGridHeader("Rename","MyFavoriteRename.aspx","FavoriteId,"+favoriteIdColumnIndex,PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,columnIndex);
			headerList.Add(gridHeader);

			//remove
			columnIndex = 7;
			gridHeader = new ImageGridHeader("Remove","MyFavoriteRemove.aspx","FavoriteId,"+favoriteIdColumnIndex,PopulatePublic.GetImageUrl(EnumImageName.enumDelete),5,columnIndex);
			headerList.Add(gridHeader);
			
			return headerList;
		}


		public GridInfo LoadValues(GridInfo objGridInfo)
		{
			ArrayList objArray=new ArrayList();  
			int recordCount =0;
            // Needs a non-null current user, since its id selects which favorites are loaded; the
            // constructor does not check this.
            MyFavorites objMyFavorites = new MyFavorites(m_objCurrentUser.GetUserId(), m_objDbProvider);
			IList objFavoriteList=null;

			objFavoriteList = objMyFavorites.GetMyFavorites();
			
			recordCount = objFavoriteList.Count;
			
			for(int iFavoritesLoop = 0;iFavoritesLoop<recordCount;iFavoritesLoop++)
			{	
				MyFavorite objFavorite=(MyFavorite)objFavoriteList[iFavoritesLoop];
				AssertHelper.Assert(objFavorite != null, "the Favorite cannot be null in FavoriteList.");
				
				// Slots 6 and 7 are set to 1 for every row; the rows are not sorted, so they
				// appear in the order GetMyFavorites returns.
				string[] strVal=new string[8];
				strVal[0] = objFavorite.GetId().ToString();
				strVal[1] = objFavorite.GetSourceId().ToString();
				strVal[4] = objFavorite.GetName().ToString();
				strVal[5] = objFavorite.GetDestination().ToString();
				strVal[6] = "1";
				strVal[7] = "1";

				//get project id and isPublic
				strVal[2]="";
				strVal[3]="";
				Query objQuery;
				try
				{
					objQuery= new Query(objFavorite.GetSourceId(),m_objDbProvider);
					// A project id of 0 leaves slot 2 empty instead of writing 0.
					if(objQuery.GetProjectId() != 0)
					{
						strVal[2] = objQuery.GetProjectId().ToString();
					}
					strVal[3]= objQuery.GetIsPublic().ToString();
                }
                catch (ITAException e)
                {
                    // A favorite whose query no longer exists keeps empty project and public slots
                    // and is still listed; any other ITAException propagates and stops the load.
                    if (e.GetExceptionEnum() != EnumITAException.enumQueryNotExist)
                    {
                        throw e;
                    }
                }
	
				objArray.Add(strVal);
			}
			
			objGridInfo.SetValueList(objArray);
			// The footer total counts every favorite, including those whose query was missing.
			objGridInfo.GetFooter().SetTotalRecords(recordCount);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);			
			
			return objGridInfo;
		}	
	}
}
