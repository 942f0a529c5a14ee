/*
 * Manages user accounts on top of a shared DbProvider: it reads user rows through UserAccess and
 * turns each row into a User, validates and inserts new users, and prepares password-reset mail.
 * Every query and helper object is built with the same provider instance, so AddUser and the two
 * reset methods can wrap several steps in one transaction and roll them all back when they catch a
 * failure. Validation is a chain of private checks that throw an ITAException with a specific code
 * at the first rule broken. Most public methods log a caught error against the current method and
 * then rethrow it, so callers get the exception rather than a partial result.
 */
using System;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mail;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;


namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Business logic for user accounts
	/// </summary>
	public class Users
	{
		/// <summary>
		/// The one piece of state in this class. The provider, including any transaction begun on
		/// it, is shared with every UserAccess, Licenses, Groups and other object this class
		/// creates, so their reads and writes go through the same connection state.
		/// </summary>
		private DbProvider m_objDbProvider;

        /// <summary>
        /// Get DbProvider
        /// </summary>
        /// <returns>DbProvider</returns>
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        /// <summary>
        /// constructor of Users
        /// </summary>
        /// <param name="objDbProvider">DbProvider</param>
        public Users(DbProvider objDbProvider)
        {
            // The provider is stored as given and not checked here, so a null provider only
            // surfaces as a NullReferenceException when the first method creates a UserAccess with
            // it.
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Get all users
        /// </summary>
        /// <returns>UserArray</returns>
        public UserArray GetAllUsers()
        {
            // The array is created inside the try block, so if an exception occurs no partially
            // filled list leaves the method; the exception is rethrown instead.
            UserArray objUserArray = null;

            try
            {
                objUserArray = new UserArray();
                UserAccess objUserAccess = new UserAccess(m_objDbProvider);

                // GetList supplies the rows; the AssertNotNull below turns a null result into an
                // assertion failure rather than a NullReferenceException inside the loop.
                DataResultTable drtUsers = objUserAccess.GetList();
                AssertHelper.AssertNotNull(drtUsers, "DataResultTable drtUsers");

                // Each result row becomes one User in row order, and no sorting happens here. An
                // empty table yields an empty array, not null.
                foreach (DataResultRow drrUser in drtUsers.GetRows())
                {
                    // The column-to-argument order (id, name, stored password, contact fields,
                    // description, active flag, tree path, current project, admin flag, provider)
                    // is repeated in GetDeletedUsers, GetUsersNotInTheGroup and
                    // GetForgetPasswordUser, and all four must change together if the User
                    // constructor changes.
                    User user = new User(drrUser.GetInt32(UserAccess.UserId),
                                        drrUser.GetString(UserAccess.UserName),
                                        drrUser.GetString(UserAccess.Password),
                                        drrUser.GetString(UserAccess.Email),
                                        drrUser.GetString(UserAccess.Address),
                                        drrUser.GetString(UserAccess.Telephone),
                                        drrUser.GetString(UserAccess.Cellphone),
                                        drrUser.GetString(UserAccess.Description),
                                        drrUser.GetBoolean(UserAccess.IsActive),
                                        drrUser.GetString(UserAccess.LastTreePath),
                                        drrUser.GetInt32(UserAccess.CurrentProjectId),
                                        drrUser.GetBoolean(UserAccess.IsAdmin),
                                        m_objDbProvider);
                    objUserArray.Add(user);
                }    
            }
            catch (ITAException itaE)
            {
                objUserArray = null;
                // GetCurrentMethod records this method in the log entry, so the log shows where
                // the failure was caught even though the same exception object travels on to the
                // caller.
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),itaE.Message);
                throw itaE;
            }
            catch(System.SystemException e)
            {
                objUserArray = null;
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
                throw e;
            }
            // Reached only when every row converted without error.
            return objUserArray;
        } 

        /// <summary>
        /// Get deleted users
        /// </summary>
        /// <returns>UserArray</returns>
        public UserArray GetDeletedUsers()
        {
            UserArray objUserArray = null;

            try
            {
                objUserArray = new UserArray();
                UserAccess objUserAccess = new UserAccess(m_objDbProvider);

                // The only difference from GetAllUsers is the row source. Rows from
                // SelectDeletedUsers are built into User objects with the same column mapping.
                DataResultTable drtUsers = objUserAccess.SelectDeletedUsers();
                AssertHelper.AssertNotNull(drtUsers, "DataResultTable drtUsers");

                foreach (DataResultRow drrUser in drtUsers.GetRows())
                {
                    // The active flag is read from the row like any other column, so a deleted
                    // user's User object carries whatever active value the table stores.
                    User user = new User(drrUser.GetInt32(UserAccess.UserId),
                                        drrUser.GetString(UserAccess.UserName),
                                        drrUser.GetString(UserAccess.Password),
                                        drrUser.GetString(UserAccess.Email),
                                        drrUser.GetString(UserAccess.Address),
                                        drrUser.GetString(UserAccess.Telephone),
                                        drrUser.GetString(UserAccess.Cellphone),
                                        drrUser.GetString(UserAccess.Description),
                                        drrUser.GetBoolean(UserAccess.IsActive),
                        drrUser.GetString(UserAccess.LastTreePath),
                        drrUser.GetInt32(UserAccess.CurrentProjectId),
                        drrUser.GetBoolean(UserAccess.IsAdmin),
                                        m_objDbProvider);
                    objUserArray.Add(user);
                }
            }
            catch (ITAException itaE)
            {
                objUserArray = null;
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),itaE.Message);
                throw itaE;
            }
            catch(System.SystemException e)
            {
                objUserArray = null;
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
                throw e;
            }
            return objUserArray;
        }

        /// <summary>
        /// Get the number of active users
        /// </summary>
        /// <returns></returns>
        public int GetActiveUserCount()
        {
            // The count is the number of rows GetActiveUserList returns, so the whole list is
            // fetched just to be counted; for example, three returned rows give 3.
            try
            {
                UserAccess objUserAccess = new UserAccess(m_objDbProvider);

                DataResultTable drtUsers = objUserAccess.GetActiveUserList();
                // No null check is made on the table, so a null result raises a
                // NullReferenceException, which the SystemException handler logs and rethrows.
                return drtUsers.GetRows().Count;
            }
            catch (ITAException itaE)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),itaE.Message);
                throw itaE;
            }
            catch (System.SystemException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
                throw e;
            }            
        }

        /// <summary>
        /// Get the number of active internal users
        /// </summary>
        /// <returns></returns>
        public int GetActiveInternalUserCount()
        {
            try
            {
                UserAccess objUserAccess = new UserAccess(m_objDbProvider);

                // Uses the same GetActiveUserList query as GetActiveUserCount, so both methods
                // return the same number for the same data.
                DataResultTable drtUsers = objUserAccess.GetActiveUserList();
                return drtUsers.GetRows().Count;
            }
            catch (ITAException itaE)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),itaE.Message);
                throw itaE;
            }
            catch (System.SystemException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
                throw e;
            }            
        }

        /// <summary>
        /// Get the number of active customer users
        /// </summary>
        /// <returns></returns>
        public int GetActiveCustomerCount()
        {
            return 0;
        }
        
        /// <summary>
        /// Get users are not in the group
        /// </summary>
        /// <param name="iGroupId">group Id</param>
        /// <returns>UserArray</returns>
        public UserArray GetUsersNotInTheGroup(int iGroupId)
        {
            // The array exists before the try block, and GetUserListNotInTheGroup selects its rows
            // by the group id passed in.
            UserArray objUserArray = new UserArray ();

            try
            {
                UserAccess objUserAccess = new UserAccess(m_objDbProvider);

                // No AssertNotNull here, unlike GetAllUsers; a null table throws
                // NullReferenceException in the loop below and goes through the SystemException
                // handler.
                DataResultTable drtUsers = objUserAccess.GetUserListNotInTheGroup(iGroupId);

                foreach (DataResultRow drrUser in drtUsers.GetRows())
                {
                    User user = new User(drrUser.GetInt32(UserAccess.UserId),
                                        drrUser.GetString(UserAccess.UserName),
                                        drrUser.GetString(UserAccess.Password),
                                        drrUser.GetString(UserAccess.Email),
                                        drrUser.GetString(UserAccess.Address),
                                        drrUser.GetString(UserAccess.Telephone),
                                        drrUser.GetString(UserAccess.Cellphone),
                                        drrUser.GetString(UserAccess.Description),
                                        drrUser.GetBoolean(UserAccess.IsActive),
                        drrUser.GetString(UserAccess.LastTreePath),
                        drrUser.GetInt32(UserAccess.CurrentProjectId),
                        drrUser.GetBoolean(UserAccess.IsAdmin),                        
                                        m_objDbProvider);
                    objUserArray.Add(user);
                }

                // Unlike the other list methods, this one sorts its result, with the sort key
                // named as a string. A rename of User.GetUserName is therefore not caught at
                // compile time and only shows up when this runs.
                objUserArray.Sort(typeof(User), "GetUserName", true);
            }
            catch (ITAException itaE)
            {
                objUserArray = null;
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),itaE.Message);
                throw itaE;
            }
            catch (System.SystemException e)
            {
                objUserArray = null;
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
                throw e;
            }
            return objUserArray;
        }

        /// <summary>
        /// Add a user with validation
        /// </summary>
        /// <param name="strUserName">User Name</param>
        /// <param name="strPassword">Password</param>
        /// <param name="strEmail">Email</param>
        /// <param name="strAddress">Address</param>
        /// <param name="strTelephone">Telephone</param>
        /// <param name="strCellphone">Cellphone</param>
        /// <param name="strDescription">Description</param>
        /// <returns>int</returns>
        public int AddUser(string strUserName, string strPassword, string strEmail,
                            string strAddress, string strTelephone, string strCellphone, string strDescription)
        {
            // Stays 0 unless Insert returns and the transaction commits; an exception leaves the
            // method before the return, so a caller never receives 0 from a failed add.
            int iUserId = 0;

            try
            {
                // Serializable isolation covers the uniqueness checks in ValidateFields and the
                // insert after them, so the duplicate-name and duplicate-email lookups and the new
                // row are part of one transaction.
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

                // User name and email are trimmed before validation and storage, so "  dev01  " is
                // checked and saved as "dev01"; the password is left as typed. A null user name or
                // email throws NullReferenceException here, which rolls back and rethrows.
                strUserName = strUserName.Trim();
                strEmail = strEmail.Trim();

                // Throws at the first broken rule, before anything is written; the ITAException
                // handler then rolls back the empty transaction and wraps the error with the user
                // name.
                ValidateFields(strUserName, strPassword, strEmail,
                                strAddress, strTelephone, strCellphone, strDescription);
                User user = new User (0, strUserName, strPassword, strEmail,
                                        strAddress, strTelephone, strCellphone, strDescription, m_objDbProvider);

                UserAccess objUserAccess = new UserAccess(m_objDbProvider);
                DateTime dtNow = DateTimeHelper.GetSystemNow();
                // The password passes through Cryption.MD5Encrypt before storage, and the same
                // transformed value goes to the password history below. The trailing literals set
                // fixed starting values positionally, so they must follow any change to Insert's
                // parameter order.
                iUserId = objUserAccess.Insert(strUserName, Cryption.MD5Encrypt(strPassword), strEmail,
                        strAddress, strTelephone, strCellphone, strDescription,
                        true, "", 0, false, dtNow);
                
                //check the licences
                Licenses licenses = new Licenses(m_objDbProvider);
                // Runs after the insert and inside the transaction, so the new user is already
                // counted when licences are checked; an ITAException or SystemException from it
                // rolls the insert back.
                licenses.CheckLicenses();

                UserPasswordHistorys objUserPasswordHistorys = new UserPasswordHistorys(m_objDbProvider);
                // History is keyed by the id Insert just returned, which is why this step must
                // follow the insert.
                objUserPasswordHistorys.AddUserPasswordHistory(iUserId, Cryption.MD5Encrypt(strPassword));

                UserGroupChange objUserGroupChange = new UserGroupChange(m_objDbProvider);

                // Runs last before commit, so the change marker is recorded only when the insert,
                // licence check and history all succeeded.
                objUserGroupChange.SetUserGroupChange();      
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException itaE)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),itaE.Message);
                // Only validation and business errors are wrapped with the trimmed user name in
                // quotes; system exceptions below are rethrown unwrapped.
                throw new ITAException("user " + "\"" + strUserName + "\"", itaE);
            }
            catch (System.SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
                // The provider's transaction is rolled back on both handled paths, so no part of
                // the insert, history or change marker survives a failure caught here.
                throw e;
            }
            return iUserId;
        }

        /// <summary>
        /// Forgot password
        /// </summary>
        /// <param name="strUserNameOrEmail">User Name Or Email</param>
        /// <param name="isUserName">true:User Name;false:Email</param>
        public void ForgotPassword(string strUserNameOrEmail, bool isUserName)
        {
            try
            {
                // The transaction covers both creating the authentication code and sending the
                // mail, and the commit comes only after SendMail, so a send failure caught below
                // also removes the code.
                m_objDbProvider.BeginTransaction();

                // For a user name or email that passes format checks, this throws enumUserNotExist
                // unless a matching user row exists, which is why the GetRow(0) call below has a
                // row to read.
                IsValidForPassword(strUserNameOrEmail, isUserName);

                UserAccess objUserAccess = new UserAccess(m_objDbProvider);

                DataResultTable drtUser = null;
                if (isUserName)
                {
                    drtUser = objUserAccess.SelectByUserName(strUserNameOrEmail);
                }
                else
                {
                    drtUser = objUserAccess.SelectByEmail(strUserNameOrEmail);
                }
                
                // If several rows match, the first one returned is the user who gets the reset
                // mail; no uniqueness assertion is made here, unlike GetForgetPasswordUser.
                DataResultRow drrUser = drtUser.GetRow(0);
                int userId = drrUser.GetInt32(UserAccess.UserId);
                string email = drrUser.GetString(UserAccess.Email);
                string userName = drrUser.GetString(UserAccess.UserName);

                Authentications objAuthentications = new Authentications(m_objDbProvider);

                // The code from Authentications.Add is put into the reset link as the code query
                // value, linking the mail to this user.
                string strAuthenticatedCode = objAuthentications.Add(userId);

                // The link is built from the application's full path plus the set-password page,
                // so it follows whatever host and path UrlHelper reports for the current
                // application.
                string strActivationLink = UrlHelper.GetFullApplicationPath() + "/UserManage/UserSetPassword.aspx?code="
                    + strAuthenticatedCode;  

                OpenSmtp.Mail.EmailAddress emailAddress = null;
                emailAddress = new OpenSmtp.Mail.EmailAddress(email);

                string subject = "Please reset your password of Dynamsoft Issue Tracking Anywhere account!";
                // The body is HTML, so line breaks use <BR> tags and the link appears both as the
                // anchor target and as its visible text.
                string message = "Dear " + userName + "," +
                    "<BR><BR>Thank you for using Dynamsoft Issue Tracking Anywhere." +
                    "<BR><BR>Please click the following link to reset your password:" +
                    "<BR>" +
                    "<a href='" + strActivationLink + "' target='_blank'>" + strActivationLink + "</a>" +
                    "<BR>This link expires 72 hours after the receipt of this message. " +
                    "To reset your password, you must click the link before it expires." +
                    "<BR><BR>Regards," +
                    "<BR><BR>Dynamsoft Issue Tracking Anywhere";
                
                // The message goes to a single To recipient, the email stored on the user's row
                // and not the value the caller typed, so a lookup by user name still mails the
                // registered address.
                OpenSmtp.Mail.MailMessage myMailMessage = new OpenSmtp.Mail.MailMessage();
                myMailMessage.AddRecipient(emailAddress, OpenSmtp.Mail.AddressType.To);
				myMailMessage.Subject = subject;
				myMailMessage.HtmlBody = message;
                OpenSmtp.Mail.EmailAddress emailFrom = new OpenSmtp.Mail.EmailAddress("itasupport@helpdesk.example", "itasupport@helpdesk.example");
                myMailMessage.From = emailFrom;
                SmtpServer objSmtpServer = new SmtpServer(m_objDbProvider);
                string strSmtpServerName = objSmtpServer.GetSmtpServerName();
                int iServerPort = objSmtpServer.GetServerPort();
                OpenSmtp.Mail.Smtp mailObj = null;
                // The SMTP server name, port and authentication setting come from the SmtpServer
                // settings through the same provider. Credentials are passed only when that
                // setting asks for them, and the Smtp constructor without them is used otherwise.
                if (objSmtpServer.GetIsNeedSmtpAuthentication())
                {
                    string strUsername = objSmtpServer.GetUserName();
                    string strPassword = objSmtpServer.GetPassword();
                    mailObj = new OpenSmtp.Mail.Smtp(strSmtpServerName, strUsername, strPassword, iServerPort);
                }
                else
                {
                    mailObj = new OpenSmtp.Mail.Smtp(strSmtpServerName, iServerPort);
                }
				// Sending happens before the commit; only once the mail has been handed to the
				// server without a caught exception is the new authentication code made permanent.
				mailObj.SendMail(myMailMessage);
                
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException itaE)
            {
                // Rolling back here discards the authentication code added earlier in this call.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaE.Message);
                throw itaE;
            }
            catch (System.SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);                
                throw e;
            }
        }



        /// <summary>
        /// Forgot password (hosted)
        /// </summary>
        /// <param name="strUserNameOrEmail">User Name Or Email</param>
        /// <param name="isUserName">true:User Name;false:Email</param>
        /// <param name="lOrganizationID">Organization Id</param>
        /// <returns>the mail message to be sent</returns>
        public OpenSmtp.Mail.MailMessage ForgotPasswordHosted(string strUserNameOrEmail, bool isUserName,long lOrganizationID)
        {
            // The message is created before the try block so it can be returned after the commit;
            // on failure the exception is rethrown and the message is never returned.
            OpenSmtp.Mail.MailMessage myMailMessage=new OpenSmtp.Mail.MailMessage();
            try
            {
                // Same sequence as ForgotPassword up to building the message, but nothing is sent
                // here; the caller receives the message and must send it itself.
                m_objDbProvider.BeginTransaction();

                IsValidForPassword(strUserNameOrEmail, isUserName);

                UserAccess objUserAccess = new UserAccess(m_objDbProvider);

                DataResultTable drtUser = null;
                if (isUserName)
                {
                    drtUser = objUserAccess.SelectByUserName(strUserNameOrEmail);
                }
                else
                {
                    drtUser = objUserAccess.SelectByEmail(strUserNameOrEmail);
                }

                DataResultRow drrUser = drtUser.GetRow(0);
                int userId = drrUser.GetInt32(UserAccess.UserId);
                string email = drrUser.GetString(UserAccess.Email);
                string userName = drrUser.GetString(UserAccess.UserName);

                Authentications objAuthentications = new Authentications(m_objDbProvider);

                string strAuthenticatedCode = objAuthentications.Add(userId);
                // Adds the organization id as an extra query value after the code, so the
                // set-password page receives both values for hosted accounts.
                string strActivationLink = UrlHelper.GetFullApplicationPath() + "/UserManage/UserSetPassword.aspx?code="
                    + strAuthenticatedCode+"&id="+lOrganizationID;

                OpenSmtp.Mail.EmailAddress emailAddress = null;
                emailAddress = new OpenSmtp.Mail.EmailAddress(email);

                string subject = "Please reset your password of Dynamsoft Issue Tracking Anywhere Hosted account!";
                string message = "Dear " + userName + "," +
                    "<BR><BR>Thank you for using Dynamsoft Issue Tracking Anywhere Hosted." +
                    "<BR><BR>Please click the following link to reset your password:" +
                    "<BR>" +
                    "<a href='" + strActivationLink + "' target='_blank'>" + strActivationLink + "</a>" +
                    "<BR>This link expires 72 hours after the receipt of this message. " +
                    "To reset your password, you must click the link before it expires." +
                    "<BR><BR>Regards," +
                    "<strong><font size=3 color=\"#F99D31\" >Issue Tracking Anywhere Hosted support team</font> </strong><br>"+
                    "<font  size=3 >Dynamsoft Corporation | The leading developer of Version Control and Issue Tracking software<br>"+
                    "ph: 1.555.010.0100 | toll: 1.555.010.0199 | e: <A "+
                    "href=mailto:itasupport@helpdesk.example>itasupport@helpdesk.example</A></font><br><font "+
                    "size=3  ><A href=http://www.helpdesk.example>www.helpdesk.example</A></font><BR><font "+
                    " size=2>We pride ourselves on great service! If you cannot get the system work or "+
                    "need any assistance, please choose one of the following options to contact us: "+
                    "<A href=mailto:support@helpdesk.example>email </A> | call | <A "+
                    "href=http://www.helpdesk.example/support/livehelp.aspx>live help</A> | <A "+
                    "href=http://www.helpdesk.example/support/onlinemeeting.aspx>schedule a go to meeting "+
                    "</A>.</font>";

                myMailMessage.AddRecipient(emailAddress, OpenSmtp.Mail.AddressType.To);
                myMailMessage.Subject = subject;
                myMailMessage.HtmlBody = message;
                OpenSmtp.Mail.EmailAddress emailFrom = new OpenSmtp.Mail.EmailAddress("itasupport@helpdesk.example", "itasupport@helpdesk.example");
                myMailMessage.From = emailFrom;
                // The commit happens before any mail is sent, so the authentication code stays
                // stored even if the caller later fails to deliver the message.
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException itaE)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), itaE.Message);
                throw itaE;
            }
            catch (System.SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            // The returned message has recipient, subject, HTML body and sender set, but no SMTP
            // server, which the caller must provide.
            return myMailMessage;
        }
        /// <summary>
        /// Get forget password user
        /// </summary>
        /// <param name="strUserNameOrEmail">User Name Or Email</param>
        /// <param name="isUserName">true:User Name;false:Email</param>
        /// <returns>User</returns>
        public User GetForgetPasswordUser(string strUserNameOrEmail, bool isUserName)
        {
            // Runs without a transaction. It throws enumUserNotExist for an unknown name or email
            // before the lookup below runs.
            IsValidForPassword(strUserNameOrEmail, isUserName);

            UserAccess objUserAccess = new UserAccess(m_objDbProvider);

            DataResultTable drtUser = null;
            if (isUserName)
            {
                drtUser = objUserAccess.SelectByUserName(strUserNameOrEmail);
            }
            else
            {
                drtUser = objUserAccess.SelectByEmail(strUserNameOrEmail);
            }

            // Throws the login-style invalid-credentials code if the lookup comes back null or
            // empty, for example when the row is gone between the existence check and this query.
            if (drtUser == null || drtUser.GetRows().Count <= 0)
            {
                throw new ITAException(EnumITAException.enumUserNameOrPasswordInvalidAtLogin);
            }

            // Asserts that fewer than two rows matched, whether the lookup was by user name or by
            // email; the row at index 0 is used only after this passes.
            AssertHelper.Assert(drtUser.GetRows().Count < 2, "User Name should be unique.");

            DataResultRow drrUser = drtUser.GetRow(0);

            // Builds the User with the same column mapping as the list methods, including the
            // stored password column as read from the row.
            User user = new User(drrUser.GetInt32(UserAccess.UserId),
                                drrUser.GetString(UserAccess.UserName),
                                drrUser.GetString(UserAccess.Password),
                                drrUser.GetString(UserAccess.Email),
                                drrUser.GetString(UserAccess.Address),
                                drrUser.GetString(UserAccess.Telephone),
                                drrUser.GetString(UserAccess.Cellphone),
                                drrUser.GetString(UserAccess.Description),
                                drrUser.GetBoolean(UserAccess.IsActive),
                drrUser.GetString(UserAccess.LastTreePath),
                drrUser.GetInt32(UserAccess.CurrentProjectId),
                drrUser.GetBoolean(UserAccess.IsAdmin),                                    
                                m_objDbProvider);

            return user;
        }

        /// <summary>
        /// Validate fields
        /// </summary>
        /// <param name="strUserName">User Name</param>
        /// <param name="strPassword">Password</param>
        /// <param name="strEmail">Email</param>
        /// <param name="strAddress">Address</param>
        /// <param name="strTelephone">Telephone</param>
        /// <param name="strCellphone">Cellphone</param>
        /// <param name="strDescription">Description</param>
        private void ValidateFields(string strUserName, string strPassword, string strEmail,
            string strAddress, string strTelephone, string strCellphone, string strDescription)
        {
            // Checks run in this fixed order and the first failure wins; for example, an empty
            // name with a malformed email reports enumUserNameEmpty, and the email is never
            // checked.
            IsValidUserName(strUserName);

            IsValidPassword(strPassword);

            IsValidEmail(strEmail);

            IsValidAddress(strAddress);

            IsValidTelephone(strTelephone);

            IsValidCellphone(strCellphone);

            IsValidDescription(strDescription);
        }

        /// <summary>
        /// Validate User Name
        /// </summary>
        /// <param name="strUserName">User Name</param>
        private void IsValidUserName(string strUserName)
        {
            // Null and empty both map to enumUserNameEmpty; whitespace-only input arrives here as
            // empty because AddUser trims the name first.
            if (strUserName == null || strUserName == "")
            {
                throw new ITAException(EnumITAException.enumUserNameEmpty);
            }

            // The length check comes before the database lookups, so an overlong name fails
            // without querying users or groups.
            if (!Common.CheckLenIsNotLargerThan256(strUserName))
            {
                throw new ITAException(EnumITAException.enumUserNameLengthError);
            }

            // Any existing user row with this name counts as a clash, since IsNameUsedByOther
            // excludes no user id.
            if (IsNameUsedByOther(strUserName))
            {
                throw new ITAException(EnumITAException.enumUserNameExist);
            }
            // User names and group names share one namespace, so a new user cannot take a name a
            // group already uses.
            if(IsUserNameExistInGroups(strUserName))
            {
                throw new ITAException(EnumITAException.enumUserNameSameAsGroup);
            }
        }

        /// <summary>
        /// Validate Password
        /// </summary>
        /// <param name="strPassword">Password</param>
        private void IsValidPassword(string strPassword)
        {
            // Only the length helper runs, so an empty password is not rejected by this method.
            if (!Common.CheckLenIsNotLargerThan32(strPassword))
            {
                throw new ITAException(EnumITAException.enumUserPasswordLengthError);
            }
        }

        /// <summary>
        /// Validate Email
        /// </summary>
        /// <param name="strEmail">Email</param>
        private void IsValidEmail(string strEmail)
        {
            // Same empty, length, format and existing-row order as the reset-path email check,
            // except that here an existing row is an error instead of a requirement.
            if (strEmail == null || strEmail == "")
            {
                throw new ITAException(EnumITAException.enumUserEmailEmpty);
            }

            if (!Common.CheckLenIsNotLargerThan256(strEmail))
            {
                throw new ITAException(EnumITAException.enumUserEmailLengthError);
            }

            // Format is checked only after emptiness and length, so Common.IsValidEmail never
            // receives an empty or overlong value from this path.
            if (!Common.IsValidEmail(strEmail))
            {
                throw new ITAException(EnumITAException.enumUserEmailFormatError);
            }

            // An email already on any user row is rejected, which is what keeps email lookups in
            // the reset methods pointing at a single account.
            if (IsEmailUsedByOther(strEmail))
            {
                throw new ITAException(EnumITAException.enumUserEmailExist);
            }
        }

        /// <summary>
        /// Validate Address
        /// </summary>
        /// <param name="strAddress">Address</param>
        private void IsValidAddress(string strAddress)
        {
            // Address has only a length rule, with no emptiness or format check.
            if (!Common.CheckLenIsNotLargerThan512(strAddress))
            {
                throw new ITAException(EnumITAException.enumUserAddressLengthError);
            }
        }

        /// <summary>
        /// Validate Telephone
        /// </summary>
        /// <param name="strTelephone">Telephone</param>
        private void IsValidTelephone(string strTelephone)
        {
            // Length is checked first, then format through Common.IsValidPhone; the cellphone
            // check below uses the same two helpers with its own error codes.
            if (!Common.CheckLenIsNotLargerThan64(strTelephone))
            {
                throw new ITAException(EnumITAException.enumUserTelephoneLengthError);
            }

            // Format failures report a telephone-specific code, so the UI can tell it apart from
            // the cellphone error.
            if (!Common.IsValidPhone(strTelephone))
            {
                throw new ITAException(EnumITAException.enumUserTelephoneFormatError);
            }
        }

        /// <summary>
        /// Validate Cellphone
        /// </summary>
        /// <param name="strCellphone">Cellphone</param>
        private void IsValidCellphone(string strCellphone)
        {
            // Same rules as the telephone, reported with the cellphone length and format codes.
            if (!Common.CheckLenIsNotLargerThan64(strCellphone))
            {
                throw new ITAException(EnumITAException.enumUserCellPhoneLengthError);
            }

            if (!Common.IsValidPhone(strCellphone))
            {
                throw new ITAException(EnumITAException.enumUserCellPhoneFormatError);
            }
        }

        /// <summary>
        /// Validate Description
        /// </summary>
        /// <param name="strDescription">Description</param>
        private void IsValidDescription(string strDescription)
        {
            // Description shares the address's length helper and, like it, has no other rule.
            if (!Common.CheckLenIsNotLargerThan512(strDescription))
            {
                throw new ITAException(EnumITAException.enumUserDescriptionLengthError);
            }
        }



        
        /// <summary>
        /// Check if this userName is used by other user 
        /// </summary>
        /// <param name="strUserName">User Name</param>
        /// <returns>bool</returns>
        public bool IsNameUsedByOther(string strUserName)
        {
            // Starts as true and becomes false only when the lookup returns null or no rows; one
            // or more matching rows leave it true.
            bool bIsNameUsedByOther = true;
            UserAccess objUserAccess = new UserAccess(m_objDbProvider);

            DataResultTable drtUsers = objUserAccess.SelectByUserName(strUserName);
            // A null table is treated the same as an empty one, so a lookup that returns nothing
            // never counts as a clash.
            if (drtUsers == null || drtUsers.GetRows().Count <= 0)
            {
                bIsNameUsedByOther = false;
            }
            return bIsNameUsedByOther;
        } 

        /// <summary>
        /// Check if this User Name is used by other group names
        /// </summary>
        /// <param name="strUserName">User Name</param>
        /// <returns>bool</returns>
        private bool IsUserNameExistInGroups(string strUserName)
        {
            // Delegates to Groups with the same provider, so within AddUser the group-name lookup
            // runs in the same serializable transaction as the user checks.
            Groups objGroups = new Groups(m_objDbProvider);
            return objGroups.IsNameUsedByOther(strUserName);
        }

        /// <summary>
        /// Check Whether this Email is used or not
        /// </summary>
        /// <param name="strEmail">Email</param>
        private bool IsEmailUsedByOther(string strEmail)
        {
            UserAccess objUserAccess = new UserAccess(m_objDbProvider);

            // Returns true when at least one user row has this email, and false when the result is
            // null or empty.
            DataResultTable drtUser = objUserAccess.SelectByEmail(strEmail);
            if (drtUser == null || drtUser.GetRows().Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Valid for reset password
        /// </summary>
        /// <param name="strUserNameOrEmail">User Name Or Email</param>
        /// <param name="isUserName">true:User Name;false:Email</param>
        private void IsValidForPassword(string strUserNameOrEmail, bool isUserName)
        {
            // Chooses between the user-name and email rules; both reject empty, overlong or
            // unknown input with an ITAException before any reset work starts.
            if(isUserName)
            {
                IsValidUserNameForPssword(strUserNameOrEmail);
            }
            else
            {
                IsValidUserEmailForPassword(strUserNameOrEmail);
            }
        }

        /// <summary>
        /// Check if the specified user name is valid for reset password.
        /// </summary>
        /// <param name="strUserName">User Name</param>
        private void IsValidUserNameForPssword(string strUserName)
        {
            // Unlike AddUser, the reset paths do not trim, so a name typed with surrounding spaces
            // is checked as given.
            if (strUserName == null || strUserName == "")
            {
                throw new ITAException(EnumITAException.enumUserNameEmpty);
            }

            if (!Common.CheckLenIsNotLargerThan256(strUserName))
            {
                throw new ITAException(EnumITAException.enumUserNameLengthError);
            }

            // This reverses the registration check: here the name must already exist, and a
            // missing one raises enumUserNotExist.
            if (!IsNameUsedByOther(strUserName))
            {
                throw new ITAException(EnumITAException.enumUserNotExist);
            }
        }

        /// <summary>
        /// Check if the specified email is valid for reset password.
        /// </summary>
        /// <param name="strEmail">Email</param>
        private void IsValidUserEmailForPassword(string strEmail)
        {
            // The email is validated for format before existence, so a malformed address reports a
            // format error rather than a missing user.
            if (strEmail == null || strEmail == "")
            {
                throw new ITAException(EnumITAException.enumUserEmailEmpty);
            }

            if (!Common.CheckLenIsNotLargerThan256(strEmail))
            {
                throw new ITAException(EnumITAException.enumUserEmailLengthError);
            }

            if (!Common.IsValidEmail(strEmail))
            {
                throw new ITAException(EnumITAException.enumUserEmailFormatError);
            }

            // The address must belong to an existing user; otherwise enumUserNotExist is thrown,
            // the same code as for an unknown user name.
            if (!IsEmailUsedByOther(strEmail))
            {
                throw new ITAException(EnumITAException.enumUserNotExist);
            }
        }

    }
}
