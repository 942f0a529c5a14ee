/*
 * Builds grid data listing who may use one transition: a hidden permission id column, a User/Group
 * name column and a delete image column. GetPermission parses the sort request and sets the
 * headers. It then fills the rows through LoadValues, which loads the transition's permissions
 * with the stored DbProvider, looks up each user or group name, and sorts the rows. Each row is a
 * string array indexed by EnumPermissionOrder values.
 */
using System.Collections;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for TransitionPermissinPopulate.
	/// </summary>
	public class TransitionPermissionPopulate
	{
		private User m_objCurrentUser;
		private int m_iTransitionId;
		/// <summary>
		/// Passed to every business object created here; the constructor asserts that it is not
		/// null.
		/// </summary>
		private DbProvider	m_objDbProvider;
		
		public TransitionPermissionPopulate(User objCurrentUser,int iTransitionId,DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null,"DbProvider cannot be null.");
			m_objCurrentUser	= objCurrentUser;
			m_objDbProvider		= objDbProvider;
			m_iTransitionId		= iTransitionId;
		}
		public GridInfo GetPermission(string strSortInfo)
		{
			GridInfo objGridInfo	= new GridInfo();
			// Defaults to ascending order on the User/Group column; DoSortForGrid may change both
			// through its ref arguments.
			int iSortColumIndex		= (int)EnumPermissionOrder.user;
			EnumSortType enumSortType	= EnumSortType.enumAsc;
			PopulatePublic.DoSortForGrid(strSortInfo,ref iSortColumIndex, ref enumSortType);
			objGridInfo.SetSortColumnIndex(iSortColumIndex.ToString());
			

			ArrayList arrHeaderList		= GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(arrHeaderList);

			objGridInfo	= LoadValues(objGridInfo,iSortColumIndex,enumSortType);
			return objGridInfo;
		}
		
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList arrHeaderList	= new ArrayList();
			GridHeader objItem		= null;
			int order	= (int)EnumPermissionOrder.permissionId;
			
			// The id column has no title, is hidden and has width 0, yet its value stays in each
			// row for use by the delete link.
			objItem	= new GridHeader(order,"",EnumDisplayFormat.enumPlainText);
			objItem.SetIsVisible(false);
			objItem.SetWidth(0,EnumWidthType.enumAbosolute);
			arrHeaderList.Add(objItem);

			order	= (int)EnumPermissionOrder.user;
			objItem	= new GridHeader(order,"User/Group",EnumDisplayFormat.enumPlainText);
			objItem.SetWidth(70);
			objItem.SetSortType(enumSortType);
			objItem.SetColumnName(order.ToString());
			arrHeaderList.Add(objItem);

			// The key given to the delete header is the text TransitionPermissionId, followed by
			// the numeric index of the permissionId column.
			string strDeleteKey = "TransitionPermissionId, "+(int)EnumPermissionOrder.permissionId;
			objItem	= new ImageGridHeader("Delete","TransitionRuleDelete.aspx",strDeleteKey,
				PopulatePublic.GetImageUrl(EnumImageName.enumDelete),5,2);
			arrHeaderList.Add(objItem);
			return arrHeaderList;
		}

		public GridInfo LoadValues(GridInfo objGridInfo,int iSortColumIndex,EnumSortType enumSortType)
		{
			ArrayList arrListLine		= new ArrayList();
			int iResultCount			= 0;
			TransitionPermissions objTransitionPermissions		= new TransitionPermissions(m_iTransitionId,m_objDbProvider);
			// The count is taken once and also becomes the footer's total, so the total equals the
			// number of rows built.
			IList objTransitionPermission	= objTransitionPermissions.GetAllTransitionPermissionsInIssueType();
			iResultCount				= objTransitionPermission.Count;

			for(int d=0;d<iResultCount;d++)
			{
				TransitionPermission objItem=(TransitionPermission) objTransitionPermission[d];
				AssertHelper.Assert(objItem!=null,"the transition permission cannot be null in TransitionPermissionList.");

				// The array length is EnumPermissionOrder.minusOne2, so each enum index used below
				// must be smaller than it.
				string[] arrPerLine	= new string[(int)EnumPermissionOrder.minusOne2];
				arrPerLine[(int)EnumPermissionOrder.permissionId]=objItem.GetTransitionPermissionId().ToString();
				// Each row looks up its user or group separately through the DbProvider, and the
				// name gets a '(User)' or '(Group)' suffix.
				if(objItem.GetIsUser())
				{
					User objUser			= new User(objItem.GetUserOrGroupId(),m_objDbProvider);
					arrPerLine[(int)EnumPermissionOrder.user]=objUser.GetUserName()+"(User)";
				}
				else
				{
					Group objGroup			= new Group(objItem.GetUserOrGroupId(),m_objDbProvider);
					arrPerLine[(int)EnumPermissionOrder.user]=objGroup.GetName()+"(Group)";
				}
				// The delete column holds '1' for every row.
				arrPerLine[(int)EnumPermissionOrder.delete]="1";
				arrListLine.Add(arrPerLine);
			}
			// Rows are sorted only after all of them are built, using the chosen column index and
			// direction.
			arrListLine						= PopulatePublic.SortData(arrListLine,iSortColumIndex,enumSortType);
			objGridInfo.SetValueList(arrListLine);

			GridFooter objGridFooter		= objGridInfo.GetFooter();
			objGridFooter.SetTotalRecords(iResultCount);
			objGridFooter.SetIsPageAndRecordsVisible(true);
			return objGridInfo;
		}
	}
}
