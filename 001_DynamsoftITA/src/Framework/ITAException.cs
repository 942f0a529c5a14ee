/*
 * Defines the application's error type: each ITAException carries a message string and, when built
 * from an EnumITAException, that enum value. The enum-based constructors look up their text in a
 * static Hashtable that GetViExceptionHashTable builds lazily from LoadITAExceptionMessages under
 * a double-checked lock; UnLoadITAExceptionMessages drops it, and the next lookup builds it again.
 * Constructors that take a location append ", at " plus that location, and wrapping another
 * ITAException extends its chain. Message and GetExceptionMessage cut the text at the last ", at "
 * and add a period, so users see the reason while strMessage keeps the full trail.
 */
namespace Dynamsoft.ITA.Framework {
    using System;
    using System.Collections;

    /// <summary>
    /// The exceoption thrown by ITA application
    /// </summary>
    public class ITAException : ApplicationException {
        #region members
        /// <summary>
        /// The EnumITAException saved by constructor
        /// </summary>
        private EnumITAException enumITAException;

        /// <summary>
        /// The hash table which saves exception messages
        /// </summary>
        private static volatile Hashtable itaExceptionHashTable = null;

        /// <summary>
        /// The message of exception
        /// </summary>
        private string strMessage = "";
        #endregion

        #region methods
        // ------------------------------------------------------------------------
        /// <summary>
        /// Constructor with parameter: the EnumITAException indicate exception id
        /// </summary>
        /// <param name="itaExceptionEnum">The exception id</param>
        public ITAException(EnumITAException itaExceptionEnum) {
            // The text comes from the shared table, keyed by the boxed enum value. If the value
            // has no entry, the Hashtable indexer returns null and ToString throws
            // NullReferenceException inside the constructor. That error then replaces the one the
            // caller meant to raise, so every enum value passed here needs a line in
            // LoadITAExceptionMessages.
            this.strMessage = GetViExceptionHashTable()[itaExceptionEnum].ToString();
            // Stored so callers can branch on GetExceptionEnum rather than compare message text.
            // Several enum values share the same text, so the text alone cannot tell them apart.
            this.enumITAException = itaExceptionEnum;
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Constructor with parameter: the EnumITAException indicate exception id and the location
        /// of the exception string something like "constructor name of class";
        /// </summary>
        /// <param name="msg">The location of the exception</param>
        /// <param name="itaExceptionEnum">The exception id</param>
        public ITAException(string msg, EnumITAException itaExceptionEnum) {
            // The location follows the fixed ", at " separator that GetExceptionMessage looks for.
            // For example, enumUserAddFail with msg "UserManager.Add" stores "user add failed, at
            // UserManager.Add", and Message shows "user add failed."
            this.strMessage = GetViExceptionHashTable()[itaExceptionEnum].ToString()
                + ", at " + msg;
            // Same lookup rule as the single-argument constructor: a value missing from the table
            // throws NullReferenceException before this assignment runs.
            this.enumITAException = itaExceptionEnum;
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Constuctor, create a new ITAException with exp and the constructor or method that caused the exception
        /// </summary>
        /// <param name="msg">The location of the exception</param>
        /// <param name="exp">The internal exception</param>
        public ITAException(string msg, Exception exp) {
            // A null exp fails this type test and falls to the else branch, where reading
            // exp.Message throws NullReferenceException.
            if (exp is ITAException) {
                // Reads the private strMessage field rather than exp.Message, because Message is
                // overridden to strip the location and add a period. Using the field keeps the
                // whole ", at " chain, e.g. "user add failed, at A" wrapped with "B" becomes "user
                // add failed, at A, at B".
                this.strMessage = ((ITAException)exp).strMessage + ", at " + msg;
                // Carries the wrapped exception's enum forward, so a chain of wrappers still
                // reports the original reason through GetExceptionEnum.
                this.enumITAException = ((ITAException)exp).enumITAException;
            } else {
                // For any other exception type, only its Message text is kept. enumITAException is
                // not assigned on this path and keeps the enum's default value.
                this.strMessage = exp.Message + ", at " + msg;
            }
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Constructor with the error message
        /// </summary>
        /// <param name="msg">the given message</param>
        public ITAException(string msg) {
            // Stored as given, with no separator added and no enum set. If the text happens to
            // contain ", at " after its first character, GetExceptionMessage will still cut at the
            // last occurrence when displaying it.
            this.strMessage = msg;
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Get (or create(if it doesn't exist)) the  hashtable
        /// </summary>
        /// <returns> the hashTable </returns>
        private static Hashtable GetViExceptionHashTable() {
            // Fast path: once the table exists, readers return it without taking the lock. The
            // field is volatile, so a thread sees the reference only after another thread has
            // assigned it.
            if (itaExceptionHashTable == null) {
                // Serialises first-time construction across threads; the lock object is the
                // ITAException type object itself.
                lock (typeof(ITAException)) {
                    // Second check, because a thread that waited on the lock may find that the
                    // thread ahead of it already built the table; skipping it here avoids building
                    // and replacing a second table.
                    if (itaExceptionHashTable == null) {
                        // LoadITAExceptionMessages fills a local table completely before returning
                        // it, so the shared field is assigned only a fully populated table and no
                        // reader sees a half-filled one.
                        itaExceptionHashTable = LoadITAExceptionMessages();
                        // Called with the field and its name after assignment, while still inside
                        // the lock.
                        AssertHelper.AssertNotNull(itaExceptionHashTable, "itaExceptionHashTable");
                    }
                }
            }
            // Returns the shared instance itself, not a copy. Whoever holds it sees any later
            // Clear made by UnLoadITAExceptionMessages.
            return itaExceptionHashTable;
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Get exception message from the hashTable by EnumITAException
        /// </summary>
        /// <param name="itaExceptionEnum">The index of the exception</param>
        /// <returns> the exception message </returns>
        public static string GetExceptionString(EnumITAException itaExceptionEnum) {
            // Gives callers the bare table text with no location and no trailing period; for
            // example, enumGroupNotExist yields "group cannot be found". A value missing from the
            // table throws NullReferenceException here, as it does in the constructors.
            return GetViExceptionHashTable()[itaExceptionEnum].ToString();
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Gets the message displayed to users, without the location part.
        /// </summary>
        /// <returns>the exception message</returns>
        public virtual string GetExceptionMessage() {
            // Only the last separator counts, and it must include the comma. Text such as "address
            // length cannot exceed 256 at send Email to" has " at " without a comma and is not
            // cut.
            int index = strMessage.LastIndexOf(", at ");
            string ret = strMessage;
            // The test is greater than zero, not at least zero, so a message that begins with ",
            // at " is left whole rather than reduced to an empty string.
            if (index > 0) {
                // Drops everything from the separator to the end. "user add failed, at A" becomes
                // "user add failed". For the chain "user add failed, at A, at B", only ", at B" is
                // removed, leaving "user add failed, at A".
                ret = ret.Remove(index, strMessage.Length - index);
            }
            // A period is always appended, so table texts end without one. Text that already has
            // an inner sentence, like "issue create failed. The project you selected is inactive",
            // gains only the final period.
            return ret + ".";
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Get the EnumITAException accepted when construct the ITAException object
        /// </summary>
        /// <returns>the EnumITAException accepted when construct the ITAException object</returns>
        public EnumITAException GetExceptionEnum() {
            // Returns the enum set at construction or copied from a wrapped ITAException. For
            // instances built from a plain string or a non-ITA exception, it returns the enum's
            // default value.
            return this.enumITAException;
        }
        #endregion

        #region method
        // ------------------------------------------------------------------------
        /// <summary>
        /// Load all ITA exception messages into a hashtable.
        /// </summary> 
        public static Hashtable LoadITAExceptionMessages() {
            // This local shares the static field's name and hides it, so this method builds and
            // returns a new table on every call and never touches the cached one. Only
            // GetViExceptionHashTable stores the result.
            Hashtable itaExceptionHashTable = new Hashtable();
            // Hashtable.Add throws ArgumentException if a key repeats, so each EnumITAException
            // value may be added at most once. A duplicate line would make the first lazy lookup
            // fail and leave the cache unset.
            itaExceptionHashTable.Add(EnumITAException.enumUserAddFail, "user add failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserDeleteFail, "user delete failed");
            // Entries that refer to the default Admin user and the Everyone and Administrators
            // groups only describe restrictions; nothing in this class enforces them.
            itaExceptionHashTable.Add(EnumITAException.enumUserDeleteAdminFail, "the default user Admin cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumUserUpdateFail, "user update failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserUpdatePasswordFail, "user password update failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserUpdateLastPageFail, "user update last page failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserUpdateCurrentProjectFail, "current project update  failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserUpdateActiveOfAdminFail, "the default user Admin cannot be inactive");
            // The lookup failure texts in this table are phrased as in "user cannot be found";
            // GetExceptionMessage adds the final period when they are shown.
            itaExceptionHashTable.Add(EnumITAException.enumUserNotExist, "user cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumUserNameEmpty, "user name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumUserNameExist, "user already exists");
            // Length limits such as 256 appear only inside the message text. The checks that raise
            // these errors are outside this class, so a changed limit has to be updated in the
            // text separately.
            itaExceptionHashTable.Add(EnumITAException.enumUserNameLengthError, "name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumUserNameSameAsGroup, "a group with the same name already exists");
            // The same Email texts appear again under the receiver and SMTP keys; they stay
            // separate entries because their keys differ.
            itaExceptionHashTable.Add(EnumITAException.enumUserEmailEmpty, "Email cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumUserEmailExist, "Email already exists");
            itaExceptionHashTable.Add(EnumITAException.enumUserEmailFormatError, "invalid Email format");
            itaExceptionHashTable.Add(EnumITAException.enumUserEmailLengthError, "Email length cannot exceed the maximum length 256");
            // Password entries are grouped here with user entries; the policy-related password
            // texts follow after the authentication entries.
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordConfirmFail, "password confirm failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordLengthError, "password length cannot exceed the maximum length 32");
            itaExceptionHashTable.Add(EnumITAException.enumUserAddressLengthError, "address length cannot exceed the maximum length 512");
            itaExceptionHashTable.Add(EnumITAException.enumUserTelephoneFormatError, "invalid telephone number format");
            itaExceptionHashTable.Add(EnumITAException.enumUserTelephoneLengthError, "length of telephone number cannot exceed the maximum length 64");
            itaExceptionHashTable.Add(EnumITAException.enumUserCellPhoneFormatError, "invalid cell phone number format");
            itaExceptionHashTable.Add(EnumITAException.enumUserCellPhoneLengthError, "length of cell phone number cannot exceed the maximum length 64");
            itaExceptionHashTable.Add(EnumITAException.enumUserDescriptionLengthError, "description length cannot exceed the maximum length 512");
            // The login texts differ in detail: enumUserNameWrongAtLogin names only the name,
            // while enumUserNameOrPasswordInvalidAtLogin gives one combined text for either case.
            itaExceptionHashTable.Add(EnumITAException.enumUserNotLogin, "please login first");
            itaExceptionHashTable.Add(EnumITAException.enumUserNameWrongAtLogin, "invalid name");
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordWrong, "invalid password");
            itaExceptionHashTable.Add(EnumITAException.enumUserNameOrPasswordInvalidAtLogin, "invalid user name or password");
            itaExceptionHashTable.Add(EnumITAException.enumUserInActiveLoginFail, "inactive user cannot log in");
            itaExceptionHashTable.Add(EnumITAException.enumUserIsInactive, "the user is inactive");
            // This Admin restriction on password updates is separate from
            // enumUserAdminUpdateNameFail further down, which covers renaming.
            itaExceptionHashTable.Add(EnumITAException.enumUserAdminUpdatePasswordFail, "you cannot update Admin's password");
            itaExceptionHashTable.Add(EnumITAException.enumUserChooseGroupError, "please choose a group");
            // Escaped quotes inside the C# literal put the group names in double quotes in the
            // displayed text.
            itaExceptionHashTable.Add(EnumITAException.enumUserMoveEveryoneGroupError, "user always belongs to \"Everyone\" group and cannot be removed from this group");
            itaExceptionHashTable.Add(EnumITAException.enumUserAdminMoveGroupError, "the default user \"Admin\" always belongs to \"Administrators\" and \"Everyone\" groups and cannot be removed from these two groups");
            itaExceptionHashTable.Add(EnumITAException.enumUserMoveDeletedGroup, "the selected group cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumUserMoveAllGroupsError, "some selected groups cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumUserAdminUpdateNameFail, "you cannot update Admin's name");
            // The authentication entries cover an unknown, expired or mismatched confirmation
            // code, each under its own key.
            itaExceptionHashTable.Add(EnumITAException.enumAuthenticationNotExist, "authentication is invalid");
            itaExceptionHashTable.Add(EnumITAException.enumAuthenticationExpired, "authentication expired");
            itaExceptionHashTable.Add(EnumITAException.enumAuthenticationNotMatch, "the confirmation code does not match");
            // These password-policy entries sit between the authentication and group sections;
            // their order in the table does not affect lookups.
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordNotSatisfyPolicy, "the user password does not satisfy password policy");
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordNotComplex, "the password must contain capitals, numbers and punctuation");
            // The "%d" token is stored literally. Nothing in this class substitutes it, so callers
            // that want a number in its place must replace the token after calling
            // GetExceptionString.
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordLengthNotEnough, "the password must be at least %d characters");
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordIsExpired, "the password expired");
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordPolicyNotExist, "password policy does not exist");
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordHistoryNotExist, "the password history does not exist");
            // The "%h" token is likewise stored as is. The constructors copy it unchanged into
            // strMessage, so it reaches Message unchanged unless a caller rewrites the text first.
            itaExceptionHashTable.Add(EnumITAException.enumUserPasswordSameAsHistory, "the password cannot repeat any of your previous %h passwords");
            // Group entries start here and follow the same add, delete, update and lookup pattern
            // as the user entries.
            itaExceptionHashTable.Add(EnumITAException.enumGroupAddFail, "group add failed");
            itaExceptionHashTable.Add(EnumITAException.enumGroupDeleteFail, "group delete failed");
            // The Everyone and Administrators restrictions have separate keys for delete, update
            // and member changes, so callers can report the exact operation that was refused.
            itaExceptionHashTable.Add(EnumITAException.enumGroupDeleteCannotEveryoneFail, "group \"Everyone\" cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumGroupDeleteCannotAdministratorsFail, "group \"Administrators\" cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumGroupUpdateFail, "group update failed");
            itaExceptionHashTable.Add(EnumITAException.enumGroupUpdateCannotEveryoneFail, "group \"Everyone\" cannot be updated");
            itaExceptionHashTable.Add(EnumITAException.enumGroupUpdateCannotAdministratorsFail, "group \"Administrators\" cannot be updated");
            itaExceptionHashTable.Add(EnumITAException.enumGroupMembersCannotEveryoneFail, "members of group \"Everyone\" cannot be updated");
            // Name validation texts for groups follow, paired with the user-side entry
            // enumUserNameSameAsGroup that covers the reverse name clash.
            itaExceptionHashTable.Add(EnumITAException.enumGroupNotExist, "group cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumGroupNameEmpty, "group name cannot be empty");
            // The text omits the word "group", so it reads the same as other generic "name already
            // exists" errors; the enum key is what identifies the group case.
            itaExceptionHashTable.Add(EnumITAException.enumGroupNameExist, "name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumGroupNameSameAsUser, "a user with the same name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumGroupNameLengthError, "name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumGroupDescriptionLengthError, "description length cannot exceed the maximum length 512");
            // These entries cover a user's membership in a group, as distinct from the user and
            // group records themselves.
            itaExceptionHashTable.Add(EnumITAException.enumUserInGroupAddFail, "user add to group failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserInGroupDeleteFail, "user remove from group failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserInGroupUpdateFail, "user in group update failed");
            itaExceptionHashTable.Add(EnumITAException.enumUserInGroupNotExist, "user cannot be found in the group");
            itaExceptionHashTable.Add(EnumITAException.enumUserInGroupExist, "the user already exists in the group");
            // The move and choose texts for groups mirror the user-side texts
            // enumUserChooseGroupError and enumUserMoveDeletedGroup, with user and group swapped.
            itaExceptionHashTable.Add(EnumITAException.enumGroupChooseUserError, "please choose a user");
            itaExceptionHashTable.Add(EnumITAException.enumGroupMoveAdminError, "the default user \"Admin\" always belongs to \"Administrators\" group and cannot be removed from this group");
            itaExceptionHashTable.Add(EnumITAException.enumGroupMoveDeletedUser, "the selected user cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumGroupMoveAllUsersError, "some selected users cannot be found");
            // Field definition entries begin here; the entries named enumFields further down cover
            // a field's use within an issue type.
            itaExceptionHashTable.Add(EnumITAException.enumFieldAddFail, "field add failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldDeleteFail, "feld delete failed");
            // This key and the matching update key share one text for both system and common
            // fields.
            itaExceptionHashTable.Add(EnumITAException.enumFieldDeleteSystemOrCommentFieldFail, "system field or common field cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumFieldUpdateFail, "field update failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldUpdateSystemOrCommentFieldFail, "system field or common field cannot be updated");
            itaExceptionHashTable.Add(EnumITAException.enumFieldNotExist, "field cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumFieldNameEmpty, "field name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumFieldNameExist, "field name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumFieldNameLengthError, "name length cannot exceed the maximum length 256");
            // The field-in-use text is generic. The more specific transition and notification
            // usage texts appear later under enumFields keys.
            itaExceptionHashTable.Add(EnumITAException.enumFieldUsed, "the field is being used");
            itaExceptionHashTable.Add(EnumITAException.enumFieldDescriptioLengthError, "description length cannot exceed the maximum length 512");
            // The three field data-type entries that follow compare a field's type against "User",
            // "Date" or "DateTime".
            itaExceptionHashTable.Add(EnumITAException.enumFieldAddNoFieldType, "please choose a field type");
            itaExceptionHashTable.Add(EnumITAException.enumFieldDataTypeNotIsUser, "field's type is not \"User\"");
            itaExceptionHashTable.Add(EnumITAException.enumFieldDataTypeIsUser, "field's type is \"User\"");
            itaExceptionHashTable.Add(EnumITAException.enumFieldDateTypeNotIsDateOrDateTime, "field's type is \"Date\" or \"DateTime\"");
            // Project entries begin here and include separate inactive texts for the create-issue
            // and edit-issue paths.
            itaExceptionHashTable.Add(EnumITAException.enumProjectAddFail, "project add failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectDeleteFail, "project delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectUpdateFail, "project update failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectNotExist, "project cannot be found");
            // The plain inactive text and the two issue-specific ones below are separate keys, so
            // the caller chooses the wording by choosing the key.
            itaExceptionHashTable.Add(EnumITAException.enumProjectIsInactive, "project is inactive");
            itaExceptionHashTable.Add(EnumITAException.enumProjectIsInactiveWhenCreateIssue, "issue create failed. The project you selected is inactive");
            itaExceptionHashTable.Add(EnumITAException.enumProjectIsInactiveWhenEditIssue, "issue update failed. The project you selected is inactive");
            itaExceptionHashTable.Add(EnumITAException.enumProjectNameEmpty, "project name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumProjectNameExist, "project name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumProjectNameLengthError, "name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumProjectDescriptionLengthError, "description length cannot exceed the maximum length 512");
            itaExceptionHashTable.Add(EnumITAException.enumProjectCopyFromProjectTemplateError, "information copy from project template failed");
            // Project membership texts distinguish "the user" from "you"; the enum chosen decides
            // whether the message speaks to the current user.
            itaExceptionHashTable.Add(EnumITAException.enumTheUserIsNotAProjectMember, "the user is not a member of this project");

            // Used when the current user, rather than some other user, is not a member; the text
            // addresses the reader directly.
            itaExceptionHashTable.Add(EnumITAException.enumCurrentUserIsNotAProjectMember, "you are not a member of this project");
            itaExceptionHashTable.Add(EnumITAException.enumTheGroupIsNotAProjectMember, "the group is not a member of this project");
            // Project template entries mirror the project entries, plus one for the template's
            // fixed Active property.
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateAddFail, "project template add failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateDeleteFail, "project template delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateUpdateFail, "project template update failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateNotExist, "project template cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateNameEmpty, "project template name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateNameExist, "project template name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateNameLengthError, "name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateDescriptionLengthError, "description length cannot exceed the maximum length 512");
            // Templates have a dedicated refusal text for Active changes; there is no matching
            // inactive text for templates here.
            itaExceptionHashTable.Add(EnumITAException.enumProjectTemplateCannotSetActive, "the Active property of a project template cannot be changed");
            itaExceptionHashTable.Add(EnumITAException.enumTheUserIsNotAProjectTemplateMember, "the user is not a member of this project template");
            itaExceptionHashTable.Add(EnumITAException.enumTheGroupIsNotAProjectTemplateMember, "the group is not a member of this project template");
            itaExceptionHashTable.Add(EnumITAException.enumProjectOrTemplateNotExist, "project or project template cannot be found");
            // Issue type entries begin here and name their own 256 and 512 length limits in the
            // text.
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeAddFail, "issue type add failed");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeDeleteFail, "issue type delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeUpdateFail, "issue type update failed");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeNotExist, "issue type cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeNameEmpty, "issue type name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeExist, "issue type name already  exists");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeLengthError, "issue type name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTypeDescriptionLengthError, "description length cannot exceed the maximum length 512");
            // These entries use the enumFields prefix and cover fields attached to an issue type,
            // its rules and its allowed values.
            itaExceptionHashTable.Add(EnumITAException.enumFieldsAddFieldFail, "field add to issue type failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsDeleteFieldFail, "field remove from issue type failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsDeleteSystemFieldFail, "system field cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldNotExist, "field cannot be found in the issue type");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldExist, "field already exists in the issue type");
            // This text is identical to the one for enumFieldsFieldNotExist. Both keys produce the
            // same Message, so only GetExceptionEnum tells them apart.
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldNotExistInIssueType, "field cannot be found in the issue type");
            // The text "rule add failed" also appears under enumRuleAddFail later in the table.
            itaExceptionHashTable.Add(EnumITAException.enumFieldsAddRuleForFieldFail, "rule add failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsAddValueFail, "value add failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsDeleteValueFail, "value delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsValueNotExist, "value cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldCannotAddRule, "the field cannot have rules");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsValueEmpty, "value cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsValuExist, "value already exists");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsValuLengthError, "value length cannot exceed the maximum length 256");
            // The apostrophe in this text is a typographic character, not an ASCII quote, and it
            // is stored and shown exactly as typed.
            itaExceptionHashTable.Add(EnumITAException.enumFieldCopyNotMatch, "field types don’t match");
            // The transition-related field texts follow, including the refusal to add the "State"
            // field to a transition.
            itaExceptionHashTable.Add(EnumITAException.enumFieldsAddFieldInTransitionFail, "field  add to transition failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsCannotAddStateInTransition, "field \"State\" cannot be added to transition");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsDeleteFieldInTranstionFail, "field removed from transition failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldNotExistInTranstion, "field cannot be found in transtion");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldExistInTransition, "field already exists in transition");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldCannotGetRuelsInTransition, "the field does not have rules");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldUsedByTransition, "the field is being used in transition");
            itaExceptionHashTable.Add(EnumITAException.enumFieldsFieldUsedByNotification, "the field is being used in notification");
            // State entries begin here and include two usage texts for a state that a transition
            // refers to.
            itaExceptionHashTable.Add(EnumITAException.enumStateAddFail, "state add failed");
            itaExceptionHashTable.Add(EnumITAException.enumStateDeleteFail, "state delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumStateUpdateFail, "state update failed");
            itaExceptionHashTable.Add(EnumITAException.enumStateNotExist, "state cannot be found");
            // The wording differs from enumStateUsedInTransition below only by a leading "the", so
            // the two keys show nearly identical messages.
            itaExceptionHashTable.Add(EnumITAException.enumStateUesedByTransition, "state is being used in transition");
            itaExceptionHashTable.Add(EnumITAException.enumStateEmpty, "state cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumStateExist, "state already exists");
            itaExceptionHashTable.Add(EnumITAException.enumStateLengthError, "state length cannot exceed the maximum length 256");
            // This second in-use text is a separate key, so callers may raise either one; the
            // table itself gives no rule for choosing.
            itaExceptionHashTable.Add(EnumITAException.enumStateUsedInTransition, "the state is being used in transition");
            // Transition entries cover the transition itself, its allowed users or groups, its
            // states and its permissions.
            itaExceptionHashTable.Add(EnumITAException.enumTransitionAddFail, "transition add failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionDeleteFail, "transition delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionUpdateFail, "transition update failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionNotExist, "transition cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionExist, "transition already exists");
            // Separate key for an attempt to add a second start transition, distinct from the
            // general enumTransitionExist.
            itaExceptionHashTable.Add(EnumITAException.enumTransitionStrartTransitionExist, "start transition already exists");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionOrigNotSameAsDest, "originating state and destination state cannot be same");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionNameEmpty, "transition name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionNameExist, "transition name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionNameLengthError, "transition name length cannot exceed the maximum length 256");
            // Allowed users and groups share one set of texts; the text reads "user or group" in
            // each case.
            itaExceptionHashTable.Add(EnumITAException.enumTransitionAddAllowedUserFail, "allowed user or group for transition add failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionDeleteAllowedUserFail, "alowed user or group for transition delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionNotExistAllowedUser, "allowed user or group for transition cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionOrigStateNotExist, "originating state cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionDestStateNotExist, "destination state cannot be found");
            // Permission-in-transition entries have their own add, delete, update, lookup and
            // duplicate texts.
            itaExceptionHashTable.Add(EnumITAException.enumTransitionPermissionAddFail, "permission in transition add failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionPermissionDeleteFail, "permission in transition delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionPermissionUpdateFail, "permission in transition update failed");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionPermissionNotExist, "permission cannot be found in the transition");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionPermissionExist, "permission already exists in the transition");
            // Form entries describe fields placed on a form, so their texts speak of fields "in
            // form".
            itaExceptionHashTable.Add(EnumITAException.enumFormAddFail, "field add failed in form");
            itaExceptionHashTable.Add(EnumITAException.enumFormDeleteFail, "field delete failed in form");
            itaExceptionHashTable.Add(EnumITAException.enumFormUpdateFail, "field update failed in form");
            itaExceptionHashTable.Add(EnumITAException.enumFormNotExist, "field cannot be found in form");
            // The height range 1 to 1000 is written only into this text; the order entry below
            // states a lower bound only.
            itaExceptionHashTable.Add(EnumITAException.enumFormSetHeightError, "please enter an integer between 1 and 1000");
            itaExceptionHashTable.Add(EnumITAException.enumFormSetOrderError, "please enter an integer no less than 1");
            itaExceptionHashTable.Add(EnumITAException.enumFormControlAlreadyExist, "field already exists in form");
            // Notification event entries begin here, including a refusal to delete fixed events.
            itaExceptionHashTable.Add(EnumITAException.enumEventAddFail, "notification event add failed");
            itaExceptionHashTable.Add(EnumITAException.enumEventDeleteFail, "notification event delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumEventDeleteFixedEventFail, "fixed event in notification cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumEventUpdateFail, "notification event update failed");
            itaExceptionHashTable.Add(EnumITAException.enumEventNotExist, "notification cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumEventNameEmpty, "notification event name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumEventNameExist, "notification event name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumEventNameLengthError, "name length cannot exceed the maximum length 256");
            // Event detail texts follow the main event texts; the not-found detail text does not
            // mention "detail".
            itaExceptionHashTable.Add(EnumITAException.enumEventDetailAddFail, "notification event detail add failed");
            itaExceptionHashTable.Add(EnumITAException.enumEventDetailDeleteFail, "notification event detail delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumEventDetailNotExist, "notification event cannot be found");
            // Receiver Email texts repeat the user Email texts word for word under their own keys.
            itaExceptionHashTable.Add(EnumITAException.enumReceiverEmailEmpty, "Email cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumReceiverEmailFormatError, "invalid Email format");
            itaExceptionHashTable.Add(EnumITAException.enumReceiverEmailLengthError, "Email length cannot exceed the maximum length 256");
            // Receiver add, delete and lookup texts follow the receiver Email validation texts.
            itaExceptionHashTable.Add(EnumITAException.enumReceiverAddFail, "notification receiver add failed");
            itaExceptionHashTable.Add(EnumITAException.enumReceiverDeleteFail, "notification receiver delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumReceiverExist, "notification receiver exist");
            itaExceptionHashTable.Add(EnumITAException.enumReceiverNotExist, "notification receiver cannot be found");
            // The email message limits are 256 for the subject and 4000 for the body, stated only
            // in the text.
            itaExceptionHashTable.Add(EnumITAException.enumEmailMessageSubjectLengthError, "subject length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumEmailMessageBodyLengthError, "body length cannot exceed the maximum length 4000");
            // Global permission assignment texts begin here, with Admin and Administrators
            // protections under separate keys.
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionAssignmentAddFail, "global permission assign failed");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionAssignmentDeleteFail, "global permission assignment delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionAssignmentDeleteAdminFail, "the default user Admin's permission cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionAssignmentNotExist, "global permission cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionAssignAdminFail, "the default user Admin has already had all global permissions");
            // Both this key and enumGlobalPermissionFieldsManagementNotExist below refer to the
            // "Fields Management" permission with slightly different wording; each key keeps its
            // own text.
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionFieldsManagementRequired, "you do not have permission \"Fields Management\"");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionNotExist, "this global permission  doesn't exist");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionUserExist, "this user already exists in the global permission list");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionGroupExist, "this group already exists in the global permission list");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionSetAdmin, "the default user Admin's global permission cannot be edited");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionSetAdministrators, "the default group Administrators' global permission cannot be edited");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionDeleteAdministrators, "the default group Administrators' global permission cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionEmpty, "global permission cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionProjectsManagementNotExist, "you do not have \"Projects Management\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionUsersAndGroupsManagementNotExist, "you do not have \"Users and Groups Management\" permission");
            // Each missing global permission has its own key, so the displayed text names the
            // exact permission that was missing.
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionFieldsManagementNotExist, "you do not have \"Fields Management\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionProjectTemplatesManagementNotExist, "you do not have \"Project Templates Management\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionGlobalPermissionManagementNotExist, "you do not have \"Global Permissions Management\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionSystemSettingManagementNotExist, "you do not have \"System Settings Management\" permission");
            // The key mentions team queries while the text says "Public Queries"; the text is what
            // users see.
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionTeamQueriesManagementNotExist, "you do not have \"Public Queries Management\" permission");
            // These two texts tell the user that every user or every group already holds the
            // permission, and they point to the other kind of assignee.
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionUserNotExist, "all users have had global permission. Please choose a group");
            itaExceptionHashTable.Add(EnumITAException.enumGlobalPermissionGroupNotExist, "all groups have had global permission. Please choose a user");
            // Project permission entries mirror the global permission entries, scoped to a single
            // project.
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionAssignmentAddFail, "project permission assign failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionAssignmentDeleteFail, "project permission delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionAssignmentDeleteAdminFail, "the default user Admin's permission cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionAssignmentNotExist, "project permission cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionAssignAdminFail, "the default user Admin has already had all project permissions");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionSetAdministrators, "the default group Administrators' project permission cannot be edited");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionDeleteAdministrators, "the default group Administrators' project permission cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionEmpty, "project permission cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionNotExist, "this project permission doesn't exist");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionUserExist, "this user already exists in the project permission list");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionGroupExist, "this group already exists in the project permission list");
            // Missing project permission texts each name one permission, as the global ones do.
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionManageProjectNotExist, "you do not have \"Manage Project\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionViewIssuesNotExist, "you do not have \"View Issues\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionEditIssuesNotExist, "you do not have \"Edit Issues\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionDeleteIssuesNotExist, "you do not have \"Delete Issues\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionManageTeamQueriesNotExist, "you do not have \"Manage Public Queries\" permission");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionUserNotExist, "all users have had project permission. Please choose a group");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionGroupNotExist, "all groups have had project permission. Please choose a user");
            // Moving an issue has its own texts for missing permissions on the source and
            // destination projects.
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionEditIssuesNotExistWhenMoveIssueFromSource, "you don't have source project permission \"Edit Issues\"");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionDeleteIssuesNotExistWhenMoveIssueFromSource, "you don't have source project permission \"Delete Issues\"");
            itaExceptionHashTable.Add(EnumITAException.enumProjectPermissionEditIssuesNotExistWhenMoveIssueToDestination, "you don't have destination project permission \"Edit Issues\"");
            // Field permission assignment entries are limited to add, delete and lookup.
            itaExceptionHashTable.Add(EnumITAException.enumFieldPermissionAssignmentAddFail, "field permission assign failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldPermissionAssignmentDeleteFail, "field permission assignment delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumFieldPermissionAssignmentNotExist, "field permission cannot be found");
            // Issue entries begin here. Two keys, enumIssueUpdatedByOthers and
            // enumIssueHasBeenUpdatedWhenEditIssue, share the same text.
            itaExceptionHashTable.Add(EnumITAException.enumIssueAddFail, "issue add failed");
            itaExceptionHashTable.Add(EnumITAException.enumIssueDeleteFail, "issue delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumIssueUpdateFail, "issue update failed");
            // The same text appears under enumIssueHasBeenUpdatedWhenEditIssue below; only the
            // enum value tells the two cases apart.
            itaExceptionHashTable.Add(EnumITAException.enumIssueUpdatedByOthers, "issue has been updated by others");
            itaExceptionHashTable.Add(EnumITAException.enumIssueNotExist, "issue cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumIssueTitleLengthError, "title length cannot exceed the maximum length 256");
            // Duplicate text of enumIssueUpdatedByOthers, kept as a separate key for the edit
            // path.
            itaExceptionHashTable.Add(EnumITAException.enumIssueHasBeenUpdatedWhenEditIssue, "issue has been updated by others");
            itaExceptionHashTable.Add(EnumITAException.enumStateUndefinedInIssueType, "state is undefined in the issue type of current project");
            itaExceptionHashTable.Add(EnumITAException.enumTransitionPermissionNotAssignmentWhenCreateIssue, "you don't have transition permission");
            itaExceptionHashTable.Add(EnumITAException.enumIssueHistoryNotExist, "issue history not exist");
            // Issue count limit text; no limit value is included in the text.
            itaExceptionHashTable.Add(EnumITAException.enumExceedMaxIssueCountLimitWhenCreateIssue, "maximum issue count exceeded");
            // This text begins with a space, so Message for this key also starts with a space
            // before "linkIssue".
            itaExceptionHashTable.Add(EnumITAException.enumLinkIssueAddFail, " linkIssue add failed");
            itaExceptionHashTable.Add(EnumITAException.enumLinkIssueDeleteFail, "linkIssue delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumLinkIssueNotExist, "linkIssue cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumLinkIssueIsExist, "this LinkIssue already exists");
            itaExceptionHashTable.Add(EnumITAException.enumLinkIssueAddToItself, "the issue itself cannot be added as its LinkIssue");
            itaExceptionHashTable.Add(EnumITAException.enumLinkDescriptionLengthError, "this LinkIssue description length cannot exceed the maximum length 512");
            // Issue links are checked against linking an issue to itself, against duplicates and
            // against ID format, each under its own key.
            itaExceptionHashTable.Add(EnumITAException.enumLinkIssueIdFormatError, "LinkIssue ID should be a positive integer");
            // Attachment entries include a size text with no limit stated and a separate text
            // under enumAttachmentIsTooBig.
            itaExceptionHashTable.Add(EnumITAException.enumAttachmentAddFail, "attachment add failed");
            itaExceptionHashTable.Add(EnumITAException.enumAttachmentDeleteFail, "attachment delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumAttachmentNotExist, "attachment cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumAttachmentDescriptionLengthError, "description length cannot exceed the maximum length 512");
            itaExceptionHashTable.Add(EnumITAException.enumAttachmentIsTooBig, "attachment size is too big");
            itaExceptionHashTable.Add(EnumITAException.enumIssueAttachmentFileNameLengthError, "file name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumIssueAttachmentFileTypeLengthError, "file type length cannot exceed the maximum length 256");
            // This text ends at "exceed" with no value after it. GetExceptionMessage then shows
            // "attachment size cannot exceed."
            itaExceptionHashTable.Add(EnumITAException.enumAttachmentSizeError, "attachment size cannot exceed");
            // Comment entries include a required-description text and a 256 limit on the creator
            // field.
            itaExceptionHashTable.Add(EnumITAException.enumCommentAddFail, "comment add failed");
            itaExceptionHashTable.Add(EnumITAException.enumCommentDeleteFail, "comment delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumCommentNotExist, "comment cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumCommentRequired, "comment description cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumCommentCreateByLengthError, "comment create by length cannot exceed the maximum length 256");
            // Watch entries describe issues being watched; the delete key's text speaks of a watch
            // being stopped.
            itaExceptionHashTable.Add(EnumITAException.enumWatchIssueAddFail, "issue in watch add failed");
            itaExceptionHashTable.Add(EnumITAException.enumWatchIssueDeleteFail, "issue in watch stop failed");
            itaExceptionHashTable.Add(EnumITAException.enumWatchIssueNotExist, "issue in watch cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumWatchIssueIsExist, "this issue is in watch");
            // Issue email log entries give separate limits for Bcc, Cc, subject and address in
            // their texts.
            itaExceptionHashTable.Add(EnumITAException.enumIssueEmailLogAddFail, "email add failed");
            itaExceptionHashTable.Add(EnumITAException.enumIssueEmailLogDeleteFail, "email delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumIssueEmailLogNotExist, "email cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumIssueEmailLogBccLengthError, "length of Bcc cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumIssueEmailLogCcLengthError, "length of Cc cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumIssueEmailLogSubjectLengthError, "subject length cannot exceed the maximum length 1000");
            // The address limit here is 4000, which differs from the 256 limit on other address
            // texts.
            itaExceptionHashTable.Add(EnumITAException.enumIssueEmailLogToAddressLengthError, "address length cannot exceed the maximum length 4000");
            itaExceptionHashTable.Add(EnumITAException.enumIssueFailEmailNotExist, "Email list cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumIssueNotificationEmailNotExist, "notification Email cannot be found");
            // Query entries begin here, after the permission text used when viewing a query.
            itaExceptionHashTable.Add(EnumITAException.enumHasNoneProjectPermissionWhenViewQuery, "you should have one permission of this project");
            // Query add, delete, update and lookup texts, plus separate texts for a deleted query
            // and for lacking edit permission.
            itaExceptionHashTable.Add(EnumITAException.enumQueryAddFail, "query add failed");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDeleteFail, "query delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumQueryUpdateFail, "query update failed");
            itaExceptionHashTable.Add(EnumITAException.enumQueryNotExist, "query cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumQueryIsDeleted, "query has been deleted");
            itaExceptionHashTable.Add(EnumITAException.enumQueryHasNoPermissionConfigure, "you do not have permission to edit this query");
            itaExceptionHashTable.Add(EnumITAException.enumQueryNameEmpty, "query name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumQueryNameExist, "query name already exists");
            itaExceptionHashTable.Add(EnumITAException.enumQueryNameLengthError, "name length cannot exceed the maximum length 256");
            // The page size range 1 to 1000 is written only into this text.
            itaExceptionHashTable.Add(EnumITAException.enumQueryPageSizeError, "page size should be an integer between 1 and 1000");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDeleteMyWatchFail, "the query \"My Watch\" cannot be deleted");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionNotExist, "the query condition cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConfigureMyWatchFail, "the query \"My Watch\" cannot be configured");
            itaExceptionHashTable.Add(EnumITAException.enumQueryReNameMyWatchFail, "the query \"My Watch\" cannot be renamed");
            // The four numeric and date operator texts below are identical under different keys,
            // so Message cannot tell which field type failed.
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForDateTime, "the operator for this field only can be \"=\", \"<>\", \">\", \">=\", \"<\" or \"<=\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForDate, "the operator for this field only can be \"=\", \"<>\", \">\", \">=\", \"<\" or \"<=\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForInteger, "the operator for this field only can be \"=\", \"<>\", \">\", \">=\", \"<\" or \"<=\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForDecimal, "the operator for this field only can be \"=\", \"<>\", \">\", \">=\", \"<\" or \"<=\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForHTML, "the operator for this field only can be \"Contains\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForPlainText, "the operator for this field only can be \"Contains\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForString, "the operator for this field only can be \"=\", \"<>\" or \"Contains\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForUser, "the operator for this field only can be \"=\" or \"<>\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForProject, "the operator for this field only can be \"=\" or \"<>\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOperatorInvalidForIssueType, "the operator for this field only can be \"=\" or \"<>\"");
            // Date and DateTime value texts show "@today-1" as an example of the relative form.
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueInvalidForDateTime, "the value for this field should be a valid datetime or a string like \"@today-1\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueMinMaxForDate, "\"@today-num\", num should be an integer between 1 and 10675199");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueInvalidForDate, "the value for this field should be a valid datetime or a string like \"@today-1\"");
            // The bounds quoted are the minimum and maximum of a 32-bit signed integer.
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueInvalidForInteger, "the value for this field should be an integer between -2147483648 and 2147483647");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueInvalidForDecimal, "the value for this field should be a decimal");
            // The parenthesis texts list the allowed forms, from one to three characters or blank.
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionOpenParenthesisInvalid, "the open parenthesis only can be \"(\", \"((\", \"(((\" or blank");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionCloseParenthesisInvalid, "the close parenthesis only can be \")\", \"))\", \")))\" or blank");
            // This text quotes the parameter name "strAndOr", so that name reaches users through
            // Message.
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionAndOrInvalid, "the \"strAndOr\" parameter only can be \"and\" or \"or\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueLen256Error, "Value length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumQueryOrderSetError, "this field is type of html or plaintext, cannot set order");
            itaExceptionHashTable.Add(EnumITAException.enumQueryParenthesisNotMatch, "\"(\" and \")\" don't match");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionFieldNotExist, "one or more fields don't exist in query conditions");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDisplayColumnFieldNotExist, "one or more fields don't exist in display columns");
            itaExceptionHashTable.Add(EnumITAException.enumQueryTodayNotMatch, " \"@today\" does not match with this type of field");
            // Three field kinds reject the tokens "@me", "@today" and "@project". The user and
            // project texts below each exclude a different subset.
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionHTMLValueNotContains, "the value for this field cannot contain \"@me\", \"@today\" or \"@project\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionPlainTextValueNotContains, "the value for this field cannot contain \"@me\", \"@today\" or \"@project\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionStringValueNotContains, "the value for this field cannot contain \"@me\", \"@today\" or \"@project\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionUserValueNotContains, "the value for this field cannot contain \"@today\" or \"@project\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionProjectValueNotContains, "the value for this field cannot contain \"@me\" or \"@today\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueCannotStartWithDay, "the value cannot start with \"@today\"");
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueCannotAddProjectToGlobalQuery, "the value cannot be \"@project\" when the query is global");
            // This text lists the operators for which NULL is allowed as a value.
            itaExceptionHashTable.Add(EnumITAException.enumQueryConditionValueCannotBeNullWhenThisOperator, "the value cannot be NULL when the operator is not \"=\", \"<>\" and \"Contains\"");
            // Display column entries include refusals for the "ID" and "Comment" columns and
            // ranges for position and width.
            itaExceptionHashTable.Add(EnumITAException.enumQueryDisplayColumnNotExist, "the display column cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDisplayColumnDeleteIssueIDColumnFail, "the \"ID\" field cannot be removed from display grid");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDisplayColumnAddCommentColumnFail, "the \"Comment\" field cannot be added to display grid");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDisplayColumnPostionError, "the order of display column should be an integer between 1 and 2147483647");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDisplayColumnWidthError, "the width of display column should be an integer between 1 and 1000");
            itaExceptionHashTable.Add(EnumITAException.enumQueryDisplayColumnFieldHasAddedBefore, "this field already exists");
            // Favorite entries follow the usual add, delete, update, lookup and name-validation
            // pattern.
            itaExceptionHashTable.Add(EnumITAException.enumFavoritesAddFail, "favorite add failed");
            itaExceptionHashTable.Add(EnumITAException.enumFavoritesDeleteFail, "favorite delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumFavoritesUpdateFail, "favorite update failed");
            itaExceptionHashTable.Add(EnumITAException.enumFavoritesNotExist, "favorite cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumFavoritesNameEmpty, "favorite name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumFavoritesNameExist, "favorite already exists");
            itaExceptionHashTable.Add(EnumITAException.enumFavoritesNameLengthError, "favorite length cannot exceed the maximum length 256");
            // SMTP server settings entries begin here and cover name, port, return address,
            // sender, credentials and timing.
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerAddFail, "SMTP server add failed");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerUpdateFail, "SMTP server update failed");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerNotExist, "SMTP server cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerNameEmpty, "SMTP server name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerLengthError, "SMTP server name cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerPortLengthError, "SMTP server port cannot exceed the maximum length 256");
            // The port value and port format keys share identical text.
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerPortValueError, "SMTP server port number should be an integer between 1 and 65535");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerPortFormatError, "SMTP server port number should be an integer between 1 and 65535");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerPortEmpty, "server port cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpReturnAddressLengthError, "address length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpReturnAddressFormatError, "invalid Email format");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpSenderNameLengthError, "sender name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpUserNameLengthError, "user name length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpUserNameEmpty, "user name cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpPasswordLengthError, "password length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpPasswordEmpty, "password cannot be empty");
            // The timeout and fail-count texts give the same 1 to 2147483647 range; the two
            // max-fail-times keys share one text.
            itaExceptionHashTable.Add(EnumITAException.enumSmtpConnectionTimeOutFormatError, "connection time out should be an integer between 1 and 2147483647");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpMaxFailTimesFormatError, "max fail times should be an integer between 1 and 2147483647");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpMaxFailTimesNumberError, "max fail times should be an integer between 1 and 2147483647");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpMaxFailTimesEmpty, "max fail times cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerValidFail, "cannot connect to SMTP server");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpUserNameOrPasswordInvalid, "invalid user name or password");
            // System option entries include limits on attachment size and a time zone lookup
            // failure.
            itaExceptionHashTable.Add(EnumITAException.enumSystemOptionsNotExist, "system options cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumSystemOptionsAttachmentEmpty, "attachment's max size cannot be empty");
            // Unlike the other ranges in the table this one starts at 0, and a separate
            // negative-value text follows two lines below.
            itaExceptionHashTable.Add(EnumITAException.enumSystemOptionsAttachmentInvalid, "attachment's max size should be an integer between 0 and 2147483647");
            itaExceptionHashTable.Add(EnumITAException.enumTimeZoneNotExist, "this time zone doesn't exist");
            // Attachment negative-size text, kept apart from the range text above.
            itaExceptionHashTable.Add(EnumITAException.enumSystemOptionsAttachmentNegative, "attachment's max size cannot be a negative");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpServerInternalFormatError, "send frequency cannot be found");
            // Recipient texts for sending mail cover an empty address, its length and its format.
            itaExceptionHashTable.Add(EnumITAException.enumSmtpRecipientAddressEmpty, "send Email to nobody, address empty");
            // This text contains " at " with no comma before it, so GetExceptionMessage does not
            // cut it.
            itaExceptionHashTable.Add(EnumITAException.enumSmtpRecipientAddressLengthError, "address length cannot exceed 256 at send Email to");
            itaExceptionHashTable.Add(EnumITAException.enumSmtpRecipientAddressFormatError, "invalid Email format");
            itaExceptionHashTable.Add(EnumITAException.enumDateFormatNotExist, "this data format doesn't exist");
            itaExceptionHashTable.Add(EnumITAException.enumTimeFormatNotExist, "this time format doesn't exist");
            // Password policy texts for minimum length, maximum days and history count name no
            // limits.
            itaExceptionHashTable.Add(EnumITAException.enumPasswordPolicyMinLengthError, "invalid mininum length");
            itaExceptionHashTable.Add(EnumITAException.enumPasswordPolicyMaxDayError, "invalid max day");
            itaExceptionHashTable.Add(EnumITAException.enumPasswordPolicyHistoryCountError, "invalid history count");
            itaExceptionHashTable.Add(EnumITAException.enumTimeoutInvalid, "session timeout should be an integer between 1 and 2880");
            // License entries cover total, named and floating user counts and the starter named
            // users license.
            itaExceptionHashTable.Add(EnumITAException.enumLicenseCountError, "maximum license count exceeded");
            itaExceptionHashTable.Add(EnumITAException.enumLicenseNamedCountError, "maximum named users count limited");
            itaExceptionHashTable.Add(EnumITAException.enumLicenseFloatingCountError, "maximum floating users count limit");
            itaExceptionHashTable.Add(EnumITAException.enumLicenseNoNamedCount, "system does not have license for named users");
            itaExceptionHashTable.Add(EnumITAException.enumLicenseNoFloatingCount, "system does not have license for floating users");
            itaExceptionHashTable.Add(EnumITAException.enumLicenseStarterNamedUserExist, "system already has license for starter named users");
            // Serial number entries cover add, delete, lookup, duplicate, empty, invalid and
            // failed checks.
            itaExceptionHashTable.Add(EnumITAException.enumSerialNumberAddFail, "serial number add failed");
            itaExceptionHashTable.Add(EnumITAException.enumSerialNumberDeleteFail, "serial number delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumSerialNumberNotExist, "serial number cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumSerialNumberExist, "serial number already exists");
            itaExceptionHashTable.Add(EnumITAException.enumSerialNumberEmpty, "serial number cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumSerialNumberInvalid, "invalid serial number");
            itaExceptionHashTable.Add(EnumITAException.enumSerialNumberCheckFail, "serial number check failed");
            // Rule entries begin here, covering rule types, incompatible pairs and value checks.
            itaExceptionHashTable.Add(EnumITAException.enumRuleAddFail, "rule add failed");
            itaExceptionHashTable.Add(EnumITAException.enumRuleDeleteFail, "rule delete failed");
            itaExceptionHashTable.Add(EnumITAException.enumRuleNotExist, "rule cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumRuleExist, "rule already exists");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotExist, "rule type cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumRuleAllowedValueNotExist, "allowed value cannot be found");
            // Escaped quotes mark each rule name in the displayed text; the other rule texts below
            // do the same.
            itaExceptionHashTable.Add(EnumITAException.enumRuleCannotAddWhenOrWhennot, "rule \"When\" or \"Whennot\" cannot be added to transition or rule \"When\" or rule \"Whennot\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleCannotAddServerDefault, "the field cannot have rule \"Server Default\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleCannotAddAllowedValue, "the field cannot have rule \"AllowedValues\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleValueLengthError, "value length cannot exceed the maximum length 256");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsRequired, "rule type is not \"Required\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsReadOnly, "rule type is not \"ReadOnly\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsEmpty, "rule type is not \"Empty\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsServerDefault, "rule type is not \"Server Default\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsAllowedValues, "rule type is not \"AllowedValues\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsCopy, "rule type is not \"Copy\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsDefault, "rule type is not \"Default\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsWhen, "rule type is not \"When\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsWhenNot, "rule type is not \"Whennot\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleTypeNotIsWhenOrWhennot, "rule type is not \"When\" or \"Whennot\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleCopyCannotCopySelf, "the field cannot copy from itself");
            // This key and enumRuleWhenFieldCannotNone share one text, and so do the next two
            // value keys.
            itaExceptionHashTable.Add(EnumITAException.enumRuleCopyCannotCopyNone, "the field cannot be null");
            itaExceptionHashTable.Add(EnumITAException.enumRuleWhenFieldCannotNone, "the field cannot be null");
            itaExceptionHashTable.Add(EnumITAException.enumRuleCopyAndDefaultNeedValue, "the value cannot be null");
            itaExceptionHashTable.Add(EnumITAException.enumRuleAllowedValueCannotNone, "the value cannot be null");
            itaExceptionHashTable.Add(EnumITAException.enumRuleWhenAndWhennotCannotAddSelfField, "\"When\" rule cannot be added to the field itself");
            // Each incompatible pair has entries in both directions, e.g. "Empty" against
            // "Required" and "Required" against "Empty", so the wording follows whichever rule the
            // caller names first.
            itaExceptionHashTable.Add(EnumITAException.enumRuleEmptyAndRequiredMutexInFieldInIssueType, "rule \"Empty\" is incompatible with rule \"Required\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleEmptyAndReadOnlyMutexInFieldInIssueType, "rule \"Empty\" is incompatible with rule \"ReadOnly\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleEmptyAndServerDefaultMutexInFieldInIssueType, "rule \"Empty\" is incompatible with rule \"Server Default\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleRequiredAndEmptyMutexInFieldInIssueType, "rule \"Required\" is incompatible with rule \"Empty\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleReadOnlyAndEmptyMutexInFieldInIssueType, "rule \"ReadOnly\" is incompatible with rule \"Empty\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleReadOnlyAndServerDefaultMutexInFieldInIssueType, "rule \"ReadOnly\" is incompatible with rule \"Server Default\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleServerDefaultAndEmptyMutexInFieldInIssueType, "rule \"Server Default\" is incompatible with rule \"Empty\"");
            itaExceptionHashTable.Add(EnumITAException.enumRuleServerDefaultAndReadOnlyMutexInFieldInIssueType, "rule \"Server Default\" is incompatible with rule \"ReadOnly\"");
            // The integer bounds match those in the query integer value text.
            itaExceptionHashTable.Add(EnumITAException.enumRuleValueIsNotInteger, "value should be an integer between -2147483648 and 2147483647");
            itaExceptionHashTable.Add(EnumITAException.enumRuleValueIsNotDouble, "please enter a double number up to 18 bits (accurate to the field's decimal places set by your administrator)");
            itaExceptionHashTable.Add(EnumITAException.enumRuleValueExist, "rule value already exists");
            itaExceptionHashTable.Add(EnumITAException.enumRuleValueDoubleDigitNumLengthError, "the value's digit number cannot exceed the max digit number");
            // Report entries cover the interval and "number of" inputs, with texts for invalid
            // values and for values below 1.
            itaExceptionHashTable.Add(EnumITAException.enumReportIntervalInvalid, "invalid interval");
            itaExceptionHashTable.Add(EnumITAException.enumReportNumberOfInvalid, "invalid number of");
            itaExceptionHashTable.Add(EnumITAException.enumReportIntervalMustLargerThanZero, "please enter an integer no less than 1 for interval");
            itaExceptionHashTable.Add(EnumITAException.enumReportNumberOfMustLargerThanZero, "please enter an integer no less than 1 for number of");
            // Infrastructure entries cover the database connection, configuration file, sequences
            // and general configuration.
            itaExceptionHashTable.Add(EnumITAException.enumDbConnectionFail, "database connection failed");
            itaExceptionHashTable.Add(EnumITAException.enumConfigFileNotExist, "configuration file cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumConfigFileError, "configuration file error");
            itaExceptionHashTable.Add(EnumITAException.enumSequenceNotFoundByTableName, "sequence cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumSequenceGetMaxFail, "max sequence cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumGeneralConfigurationError, "general Configuration cannot be found");
            itaExceptionHashTable.Add(EnumITAException.enumUrlFormatError, "invalid URL format");
            itaExceptionHashTable.Add(EnumITAException.enumUrlParameterError, "url parameter error");
            itaExceptionHashTable.Add(EnumITAException.enumDateFormatNotCorrect, "invalid date format");
            itaExceptionHashTable.Add(EnumITAException.enumDateTimeFormatNotCorrect, "invalid date/time format");
            // Generic fallback text for an unspecified error inside the application.
            itaExceptionHashTable.Add(EnumITAException.enumITAExceptionUnknown, "unknown exception in ITA");
            itaExceptionHashTable.Add(EnumITAException.enumUserNoProject, "no project for this user");
            // The issue ID texts follow the same positive-integer wording as the link issue ID
            // text.
            itaExceptionHashTable.Add(EnumITAException.enumIssueIdEmpty, "issue ID cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumIssueIdFormatError, "issue ID should be a positive integer");
            // Organization entries close the table.
            itaExceptionHashTable.Add(EnumITAException.enumOrganizationNotExist, "organization does not exist");
            itaExceptionHashTable.Add(EnumITAException.enumOrganizationIsNotActive, "organization is not active");
            itaExceptionHashTable.Add(EnumITAException.enumOrganizationIDEmpty, "organization ID cannot be empty");
            itaExceptionHashTable.Add(EnumITAException.enumOrganizationFormatError, "invalid organization format");
            // The caller receives a new table. GetViExceptionHashTable stores it; other callers
            // hold their own copy, independent of the cache.
            return itaExceptionHashTable;
        }

        /// <summary>
        /// Drops the cached table. The next constructor or GetExceptionString call rebuilds it
        /// through the lazy path in GetViExceptionHashTable.
        /// </summary>
        public static void UnLoadITAExceptionMessages() {
            // Guards Clear so that calling this before any lookup, or twice in a row, does not
            // dereference null.
            if (itaExceptionHashTable != null) {
                // Clear empties the shared instance itself, so any reference already returned by
                // GetViExceptionHashTable also becomes empty.
                itaExceptionHashTable.Clear();
            }
            // Setting the field to null is what makes the double-checked lazy load run again on
            // the next lookup.
            itaExceptionHashTable = null;
        }
        #endregion

        /// <summary>
        /// Get the Message of exception object
        /// </summary>
        public override string Message {
            // Replaces the base message with the display form. For example, "user add failed, at
            // A" becomes "user add failed." A plain-string message with no separator only gains
            // the period.
            get { return GetExceptionMessage(); }
        }
    }
}
