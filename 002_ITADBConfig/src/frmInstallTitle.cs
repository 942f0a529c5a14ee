/*
 * Runs the database and web setup as soon as the form loads, logging each step into the read-only
 * text box through publicFun. InstallITA drives the sequence: it gets connection details from a
 * dialog, then CreateDB either creates and seeds a new database or updates a recognised existing
 * one, and after that permissions, the web site and the install config are set up in turn. If a
 * later step fails and the database was newly created, it is dropped again. The shared field
 * returnvalue records the outcome (0 cancel, 1 finish, 2 retry), and the single button acts on it
 * in Button2_Click.
 */
namespace ITADBConfig;

using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public partial class frmInstallTitle
{
    /// <summary>
    /// Button2_Click reads this value: 1 closes with OK, 0 closes with Cancel, and 2 re-runs
    /// InstallITA; InstallITA sets it back to 0 at its start.
    /// </summary>
    private int returnvalue = 0;          //the button return value

    /// <summary>
    /// blnCheckDatabase matches this tag against ITA_GeneralConfiguration, and
    /// setDatabaseSystemInfo writes it there when a database is created.
    /// </summary>
    private string ITADBTag = "Dynamsoft.ITA";
    /// <summary>
    /// blnCheckDatabase uses this as the upper bound of the accepted version range, with '3.0.0' as
    /// the lower bound; both are compared as trimmed strings in SQL.
    /// </summary>
    private string DBVersion = "3.3.0";       //The database version this should use. 
    /// <summary>
    /// Holds the integer form of publicFun.authenticationType; every call that opens a connection
    /// casts it back.
    /// </summary>
    private int authentication = 0;
    /// <summary>
    /// These connection settings are copied from frmInputDbInfo once the user confirms it, and all
    /// later connections are built from them.
    /// </summary>
    private string strUser = "";
    private string strPwd = "";
    private string strLoginPwd = "";
    private string strDatabaseServer = "";
    private string strDatabase = "";
    private bool blnDeleteDb = false;
    private string StrAdminPwd = "";
    /// <summary>
    /// The caller fills these public fields before the form loads; szInst goes to GrantPermissions,
    /// CreateWeb and writeInstallConfig, and a non-empty szDbase is stored by setSerialNumber.
    /// </summary>
    public string szSrcDir;
    public string szSupport;
    public string szInst;
    public string szDbase;
    private string WebsiteName;
    private string WebVirtualDir;
    /// <summary>
    /// CreateDB sets this to true on the create path and false on the update path; InstallITA drops
    /// the database after a later failure only when it is true, so an existing database is left in
    /// place.
    /// </summary>
    private bool isCreateNewDatabase;  //Is user choose create a new database  or update a exist database.

    public frmInstallTitle() : base()
    {
        // The handler is attached before InitializeComponent, and the whole installation starts
        // from the Load event.
        base.Load += Title_Load;
        InitializeComponent();
    }

    private void Title_Load(Object sender, EventArgs e)
    {
        //*************************************************************
        //
        //  Purpose:    Main program.
        //
        //*************************************************************
        InstallITA();
    }

    /// <summary>
    /// Each step runs only if the one before it succeeded, and the method returns 0 on every path;
    /// callers learn the outcome from returnvalue and the button caption instead.
    /// </summary>
    private int InstallITA()
    {
        int fInstallMain = default;
        returnvalue = 0;
        // Clears the log and sends it to TextBox1 before any step writes to it.
        publicFun.strLogInfoString = "";
        publicFun.showinfoobj = TextBox1;
        publicFun.setLogInfo("Dynamsoft Issue Tracking Anywhere Installation is configuring your system, please wait.");
        // The button stays disabled while work runs, so it cannot act on a stale returnvalue; each
        // exit path enables it again.
        btnOK.Enabled = false;
        // DoEvents and Show let the window paint before the modal dialog opens over it.
        Application.DoEvents();
        Show();

        frmInputDbInfo frmTemp = new frmInputDbInfo();
        frmTemp.Text = "Create Database";
        // The dialog is opened with operatType 0 and titled for database creation.
        frmTemp.operatType = 0;
        if (frmTemp.ShowDialog(this) == DialogResult.OK)
        {
            frmInputDbInfo frm = frmTemp;
            strDatabase = frm.strDatabase;
            strDatabaseServer = frm.strDatabaseServer;
            strPwd = frm.strPwd;
            strUser = frm.strUser;
            authentication = frm.authentication;
            // The global authentication type is also stored, because writeInstallConfig later
            // reads it from publicFun rather than from this form.
            publicFun.dbAuthectication = (publicFun.authenticationType)frm.authentication;
            frm = null;
        }
        else
        {
            publicFun.setLogInfo("Canceling Dynamsoft Issue Tracking Anywhere Installation!");
            btnOK.Text = "Cancel";
            btnOK.Enabled = true;
            return 0;
        }
        // CreateDB returns 0 for cancel, 1 for success and 2 for retry; on 0, returnvalue stays 0,
        // so pressing the button closes the form with Cancel.
        int intCreteateRetvalue = CreateDB(this);
        if (intCreteateRetvalue == 0)
        {
            btnOK.Text = "Cancel";
            btnOK.Enabled = true;
            return 0;
        }
        else if (intCreteateRetvalue == 2)
        {
            // The log is cleared so that only the retry prompt shows, and returnvalue 2 makes the
            // button run InstallITA again.
            publicFun.strLogInfoString = "";
            publicFun.showinfoobj = TextBox1;
            publicFun.setLogInfo("Please press Retry button to retry installation.");
            btnOK.Text = "Retry";
            btnOK.Enabled = true;
            returnvalue = 2;
            return 0;
        }

        string strALLRead = ""; //Used for save user isread all right,iusr ,==everyone;
        // GetIISProcessUser fills strALLRead by reference, and GrantPermissions consumes that
        // value in the next step.
        if (!publicFun.GetIISProcessUser(false, ref strALLRead))
        {
            if (isCreateNewDatabase == true)
            {
                // A fresh connection is opened for the drop because CreateDB has already closed
                // its own.
                publicFun.blnDeleteDb(this, publicFun.getSqlConnection(this, (publicFun.authenticationType)authentication, strDatabaseServer, strUser, strPwd), strDatabase);
            }
            btnOK.Text = "Cancel";
            btnOK.Enabled = true;
            return 0;
        }

        if (!publicFun.GrantPermissions(this, strALLRead, szInst))
        {
            if (isCreateNewDatabase == true)
            {
                publicFun.blnDeleteDb(this, publicFun.getSqlConnection(this, (publicFun.authenticationType)authentication, strDatabaseServer, strUser, strPwd), strDatabase);
            }
            btnOK.Text = "Cancel";
            btnOK.Enabled = true;
            return 0;
        }

        //create web
        var webconfig = new SetupWeb();
        // On success, the web site name and virtual directory are read back from publicFun, where
        // CreateWeb is expected to leave them.
        if (webconfig.CreateWeb(this, szSrcDir, szSupport, szInst, szDbase))
        {
            WebsiteName = publicFun.webhostName;
            WebVirtualDir = publicFun.WebVirtualDir;
        }
        else
        {
            if (isCreateNewDatabase == true)
            {
                publicFun.blnDeleteDb(this, publicFun.getSqlConnection(this, (publicFun.authenticationType)authentication, strDatabaseServer, strUser, strPwd), strDatabase);
            }
            btnOK.Text = "Cancel";
            btnOK.Enabled = true;
            return 0;
        }

        // writeInstallConfig's result becomes returnvalue, so only a result of 1 lets the button
        // finish with OK.
        returnvalue = publicFun.writeInstallConfig(publicFun.dbAuthectication, strDatabaseServer, strDatabase, WebsiteName, WebVirtualDir, szInst, 0);
        if (returnvalue == 1)
        {
            publicFun.setLogInfo("Please press Finish button to finish installation.");

            // The success result is saved here, and it is saved again when the Finish button is
            // pressed.
            publicFun.SaveResult("1");

            btnOK.Text = "Finish";
        }
        else
        {
            publicFun.setLogInfo("Please press Cancel button to cancel installation.");
            if (isCreateNewDatabase == true)
            {
                publicFun.blnDeleteDb(this, publicFun.getSqlConnection(this, (publicFun.authenticationType)authentication, strDatabaseServer, strUser, strPwd), strDatabase);
            }
            btnOK.Text = "Cancel";

            publicFun.SaveResult("0");
        }

        // The button is enabled on both branches so the user can finish or cancel.
        btnOK.Enabled = true;
        return fInstallMain;
    }

    /// <summary>
    /// Opens its own connection and returns 0 (cancel), 1 (success) or 2 (retry). blnCheckDatabase
    /// picks the path: 0 cancel, 1 create, 2 retry, 3 update. On create, the user picks a
    /// collation, then the database is created and seeded.
    /// </summary>
    private int CreateDB(Form Hwnd)
    {
        SqlConnection conn = publicFun.getSqlConnection(this, (publicFun.authenticationType)authentication, strDatabaseServer, strUser, strPwd);
        // A null connection means getSqlConnection could not connect, and this is treated as
        // cancel.
        if (conn == null)
            return 0;

        if (!publicFun.CheckSQLRequirements(Hwnd, conn))
        {
            closeConnection(conn);
            return 0;
        }

        int retValue = default;
        object tempObj = blnCheckDatabase(conn);
        // Set before the check, so every path except update treats the database as new.
        isCreateNewDatabase = true;
        // ObjectType.ObjTst returns 0 when the two values are equal, so each branch tests for one
        // specific return code.
        if (ObjectType.ObjTst(tempObj, 0, false) == 0)
        {
            closeConnection(conn);
            return 0;
        }
        else if (ObjectType.ObjTst(tempObj, 1, false) == 0)
        {
            string strSelectDescription = "";
            // The master database's collation is used as the default selection; an empty result
            // means the query failed and the install is cancelled.
            string strCollactionName = getCurrentCollation(conn);
            if (strCollactionName.Equals(""))
            {
                closeConnection(conn);
                return 0;
            }
            DataTable selectCollection = getDatabaseCollation(conn);
            if (selectCollection == null)
            {
                closeConnection(conn);
                return 0;
            }
            // The description is looked up so the dialog can show the current default; if no row
            // matches, it gets an empty string.
            strSelectDescription = getCollationDescription(selectCollection, strCollactionName);
            var collationDialog = new frmSelectDatabaseCollation();
            collationDialog.selectDescription = strSelectDescription;
            collationDialog.selectCollection = selectCollection;
            collationDialog.selectName = strCollactionName;
            if (collationDialog.ShowDialog(this) == DialogResult.OK)
            {
                strCollactionName = collationDialog.selectName;
                strSelectDescription = collationDialog.selectDescription;
            }
            else
            {
                closeConnection(conn);
                return 0;
            }

            Application.DoEvents();
            // blnCreateDb returns 1 on success, 0 for cancel and 2 for retry, matching CreateDB's
            // own codes.
            tempObj = blnCreateDb(conn, strCollactionName);
            if (ObjectType.ObjTst(tempObj, 0, false) == 0)
            {
                closeConnection(conn);
                return 0;
            }
            else if (ObjectType.ObjTst(tempObj, 2, false) == 0)
            {
                closeConnection(conn);
                return 2;
            }
            // The init script runs inside the new database because blnCreateDb switched to it with
            // use.
            if (!ExecSql(conn))
            {
                closeConnection(conn);
                // Here the connection is closed before the drop, so the drop opens a new one; the
                // branches below drop first on the still-open connection and close it afterwards.
                publicFun.blnDeleteDb(this, publicFun.getSqlConnection(this, (publicFun.authenticationType)authentication, strDatabaseServer, strUser, strPwd), strDatabase);
                return 0;
            }
            if (!setDatabaseSystemInfo(conn))
            {
                publicFun.blnDeleteDb(this, conn, strDatabase);
                closeConnection(conn);
                return 0;
            }
            // The serial number is written only when szDbase is non-empty.
            if (szDbase.Length > 0)
            {   //if the serial number is valid,save it to database.
                if (!setSerialNumber(conn, szDbase))
                {
                    publicFun.blnDeleteDb(this, conn, strDatabase);
                    closeConnection(conn);
                    return 0;
                }
            }
            // SetLoginUser's result is converted to an int and returned, so it must follow the
            // same 0/1/2 codes; 0 drops the new database through a fresh connection, since conn is
            // closed by then.
            tempObj = publicFun.SetLoginUser(Hwnd, conn, (publicFun.authenticationType)authentication, strDatabase, 0);
            closeConnection(conn);
            if (ObjectType.ObjTst(tempObj, 0, false) == 0)
            {
                publicFun.blnDeleteDb(this, publicFun.getSqlConnection(this, (publicFun.authenticationType)authentication, strDatabaseServer, strUser, strPwd), strDatabase);
            }
            return Conversions.ToInteger(tempObj);
        }
        else if (ObjectType.ObjTst(tempObj, 2, false) == 0)
        {
            closeConnection(conn);
            return 2;
        }
        else if (ObjectType.ObjTst(tempObj, 3, false) == 0)
        {
            // Update path: the database already exists, so none of the later failure handling in
            // InstallITA will drop it.
            isCreateNewDatabase = false;
            if (updateDatabase(conn, strDatabase))
            {
                tempObj = publicFun.SetLoginUser(Hwnd, conn, (publicFun.authenticationType)authentication, strDatabase, 0);
                closeConnection(conn);
                return Conversions.ToInteger(tempObj);
            }
            else
            {
                return 0;
            }
        }
        return retValue;
    }

    /// <summary>
    /// Reads the embedded ITADBUpdate.sql, whose resource name is the assembly name plus "." plus
    /// the file name. It splits the script into batches at lines that hold only GO and runs each
    /// batch on conn in the target database, stopping at the first batch that fails.
    /// </summary>
    private bool updateDatabase(SqlConnection conn, string strDatabase)
    {
        string strTemp = default;
        bool blnReturn = false;
        try
        {
            string filename = "ITADBUpdate.sql";
            Assembly asm = Assembly.GetExecutingAssembly();
            Stream stm = asm.GetManifestResourceStream(asm.GetName().Name + "." + filename);
            var reader = new StreamReader(stm);
            publicFun.setLogInfo("Update database object ... Begin.");
            bool goTag = false;
            // Closing brackets in the name are doubled so the name stays inside one bracketed
            // identifier; for example a]b becomes [a]]b].
            string strMasterSql = "use [" + strDatabase.Replace("]", "]]") + "]";
            var cmd = new SqlCommand(strMasterSql, conn);
            cmd.ExecuteNonQuery();
            string sTemp = reader.ReadToEnd();
            // Splitting on \r and then removing \n from each piece turns CRLF text into plain
            // lines.
            string[] sArray = Strings.Split(sTemp, "\r", -1, 0);
            sTemp = "";
            reader.Close();
            cmd = new SqlCommand();
            cmd.CommandText = "use [" + this.strDatabase.Replace("]", "]]") + "]";
            cmd.CommandType = CommandType.Text;
            cmd.Connection = conn;
            cmd.ExecuteNonQuery();
            string encryptionTag = "----- WITH ENCRYPTION";
            for (long i = 0L, loopTo = Information.UBound(sArray, 1); i <= loopTo; i = checked(i + 1L))
            {
                string dMsgRead = sArray[checked((int)i)];
                dMsgRead = Strings.Replace(dMsgRead, "\n", "", 1, -1, 0);
                if (dMsgRead != null)
                {
                    // A line that starts with the commented marker, compared case-sensitively,
                    // becomes an active WITH ENCRYPTION clause; for example "----- WITH
                    // ENCRYPTION" becomes "WITH ENCRYPTION".
                    if (dMsgRead.Length >= encryptionTag.Length && Operators.CompareString(dMsgRead.Substring(0, encryptionTag.Length), encryptionTag, false) == 0)
                    {
                        dMsgRead = dMsgRead.Replace(encryptionTag, "WITH ENCRYPTION");
                    }

                    // GO is matched after trimming and ignoring case; it ends the current batch
                    // and is never sent to the server.
                    if (dMsgRead.ToUpper().Trim().Equals("GO"))
                    {
                        goTag = true;
                    }
                    else
                    {
                        strTemp = strTemp + "\r\n" + dMsgRead;
                    }
                }

                else
                {  // dMsgRead is null
                    // A null line also ends the batch; Strings.Replace returns null when the piece
                    // it is given is empty.
                    goTag = true;
                }

                // The batch is also flushed at the last piece, so a script that does not end with
                // GO still has its final batch run.
                if (goTag | (i == Information.UBound(sArray, 1)))
                {
                    // Batches that hold only whitespace are skipped.
                    if (!strTemp.Trim().Equals(""))
                    {
                        try
                        {
                            cmd = new SqlCommand();
                            cmd.CommandText = strTemp;
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = conn;
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // The first failing batch ends the update and returns false; batches
                            // that already ran stay applied.
                            ProjectData.SetProjectError(ex);
                            publicFun.setLogInfo("Error updating database object:" + ex.Message);
                            dMsgRead = null;
                            blnReturn = false;
                            ProjectData.ClearProjectError();
                            return blnReturn;
                        }
                    }

                    // The flag and buffer are reset after every flush, whether or not the batch
                    // ran.
                    goTag = false;
                    strTemp = "";
                }
            }

            publicFun.setLogInfo("Update database object ... Succeed.");
            blnReturn = true;
        }
        catch (Exception ex)
        {
            // The outer catch handles errors outside batch execution, such as a missing resource
            // stream, which makes the StreamReader constructor throw.
            ProjectData.SetProjectError(ex);
            Interaction.MsgBox(ex.Message, 0, "Error");
            publicFun.setLogInfo("Update database object ... Failed.");
            publicFun.setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
            blnReturn = false;
            ProjectData.ClearProjectError();
        }

        return blnReturn;
    }

    /// <summary>
    /// Returns the collation of the master database, or an empty string when no row comes back or
    /// the query throws; CreateDB treats the empty string as cancel.
    /// </summary>
    private string getCurrentCollation(SqlConnection conn)
    {

        string retString;
        try
        {
            string selectCommandText = "SELECT DatabasePROPERTYEX(N'master', N'Collation')  as name";
            var sqlDb = new SqlDataAdapter();
            var comboxSource = new DataSet();
            sqlDb.SelectCommand = new SqlCommand(selectCommandText, conn);
            sqlDb.Fill(comboxSource);
            if (comboxSource.Tables[0].Rows.Count > 0)
            {
                retString = Conversions.ToString(comboxSource.Tables[0].Rows[0]["name"]);
            }
            else
            {
                retString = "";
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            MessageBox.Show(this, ex.Message, "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
            retString = "";
            ProjectData.ClearProjectError();
        }

        return retString;
    }

    /// <summary>
    /// Returns 1 if no database has the name. Otherwise a second query returns 1 when the
    /// ITA_GeneralConfiguration table is missing or has no row with the tag and a version in range,
    /// and 0 when such a row exists. A 1 here asks the user, and Yes maps to 2 (retry) and No to 0
    /// (cancel); a 0 maps to 3 (update). Exceptions return 0.
    /// </summary>
    private int blnCheckDatabase(SqlConnection conn)
    {
        int retValue;
        try
        {
            string cmdString1 = "SELECT * FROM sysDatabases WHERE name = @name";
            string cmdString = "SET NOCOUNT ON\r\nIF NOT EXISTS(SELECT * FROM [" + strDatabase.Trim().Replace("]", "]]") + "].dbo.sysobjects WHERE name ='ITA_GeneralConfiguration')\r\nBEGIN\r\nSELECT 1 AS result\r\nEnd\r\nELSE\r\nBEGIN\r\nDECLARE @ROW INT\r\nSELECT @ROW=COUNT(*) FROM [" + strDatabase.Trim().Replace("]", "]]") + "].dbo.ITA_GeneralConfiguration WHERE rtrim(ltrim(ITADBTag)) = '" + ITADBTag + "'  and rtrim(ltrim(DBVersion)) >= '3.0.0' and rtrim(ltrim(DBVersion)) <= '" + DBVersion + "'\r\nIF @ROW>0\r\nSELECT 0 AS result\r\nELSE\r\nSELECT 1 AS result\r\nEnd\r\n";
            var sqlDb = new SqlDataAdapter();
            var ds = new DataSet();
            sqlDb.SelectCommand = new SqlCommand(cmdString1, conn);
            // The existence check passes the name as a parameter and does not trim it, while the
            // second query uses the trimmed, bracket-escaped name.
            sqlDb.SelectCommand.Parameters.AddWithValue("@name", strDatabase);
            sqlDb.Fill(ds);
            if (ds.Tables[0].Rows.Count > 0)
            {
                publicFun.setLogInfo("Searching for the existing Dynamsoft Issue Tracking Anywhere database ... Find.");

                sqlDb = new SqlDataAdapter();
                ds = new DataSet();
                sqlDb.SelectCommand = new SqlCommand(cmdString, conn);
                sqlDb.Fill(ds);
                // The batch always selects exactly one value, so the first cell of the first row
                // holds the result.
                int db = Conversions.ToInteger(ds.Tables[0].Rows[0][0]);
                if (db == 1)
                {
                    string errInfo = "The database '" + strDatabase + "' is not Dynamsoft Issue Tracking Anywhere system database." + "\r\n" + "The Installation will be cancelled.";
                    publicFun.setLogInfo(errInfo);
                    db = (int)MessageBox.Show(errInfo + "\r\nDo you want to try again?", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (db == (int)DialogResult.Yes)
                    {
                        retValue = 2;      //retry 
                        return retValue;
                    }
                    else if (db == (int)DialogResult.No)
                    {
                        retValue = 0;
                        return retValue;
                    }
                }

                // Reached only when the second query found a matching tag and version row.
                retValue = 3;        //update;
            }
            else
            {
                return 1;       //create
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            publicFun.setLogInfo("Checking database  ... Failed.");
            publicFun.setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
            MessageBox.Show(this, ex.Message, "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
            retValue = 0;
            ProjectData.ClearProjectError();
        }

        return retValue;
    }

    /// <summary>
    /// Finds the description for a collation name in the table from getDatabaseCollation by using a
    /// DataView row filter; it returns an empty string when nothing matches or the filter throws.
    /// </summary>
    private string getCollationDescription(DataTable table, string strCollationName)
    {
        string retString;
        try
        {
            string filter = "name ='" + strCollationName + "'";
            var view = new DataView(table);
            view.RowFilter = filter;
            if (view.Count > 0)
            {
                retString = Conversions.ToString(view[0]["description"]);
            }
            else
            {
                retString = "";
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            retString = "";
            ProjectData.ClearProjectError();
        }

        return retString;
    }

    /// <summary>
    /// Lists every collation the server offers, with name and description, sorted by description
    /// for the selection dialog; it returns null after showing the error when the query fails.
    /// </summary>
    private DataTable getDatabaseCollation(SqlConnection conn)
    {
        DataTable retTable;
        try
        {
            string selectCommandText = "SELECT name, description FROM ::fn_helpcollations()  ORDER BY description";
            var sqlDb = new SqlDataAdapter();
            var comboxSource = new DataSet();
            sqlDb.SelectCommand = new SqlCommand(selectCommandText, conn);
            sqlDb.Fill(comboxSource);
            retTable = comboxSource.Tables[0];
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            MessageBox.Show(this, ex.Message, "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.OK, MessageBoxIcon.Error);
            retTable = null;
            ProjectData.ClearProjectError();
        }

        return retTable;
    }

    /// <summary>
    /// Builds, for example, CREATE Database [ITA] COLLATE Latin1_General_CI_AS, omitting COLLATE
    /// when the name is empty, and then switches to the new database. It returns 1 on success; on
    /// failure it asks the user, and Yes gives 2 (retry), No gives 0 (cancel), and any other answer
    /// gives -1.
    /// </summary>
    private int blnCreateDb(SqlConnection conn, string strCollectionName)
    {
        int retValue;
        try
        {
            // A null collation is treated like an empty one, so the server default applies.
            if (strCollectionName == null)
            {
                strCollectionName = "";
            }

            string cmdString = "CREATE Database [" + strDatabase.Replace("]", "]]") + "]";
            if (!strCollectionName.Equals(""))
            {
                cmdString = cmdString + " COLLATE " + strCollectionName;
            }

            var cmd = new SqlCommand(cmdString, conn);
            cmd.ExecuteNonQuery();
            cmdString = "use [" + strDatabase.Replace("]", "]]") + "]";
            cmd = new SqlCommand(cmdString, conn);
            cmd.ExecuteNonQuery();
            publicFun.setLogInfo("Creating database ... Succeed.");
            retValue = 1;
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            publicFun.setLogInfo("Creating database ... Failed.");
            publicFun.setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
            int answer = (int)MessageBox.Show(this, ex.Message + "\r\nDo you want to try again?", "Dynamsoft Issue Tracking Anywhere", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            ProjectData.ClearProjectError();
            if (answer == (int)DialogResult.Yes) // Yes
            {
                retValue = 2;       //Retry
                return retValue;
            }
            else if (answer == (int)DialogResult.No) // No
            {
                retValue = 0;       //Cancel
                return retValue;
            }
            else
            {
                return -1;
            }
        }

        return retValue;
    }


    /// <summary>
    /// Dispatches on returnvalue. Only values 1 and 0 close the form, and each saves the matching
    /// result first; value 2 runs the installation again in the same window.
    /// </summary>
    private void Button2_Click(Object sender, EventArgs e)
    {
        if (returnvalue == 1)
        {
            DialogResult = DialogResult.OK;
            publicFun.SaveResult("1");
            Close();
        }
        else if (returnvalue == 0)
        {
            DialogResult = DialogResult.Cancel;
            publicFun.SaveResult("0");
            Close();
        }
        else if (returnvalue == 2)
        {
            InstallITA();
        }
    }

    /// <summary>
    /// Works like updateDatabase but runs the embedded ITADBInit.sql on the create path, logging
    /// success or failure as database object creation.
    /// </summary>
    private bool ExecSql(SqlConnection conn)
    {
        string strTemp = default;
        bool blnReturn = false;
        try
        {
            string filename = "ITADBInit.sql";
            Assembly asm = Assembly.GetExecutingAssembly();
            Stream stm = asm.GetManifestResourceStream(asm.GetName().Name + "." + filename);
            var reader = new StreamReader(stm);
            bool goTag = false;
            string sTemp = reader.ReadToEnd();
            string[] sArray = Strings.Split(sTemp, "\r", -1, 0);
            sTemp = "";
            reader.Close();
            var cmd = new SqlCommand();
            cmd.CommandText = "use [" + strDatabase.Replace("]", "]]") + "]";
            cmd.CommandType = CommandType.Text;
            cmd.Connection = conn;
            cmd.ExecuteNonQuery();
            string encryptionTag = "----- WITH ENCRYPTION";
            for (long i = 0L, loopTo = Information.UBound(sArray, 1); i <= loopTo; i = checked(i + 1L))
            {
                string dMsgRead = sArray[checked((int)i)];
                dMsgRead = Strings.Replace(dMsgRead, "\n", "", 1, -1, 0);
                if (dMsgRead != null)
                {
                    if (dMsgRead.Length >= encryptionTag.Length && Operators.CompareString(dMsgRead.Substring(0, encryptionTag.Length), encryptionTag, false) == 0)
                    {
                        dMsgRead = dMsgRead.Replace(encryptionTag, "WITH ENCRYPTION");
                    }

                    if (dMsgRead.ToUpper().Trim().Equals("GO"))
                    {
                        goTag = true;
                    }
                    else
                    {
                        strTemp = strTemp + "\r\n" + dMsgRead;
                    }
                }

                else
                {  // dMsgRead is null
                    goTag = true;
                }

                if (goTag | (i == Information.UBound(sArray, 1)))
                {
                    if (!strTemp.Trim().Equals(""))
                    {
                        try
                        {
                            cmd = new SqlCommand();
                            cmd.CommandText = strTemp;
                            cmd.CommandType = CommandType.Text;
                            cmd.Connection = conn;
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            publicFun.setLogInfo("Error creating database object:" + ex.Message);
                            dMsgRead = null;
                            blnReturn = false;
                            ProjectData.ClearProjectError();
                            return blnReturn;
                        }
                    }

                    goTag = false;
                    strTemp = "";
                }
            }

            publicFun.setLogInfo("Creating database object ... Succeed.");
            blnReturn = true;
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            Interaction.MsgBox(ex.Message, 0, "Error");
            publicFun.setLogInfo("Creating database object ... Failed.");
            publicFun.setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
            blnReturn = false;
            ProjectData.ClearProjectError();
        }

        return blnReturn;
    }

    /// <summary>
    /// Writes the tag, the version, the local UTC offset in hours and the current culture's date
    /// and time patterns into the configuration row whose id is '1'.
    /// </summary>
    private bool setDatabaseSystemInfo(SqlConnection conn)
    {
        bool blnReturn;
        try
        {
            string longDateFormat, longTimeFormat;
            double timeZone;
            // The offset is measured in minutes and divided by 60, so UTC+5:30 gives 330 / 60 =
            // 5.5.
            timeZone = DateTime.Now.Subtract(DateTime.UtcNow).TotalMinutes / 60.0d;
            // The DateFormat column gets the culture's short date pattern, and the TimeFormat
            // column gets its long time pattern.
            longDateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            longTimeFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            string cmdString = "update ITA_GeneralConfiguration set  ITADBTag = @ITADBTag, DBVersion = @DBVersion, TimeZone = @TimeZone, DateFormat = @DateFormat, TimeFormat = @TimeFormat" + " where GeneralConfigurationId = '1'";
            var cmd = new SqlCommand();
            cmd.CommandText = cmdString;
            cmd.CommandType = CommandType.Text;
            cmd.Connection = conn;
            cmd.Parameters.AddWithValue("@ITADBTag", ITADBTag);
            cmd.Parameters.AddWithValue("@DBVersion", DBVersion);
            cmd.Parameters.AddWithValue("@TimeZone", timeZone);
            cmd.Parameters.AddWithValue("@DateFormat", longDateFormat);
            cmd.Parameters.AddWithValue("@TimeFormat", longTimeFormat);
            cmd.ExecuteNonQuery();

            blnReturn = true;
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            Interaction.MsgBox(ex.Message, 0, "Error");
            blnReturn = false;
            ProjectData.ClearProjectError();
        }

        return blnReturn;
    }

    /// <summary>
    /// Inserts a license row with LicenseId '1' whose SerialNo value comes from the field szDbase,
    /// and returns false after showing the error if the insert throws.
    /// </summary>
    private bool setSerialNumber(SqlConnection conn, string strSerail)
    {
        bool blnReturn;
        try
        {
            string cmdString;
            SqlCommand cmd;
            cmdString = "INSERT INTO ITA_License(LicenseId, SerialNo) VALUES('1', @SerialNo)";
            cmd = new SqlCommand();
            cmd.CommandText = cmdString;
            cmd.CommandType = CommandType.Text;
            cmd.Connection = conn;
            cmd.Parameters.AddWithValue("@SerialNo", szDbase);
            cmd.ExecuteNonQuery();
            blnReturn = true;
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            Interaction.MsgBox(ex.Message, 0, "Error");
            blnReturn = false;
            ProjectData.ClearProjectError();
        }

        return blnReturn;
    }

    /// <summary>
    /// Closes the connection only when it is non-null and open, and swallows any error from Close;
    /// the returned null is ignored by every caller.
    /// </summary>
    private object closeConnection(SqlConnection conn)
    {
        try
        {
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }

        return null;
    }
}
