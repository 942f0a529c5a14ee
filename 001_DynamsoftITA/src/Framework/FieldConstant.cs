/*
 * Repeats the built-in field ids of EnumSystemAndCommonField as int constants, so a switch on a
 * plain int field id can use them as case labels without a cast each time. Each value is fixed at
 * compile time from the enum. C# copies const values into the code that uses them, so code built
 * against an older enum keeps the old numbers until it is rebuilt.
 */
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// The fixed field ids as constants, so that they can be used as case labels; the values are
	/// those of EnumSystemAndCommonField.
	/// </summary>
	public class FieldConstant
	{
		public const int Issue_Id                = (int)EnumSystemAndCommonField.enumIssueId;
		/// <summary>
		/// Some names differ from their enum members: the project and issue type ids map to
		/// enumProject and enumIssueType.
		/// </summary>
		public const int Issue_ProjectId         = (int)EnumSystemAndCommonField.enumProject;
		public const int Issue_IssueTypeId       = (int)EnumSystemAndCommonField.enumIssueType;
		public const int Issue_State             = (int)EnumSystemAndCommonField.enumState;
		public const int Issue_AssignedTo        = (int)EnumSystemAndCommonField.enumAssignedTo;
		public const int Issue_Priority          = (int)EnumSystemAndCommonField.enumPriority;
		public const int Issue_Title             = (int)EnumSystemAndCommonField.enumTitle;
		public const int Issue_Description       = (int)EnumSystemAndCommonField.enumDescription;
		public const int Issue_CreatedBy         = (int)EnumSystemAndCommonField.enumCreatedBy;
		public const int Issue_CreatedDate       = (int)EnumSystemAndCommonField.enumCreatedDate;
		public const int Issue_Rev               = (int)EnumSystemAndCommonField.enumRev;
		public const int Issue_ChangedBy         = (int)EnumSystemAndCommonField.enumChangedBy;
		public const int Issue_ChangedDate       = (int)EnumSystemAndCommonField.enumChangedDate;
		public const int Issue_Comment           = (int)EnumSystemAndCommonField.enumComment;
		public const int Issue_AttachedFileCount = (int)EnumSystemAndCommonField.enumAttachedFileCount;
		public const int Issue_ClosedBy          = (int)EnumSystemAndCommonField.enumClosedBy;
		public const int Issue_ClosedDate        = (int)EnumSystemAndCommonField.enumClosedDate;
		public const int Issue_ResolvedBy        = (int)EnumSystemAndCommonField.enumResolvedBy;
		public const int Issue_ResolvedDate      = (int)EnumSystemAndCommonField.enumResolvedDate;
		public const int Issue_ActivatedBy       = (int)EnumSystemAndCommonField.enumActivatedBy;
		public const int Issue_ActivatedDate     = (int)EnumSystemAndCommonField.enumActivatedDate;
		public const int Issue_EstimatedWork     = (int)EnumSystemAndCommonField.enumEstimatedWork;
		public const int Issue_ActualWork        = (int)EnumSystemAndCommonField.enumActualWork;
		/// <summary>
		/// The list ends at Reason; the Originated Email id is not here and is kept in
		/// EnumIssueBuildInFieldId.
		/// </summary>
		public const int Issue_Reason            = (int)EnumSystemAndCommonField.enumReason;
	}
}
