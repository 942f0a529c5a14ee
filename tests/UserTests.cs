/*
 * Tests the pages for users, groups, global permissions, the admin's own profile and the password
 * policy through an admin session. Helpers make unique names, read a list box's options, rewrite a
 * grid's checkBoxValue field, and switch the password policy while returning an action that
 * restores it. Tests that need an existing user get one from Site.AddUserBehindLicenceCheck, then
 * drive the pages by posting forms with an event target or a clicked button and check the landing
 * URL and the HTML. Tests that change shared state, such as the policy or the admin's profile and
 * password, put it back in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Users, groups, global permissions, own profile and password policy.
    /// Adding a user meets the licence check that the licence stand-in refuses, so
    /// the tests of what follows start from users put in the database behind it.</summary>
    public class UserTests
    {
        static string Unique(string prefix)
        {
            // Eight hex digits from a new GUID; Unique("user") gives "user" plus 8 characters, so
            // DoesNotContain checks are unlikely to hit another test's rows.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The options of the list box (or drop-down) named <paramref name="id"/>.</summary>
        static string Options(WebPage page, string id)
        {
            // Unlike NameOf, the name must match exactly and case matters. The inner HTML is
            // returned raw for Contains checks, and an empty string when the list is missing,
            // which makes a Contains check fail.
            var m = Regex.Match(page.Html, "<select[^>]*name=\"" + Regex.Escape(id) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : "";
        }

        /// <summary>What the grid's changeCheck script leaves in checkBoxValue when the rows whose
        /// keys are <paramref name="keys"/> are ticked and all others are not.</summary>
        static Dictionary<string, string> Tick(WebPage page, params int[] keys)
        {
            // checkBoxValue holds comma-separated key|state entries, and only each key is kept.
            // The page needs a checkBoxValue input, or Split is called on null.
            var rows = page.ValueOf("checkBoxValue").Split(',')
                .Select(entry => entry.Split('|')[0])
                .Select(key => key + "|" + (keys.Contains(int.Parse(key)) ? "true" : "false"));
            // Every row ends up as key|true or key|false; with entries "1|false,2|true" and keys
            // {1}, the result is "1|true,2|false". int.Parse throws if a key is not a number.
            return new Dictionary<string, string> { { "checkBoxValue", string.Join(",", rows) } };
        }

        /// <summary>Sets the password policy through its business class and returns what puts
        /// back the policy it found.</summary>
        static Action SetPolicy(bool enabled, int minLength)
        {
            var db = Database.Open();
            try
            {
                var policy = new UserPasswordPolicy(db);
                // The current settings are read before the change so the returned action can write
                // them back.
                int id = policy.GetUserPasswordPolicyId(), length = policy.GetPasswordMinLength(), history = policy.GetPasswordHistoryCount();
                bool complexity = policy.GetIsPasswordComplexityRequired(), security = policy.GetIsEnableSecurity();
                // Complexity is turned off and history set to 0, so only the length and the enable
                // flag matter while the test runs.
                policy.SetUserPasswordPolicyInfo(id, false, minLength, 0, enabled, db);
                // The action opens its own connection, since this one is closed when SetPolicy
                // returns.
                return () =>
                {
                    var db2 = Database.Open();
                    try { new UserPasswordPolicy(db2).SetUserPasswordPolicyInfo(id, complexity, length, history, security, db2); }
                    finally { db2.CloseConnection(); }
                };
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void AddingAUserIsRefusedByTheLicenceCheckAndLeavesNothingBehind()
        {
            var session = Site.Admin();
            string name = Unique("new");
            var page = session.Get("UserManage/UserAdd.aspx");
            // Keys are plain ids here, without NameOf, so the values only land if the form names
            // on this page equal the ids.
            var reply = session.Submit(page, new Dictionary<string, string> { { "txtUserName", name }, { "txtPassword", "secret1" },
                { "txtRetypePassword", "secret1" }, { "txtEmail", name + "@example.com" } }, eventTarget: "btnSave");
            // A refused add stays on the add page.
            Assert.EndsWith("UserManage/UserAdd.aspx", reply.Url.AbsolutePath);
            Assert.Contains("Error adding user: maximum license count exceeded", reply.Html);
            // Neither the active list nor the deleted-user list may show the name, so no row was
            // left behind.
            Assert.DoesNotContain(name, session.Get("UserManage/UserList.aspx").Html);
            Assert.DoesNotContain(name, session.Get("UserManage/UserRecoverList.aspx").Html);
        }

        [Fact]
        public void AddingAUserWithPasswordsThatDoNotMatchIsRefused()
        {
            var session = Site.Admin();
            var page = session.Get("UserManage/UserAdd.aspx");
            var reply = session.Submit(page, new Dictionary<string, string> { { "txtUserName", Unique("new") },
                { "txtPassword", "secret1" }, { "txtRetypePassword", "secret2" } }, eventTarget: "btnSave");
            // &#39; is the encoded apostrophe.
            Assert.Contains("Error adding user: passwords don&#39;t match", reply.Html);
        }

        [Fact]
        public void EditAUserAndTheGroupsTheyAreIn()
        {
            string name = Unique("user"), group = Unique("group");
            int userId = Site.AddUserBehindLicenceCheck(name, "secret1");
            int groupId;
            var db = Database.Open();
            // The group goes straight into the database with an empty description.
            try { groupId = new Groups(db).AddGroup(group, ""); }
            finally { db.CloseConnection(); }
            var session = Site.Admin();

            var edit = session.Get("UserManage/UserEditBaseInfo.aspx?ModifyUserId=" + userId);
            // The check expects the stored email to be the name at example.com.
            Assert.Contains("value=\"" + name + "@example.com\"", edit.Html);
            // A successful save redirects to the user list, which then shows the new email.
            var list = session.Submit(edit, new Dictionary<string, string> { { "txtEmail", name + "@changed.example.com" }, { "txtTelephone", "555-0100" } }, eventTarget: "btnSave");
            Assert.EndsWith("UserManage/UserList.aspx", list.Url.AbsolutePath);
            Assert.Contains(name + "@changed.example.com", list.Html);

            var memberOf = session.Get("UserManage/UserMemberOf.aspx?ViewUserId=" + userId);
            Assert.Contains(group, Options(memberOf, "lstGroupTheUserNotIn"));
            // With the group's id selected in the left list, clicking btnToRight moves it; the
            // reply is the same page drawn again.
            memberOf = session.Submit(memberOf, new Dictionary<string, string> { { "lstGroupTheUserNotIn", groupId.ToString() } }, button: "btnToRight");
            Assert.Contains(group, Options(memberOf, "lstGroupTheUserIn"));
            // Changing the group filter posts back with ddlGroup as the event target, as its
            // automatic postback would.
            var filtered = session.Submit(session.Get("UserManage/UserList.aspx"), new Dictionary<string, string> { { "ddlGroup", groupId.ToString() } }, eventTarget: "ddlGroup");
            Assert.Contains(name, filtered.Html);
            // The filtered list must not link to user 1, who is not in the new group; the trailing
            // & keeps an id such as 10 from matching.
            Assert.DoesNotContain("UserMemberOf.aspx?ViewUserId=1&", filtered.Html);

            // Posts the redrawn page back; after all groups are moved out, the new group is on the
            // left again while Everyone still shows on the right.
            memberOf = session.Submit(memberOf, button: "btnAllToLeft");
            Assert.Contains(group, Options(memberOf, "lstGroupTheUserNotIn"));
            Assert.Contains("Everyone", Options(memberOf, "lstGroupTheUserIn"));
        }

        [Fact]
        public void SetAUsersPasswordUnderThePasswordPolicyWhichRefusesAShortOne()
        {
            string name = Unique("user");
            int userId = Site.AddUserBehindLicenceCheck(name, "secret1");
            var session = Site.Admin();
            // Policy on with a minimum of 8; restore runs in finally whatever happens.
            var restore = SetPolicy(true, 8);
            try
            {
                var page = session.Get("UserManage/UserEditPassword.aspx?UserId=" + userId);
                // Six characters, two short of the minimum. The retype field's id is
                // txtRetypepassword, with a lower-case p.
                var reply = session.Submit(page, new Dictionary<string, string> { { "txtPassword", "short1" }, { "txtRetypepassword", "short1" } }, eventTarget: "btnSave");
                Assert.EndsWith("UserManage/UserEditPassword.aspx", reply.Url.AbsolutePath);
                Assert.Contains("the password must be at least 8 characters", reply.Html);

                // Posts from the refused page so its current state fields are used; 13 characters
                // meets the minimum.
                reply = session.Submit(reply, new Dictionary<string, string> { { "txtPassword", "longer secret" }, { "txtRetypepassword", "longer secret" } }, eventTarget: "btnSave");
                Assert.EndsWith("UserManage/UserList.aspx", reply.Url.AbsolutePath);
                var db = Database.Open();
                // The stored password must be the MD5 form of the new one; Trim ignores spaces
                // around the stored value.
                try { Assert.Equal(Cryption.MD5Encrypt("longer secret"), new User(userId, db).GetPassword().Trim()); }
                finally { db.CloseConnection(); }
            }
            finally { restore(); }
        }

        [Fact]
        public void DeleteAUserThenRecoverThem()
        {
            string name = Unique("user");
            int userId = Site.AddUserBehindLicenceCheck(name, "secret1");
            var session = Site.Admin();

            var confirm = session.Get("UserManage/UserList.aspx");
            // The trailing & makes the id match whole, so user 12 does not match a link for 123.
            Assert.Contains("UserDelete.aspx?UserId=" + userId + "&", confirm.Html);
            confirm = session.Get("UserManage/UserDelete.aspx?UserId=" + userId);
            Assert.Contains("Delete the user \"" + name + "\"?", confirm.Html);
            // The delete goes through the confirm page with btnYes as the event target.
            var list = session.Submit(confirm, eventTarget: "btnYes");
            Assert.EndsWith("UserManage/UserList.aspx", list.Url.AbsolutePath);
            Assert.DoesNotContain(name, list.Html);
            // A deleted user moves to the recover list instead of disappearing.
            Assert.Contains("UserRecover.aspx?UserId=" + userId + "&", session.Get("UserManage/UserRecoverList.aspx").Html);

            var recover = session.Get("UserManage/UserRecover.aspx?UserId=" + userId);
            Assert.Contains("Recover the user \"" + name + "\"?", recover.Html);
            // A recovery is reported on a separate information page.
            var info = session.Submit(recover, eventTarget: "btnYes");
            Assert.EndsWith("UserManage/UserRecoverInfo.aspx", info.Url.AbsolutePath);
            Assert.Contains("User recovered successfully", info.Html);
            Assert.Contains(name, session.Get("UserManage/UserList.aspx").Html);
        }

        [Fact]
        public void TheAdministratorCannotBeDeleted()
        {
            var session = Site.Admin();
            // User 1 is the built-in Admin.
            var confirm = session.Get("UserManage/UserDelete.aspx?UserId=1");
            var reply = session.Submit(confirm, eventTarget: "btnYes");
            Assert.EndsWith("UserManage/UserDelete.aspx", reply.Url.AbsolutePath);
            Assert.Contains("the default user Admin cannot be deleted", reply.Html);
            // The refused page no longer offers the Yes button.
            Assert.DoesNotContain("btnYes", reply.Html);
        }

        [Fact]
        public void AddRenameFillAndDeleteAGroup()
        {
            string group = Unique("group"), renamed = Unique("renamed"), member = Unique("user");
            int memberId = Site.AddUserBehindLicenceCheck(member, "secret1");
            var session = Site.Admin();

            var add = session.Get("GroupManage/GroupAdd.aspx");
            // The add does not return the group's id, so it is read from the list below.
            var info = session.Submit(add, new Dictionary<string, string> { { "txtName", group }, { "txtDescription", "made by a test" } }, eventTarget: "btnSave");
            Assert.EndsWith("GroupManage/GroupAddInfo.aspx", info.Url.AbsolutePath);
            var list = session.Get("GroupManage/GroupList.aspx");
            // Reads the id from the checkbox value just before the cell holding the name, and
            // gives an empty string when no row matches. The name goes into the pattern unescaped,
            // which works because Unique yields only letters and hex digits.
            string groupId = Regex.Match(list.Html, "value='(\\d+)'></TD><TD[^>]*>" + group + "<").Groups[1].Value;
            Assert.NotEqual("", groupId);

            var edit = session.Get("GroupManage/GroupEdit.aspx?ModifyGroupId=" + groupId);
            // Only the name changes; the other fields keep the values the edit page holds.
            list = session.Submit(edit, new Dictionary<string, string> { { "txtName", renamed } }, eventTarget: "btnSave");
            Assert.EndsWith("GroupManage/GroupList.aspx", list.Url.AbsolutePath);
            Assert.Contains(renamed, list.Html);
            // The old name is gone; the two names have different prefixes, so neither one can sit
            // inside the other.
            Assert.DoesNotContain(group, list.Html);

            var members = session.Get("GroupManage/GroupMembers.aspx?ViewGroupId=" + groupId);
            // Moves the user into the group with the same list-and-button steps as on the user
            // page.
            members = session.Submit(members, new Dictionary<string, string> { { "lstUsersNotIn", memberId.ToString() } }, button: "btnToRight");
            Assert.Contains(member, Options(members, "lstUsersIn"));
            Assert.DoesNotContain(member, Options(members, "lstUsersNotIn"));

            // The group id here is the one read from the list.
            var confirm = session.Get("GroupManage/GroupDelete.aspx?GroupId=" + groupId);
            Assert.Contains("Delete the Group \"" + renamed + "\"?", confirm.Html);
            list = session.Submit(confirm, eventTarget: "btnYes");
            Assert.EndsWith("GroupManage/GroupList.aspx", list.Url.AbsolutePath);
            Assert.DoesNotContain(renamed, list.Html);
        }

        [Fact]
        public void AddingAGroupWithATakenNameIsRefused()
        {
            var session = Site.Admin();
            var add = session.Get("GroupManage/GroupAdd.aspx");
            // Administrators is a name already taken, so the add is refused on the same page.
            var reply = session.Submit(add, new Dictionary<string, string> { { "txtName", "Administrators" } }, eventTarget: "btnSave");
            Assert.EndsWith("GroupManage/GroupAdd.aspx", reply.Url.AbsolutePath);
            Assert.Contains("name already exists", reply.Html);
        }

        [Fact]
        public void GrantChangeAndRemoveAGlobalPermission()
        {
            string name = Unique("user");
            int userId = Site.AddUserBehindLicenceCheck(name, "secret1");
            var session = Site.Admin();

            var add = session.Get("GlobalPermissionManage/GlobalPermissionAdd.aspx");
            // The new user must be offered in the user drop-down.
            Assert.Contains(name, Options(add, "ddlUser"));
            // Ticks exactly two permission rows, keyed by their enum values; every other row is
            // set to false.
            var values = Tick(add, (int)EnumGlobalPermissionType.enumProjectsManagement, (int)EnumGlobalPermissionType.enumFieldsManagement);
            // ddlUser is added to the same dictionary after Tick has built it.
            values["ddlUser"] = userId.ToString();
            var list = session.Submit(add, values, eventTarget: "btnSave");
            Assert.EndsWith("GlobalPermissionManage/GlobalPermissionList.aspx", list.Url.AbsolutePath);
            // Group 1 is the assignment id from the row's checkbox and group 2 the rest of the row
            // with its permission names; Singleline lets .*? cross lines inside the row.
            var row = Regex.Match(list.Html, "value='(\\d+)'></TD><TD[^>]*>" + name + "\\(User\\)</TD>(.*?)</TR>", RegexOptions.Singleline);
            // The whole list is printed if the row is missing.
            Assert.True(row.Success, list.Html);
            Assert.Contains("Projects Management", row.Groups[2].Value);
            Assert.Contains("Fields Management", row.Groups[2].Value);
            string assignment = row.Groups[1].Value;

            var edit = session.Get("GlobalPermissionManage/GlobalPermissionEdit.aspx?GlobalPermissionAssignmentId=" + assignment);
            Assert.Contains("Set Global Permissions for User &quot;" + name + "&quot;", edit.Html);
            // Tick rebuilds checkBoxValue from the edit page, so only System Settings Management
            // stays granted and Fields Management is cleared.
            list = session.Submit(edit, Tick(edit, (int)EnumGlobalPermissionType.enumSystemSettingManagement), eventTarget: "btnSave");
            row = Regex.Match(list.Html, ">" + name + "\\(User\\)</TD>(.*?)</TR>", RegexOptions.Singleline);
            Assert.Contains("System Settings Management", row.Groups[1].Value);
            Assert.DoesNotContain("Fields Management", row.Groups[1].Value);

            var confirm = session.Get("GlobalPermissionManage/GlobalPermissionDelete.aspx?GlobalPermissionAssignmentId=" + assignment);
            // The name appears between &quot; entities, the encoded quotes.
            Assert.Contains("Delete the user &quot;" + name + "&quot; from global permissions?", confirm.Html);
            list = session.Submit(confirm, eventTarget: "btnYes");
            Assert.EndsWith("GlobalPermissionManage/GlobalPermissionList.aspx", list.Url.AbsolutePath);
            Assert.DoesNotContain(name, list.Html);
        }

        [Fact]
        public void ChangeTheAdministratorsOwnProfileAndPassword()
        {
            string newPassword = Unique("pw");
            var session = Site.Admin();
            var profile = session.Get("UserManage/Profile.aspx");
            // Keeps the admin's email and phone for the restore in finally; a missing input counts
            // as empty.
            string email = profile.ValueOf("txtEmail") ?? "", telephone = profile.ValueOf("txtTelephone") ?? "";
            try
            {
                var info = session.Submit(profile, new Dictionary<string, string> { { "txtEmail", "admin@changed.example.com" }, { "txtTelephone", "555-0199" } }, eventTarget: "btnSave");
                Assert.EndsWith("Information.aspx", info.Url.AbsolutePath);
                Assert.Contains("You have modified your information", info.Html);
                Assert.Contains("value=\"555-0199\"", session.Get("UserManage/Profile.aspx").Html);

                // btnChangePassword posts back, and the site then redirects to the change-password
                // page.
                var change = session.Submit(session.Get("UserManage/Profile.aspx"), eventTarget: "btnChangePassword");
                Assert.EndsWith("UserManage/ChangePassword.aspx", change.Url.AbsolutePath);
                info = session.Submit(change, new Dictionary<string, string> { { "txtOldPassword", Site.AdminPassword },
                    { "txtNewPassword", newPassword }, { "txtRetypepassword", newPassword } }, eventTarget: "btnSave");
                Assert.Contains("You have changed your password", info.Html);
                // A new session logs in with the new password; landing on Home.aspx shows that it
                // worked.
                Assert.EndsWith("Home.aspx", new WebSession().Login("Admin", newPassword).Url.AbsolutePath);

                // Changes the password back through the page, so finally only has to act when a
                // step failed.
                change = session.Get("UserManage/ChangePassword.aspx");
                info = session.Submit(change, new Dictionary<string, string> { { "txtOldPassword", newPassword },
                    { "txtNewPassword", Site.AdminPassword }, { "txtRetypepassword", Site.AdminPassword } }, eventTarget: "btnSave");
                Assert.Contains("You have changed your password", info.Html);
                Assert.EndsWith("Home.aspx", new WebSession().Login("Admin", Site.AdminPassword).Url.AbsolutePath);
            }
            finally
            {
                var db = Database.Open();
                try
                {
                    var admin = new User(1, db);
                    // Resets the password only when the stored MD5 differs, which is the case when
                    // a step failed before the change back.
                    if (admin.GetPassword().Trim() != Cryption.MD5Encrypt(Site.AdminPassword)) admin.SetPassword(Site.AdminPassword);
                    // Writes back the saved email and phone and keeps the admin's other details as
                    // stored.
                    new UserAccess(db).Update(1, "Admin", email, admin.GetAddress(), telephone, admin.GetCellphone(), admin.GetDescription(), true);
                }
                finally { db.CloseConnection(); }
            }
        }

        [Fact]
        public void ChangingTheOwnPasswordWithAWrongOldOneIsRefused()
        {
            var session = Site.Admin();
            var change = session.Get("UserManage/ChangePassword.aspx");
            var reply = session.Submit(change, new Dictionary<string, string> { { "txtOldPassword", "not the password" },
                { "txtNewPassword", "other1" }, { "txtRetypepassword", "other1" } }, eventTarget: "btnSave");
            // A wrong old password keeps the user on the page.
            Assert.EndsWith("UserManage/ChangePassword.aspx", reply.Url.AbsolutePath);
            Assert.Contains("Error changing password: invalid password", reply.Html);
        }

        [Fact]
        public void SetThePasswordPolicy()
        {
            var session = Site.Admin();
            // Starts from the policy switched off with a minimum of 0, so the values posted below
            // are a real change.
            var restore = SetPolicy(false, 0);
            try
            {
                var page = session.Get("SystemSettingManage/PasswordPolicy.aspx");
                // A checked box posts "on", so setting it here ticks the box even though the page
                // showed it unticked.
                var info = session.Submit(page, new Dictionary<string, string> { { "chkEnablePasswordPolicy", "on" },
                    { "txtMinimumPasswordLength", "9" }, { "txtEnforcePasswordHistory", "2" } }, eventTarget: "btnSave");
                Assert.EndsWith("Information.aspx", info.Url.AbsolutePath);
                Assert.Contains("you have modified Password Policy", info.Html);
                page = session.Get("SystemSettingManage/PasswordPolicy.aspx");
                Assert.Equal("9", page.ValueOf("txtMinimumPasswordLength"));
                Assert.Equal("2", page.ValueOf("txtEnforcePasswordHistory"));
                // The checked state is read from the markup, where checked follows the name
                // attribute in the tag.
                Assert.Matches("name=\"chkEnablePasswordPolicy\"[^>]*checked", page.Html);

                // Posts from the reloaded page, so the enable box and history keep their saved
                // values and only the length is bad.
                var reply = session.Submit(page, new Dictionary<string, string> { { "txtMinimumPasswordLength", "many" } }, eventTarget: "btnSave");
                // An invalid length is refused, and the reply stays on the policy page.
                Assert.EndsWith("SystemSettingManage/PasswordPolicy.aspx", reply.Url.AbsolutePath);
                Assert.Contains("invalid mininum length", reply.Html);
            }
            finally { restore(); }
        }
    }
}
