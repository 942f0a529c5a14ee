/*
 * Builds the transition grid for one issue type as headers plus one string row per transition.
 * GetTransitions starts from sort column 1 ascending, lets PopulatePublic.DoSortForGrid adjust
 * both from the sort string, builds the headers, and then LoadValues fills, sorts and counts the
 * rows. Each row holds the hidden transition id, the name, the origin and destination state names,
 * a permission summary, and four "1" flags for the image columns with control indexes 5 to 8.
 * Building a row loads up to two states and every permission entry, each as a User or Group
 * object.
 */
using System;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using System.Web;
using System.Collections;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for TransitionPopulate.
	/// </summary>
	public class TransitionPopulate
	{
		private User m_objCurrentUser;
		/// <summary>
		/// Scopes LoadValues to the transitions of this issue type.
		/// </summary>
		private int m_iIssueTypeId;
		private DbProvider m_objDbProvider;

		public TransitionPopulate(User objCurrentUser,int iIssueTypeId,DbProvider objDbProvider)
		{
			// Checked here because each later load passes this provider to the business objects.
			AssertHelper.Assert(objDbProvider != null,"DbProvider cannot be null.");
			m_objCurrentUser = objCurrentUser;
			m_objDbProvider  = objDbProvider;
			m_iIssueTypeId    = iIssueTypeId;
		}

		public GridInfo GetTransitions(string strSortInfo)
		{
			GridInfo objGridInfo  = new GridInfo();
			
			int iSortColumnIndex = 1;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			PopulatePublic.DoSortForGrid(strSortInfo, 
				ref iSortColumnIndex, ref enumSortType);

			objGridInfo.SetSortColumnIndex(iSortColumnIndex.ToString());

			ArrayList alGridHeader = this.GetGridHeaderList(enumSortType);
			objGridInfo.SetHeaderList(alGridHeader);
				
			objGridInfo = LoadValues(objGridInfo, iSortColumnIndex, enumSortType);
			return objGridInfo;
		}
							
		private ArrayList GetGridHeaderList(EnumSortType enumSortType)
		{
			ArrayList alGridHeader = new ArrayList();
			GridHeader objGridHeader = null;

			int iIndex = 0;
			// Hidden zero-width column 0 carries the transition id; iIndex 0 is the value the
			// links' "TransitionId, 0" parameters use.
			objGridHeader = new GridHeader(iIndex,"",EnumDisplayFormat.enumPlainText);
			objGridHeader.SetIsVisible(false);
			objGridHeader.SetWidth(0,EnumWidthType.enumAbosolute);
			alGridHeader.Add(objGridHeader);

			objGridHeader = new GridHeader(1, "Transition", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(20);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("1");
			alGridHeader.Add(objGridHeader);

			objGridHeader = new GridHeader(2,  " Originating State", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(20);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("2");
			alGridHeader.Add(objGridHeader);

			objGridHeader = new GridHeader(3, "Destination State", EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(20);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("3");
			alGridHeader.Add(objGridHeader);

			// Multi-line because column 4 holds the permission list joined by GridInfo's big
			// separator.
			objGridHeader = new GridHeader(4, "Allow", EnumDisplayFormat.enumMultiLinePlainText);
			objGridHeader.SetWidth(20);
			objGridHeader.SetSortType(enumSortType);
			objGridHeader.SetColumnName("4");
			alGridHeader.Add(objGridHeader);

			// Control indexes 5 to 8 point at the row flags, and LoadValues sets all four to "1"
			// for every transition, unlike the per-row flags of the group grid.
			objGridHeader = new ImageGridHeader("Set Permission",  
				"TransitionPermissionSet.aspx", "TransitionId, " +iIndex, 
				PopulatePublic.GetImageUrl(EnumImageName.enumConfigure),5,5);
			alGridHeader.Add(objGridHeader);

			objGridHeader = new ImageGridHeader("Field Rules Configure",  
				"../FieldConfigurationManage/FieldListInIssueType.aspx", 
                "TransitionId, "+iIndex, 
                PopulatePublic.GetImageUrl(EnumImageName.enumConfigure),5,6);
			alGridHeader.Add(objGridHeader);

			objGridHeader = new ImageGridHeader("Edit",  
				"TransitionEdit.aspx", 
				"TransitionId, "+iIndex, 
				PopulatePublic.GetImageUrl(EnumImageName.enumUpdate),5,7);
			alGridHeader.Add(objGridHeader);

			objGridHeader = new ImageGridHeader("Delete",  
				"TransitionDelete.aspx", 
				"TransitionId, "+iIndex, PopulatePublic.GetImageUrl(EnumImageName.enumDelete),5,8);
			alGridHeader.Add(objGridHeader);

			return alGridHeader;
		}
	
		/// <summary>
		/// 加载数据，并做排序。
		/// </summary>
		public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex, EnumSortType enumSortType)
		{
            ArrayList alDataResultSet = new ArrayList();
			int iTotalRecords = 0 ;

			WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
			IList list = objWorkflowTransitions.GetAllTransitionsInIssueType();
			
			iTotalRecords = list.Count;

			for (int i=0; i<iTotalRecords; i++)
			{
				WorkflowTransition objWorkflowTransition = (WorkflowTransition)list[i];
				AssertHelper.Assert(objWorkflowTransition != null,"The transition cannot be null in TransitionList.");
				// Nine slots, one per header; the positions must stay aligned with
				// GetGridHeaderList.
				String[] strValues = new String[9];
				strValues[0] = objWorkflowTransition.GetWorkflowTransitionId().ToString();
				strValues[1] = objWorkflowTransition.GetTransitionName();
				strValues[2] = this.GetStateName(objWorkflowTransition.GetOrigWorkflowStateId());
                strValues[3] = this.GetStateName(objWorkflowTransition.GetDestWorkflowStateId());
				strValues[4] = this.GetPermission(objWorkflowTransition.GetWorkflowTransitionId());
				
				strValues[5] = "1";
				strValues[6] = "1";
				strValues[7] = "1";
				strValues[8] = "1";

				alDataResultSet.Add(strValues);
			}
			
            // Sorting runs after all rows are built, and the footer total is the full transition
            // count.
            alDataResultSet = PopulatePublic.SortData(alDataResultSet, iSortColumIndex, enumSortType);
			objGridInfo.SetValueList(alDataResultSet);
		
			objGridInfo.GetFooter().SetTotalRecords(iTotalRecords);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}

		//----------------------------------------------------------------------------//
		// 获得权限信息。
		private string GetPermission(int iTransitionId)
		{
			// The separator follows every entry, so one group Dev and one user ann give
			// "Dev(Group)" sep "ann(User)" sep, with groups first; with no permissions the result
			// is empty.
			string sepstr = GridInfo.GetBigSeparator();
			string strReturnValue = "";
			
			GroupArray objGroupArray = new GroupArray();
			UserArray  objUserArray  = new UserArray();

            TransitionPermissions transitionPemissions = new TransitionPermissions(iTransitionId,m_objDbProvider);

            // Splits the entries by GetIsUser into users and groups, loading each one by its id.
            foreach (TransitionPermission transitionPemission in transitionPemissions.GetAllTransitionPermissionsInIssueType())
            {
                if (transitionPemission.GetIsUser())
                {
                    User objUser = new User(transitionPemission.GetUserOrGroupId(), m_objDbProvider);
                    objUserArray.Add(objUser);
                }
                else
                {
                    Group objGroup = new Group(transitionPemission.GetUserOrGroupId(), m_objDbProvider);
                    objGroupArray.Add(objGroup);
                }            
            }

			// Groups are sorted by GetName and listed before users, which are sorted by
			// GetUserName.
			objGroupArray.Sort(typeof(Group), "GetName", true);
			foreach(Group objGroup in objGroupArray) 
			{
				strReturnValue = strReturnValue + objGroup.GetName() + "(" +"Group" + ")" + sepstr ;
			}

			objUserArray.Sort(typeof(User), "GetUserName", true);
			foreach(User objUser in objUserArray) 
			{
				strReturnValue = strReturnValue + objUser.GetUserName() + "(" +"User" + ")" + sepstr ;
			}

			return strReturnValue ;
		}

		/// <summary>
		/// A state id of 0 skips the load and yields an empty name, so the cell is blank.
		/// </summary>
		private string GetStateName(int iStateId)
		{
			string strStateName = "" ;
			if (iStateId != 0)
			{
				WorkflowState objWorkFlowState = new WorkflowState(iStateId,m_objDbProvider);
				strStateName = objWorkFlowState.GetStateName();
			}
			
			return strStateName;
		}
	}
}
