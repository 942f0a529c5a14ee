/*
 * Builds HTML and JavaScript text for an issue "Create" menu and fills a project drop-down for the
 * current user. Page_Load records the application root path and this control's ID. InitddlProject
 * fills ddlProject, and InitCreateMenu reads the selected project's issue types into four
 * protected strings for output. InitCreateMenu parses ddlProject.SelectedValue, so it gets a
 * project only after the list has been filled; neither Init method is called within this class.
 * Numeric menu ids tie each menu cell or drop-down leaf to a matching JavaScript case clause,
 * which picks the create URL for that id.
 */
namespace Dynamsoft.ITA.Web {
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

/// <summary>
///		HomeManage_IssueMenu 的摘要说明。
/// </summary>
public class IssueMenu : System.Web.UI.UserControl
{
	protected System.Web.UI.WebControls.DropDownList ddlProject;
	protected System.Web.UI.HtmlControls.HtmlGenericControl Test;
	protected System.Web.UI.HtmlControls.HtmlGenericControl menuDiv;
	protected System.Web.UI.WebControls.LinkButton btnGo;
	protected System.Web.UI.WebControls.TextBox txtIssueId;

	// The path of the root directory is
	protected string strPath="";
	/// <summary>
	/// Holds the "Create ..." parent cell, which is filled only when there are more than three
	/// issue types.
	/// </summary>
	protected string LoadCreate="";
	/// <summary>
	/// Holds the appendLeaf calls for the drop-down leaves.
	/// </summary>
	protected string LoadIssueType="";
	/// <summary>
	/// Holds the concatenated switch case clauses, one for each id drawn.
	/// </summary>
	protected string LoadIssueTypeLink="";
	/// <summary>
	/// Holds the menu cells that link straight to a create page.
	/// </summary>
	protected string LoadCreateIssueType="";
	protected string strControlId="";
	protected bool isHasProject = true;

	/// <summary>
	/// get the path of root path
	/// </summary>
	/// <returns>path of the root directory</returns>	

	private string GetPath()
	{
		// This is recomputed on each call, so the draw methods still work if Page_Load has not run
		// yet.
		return UrlHelper.GetApplicationPath()+"/";
	}

	private void Page_Load(object sender, System.EventArgs e)
	{
		strPath=UrlHelper.GetApplicationPath()+"/";
		strControlId=this.ID;
	}

	#region the way to load create menu
	protected void InitCreateMenu()
	{
		DbProvider db=null;

		string strIssueTypeMenu="";
		string str3v="";
		string strSubStyle="";
		string strLastIssueType="";

		try
		{
			db = new DbProvider();
			// If the list is empty, SelectedValue is "" and int.Parse throws. The bare catch below
			// then leaves all four output strings unchanged.
			int iProjectId=int.Parse(this.ddlProject.SelectedValue);
			Project project=new Project( iProjectId, db);
			System.Collections.IList liIssueTypes=project.GetIssueTypes().GetAllIssueTypes();
			string path=UrlHelper.GetApplicationPath() + "/";
			//if less then or equals to 3
			if(liIssueTypes.Count<=3)
			{
				// With three or fewer issue types, each one gets its own menu cell and no
				// drop-down is drawn.
				for( int i=0;liIssueTypes.Count>i;i++)
				{
					IssueType issueType=(IssueType)(liIssueTypes[i]);
					string strIssueTypeName="Create " + issueType.GetName();					
					// For i = 0, 1 and 2 this gives ids 4000, 5000 and 6000.
					int iCreateMenuId=3000+(i+1)*1000;//just to active showsubfunction,it's a flag
					// Only the first cell is drawn without the separator image.
					if(i==0)
					{
						strSubStyle+=DrawMenu(iCreateMenuId.ToString(),strIssueTypeName,iProjectId,issueType.GetIssueTypeId(),path,true);
					}
					else
					{
						strSubStyle+=DrawMenu(iCreateMenuId.ToString(),strIssueTypeName,iProjectId,issueType.GetIssueTypeId(),path,false);
					}
					
					// Every id drawn also gets a case clause, so a click on it can be mapped to a
					// create URL.
					str3v+=DrawSwitch(iCreateMenuId.ToString(),iProjectId,issueType.GetIssueTypeId());
				}
			}
			//if grocer than 3
			else
			{
				// This parent cell opens the drop-down on mouse-over through showMenu with id
				// "3000".
				strIssueTypeMenu+=DrawMenu("3000","Create ...");
				//loop out every issue type
				for(int i=0;i<liIssueTypes.Count;i++)
				{
					IssueType issueType=(IssueType)(liIssueTypes[i]);
					// Drop-down leaves use ids 3100, 3200, ..., under the "3000" parent. With 10
					// or more issue types the ids reach 4000 and above; the last-used items below
					// start above the highest leaf id.
					int iMenu=3000+(i+1)*100;//plus 100,for leaf in DefaultMenu
					strLastIssueType+=DrawDropMenu(iMenu.ToString(),issueType.GetName() );
					str3v+=DrawSwitch(iMenu.ToString(),iProjectId,issueType.GetIssueTypeId());
				}

				// Last-used issue types are per user and per project. A null list adds no direct
				// cells.
				User u=new User( AccountController.GetCurrentUser().GetUserId() ,db);
				System.Collections.IList lastIssueType=u.GetLastIssueTypes(iProjectId);
				if(lastIssueType!=null)
				{
					for( int i=0;lastIssueType.Count>i;i++)
					{
						IssueType issueType=(IssueType)(lastIssueType[i]);
						string strIssueTypeName=" Create " + issueType.GetName();
						string strToolTip = " Create " + issueType.GetName();
						// Last-used items take multiples of 1000 above the highest drop-down id,
						// so they never share an id with the parent or a leaf. Each one also gets its own
						// switch case, so the same issue type may appear in more than one case
						// under different ids.
						int j=((3000+liIssueTypes.Count*100)/1000+1+i)*1000;//active showsubfunction
						// Worked example: with 5 issue types the leaves are 3100 to 3500. Integer
						// division gives (3000+500)/1000 = 3, plus 1 is 4, so the last-used ids
						// are 4000, 5000 and so on.
						strSubStyle+=DrawMenu(j.ToString(),strIssueTypeName,iProjectId,issueType.GetIssueTypeId(),path,false,strToolTip);
						str3v+=DrawSwitch(j.ToString(),iProjectId,issueType.GetIssueTypeId());
					}
				}
			}
			// The fields are assigned only after every loop finishes. A failure part way leaves
			// them with their earlier values, which start as "".
			LoadCreate=strIssueTypeMenu;			
			LoadIssueTypeLink=str3v;//switch(url)
			LoadCreateIssueType=strSubStyle;
			LoadIssueType=strLastIssueType;			
		}
		catch
		{
		}
		finally
		{
			if(db!=null)
			{
				// Here the provider is also disposed and cleared, not only closed.
				db.CloseConnection();
				db.Dispose();
				db=null;
			}
		}
	}

	protected void InitddlProject()
	{
		DbProvider db=null;
		try
		{
			db = new DbProvider();
			Dynamsoft.ITA.Business.User u=new Dynamsoft.ITA.Business.User(AccountController.GetCurrentUser().GetUserId(),db);

			ProjectArray ps=new ProjectArray();
			Projects DBProjects=new Projects(db);
			// This result replaces the empty array created on the line above. The queries run on
			// postbacks too, even though the list is rebuilt only on the first request.
			ps=DBProjects.GetMyAllCanEditProjects( AccountController.GetCurrentUser().GetUserId() );

			if( !this.Page.IsPostBack )
			{
				// On postbacks the list keeps its existing items and selection.
				ddlProject.Items.Clear();

				if( ps!=null &&  ps.Count!=0 )
				{	
					foreach(Project p in ps)
					{
						ddlProject.Items.Add( 
							new ListItem( p.GetName(), p.GetId().ToString() )
							);
					}

					// A current project id of 0 or less leaves the first item selected by default.
					if(u.GetCurrentProjectId()>0)
					{
						try
						{
							// If the project cannot be loaded, or is not in the editable list so
							// FindByValue returns null, the exception is caught and no item is
							// preselected.
							Project p=new Project(u.GetCurrentProjectId(),db);
							if(p!=null)
								ddlProject.Items.FindByValue(u.GetCurrentProjectId().ToString()).Selected=true;
						}
						catch
						{
						}
					}

				}
			}
		}
		catch(ITAException ite)
		{
			// Errors are read into locals and not shown, so the list is left as far as it was
			// filled.
			string e = ite.Message;			
		}
		catch(Exception se)
		{
			string ee = se.Message;			
		}
		finally
		{
			if(db!=null)
			{
				db.CloseConnection();
				db.Dispose();
				db=null;
			}
		}
	}

	#endregion

	#region General method "Draw"
	///Draw level-1,2 server menu
	private string DrawMenu(string strShowSubID,string strMenuName)
	{
		string str="";
		// The id is passed to showMenu together with the element's x position and the root path,
		// so the script can place and open the drop-down. Only the menu name is HTML-encoded.
		str=string.Format("<td id='tt' onmouseout='MoveOutMenu();' onMouseOver=\"showMenu('{0}',getIEPosX(this),0,'"+GetPath()+"')\" class='menu'>	",strShowSubID);		
		str+="				  <table id='ww' border='0' cellpadding='0' cellspacing='0'>																													";
		str+="					  <tr>																																							";
		str+="						  <td>&nbsp;</td>																																			";		
        str += string.Format("			  <td nowrap valign='bottom' class='menu1'><A class='white' href='#'>{0}<img src='{1}Images/arrow_down.gif' width='10' height='5'></a></td>" ,System.Web.HttpUtility.HtmlEncode(strMenuName) , GetPath() );
		str+="					  </tr>																																							";
		str+="				  </table>																																							";
		str+="			  </td>																																								";
		return str;
	}
	
	///Draw the name of pure menu
	private string DrawMenu(string strShowSubID,string strMenuName,int iProjectId,int iIssueTypeId,string strPath,bool isFirstMenu,string strToolTip)
	{
		string str="";
		str=string.Format("<td id='tt' onmouseout='MoveOutMenu();' class='menu'>	",strShowSubID);
		str+="				  <table id='ww' border='0' cellpadding='0' cellspacing='0'>																													";
		str+="					  <tr>																																							";
		// The first cell has no separator image; later cells start with line1.gif.
		if(isFirstMenu)
		{
			str+="						  <td>&nbsp;</td> ";
		}
		else
		{
			str+=string.Format("		  <td>&nbsp;<img src='{0}images/line1.gif' width='2' height='10'>&nbsp;</td> " , strPath);
		}
		// A null or empty tooltip falls back to the full menu name. In both branches the link text
		// is shortened by ShortName.
		if(strToolTip != null && strToolTip != string.Empty)
		{
		    str += string.Format("			  <td nowrap valign='bottom' class='menu1' title=\"{0}\"><A class='white' href='javascript:{1}.gotoMyUrl(\"{2}\");'>{3}</A></td>" ,
						Dynamsoft.ITA.Framework.UrlHelper.HtmlEncode(strToolTip) , "top.HomeRightFrame.HomeCreateIssueNavFrame", strShowSubID, System.Web.HttpUtility.HtmlEncode(ShortName(strMenuName)) );
		}
		else
		{
			str += string.Format("			  <td nowrap valign='bottom' class='menu1' title=\"{0}\"><A class='white' href='javascript:{1}.gotoMyUrl(\"{2}\");'>{3}</A></td>" , 
						Dynamsoft.ITA.Framework.UrlHelper.HtmlEncode(strMenuName) , "top.HomeRightFrame.HomeCreateIssueNavFrame", strShowSubID, System.Web.HttpUtility.HtmlEncode(ShortName(strMenuName)) );
		}
		str+="					  </tr>																																							";
		str+="				  </table>																																							";
		str+="			  </td>																																								";
				
		return str;
	}

	///Draw level-3 pure menu
	private string DrawMenu(string strShowSubID,string strMenuName,int iProjectId,int iIssueTypeId,string strPath,bool isFirstMenu)
	{
		// Passes an empty tooltip, so the title becomes the full menu name.
		return DrawMenu(strShowSubID, strMenuName, iProjectId, iIssueTypeId, strPath, isFirstMenu, string.Empty);
	}

	/// <summary>
	/// The cutoff depends on the screen width from AccountController. Example at width 1000 or
	/// less: "Create Enhancement" has 18 characters, more than 12, so it becomes "Create En...". On
	/// wider screens names over 19 characters keep 16.
	/// </summary>
	private string ShortName(string strName)
	{
		string sShortName = strName;
		if ( AccountController.GetScreenWidth() <= 1000)
		{
			
			if (strName.Length > 12)
			{
				sShortName = strName.Substring(0, 9) + "...";
			}
		}
		else
		{
			if (strName.Length > 19)
			{
				sShortName = strName.Substring(0, 16) + "...";
			}
		}

		return sShortName;
	}

	///Draw level3--leaf the leaf in level3
	private string DrawDropMenu(string strShowSubId,string strIssueTypeName)
	{
		string str="";
        // The name is HTML-encoded, then single quotes get a backslash and double quotes become
        // &quot;, so it can sit inside the single-quoted JavaScript arguments of appendLeaf.
        strIssueTypeName = System.Web.HttpUtility.HtmlEncode(strIssueTypeName).Replace("'", "\\'").Replace("\"", "&quot;");
		// Each call ends with a tab, so successive calls can be concatenated into one script.
		str = string.Format("appendLeaf('{0}','{1}');\t\t" ,strShowSubId ,strIssueTypeName  );
		return str;
	}

	///Draw i-3 switch(url) leaf "Draw 'show'id+'"
	private string DrawSwitch( string strShowSubId,int iProjectId,int iIssueTypeId)
	{
		string str2v="";
		// Emits one case clause for a JavaScript switch; the switch header itself is not built
		// here. Example: DrawSwitch("4000", 7, 12) sets url to
		// ".../Issue/IssueCreate.aspx?IssueTypeId=12&ProjectId=7" and sets body to the AJAX call
		// that records this issue type and project as last used.
		str2v=string.Format("case '{0}':" ,strShowSubId );
		str2v+=string.Format("url = \"{0}Issue/IssueCreate.aspx?IssueTypeId={1}&ProjectId={2}\";" ,GetPath() , iIssueTypeId ,iProjectId   );		
		str2v+=string.Format("body = \"ITA_AjaxMethod=SetLastIssueTypeAndCurrentProject&ProjectId={0}&IssueTypeId={1}\";" ,iProjectId,iIssueTypeId);	
		str2v+="break;";
		return str2v;
	}
	#endregion	
		

	#region Web 窗体设计器生成的代码
	override protected void OnInit(EventArgs e)
	{
		//
		// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
		//
		InitializeComponent();
		base.OnInit(e);
	}
		
	/// <summary>
	/// 设计器支持所需的方法 - 不要使用代码编辑器修改
	/// 此方法的内容。
	/// </summary>
	private void InitializeComponent()
	{    
		this.Load += new System.EventHandler(this.Page_Load);
	}
	#endregion
}

}
