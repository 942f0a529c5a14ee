/*
 * Translates between the numeric issue field ids in FieldConstant and the column names used for
 * them. Built-in fields have fixed names; any other id is written as "F" followed by its number,
 * and the reverse lookups recover that number by dropping the first character. There are three
 * name tables: the plain column map, a history variant that also maps four extra names to -1, and
 * a view map that adds ProjectId and Comment and names the type column "IssueType". A last method
 * lists the ids the system sets itself.
 */
using System;
using System.Resources;
namespace Dynamsoft.ITA.Framework
{
	public class StringHelper
	{
		

		public StringHelper()
		{
		}		
		
		/// <summary>
		/// The result is never null, because the default branch covers every unmatched id.
		/// </summary>
		public static string GetFieldColumnById(int iFieldId)
		{
			string strColumn = null;
			// Because the FieldConstant members are switch labels, they must be compile-time
			// constants with distinct values, or this code will not build.
			switch(iFieldId)
			{
				case FieldConstant.Issue_Id:
					strColumn = "IssueId";
					break;
				case FieldConstant.Issue_IssueTypeId :
					strColumn = "IssueTypeId";
					break;
				case FieldConstant.Issue_State :
					strColumn = "State";
					break;
				case FieldConstant.Issue_AssignedTo :
					strColumn = "AssignedTo";
					break;
				case FieldConstant.Issue_Priority :
					strColumn = "Priority";
					break;
				case FieldConstant.Issue_Title :
					strColumn = "Title";
					break;
				case FieldConstant.Issue_Description :
					strColumn = "Description";
					break;
				case FieldConstant.Issue_CreatedBy :
					strColumn = "CreatedBy";
					break;
				case FieldConstant.Issue_CreatedDate :
					strColumn = "CreatedDate";
					break;
				case FieldConstant.Issue_Rev :
					strColumn = "Rev";
					break;
				case FieldConstant.Issue_ChangedBy :
					strColumn = "ChangedBy";
					break;
				case FieldConstant.Issue_ChangedDate :
					strColumn = "ChangedDate";
					break;
				case FieldConstant.Issue_AttachedFileCount :
					strColumn = "AttachedFileCount";
					break;
				case FieldConstant.Issue_ClosedBy :
					strColumn = "ClosedBy";
					break;
				case FieldConstant.Issue_ClosedDate :
					strColumn = "ClosedDate";
					break;
				case FieldConstant.Issue_ResolvedBy :
					strColumn = "ResolvedBy";
					break;
				case FieldConstant.Issue_ResolvedDate :
					strColumn = "ResolvedDate";
					break;
				case FieldConstant.Issue_ActivatedBy :
					strColumn = "ActivatedBy";
					break;
				case FieldConstant.Issue_ActivatedDate :
					strColumn = "ActivatedDate";
					break;
				case FieldConstant.Issue_EstimatedWork :
					strColumn = "EstimatedWork";
					break;
				case FieldConstant.Issue_ActualWork :
					strColumn = "ActualWork";
					break;
				case FieldConstant.Issue_Reason :
					strColumn = "Reason";
					break;
				// Ids with no case land here, including Issue_ProjectId and Issue_Comment, which
				// this table lacks. If 57 matched no constant, the result would be "F57".
				default :
					strColumn ="F" + iFieldId.ToString();
					break;
			}
			return strColumn;
		}

		public static int GetFieldIdByFieldColumn(string strFieldColumn)
		{
			int id = 0;
			// The switch compares the trimmed text, so " Title " resolves to Issue_Title. For
			// every name listed in GetFieldColumnById this reverses that mapping.
			switch(strFieldColumn.Trim())
			{
				case "IssueId":
					id = FieldConstant.Issue_Id;
					break;
				case "IssueTypeId" :
					id = FieldConstant.Issue_IssueTypeId;
					break;
				case "State" :
					id = FieldConstant.Issue_State;
					break;
				case "AssignedTo" :
					id = FieldConstant.Issue_AssignedTo;
					break;
				case "Priority" :
					id = FieldConstant.Issue_Priority;
					break;
				case "Title" :
					id = FieldConstant.Issue_Title;
					break;
				case "Description" :
					id = FieldConstant.Issue_Description;
					break;
				case "CreatedBy" :
					id = FieldConstant.Issue_CreatedBy;
					break;
				case "CreatedDate" :
					id = FieldConstant.Issue_CreatedDate;
					break;
				case "Rev" :
					id = FieldConstant.Issue_Rev;
					break;
				case "ChangedBy" :
					id = FieldConstant.Issue_ChangedBy;
					break;
				case "ChangedDate" :
					id = FieldConstant.Issue_ChangedDate;
					break;
				case "AttachedFileCount" :
					id = FieldConstant.Issue_AttachedFileCount;
					break;
				case "ClosedBy" :
					id = FieldConstant.Issue_ClosedBy;
					break;
				case "ClosedDate" :
					id = FieldConstant.Issue_ClosedDate;
					break;
				case "ResolvedBy" :
					id = FieldConstant.Issue_ResolvedBy;
					break;
				case "ResolvedDate" :
					id = FieldConstant.Issue_ResolvedDate;
					break;
				case "ActivatedBy" :
					id = FieldConstant.Issue_ActivatedBy;
					break;
				case "ActivatedDate" :
					id = FieldConstant.Issue_ActivatedDate;
					break;
				case "EstimatedWork" :
					id = FieldConstant.Issue_EstimatedWork;
					break;
				case "ActualWork" :
					id = FieldConstant.Issue_ActualWork;
					break;
				case "Reason" :
					id = FieldConstant.Issue_Reason;
					break;
				default :
					// Drops the first character of the untrimmed argument and parses the rest, so
					// "F57" gives 57. A name not of that form throws FormatException, an empty
					// string throws ArgumentOutOfRangeException from Substring, and null has
					// already failed at Trim with NullReferenceException.
					id = Convert.ToInt32(strFieldColumn.Substring(1,strFieldColumn.Length-1));					
					break;
			}			
			return id;
		}

		public static int GetHistoryFieldIdByFieldColumn(string strFieldColumn)
		{
			int id = 0;
			switch(strFieldColumn.Trim())
			{
				case "IssueId":
					id = FieldConstant.Issue_Id;
					break;
				case "IssueTypeId" :
					id = FieldConstant.Issue_IssueTypeId;
					break;
				case "State" :
					id = FieldConstant.Issue_State;
					break;
				case "AssignedTo" :
					id = FieldConstant.Issue_AssignedTo;
					break;
				case "Priority" :
					id = FieldConstant.Issue_Priority;
					break;
				case "Title" :
					id = FieldConstant.Issue_Title;
					break;
				case "Description" :
					id = FieldConstant.Issue_Description;
					break;
				case "CreatedBy" :
					id = FieldConstant.Issue_CreatedBy;
					break;
				case "CreatedDate" :
					id = FieldConstant.Issue_CreatedDate;
					break;
				case "Rev" :
					id = FieldConstant.Issue_Rev;
					break;
				case "ChangedBy" :
					id = FieldConstant.Issue_ChangedBy;
					break;
				case "ChangedDate" :
					id = FieldConstant.Issue_ChangedDate;
					break;
				case "AttachedFileCount" :
					id = FieldConstant.Issue_AttachedFileCount;
					break;
				case "ClosedBy" :
					id = FieldConstant.Issue_ClosedBy;
					break;
				case "ClosedDate" :
					id = FieldConstant.Issue_ClosedDate;
					break;
				case "ResolvedBy" :
					id = FieldConstant.Issue_ResolvedBy;
					break;
				case "ResolvedDate" :
					id = FieldConstant.Issue_ResolvedDate;
					break;
				case "ActivatedBy" :
					id = FieldConstant.Issue_ActivatedBy;
					break;
				case "ActivatedDate" :
					id = FieldConstant.Issue_ActivatedDate;
					break;
				case "EstimatedWork" :
					id = FieldConstant.Issue_EstimatedWork;
					break;
				case "ActualWork" :
					id = FieldConstant.Issue_ActualWork;
					break;
				case "Reason" :
					id = FieldConstant.Issue_Reason;
					break;
				// These four names return -1 instead of reaching the default branch, where parsing
				// would throw; for example, "HistoryId" without its first letter is not a number.
				case "HistoryId" :
					id = -1;
					break;
				case "OriginalStatus" :
					id = -1;
					break;
				case "IsStateChange" :
					id = -1;
					break;
				case "ChangedFields" :
					id = -1;
					break;
				default :
					// Follows the same parsing rule, with the same exceptions, as
					// GetFieldIdByFieldColumn.
					id = Convert.ToInt32(strFieldColumn.Substring(1,strFieldColumn.Length-1));					
					break;
			}			
			return id;
		}

		/// <summary>
		/// Differs from GetFieldColumnById in three cases: the type id maps to "IssueType" rather
		/// than "IssueTypeId", and Issue_ProjectId and Issue_Comment get names of their own instead
		/// of the "F" form.
		/// </summary>
		public static string GetFieldViewColumnById(int iFieldId)
		{
			string strColumn = null;
			switch(iFieldId)
			{
				case FieldConstant.Issue_Id:
					strColumn = "IssueId";
					break;
				case FieldConstant.Issue_IssueTypeId :
					// "IssueType" has no case in either reverse lookup, so passing it back there
					// reaches the default branch and fails to parse.
					strColumn = "IssueType";
					break;
				case FieldConstant.Issue_ProjectId :
					strColumn = "Project";
					break;
				case FieldConstant.Issue_State :
					strColumn = "State";
					break;
				case FieldConstant.Issue_AssignedTo :
					strColumn = "AssignedTo";
					break;
				case FieldConstant.Issue_Priority :
					strColumn = "Priority";
					break;
				case FieldConstant.Issue_Title :
					strColumn = "Title";
					break;
				case FieldConstant.Issue_Description :
					strColumn = "Description";
					break;
				case FieldConstant.Issue_CreatedBy :
					strColumn = "CreatedBy";
					break;
				case FieldConstant.Issue_CreatedDate :
					strColumn = "CreatedDate";
					break;
				case FieldConstant.Issue_Rev :
					strColumn = "Rev";
					break;
				case FieldConstant.Issue_ChangedBy :
					strColumn = "ChangedBy";
					break;
				case FieldConstant.Issue_ChangedDate :
					strColumn = "ChangedDate";
					break;
				case FieldConstant.Issue_Comment :
					strColumn = "Comment";
					break;
				case FieldConstant.Issue_AttachedFileCount :
					strColumn = "AttachedFileCount";
					break;
				case FieldConstant.Issue_ClosedBy :
					strColumn = "ClosedBy";
					break;
				case FieldConstant.Issue_ClosedDate :
					strColumn = "ClosedDate";
					break;
				case FieldConstant.Issue_ResolvedBy :
					strColumn = "ResolvedBy";
					break;
				case FieldConstant.Issue_ResolvedDate :
					strColumn = "ResolvedDate";
					break;
				case FieldConstant.Issue_ActivatedBy :
					strColumn = "ActivatedBy";
					break;
				case FieldConstant.Issue_ActivatedDate :
					strColumn = "ActivatedDate";
					break;
				case FieldConstant.Issue_EstimatedWork :
					strColumn = "EstimatedWork";
					break;
				case FieldConstant.Issue_ActualWork :
					strColumn = "ActualWork";
					break;
				case FieldConstant.Issue_Reason :
					strColumn = "Reason";
					break;
				default :
					strColumn ="F" + iFieldId.ToString();
					break;
			}			
			return strColumn;
		}
		
		/// <summary>
		/// Builds a new IntArray of ten ids on every call, so a caller can change its copy without
		/// touching another's. Issue_ProjectId and Issue_Comment appear here even though
		/// GetFieldColumnById has no named column for them.
		/// </summary>
		public static IntArray GetFieldIdsControledBySystem()
		{
			IntArray intArray = new IntArray();
			intArray.Add(FieldConstant.Issue_Id);
			intArray.Add(FieldConstant.Issue_ProjectId);
			intArray.Add(FieldConstant.Issue_IssueTypeId);
			intArray.Add(FieldConstant.Issue_ChangedBy);
			intArray.Add(FieldConstant.Issue_ChangedDate);
			intArray.Add(FieldConstant.Issue_Rev);
			intArray.Add(FieldConstant.Issue_CreatedBy);
			intArray.Add(FieldConstant.Issue_CreatedDate);
			intArray.Add(FieldConstant.Issue_Comment);
			intArray.Add(FieldConstant.Issue_AttachedFileCount);
			return intArray;
		}
	}
}
