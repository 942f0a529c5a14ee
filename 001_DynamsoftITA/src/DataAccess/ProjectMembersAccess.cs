/*
 * Builds the list of names shown as a project's members, read through the DbProvider given to the
 * constructor. GetValues first calls GetGroups for the groups that hold a project-level permission
 * row, and checks whether one of them is named Everyone. It then takes users from one of two
 * methods. GetExpandUsers widens to group members through the ITA_V_ProjectMembers view, or
 * returns every user when Everyone is present. GetUsers returns only users granted access
 * directly. When group display is on, the group names are appended after the user names. Each
 * query builds its SQL text by formatting the integer project id into it, and each sorts by name.
 */
using System.Text;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{	
		/// <summary>
        /// 项目成员访问类
		/// </summary>
        public class ProjectMembersAccess  
		{   
            //用户所属的“所有人”用户组名称
            private const string m_strEveryOneGroupName = "Everyone";

            //项目ID
            private int m_iProjectId;

            //是否显示用户组
            private bool m_isShowGroup;

            //是否扩展用户组成员
            private bool m_isExpandGroup;

            //数据库访问类对象
            private Framework.DbProvider m_objDbProvider;
            
            //
            // 视图名称
            //
            public static string GetViewName()
			{
				// The view joined in GetExpandUsers; its columns are matched by the static
				// ProjectId and UserId names below.
				return "ITA_V_ProjectMembers";
			}
			//
			// ProjectMembersAccess's fields 
			//
			public static string ProjectId= "ProjectId";	
			/// <summary>
			/// Column names used against the view in GetExpandUsers. ProjectId appears there
			/// unqualified in the WHERE clause.
			/// </summary>
			public static string UserId= "UserId";

             /// <summary>
             /// Only stores the settings; no query runs until GetValues. isShowGroup appends group
             /// names to the result, and isExpandGroup switches user lookup to GetExpandUsers.
             /// </summary>
             public ProjectMembersAccess(int  iProjectId, 
              bool isShowGroup,
              bool isExpandGroup,
              Framework.DbProvider objDbProvider)
             {
                    // Checks the provider up front, since every query method reads through it.
                    AssertHelper.AssertNotNull(objDbProvider, "DbProvider");
                    m_iProjectId = iProjectId;
                    m_isShowGroup = isShowGroup;
                    m_isExpandGroup = isExpandGroup;
                    m_objDbProvider = objDbProvider;                                        
             }

            /// <summary>
            /// Get项目成员列表
            /// </summary>
            /// <returns>根据UsergGroup显示/展开用户组的Members(完整的用户名列表 或 strings of abbreviate (UserNameFulll + UserGroupName) )</returns>
            public StringArray GetValues()
            {
                AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");

            bool  isExistGroupEveryOne = false;
            //
            //是否存在“Everyone”用户组
            //
            StringArray Groups = GetGroups();

            // Exists compares against the exact string Everyone. The group only counts when it
            // holds a permission row for this project, because GetGroups reads only those rows.
            if (Groups.Exists(m_strEveryOneGroupName)) 
            {
                isExistGroupEveryOne=true;
            }

             //用户列表（所有有项目访问权限的人，且包括是组权限下的人）
            StringArray Users;     
            
            // Only expanded mode uses the Everyone flag: with it every user in the system is
            // returned, and without it users are read through the view.
            if (m_isExpandGroup) 
            {
                Users = GetExpandUsers(isExistGroupEveryOne);//所有有项目访问权限的人，且包括是组权限下的人
            }
            else
            {
                Users = GetUsers();//所有具有项目访问权限的人
            }

            // Groups are added to the user list in place, after all users, so the result is users
            // sorted by name followed by groups sorted by name, e.g. alice, bob, Developers. A
            // user and a group with the same name both stay in the list.
            if ( m_isShowGroup)//是否需要显示用户组
            {
                //Add group names
                foreach (string strGroup in Groups)
                {
                    Users.Add(strGroup);
                }
            }
                return Users;            
            }

             /// <summary>
            /// 获得Project的所有组成员（对这个项目，有项目级或项目级以下的访问权限的组员）
            /// </summary>
            /// <returns>用户组name array</returns>
            private StringArray GetGroups() 
            {
                // Joins permission rows to the group table where IsUser is 0, so UserOrGroupId
                // refers to a group. One name is read per matching row with no DISTINCT, so a
                // group with several permission rows for the project appears once per row.
                StringArray arrString = new StringArray();
                StringBuilder strBuffer = new StringBuilder("SELECT ");
			    strBuffer.AppendFormat("{0}.{1} AS {1},", GroupAccess.GetTableName(), GroupAccess.GroupId);
                strBuffer.AppendFormat("{0}.{1} AS {1}", GroupAccess.GetTableName(), GroupAccess.Name);
                strBuffer.AppendFormat(" FROM {0}", ProjectPermissionAccess.GetTableName());
                strBuffer.AppendFormat(" INNER JOIN {0}", GroupAccess.GetTableName());
                strBuffer.AppendFormat(" ON {0}.{1}={2}.{3}", GroupAccess.GetTableName(), GroupAccess.GroupId,
                    ProjectPermissionAccess.GetTableName(), ProjectPermissionAccess.UserOrGroupId);//用户组具有project级访问权限
                // The IsUser filter sits in the ON clause; with an INNER JOIN it limits rows
                // exactly as it would in WHERE.
                strBuffer.AppendFormat(" AND {0}.{1}=0", ProjectPermissionAccess.GetTableName(), ProjectPermissionAccess.IsUser);//用户组具有project级访问权限
                // The project id is formatted into the text, e.g. project 7 gives WHERE
                // ProjectId=7.
                strBuffer.AppendFormat(" WHERE {0}={1}", ProjectPermissionAccess.ProjectId, m_iProjectId);               
                strBuffer.AppendFormat(" ORDER BY {0}", GroupAccess.Name);                
                Framework.SqlStatement objSQLPara = new Framework.SqlStatement(strBuffer.ToString());
                Framework.DataResultTable objDataResultTable = m_objDbProvider.SelectTable(objSQLPara);
                foreach(Framework.DataResultRow objDataResultRow in objDataResultTable.GetRows())
                {
                    // Rows are read by the alias GroupAccess.Name given in the SELECT list.
                    string strValue = objDataResultRow.GetString(GroupAccess.Name);
                    arrString.Add( strValue );
                }
                return arrString;
            }
             

            /// <summary>
            /// Get project users assigned for view
            /// </summary>
            /// <returns>users name in arrayList</returns>
            private StringArray GetUsers()
            {
                // Same shape as GetGroups, but joins the user table with IsUser=1. It returns
                // users granted access directly, not through a group, again one name per
                // permission row.
                StringArray arrString = new StringArray();
                StringBuilder strBuffer = new StringBuilder("SELECT ");
			    strBuffer.AppendFormat("{0}.{1} AS {1}", UserAccess.GetTableName(), UserAccess.UserName);                
                strBuffer.AppendFormat(" FROM {0}", ProjectPermissionAccess.GetTableName());
                strBuffer.AppendFormat(" INNER JOIN {0}", UserAccess.GetTableName());
                strBuffer.AppendFormat(" ON {0}.{1}={2}.{3}", UserAccess.GetTableName(), UserAccess.UserId,
                    ProjectPermissionAccess.GetTableName(), ProjectPermissionAccess.UserOrGroupId);//用户本身具有project级访问权限
                strBuffer.AppendFormat(" AND {0}.{1}=1", ProjectPermissionAccess.GetTableName(), ProjectPermissionAccess.IsUser);
                strBuffer.AppendFormat(" WHERE {0}={1}", ProjectPermissionAccess.ProjectId, m_iProjectId);               
                strBuffer.AppendFormat(" ORDER BY {0}", UserAccess.UserName);                
                Framework.SqlStatement objSQLPara = new Framework.SqlStatement(strBuffer.ToString());
                Framework.DataResultTable objDataResultTable = m_objDbProvider.SelectTable(objSQLPara);
                foreach(Framework.DataResultRow objDataResultRow in objDataResultTable.GetRows())
                {
                    string strValue = objDataResultRow.GetString(UserAccess.UserName);
                    arrString.Add( strValue );
                }
                return arrString;
            }

            /// <summary>
            /// 获得能访问该项目的用户（包含项目基层及其组成员，IGNORE权限）
            /// </summary>
            /// <param name="hasEveryOneGroup">where the EveryOne group included</param>
            /// <returns>users name in arrayList</returns>
            private StringArray GetExpandUsers(bool hasEveryOneGroup) 
            {


            // When Everyone holds a project permission, every user from UserAccess.GetList counts
            // as a member, so no project filter applies and the order is whatever GetList returns.
            if (hasEveryOneGroup) 
            {
           
            StringArray arrString = new StringArray();
            UserAccess objUserAccess = new UserAccess(m_objDbProvider);
            DataResultTable objDataResultTable1 = objUserAccess.GetList();
            foreach (DataResultRow objDataResultRow in objDataResultTable1.GetRows()) 
            {
				string strValue = objDataResultRow.GetString(UserAccess.UserName);
                arrString.Add( strValue );
            }
            return arrString;
            

            }
            else 
            {

            // Otherwise the view is joined to the user table, filtered by project and sorted by
            // user name. DISTINCT collapses a user listed by several view rows into a single name.
            StringArray arrString = new StringArray();
            StringBuilder strBuffer = new StringBuilder("SELECT ");
			strBuffer.AppendFormat("distinct {0}.{1} AS {1}", UserAccess.GetTableName(), UserAccess.UserName);				        
            strBuffer.AppendFormat(" FROM {0}", GetViewName());
            strBuffer.AppendFormat(" INNER JOIN {0}", UserAccess.GetTableName());
            strBuffer.AppendFormat(" ON {0}.{1}={2}.{3}", UserAccess.GetTableName(), UserAccess.UserId,
                GetViewName(), UserId);
            strBuffer.AppendFormat(" WHERE {0}={1}", ProjectId, m_iProjectId);               
            strBuffer.AppendFormat(" ORDER BY {0}", UserAccess.UserName);                
            SqlStatement objSQLPara = new SqlStatement(strBuffer.ToString());
            DataResultTable objDataResultTable = m_objDbProvider.SelectTable(objSQLPara);
            foreach(DataResultRow objDataResultRow in objDataResultTable.GetRows())
            {
                string strValue = objDataResultRow.GetString(UserAccess.UserName);
                arrString.Add( strValue );
            }
            return arrString;

            }
          }
        }
}
