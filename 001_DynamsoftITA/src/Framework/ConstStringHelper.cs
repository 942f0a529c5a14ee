/*
 * Holds fixed display strings shared across the program: names of built-in principals, database
 * kinds, time-zone offset labels, .NET date and time format patterns, interval labels,
 * notification event names with descriptions, and tokens for building filter conditions. The class
 * has no behavior. Because these are const, each value is copied into compiled callers, so
 * changing one means rebuilding every assembly that references it.
 */
namespace Dynamsoft.ITA.Framework
{
	public class ConstStringHelper
	{
		/// <summary>
		/// Same text as the literal "Everyone" that AllowedValuesInRuleAccess looks for among a
		/// rule's groups before listing every user.
		/// </summary>
		public const string Everyone = "Everyone";

		public const string Administrators = "Administrators";

		public const string CurrentUser = "Current user";

		public const string Clock = "Clock";

		/// <summary>
		/// Bracketed suffix labels for user, group and field entries.
		/// </summary>
		public const string User = "(User)";

		public const string Group = "(Group)";

		public const string Field = "(Field)";

		public const string Admin = "Admin";

		public const string DATABASE_SQLSERVER = "SQL Server";

		public const string DATABASE_ACCESS = "Access";

		/// <summary>
		/// Offsets run from GMT-12:00 to GMT+13:00. TIMEZONE_GMT_33, GMT33, GMT43, GMT53, GMT63 and
		/// GMT93 hold half-hour offsets, GMT545 holds a quarter-hour one, and plain GMT carries no
		/// offset text.
		/// </summary>
		public const string TIMEZONE_GMT_12 = "GMT-12:00";

		public const string TIMEZONE_GMT_11 = "GMT-11:00";

		public const string TIMEZONE_GMT_10 = "GMT-10:00";

		public const string TIMEZONE_GMT_9 = "GMT-09:00";

		public const string TIMEZONE_GMT_8 = "GMT-08:00";

		public const string TIMEZONE_GMT_7 = "GMT-07:00";

		public const string TIMEZONE_GMT_6 = "GMT-06:00";

		public const string TIMEZONE_GMT_5 = "GMT-05:00";

		public const string TIMEZONE_GMT_4 = "GMT-04:00";

		public const string TIMEZONE_GMT_33 = "GMT-03:30";

		public const string TIMEZONE_GMT_3 = "GMT-03:00";

		public const string TIMEZONE_GMT_2 = "GMT-02:00";

		public const string TIMEZONE_GMT_1 = "GMT-01:00";

		public const string TIMEZONE_GMT = "GMT";

		public const string TIMEZONE_GMT1 = "GMT+01:00";

		public const string TIMEZONE_GMT2 = "GMT+02:00";

		public const string TIMEZONE_GMT3 = "GMT+03:00";

		public const string TIMEZONE_GMT33 = "GMT+03:30";

		public const string TIMEZONE_GMT4 = "GMT+04:00";

		public const string TIMEZONE_GMT43 = "GMT+04:30";

		public const string TIMEZONE_GMT5 = "GMT+05:00";

		public const string TIMEZONE_GMT53 = "GMT+05:30";

		public const string TIMEZONE_GMT545 = "GMT+05:45";

		public const string TIMEZONE_GMT6 = "GMT+06:00";

		public const string TIMEZONE_GMT63 = "GMT+06:30";

		public const string TIMEZONE_GMT7 = "GMT+07:00";

		public const string TIMEZONE_GMT8 = "GMT+08:00";

		public const string TIMEZONE_GMT9 = "GMT+09:00";

		public const string TIMEZONE_GMT93 = "GMT+09:30";

		public const string TIMEZONE_GMT10 = "GMT+10:00";

		public const string TIMEZONE_GMT11 = "GMT+11:00";

		public const string TIMEZONE_GMT12 = "GMT+12:00";

		public const string TIMEZONE_GMT13 = "GMT+13:00";

		/// <summary>
		/// These are .NET custom format patterns. d and M print without a leading zero, dd and MM
		/// pad to two digits, and MMM prints the culture's abbreviated month name. A "/" is
		/// replaced by the current culture's date separator, so DATEFORMAT1 can print dots under
		/// some cultures, while "-", "." and spaces print as written.
		/// </summary>
		public const string DATEFORMAT1 = "d/M/yyyy";

		public const string DATEFORMAT2 = "d-M-yyyy";

		public const string DATEFORMAT3 = "d.M.yyyy";

		public const string DATEFORMAT4 = "d M yyyy";

		public const string DATEFORMAT5 = "dd/MM/yyyy";

		public const string DATEFORMAT6 = "dd-MM-yyyy";

		public const string DATEFORMAT7 = "dd.MM.yyyy";

		public const string DATEFORMAT8 = "dd MM yyyy";

		public const string DATEFORMAT9 = "dd-MMM-yyyy";

		public const string DATEFORMAT10 = "dd MMM yyyy";

		public const string DATEFORMAT11 = "M/d/yyyy";

		public const string DATEFORMAT12 = "M-d-yyyy";

		public const string DATEFORMAT13 = "M.d.yyyy";

		public const string DATEFORMAT14 = "M d yyyy";

		public const string DATEFORMAT15 = "MM/dd/yyyy";

		public const string DATEFORMAT16 = "MM-dd-yyyy";

		public const string DATEFORMAT17 = "MM.dd.yyyy";

		public const string DATEFORMAT18 = "MM dd yyyy";

		public const string DATEFORMAT19 = "yyyy/M/d";

		public const string DATEFORMAT20 = "yyyy-M-d";

		public const string DATEFORMAT21 = "yyyy.M.d";

		public const string DATEFORMAT22 = "yyyy M d";

		public const string DATEFORMAT23 = "yyyy/MM/dd";

		public const string DATEFORMAT24 = "yyyy-MM-dd";

		public const string DATEFORMAT25 = "yyyy.MM.dd";

		public const string DATEFORMAT26 = "yyyy MM dd";

		/// <summary>
		/// HH and H use the 24-hour clock, and hh and h use the 12-hour clock with tt adding the
		/// culture's AM/PM designator. ":" is replaced by the culture's time separator.
		/// </summary>
		public const string TIMEFORMAT1 = "HH:mm:ss";

		public const string TIMEFORMAT2 = "H:mm:ss";

		public const string TIMEFORMAT3 = "hh:mm:ss tt";

		public const string TIMEFORMAT4 = "h:mm:ss tt";

		/// <summary>
		/// The numeric suffix matches the minutes in each label, and 0 is labeled Never.
		/// </summary>
		public const string SERVERINTERNAL0 = "Never";

		public const string SERVERINTERNAL1 = "Every Minute";

		public const string SERVERINTERNAL5 = "Every 5 Minutes";

		public const string SERVERINTERNAL10 = "Every 10 Minutes";

		public const string SERVERINTERNAL30 = "Every 30 Minutes";

		/// <summary>
		/// Each event name has a matching _DESCRIPTION constant with the same prefix that holds a
		/// one-sentence explanation.
		/// </summary>
		public const string ISSUECREATE = "Issue Created";

		public const string ISSUECREATE_DESCRIPTION = "An Email will be sent when an issue is created.";

		public const string ISSUECHANAGED = "Issue Changed";

		public const string ISSUECHANAGED_DESCRIPTION = "An Email will be sent when an issue is edited.";

		public const string ISSUESTATECHANGED = "Issue State Changed";

		public const string ISSUESTATECHANGED_DESCRIPTION = "An Email will be sent when the state of an issue is changed.";

		public const string ISSUECOMMENTED = "Issue Commented";

		public const string ISSUECOMMENTED_DESCRIPTION = "An Email will be sent when an issue is commented.";

		/// <summary>
		/// CONTAINS and OPERATOR_Contains carry the same text, so a comparison by value cannot tell
		/// them apart.
		/// </summary>
		public const string CONTAINS = "Contains";

		public const string PROJECT = "Project";

		public const string ISSUETYPE = "Issue Type";

		public const string ASSIGNEDTO = "Assigned To";

		public const string DEFAULT_NONE = "none";

		public const string DEFAULT_EMPTY = "";

		public const string EMAILFORMAT_HTML = "HTML";

		public const string EMAILFORMAT_PLAINTEXT = "Plain Text";

		/// <summary>
		/// Each OPENPARENTHESIS and CLOSEPARENTHESIS constant holds as many brackets as its suffix
		/// number, from one to three.
		/// </summary>
		public const string OPENPARENTHESIS_1 = "(";

		public const string OPENPARENTHESIS_2 = "((";

		public const string OPENPARENTHESIS_3 = "(((";

		public const string ANDOR_And = "And";

		public const string ANDOR_Or = "Or";

		/// <summary>
		/// Comparison operators use SQL-style symbols, with &lt;&gt; for not equal, while the two
		/// containment operators are words.
		/// </summary>
		public const string OPERATOR_Equal = "=";

		public const string OPERATOR_NotEqual = "<>";

		public const string OPERATOR_Greater = ">";

		public const string OPERATOR_NotSmaller = ">=";

		public const string OPERATOR_Smaller = "<";

		public const string OPERATOR_NotGreater = "<=";

		public const string OPERATOR_Contains = "Contains";

		public const string OPERATOR_NotContains = "Does not contains";

		public const string CLOSEPARENTHESIS_1 = ")";

		public const string CLOSEPARENTHESIS_2 = "))";

		public const string CLOSEPARENTHESIS_3 = ")))";

		/// <summary>
		/// Placeholder values, each starting with "@".
		/// </summary>
		public const string VALUE_me = "@me";

		public const string VALUE_project = "@project";

		public const string VALUE_today = "@today";

		/// <summary>
		/// Sort-direction labels.
		/// </summary>
		public const string ORDER_Ascending = "Ascending";

		public const string ORDER_Descending = "Descending";
	}
}
