/*
 * Builds HTML and help-link strings for the web pages. DrawNav renders a clickable folder or file
 * tile; its three overloads all funnel into the five-argument version, which can shorten a long
 * name and mark a word-break point with help from HasBlank. Alert writes a JavaScript alert into
 * the current response after escaping the message with EncodeJsString. GetHelpLink maps the
 * current request address, and for some pages a query parameter or a database lookup, to a numeric
 * help page id and returns a link into the Help folder under the application path.
 */
using System;
using System.Web;
using Dynamsoft.ITA;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;
using Dynamsoft.ITA.Framework;
using System.Net.Mail;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.UISupport;
using System.Resources;


namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Static helpers only; the class holds no fields, so each method depends only on its arguments
    /// and the request-level helpers it calls.
    /// </summary>
    public class UICommon
    {
        /// <summary>
        /// Draw one object
        /// </summary>
        /// <param name="strLinkHref">the address of the object</param>
        /// <param name="strLinkText">the show text of the object</param>
        /// <param name="strPath">path for the image</param>
        /// <returns>the object would showed in browser browser</returns>
        public static string DrawNav(string strLinkHref, string strLinkText, string strPath)
        {

            // Passes isBreakWord false and isFolder true, so the name is only HTML-encoded, never
            // shortened, and the tile shows the folder image.
            string strReturnHtml = DrawNav(strLinkHref, strLinkText, strPath, false, true);
            return strReturnHtml;
        }

        /// <summary>
        /// Draw one object
        /// </summary>
        /// <param name="strLinkHref">the address of the object</param>
        /// <param name="strLinkText">the show text of the object</param>
        /// <param name="strPath">path for the image</param>
        /// <param name="isFolder">Draw a folder or a file type of object</param>
        /// <returns>the object would showed in browser browser</returns>
        public static string DrawNav(string strLinkHref, string strLinkText, string strPath, bool isFolder)
        {
            // Keeps the full name (isBreakWord false) and lets the caller choose the folder or
            // file image.
            string strReturnHtml = DrawNav(strLinkHref, strLinkText, strPath, false, isFolder);
            return strReturnHtml;
        }

        /// <summary>
        /// Returns true when a space appears in the first half of the text, with the half found by
        /// integer division: for "ab cdef" (7 chars) it scans the 3 chars "ab " and returns true.
        /// An empty string scans nothing and returns false; a null argument throws
        /// NullReferenceException at Length.
        /// </summary>
        public static bool HasBlank(string strShortLinkText)
        {
            string strTmp = strShortLinkText.Substring(0, strShortLinkText.Length / 2);
            foreach(char c in strTmp)
            {
                // Only the plain space character counts; tabs and other whitespace do not.
                if (c == ' ')
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Draw one object
        /// </summary>
        /// <param name="strLinkHref">the address of the object</param>
        /// <param name="strLinkText">the show text of the object</param>
        /// <param name="strPath">path for the image</param>
        /// <param name="isBreakWord">whether we need to cut the string to avoid the breakword for the name</param>
        /// <param name="isFolder">Draw a folder or a file type of object</param>
        /// <returns>the object would showed in browser browser</returns>
        public static string DrawNav(string strLinkHref, string strLinkText, string strPath, bool isBreakWord, bool isFolder)
        {
            // Starts from the full text; only the isBreakWord path shortens it, while the tooltips
            // below always use the full strLinkText.
            string strShortLinkText = strLinkText;
            if (isBreakWord)
            {
                // Names over 20 characters are cut to their first 17 plus "...", giving exactly 20
                // characters, e.g. "QuarterlyReportsArchive2020" (27) becomes
                // "QuarterlyReportsA...".
                if (strLinkText.Length > 20)
                {
                    strShortLinkText = strLinkText.Substring(0, 17) + "...";
                }
                // Text shorter than 11 characters gets no break marker; the Replace only changes
                // text that already contains the marker literally.
                if (strShortLinkText.Length < 11)
                {
                    strShortLinkText = HttpUtility.HtmlEncode(strShortLinkText);
                    strShortLinkText = strShortLinkText.Replace("W*B*R*W*B*R", "<WBR>");
                }
                else
                {
                    // When no space falls in the first half of the text, the marker is inserted
                    // after character 10. Tracing "QuarterlyReportsA...": its first 10 characters
                    // "QuarterlyR" hold no space, so HasBlank returns false and the text becomes
                    // "QuarterlyR" + marker + "eportsA...". This branch only runs for 11 or more
                    // characters, so Substring(0, 10) stays in range.
                    bool noBlank = HasBlank(strShortLinkText);
                    if (!noBlank)
                        strShortLinkText = strShortLinkText.Substring(0, 10) + "W*B*R*W*B*R" +
                            strShortLinkText.Substring(0 + 10, strShortLinkText.Length - 0 - 10);

                    // Encoding happens after the marker is inserted and before it is replaced, so
                    // the final <WBR> tag is emitted as markup rather than encoded to &lt;WBR&gt;;
                    // the marker holds no characters that HtmlEncode changes. The example ends as
                    // "QuarterlyR<WBR>eportsA...".
                    strShortLinkText = HttpUtility.HtmlEncode(strShortLinkText);
                    strShortLinkText = strShortLinkText.Replace("W*B*R*W*B*R", "<WBR>");
                }
            }
            else
            {
                // Without isBreakWord the full name is shown, only HTML-encoded.
                strShortLinkText = HttpUtility.HtmlEncode(strShortLinkText);
            }


            // The whole tile is clickable: the outer div's onclick sets window.location to strPath
            // + strLinkHref, the same target as the image link below.
            string strReturnHtml = string.Format("<div class='ddNavLink' onclick=\"javascript:window.location='{0}';\">", strPath + strLinkHref);
            strReturnHtml += "<dl class='dlNav' style='height:100px'>";
            strReturnHtml += "<dd class='ddNavImg' style='width:90px'>";
            // The tooltip carries the full, encoded name, so a shortened label still shows the
            // complete text on hover.
            strReturnHtml += string.Format("<a href='{0}' title=\"{1}\"  class='lnkNavImg'>", strPath + strLinkHref, HttpUtility.HtmlEncode(strLinkText));
            // The icon path is strPath + "Images/" + folder.gif or file.gif, so a non-empty
            // strPath has to end with a separator, e.g. "../" gives "../Images/folder.gif".
            strReturnHtml += string.Format("<img class='imgNav' src='{0}Images/{1}'>", strPath,
                                           isFolder ? "folder.gif" : "file.gif");
            strReturnHtml += "</a>";
            strReturnHtml += "</dd>";
            strReturnHtml += "<dd style='width:90px'>";
            // The label link points at '#', so a click on it changes page through the enclosing
            // div's onclick; it shows the possibly shortened, already encoded text, and the class
            // value follows isBreakWord.
            strReturnHtml += string.Format("<a href='#' class='ddNavLink' title=\"{0}\" class='{1}'>{2}</a>", HttpUtility.HtmlEncode(strLinkText),
                isBreakWord == true ? "ddNavLink_word_break" : "ddNavLink", strShortLinkText);
           
            strReturnHtml += "</dd>";
            strReturnHtml += "</dl>";
            strReturnHtml += "</div>";

            return strReturnHtml;
        }

        /// <summary>
        /// Needs a live request, since it writes straight into HttpContext.Current.Response; the
        /// script lands at whatever point in the response output the call is made.
        /// </summary>
        public static void Alert(string strMessage)
        {
            // The message is escaped before it goes inside the single-quoted alert argument, so
            // quotes, backslashes or a closing script tag in it cannot end the string or the
            // script element.
            string strAlert = "<script language='javascript'>alert('" + EncodeJsString(strMessage) + "')</script>";
            System.Web.HttpContext.Current.Response.Write(strAlert);
        }

        private static string EncodeJsString(string strValue)
        {
            if (strValue == null)
                return string.Empty;

            // The input length is only a starting capacity; each escaped character grows to six
            // characters in the output.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(strValue.Length);
            foreach (char c in strValue)
            {
                if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' ||
                    c < ' ' || c == '\u2028' || c == '\u2029')
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get help link url by the page address wether page get help as index or not
        /// </summary>
        // Whether the current session user is using Home as himself.  
        public static string GetHelpLink(bool isHome)
        {
            // Delegates with isMyWatchPageAndStartWatch false, so on the Issue_Watch page this
            // overload always yields help page 29.
            return GetHelpLink(isHome, false);
        }

        // whether the current session user is using Home as himself.
        // isMyWatchPageAndStartWatch the user is on My MyWatches page, for the first time
        public static string GetHelpLink(bool isHome, bool isMyWatchPageAndStartWatch)
        {
            // The id starts as 124 when isHome is true and 1 otherwise; that default survives
            // whenever the address matches no branch below, including FieldConfiguration_List with
            // neither IssueTypeId nor TransitionId.
            string PageId;
            if (isHome)
                PageId = "124";
            else
                PageId = "1";

            // The address is compared without its query string; query values are read separately
            // with UrlHelper.GetParameter where a page's help id depends on them.
            string requestAddress =  UrlHelper.GetAbsoluteUrlWithoutParameter();
            // Both sides of every comparison are lower-cased, so matching ignores letter case in
            // the URL.
            requestAddress = requestAddress.ToLower();
            
            // Declared outside the try so the finally block can close it; it is created only in
            // the three branches that read a rule or notification from the database.
            DbProvider dataProvider = null;
               
            // Any exception thrown inside, such as a failed number parse or database lookup, is
            // caught and discarded, leaving PageId at the last value assigned before the throw.
            try
            {
               // The branches are tested in order and the first match wins. For a page listed
               // twice, the branch that also requires a ProjectId other than empty or "0" comes
               // first and picks the project-level id; e.g. Query_QueryAdd with ProjectId=5 gives
               // 86, while with no ProjectId or ProjectId=0 it falls through to 85.
               if (requestAddress == ITAPath.Admin.ToLower())
               {
                   // The admin page gets 1, the same value as the non-home default.
                   PageId = "1";
               }
               else if (requestAddress == ITAPath.Home.ToLower())
               {
                   PageId = "2";
               }
               else if (requestAddress == ITAPath.PermissionError.ToLower())
               {
                   PageId = "6";
               }
               else if (requestAddress == ITAPath.Login.ToLower())
               {
                   PageId = "4";
               }
               else if (requestAddress == ITAPath.FieldManage_FieldAdd1.ToLower())
               {
                   PageId = "7";
               }
               else if (requestAddress == ITAPath.FieldManage_FieldAdd2.ToLower())
               {
                   PageId = "7";
               }
               else if (requestAddress == ITAPath.FieldManage_FieldDelete.ToLower())
               {
                   PageId = "9";
               }
               else if (requestAddress == ITAPath.FieldManage_FieldEdit.ToLower())
               {
                   PageId = "10";
               }
               else if (requestAddress == ITAPath.FieldManage_FieldList.ToLower())
               {
                   PageId = "11";
               }
               else if (requestAddress == ITAPath.GlobalPermissionManage_Add.ToLower())
               {
                   PageId = "12";
               }
               else if (requestAddress == ITAPath.GlobalPermissionManage_Delete.ToLower())
               {
                   PageId = "13";
               }
               else if (requestAddress == ITAPath.GlobalPermissionManage_Edit.ToLower())
               {
                   PageId = "14";
               }
               else if (requestAddress == ITAPath.GlobalPermissionManage_List.ToLower())
               {
                   PageId = "15";

               }
               else if (requestAddress == ITAPath.GroupManage_Add.ToLower())
               {
                   PageId = "16";
               }
               else if (requestAddress == ITAPath.GroupManage_Delete.ToLower())
               {
                   PageId = "17";
               }
               else if (requestAddress == ITAPath.GroupManage_Edit.ToLower())
               {
                   PageId = "18";
               }
               else if (requestAddress == ITAPath.GroupManage_List.ToLower())
               {
                   PageId = "19";
               }
               else if (requestAddress == ITAPath.GroupManage_Members.ToLower())
               {
                   PageId = "20";
               }
               else if (requestAddress == ITAPath.Issue_Copy.ToLower())
               {
                   PageId = "21";
               }
               else if (requestAddress == ITAPath.Issue_Create.ToLower())
               {
                   PageId = "22";
               }
               else if (requestAddress == ITAPath.Issue_Delete.ToLower())
               {
                   PageId = "23";
               }
               else if (requestAddress == ITAPath.Issue_Edit.ToLower())
               {
                   PageId = "24";
               }
               else if (requestAddress == ITAPath.Issue_Info.ToLower())
               {
                   PageId = "25";
               }
               else if (requestAddress == ITAPath.Issue_Move.ToLower())
               {
                   PageId = "26";
               }
               else if (requestAddress == ITAPath.Issue_Watch.ToLower())
               {
                   // Only the two-argument overload can set this flag; true selects 28 and false
                   // 29.
                   if (isMyWatchPageAndStartWatch )  // When Start watching Issues
                   {
                       PageId = "28";
                   }
                   else
                   {
                       PageId = "29";
                   }
               }
               else if (requestAddress == ITAPath.Issue_Picker.ToLower())
               {
                   PageId = "150";
               }
               else if (requestAddress == ITAPath.MyFavorites_Add.ToLower() &&
                   UrlHelper.GetParameter("ProjectId") !=string.Empty &&
                   UrlHelper.GetParameter("ProjectId") !="0")
               {
                   // MyFavorites_Add with a ProjectId other than empty or "0" gets 31; otherwise
                   // the next branch gives 30.
                   PageId = "31";
               }
               else if (requestAddress == ITAPath.MyFavorites_Add.ToLower())
               {
                   PageId = "30";
               }
               else if (requestAddress == ITAPath.MyFavorites_List.ToLower())
               {
                   PageId = "32";
               }
               else if (requestAddress == ITAPath.MyFavorites_Remove.ToLower())
               {
                   PageId = "33";
               }
               else if (requestAddress == ITAPath.MyFavorites_Rename.ToLower())
               {
                   PageId = "34";
               }
               else if (requestAddress == ITAPath.ProjectManage_Add.ToLower())
               {
                   PageId = "35";
               }
               else if (requestAddress == ITAPath.ProjectManage_Delete.ToLower())
               {
                   PageId = "36";
               }
               else if (requestAddress == ITAPath.ProjectManage_List.ToLower())
               {
                   PageId = "37";
               }
               else if (requestAddress == ITAPath.ProjectManage_Manage.ToLower())
               {
                   PageId = "38";
               }
               else if (requestAddress == ITAPath.ProjectManage_SaveAsNewTemplate.ToLower())
               {
                   PageId = "68";
               }
               else if (requestAddress == ITAPath.ProjectManage_Setting.ToLower())
               {
                   PageId = "69";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_List.ToLower() &&
                        UrlHelper.GetParameter("IssueTypeId") != string.Empty)
               {
                   // FieldConfiguration_List is split by parameter, and IssueTypeId is checked
                   // first, so a URL carrying both IssueTypeId and TransitionId gets 39.
                   PageId = "39";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_List.ToLower() &&
                        UrlHelper.GetParameter("TransitionId") != string.Empty)
               {
                   PageId = "40";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRemove.ToLower())
               {
                   PageId = "41";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleAllowedValues.ToLower())
               {
                   PageId = "43";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleAllowedValuesDelete.ToLower())
               {
                   PageId = "44";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleCopy.ToLower())
               {
                   PageId = "45";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleDefault.ToLower())
               {
                   PageId = "46";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleList.ToLower())
               {
                   PageId = "48";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleWhenOrWhenNot.ToLower())
               {
                   PageId = "49";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleWhenOrWhennotAdd.ToLower())
               {
                   PageId = "50";
                   // When a RuleId is supplied, the rule is loaded from the database to pick the
                   // help page for its type: enumWhenNot gives 51, any other type keeps 50. A
                   // RuleId that Int32.Parse rejects throws, the catch below absorbs it, and the
                   // id stays 50.
                   if (UrlHelper.GetParameter("RuleId") != string.Empty)
                   {
                       dataProvider = new DbProvider();

                       int ruleId = Int32.Parse(UrlHelper.GetParameter("RuleId"));
                       Rule rule = new Rule(ruleId, dataProvider);
                       if (rule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                       {
                           PageId = "51";
                       }
                   }

               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleWhenOrWhennotConfigure.ToLower())
               {
                   PageId = "52";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleWhenOrWhennotDelete.ToLower())
               {
                   PageId = "53";
               }
               else if (requestAddress == ITAPath.FormManage_Edit.ToLower())
               {
                   PageId = "54";
               }
               else if (requestAddress == ITAPath.IssueTypeManage_Add.ToLower())
               {
                   PageId = "55";
               }
               else if (requestAddress == ITAPath.IssueTypeManage_Delete.ToLower())
               {
                   PageId = "56";
               }
               else if (requestAddress == ITAPath.IssueTypeManage_Edit.ToLower())
               {
                   PageId = "57";
               }
               else if (requestAddress == ITAPath.IssueTypeManage_List.ToLower())
               {
                   PageId = "58";
               }
               else if (requestAddress == ITAPath.IssueTypeManage_Manage.ToLower())
               {
                   PageId = "59";
               }
               else if (requestAddress == ITAPath.NotificationManage_Edit.ToLower())
               {
                   PageId = "60";
                   // A NotificationId makes the method load that notification; a custom event type
                   // switches the id from 60 to 164.
                   if (UrlHelper.GetParameter("NotificationId") != string.Empty)
                   {
                       dataProvider = new DbProvider();
                       int notificationId = Int32.Parse(UrlHelper.GetParameter("NotificationId"));
                       Notification notification = new Notification(notificationId, dataProvider);
                       if (notification.GetEventType() == EnumEventType.enumCustomEvent)
                       {
                           PageId = "164";
                       }
                   }
               }
               else if (requestAddress == ITAPath.NotificationManage_List.ToLower() ||
                   requestAddress == ITAPath.NotificationManage_Delete.ToLower())
               {
                   // The list and delete pages share help page 61.
                   PageId = "61";
               }
               else if (requestAddress == ITAPath.NotificationManage_ReceiverManage.ToLower())
               {
                   PageId = "62";
               }
               else if (requestAddress == ITAPath.NotificationManage_ReceiverDelete.ToLower())
               {
                   PageId = "63";
               }
               else if (requestAddress == ITAPath.Security_Add.ToLower())
               {
                   PageId = "64";
               }
               else if (requestAddress == ITAPath.Security_Delete.ToLower())
               {
                   PageId = "65";
               }
               else if (requestAddress == ITAPath.Security_Edit.ToLower())
               {
                   PageId = "66";
               }
               else if (requestAddress == ITAPath.Security_List.ToLower())
               {
                   PageId = "67";
               }
               else if (requestAddress == ITAPath.WorkflowManage_StateDelete.ToLower())
               {
                   PageId = "70";
               }
               else if (requestAddress == ITAPath.WorkflowManage_StateEdit.ToLower())
               {
                   PageId = "71";
               }
               else if (requestAddress == ITAPath.WorkflowManage_StateList.ToLower())
               {
                   PageId = "72";
               }
               else if (requestAddress == ITAPath.WorkflowManage_Transition.ToLower())
               {
                   PageId = "73";
               }
               else if (requestAddress == ITAPath.WorkflowManage_TransitionAdd.ToLower())
               {
                   PageId = "74";
               }
               else if (requestAddress == ITAPath.WorkflowManage_TransitionDelete.ToLower())
               {
                   PageId = "75";
               }
               else if (requestAddress == ITAPath.WorkflowManage_TransitionEdit.ToLower())
               {
                   PageId = "76";

               }
               else if (requestAddress == ITAPath.WorkflowManage_TransitionList.ToLower())
               {
                   PageId = "77";
               }
               else if (requestAddress == ITAPath.WorkflowManage_PermissionSet.ToLower())
               {
                   PageId = "78";
               }
               else if (requestAddress == ITAPath.WorkflowManage_TransitionRuleDelete.ToLower())
               {
                   PageId = "79";
               }
               else if (requestAddress == ITAPath.WorkflowManage_Manage.ToLower())
               {
                   PageId = "80";
               }
               else if (requestAddress == ITAPath.Query_GlobalQueriesManage.ToLower())
               {
                   PageId = "81";
               }
               else if (requestAddress == ITAPath.Query_MoveQuery.ToLower() &&
                        UrlHelper.GetParameter("ProjectId") != string.Empty &&
                        UrlHelper.GetParameter("ProjectId") != "0")
               {
                   // MoveQuery follows the same ProjectId split: 88 for a project, 87 otherwise.
                   PageId = "88";
               }
               else if (requestAddress == ITAPath.Query_MoveQuery.ToLower())
               {
                   PageId = "87";
               }
               else if (requestAddress == ITAPath.Query_ProjectManage_Home.ToLower())
               {
                   PageId = "83";
               }
               else if (requestAddress == ITAPath.Query_ProjectQueriesManage.ToLower())
               {
                   PageId = "84";
               }
               else if (requestAddress == ITAPath.Query_QueryAdd.ToLower() &&
                        UrlHelper.GetParameter("ProjectId") != string.Empty &&
                        UrlHelper.GetParameter("ProjectId") != "0")
               {
                   PageId = "86";
               }
               else if (requestAddress == ITAPath.Query_QueryAdd.ToLower())
               {
                   PageId = "85";
               }
               else if (requestAddress == ITAPath.Query_QueryConditionAdd.ToLower() && UrlHelper.GetParameter("ProjectId") != string.Empty && 
                        UrlHelper.GetParameter("ProjectId") != "0")
               {
                   PageId = "90";
               }
               else if (requestAddress == ITAPath.Query_QueryConditionAdd.ToLower())
               {
                   PageId = "89";
               }  
               else if (requestAddress == ITAPath.Query_QueryConditionEdit.ToLower() && UrlHelper.GetParameter("ProjectId") != string.Empty && 
                        UrlHelper.GetParameter("ProjectId") != "0")
               {
                   PageId = "92";
               }
               else if (requestAddress == ITAPath.Query_QueryConditionEdit.ToLower())
               {
                   PageId = "91";
               } 
               else if (requestAddress == ITAPath.Query_QueryConfigure.ToLower() && UrlHelper.GetParameter("ProjectId") != string.Empty && 
                       UrlHelper.GetParameter("ProjectId") != "0")
               {
                   PageId =  "98";
               }
               else if (requestAddress == ITAPath.Query_QueryConfigure.ToLower())
               {
                   PageId = "97";
               }
               else if (requestAddress == ITAPath.Query_QueryDelete.ToLower() && 
                        UrlHelper.GetParameter("ProjectId") != string.Empty && 
                        UrlHelper.GetParameter("ProjectId") != "0")
               {
                   PageId = "96";
               }
               else if (requestAddress == ITAPath.Query_QueryDelete.ToLower())
               {
                   PageId = "95";
               }
               else if (requestAddress == ITAPath.Query_QueryEdit.ToLower() && 
                        UrlHelper.GetParameter("ProjectId") != string.Empty &&
                        UrlHelper.GetParameter("ProjectId") != "0")
               {
                   PageId = "140";
               }
               else if (requestAddress == ITAPath.Query_QueryEdit.ToLower())
               {
                   PageId = "139";
               }
               else if (requestAddress == ITAPath.Query_QueryList.ToLower() && 
                        UrlHelper.GetParameter("ProjectId") != string.Empty && 
                        UrlHelper.GetParameter("ProjectId") != "0")
               {
                   // IsPublic is compared with "true" ignoring case; here a project-scoped public
                   // list gets 100 and a private one 102, while the branch below gives 99 and 101
                   // for the same cases without a usable ProjectId.
                   if (UrlHelper.GetParameter("IsPublic") != string.Empty && UrlHelper.GetParameter("IsPublic").ToLower() == "true")
                   {                    
                       PageId = "100";
                   }
                   else
                   {
                       PageId = "102";
                   }
               }
               else if (requestAddress == ITAPath.Query_QueryList.ToLower())
               {
                   if (UrlHelper.GetParameter("IsPublic") != string.Empty && UrlHelper.GetParameter("IsPublic").ToLower() == "true")
                   {                    
                       PageId = "99";
                   }
                   else
                   {
                       PageId = "101";
                   }
               }
               else if (requestAddress == ITAPath.Query_QueryResult.ToLower())
               {
                   PageId = "103";
               }
               else if (requestAddress == ITAPath.Report_Distribution.ToLower())
               {
                   PageId = "104";
               }
               else if (requestAddress == ITAPath.Report_ReportsManage.ToLower())
               {
                   PageId = "105";
               }
               else if (requestAddress == ITAPath.Report_Trend.ToLower())
               {
                   PageId = "106";
               }
               else if (requestAddress == ITAPath.SystemSetting_LicenseDelete.ToLower())
               {
                   PageId = "107";
               }
               else if (requestAddress == ITAPath.SystemSetting_LicenseList.ToLower())
               {
                   PageId = "108";
               }
               else if (requestAddress == ITAPath.SystemSetting_Setting.ToLower())
               {
                   PageId = "111";
               }
               else if (requestAddress == ITAPath.SystemSetting_SmtpServer.ToLower())
               {
                   PageId = "109";
               }
               else if (requestAddress == ITAPath.SystemSetting_SystemOptions.ToLower())
               {
                   PageId = "110";
               }
               else if (requestAddress == ITAPath.UserManage_ChangePassword.ToLower())
               {
                   PageId = "112";
               }
               else if (requestAddress == ITAPath.UserManage_Profile.ToLower())
               {
                   PageId = "113";
               }
               else if (requestAddress == ITAPath.UserManage_UserAdd.ToLower())
               {
                   PageId = "115";
               }
               else if (requestAddress == ITAPath.UserManage_UserDelete.ToLower())
               {
                   PageId = "116";
               }
               else if (requestAddress == ITAPath.UserManage_UserEditBaseInfo.ToLower())
               {
                   PageId = "117";
               }
               else if (requestAddress == ITAPath.UserManage_UserEditPassword.ToLower())
               {
                   PageId = "118";
               }
               else if (requestAddress == ITAPath.UserManage_UserList.ToLower())
               {
                   PageId = "119";
               }
               else if (requestAddress == ITAPath.UserManage_UserMemberOf.ToLower())
               {
                   PageId = "120";
               }
               else if (requestAddress == ITAPath.UserManage_UserRecoverList.ToLower())
               {
                   PageId = "151";
               }
               else if (requestAddress == ITAPath.UserManage_UserForgotPassword.ToLower() ||
                   requestAddress == ITAPath.UserManage_UserSetPassword.ToLower())
               {
                   // The forgot-password and set-password pages share help page 155.
                   PageId = "155";
               }
               else if (requestAddress == ITAPath.SystemSetting_PasswordPolicy.ToLower())
               {
                   PageId = "156";
               }
               else if (requestAddress == ITAPath.Issue_CreateBar.ToLower())
               {
                   PageId = "157";
               }
               else if (requestAddress == ITAPath.NotificationManage_Add.ToLower())
               {
                   PageId = "159";
               }
               else if (requestAddress == ITAPath.Report_Aging.ToLower())
               {
                   PageId = "160";
               }
    
               else if (requestAddress == ITAPath.Report_Time.ToLower())
               {
                   PageId = "161";
               }
               else if (requestAddress == ITAPath.FieldConfiguration_FieldRuleWhenOrWhennotEdit.ToLower())
               {
                   PageId = "162";
                   // Works like the WhenOrWhennotAdd branch: a RuleId whose rule type is
                   // enumWhenNot switches 162 to 163.
                   if (UrlHelper.GetParameter("RuleId") != string.Empty)
                   {
                       dataProvider = new DbProvider();

                       int ruleId = Int32.Parse(UrlHelper.GetParameter("RuleId"));
                       Rule rule = new Rule(ruleId, dataProvider);
                       if (rule.GetRuleType() == EnumFieldRuleType.enumWhenNot)
                       {
                           PageId = "163";
                       }
                   }
               }   
               
            }
            catch
            {
            }
            finally
            {
                // Closes the connection opened in any of the database branches, whether or not the
                // lookup threw; for every other page dataProvider stays null and nothing is
                // closed.
                if (dataProvider != null)
                {
                    dataProvider.CloseConnection();
                }

            }

            // Builds the link from the application root. GetApplicationPath is "" at a site root,
            // so a root ApplicationPath of "/" produces "/Help/...".
            string physicalAddress = UrlHelper.GetApplicationPath() + "/";  
            // The id is appended as the Page query value, e.g. an application path of "/ita" on
            // the Issue_Info page gives "/ita/Help/index.htm?Page=25".
            string sHelpPageUrl = physicalAddress + "Help/index.htm?Page=";
            if (PageId != string.Empty)
            {
                return sHelpPageUrl + PageId;
            }

            return string.Empty;

        }
    }
}
