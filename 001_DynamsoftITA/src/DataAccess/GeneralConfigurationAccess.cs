/*
 * Reads and writes the general configuration table ITA_GeneralConfiguration through a DbProvider
 * given at construction. The public static strings serve two roles: they are the column names in
 * the statements built here, and they are the aliases of the selected columns, so callers can read
 * result columns by the same fields. Select returns all sixteen listed columns with no filter.
 * Each update method targets one row by its GeneralConfigurationId and sends only the columns it
 * adds as parameters.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    #region Class GeneralConfigurationAccess

    public class GeneralConfigurationAccess
    {
        #region Static

        /// <summary>
        /// Key column; every update method builds its condition from this name and the id argument.
        /// </summary>
        public static string GeneralConfigurationId = "GeneralConfigurationId";
        public static string AttachmentMaxSize = "AttachmentMaxSize";
        public static string IsTimeZoneSameAsMachine = "IsTimeZoneSameAsMachine";
        public static string TimeZone = "TimeZone";
        public static string DateFormat = "DateFormat";
        public static string TimeFormat = "TimeFormat";
        public static string DBVersion = "DBVersion";
        public static string ITADBTag = "ITADBTag";
        public static string IsFirstLogin = "IsFirstLogin";
        public static string PlanType = "PlanType";
        public static string UserCount = "UserCount";
        public static string FreePlanIssueCountLimit = "FreePlanIssueCountLimit";
        /// <summary>
        /// Extra columns Ext1 to Ext4; UpdateTimeout writes its timeout text into Ext1, and Select
        /// reads all four.
        /// </summary>
        public static string Ext1 = "Ext1";
        public static string Ext2 = "Ext2";
        public static string Ext3 = "Ext3";
		public static string Ext4 = "Ext4";

        #endregion
        #region Member

        /// <summary>
        /// Set once by the constructor and used by every select and update; GetDbProvider returns
        /// this same instance to other layers.
        /// </summary>
        private DbProvider m_objDbProvider;

        /// <summary>
        /// Get DbProvider for Other layer
        /// </summary>
        /// <returns></returns>
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Initial the GeneralConfigurationAccess
        /// </summary>
        /// <param name="objDbProvider"></param>
        public GeneralConfigurationAccess(DbProvider objDbProvider)
        {
            this.m_objDbProvider = objDbProvider;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Runs the statement from GetSelectStatement as is; it has no WHERE clause, so the result
        /// holds every row of the table.
        /// </summary>
        public DataResultTable Select()
        {
            SqlStatement objSqlStatement = GetSelectStatement();
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Writes attachment size, time zone and both format strings for one row. The time zone
        /// goes in as Decimal with size 2 and both formats as NVarChar 256, while AttachmentMaxSize
        /// uses the two-argument DbParameter constructor with no explicit type.
        /// </summary>
        public void Update(int iGeneralConfigurationId,
                            int iAttachmentMaxSize,
                            decimal decTimeZone,
                            string strDateFormat,
                            string strTimeFormat)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());

            // The id is formatted into the condition text rather than passed as a DbParameter,
            // e.g. id 1 gives "GeneralConfigurationId = 1"; only the columns added below are
            // parameters.
            objUpdateStatement.SetCondition( GeneralConfigurationId + " = " + iGeneralConfigurationId.ToString());

            objUpdateStatement.AddDbParameter(new DbParameter(
                AttachmentMaxSize,
                iAttachmentMaxSize));

            objUpdateStatement.AddDbParameter(new DbParameter(
                TimeZone,
                DBTYPE.Decimal,
                2,
                decTimeZone));

            objUpdateStatement.AddDbParameter(new DbParameter(
                DateFormat,
                DBTYPE.NVarChar,
                256,
                strDateFormat));

            objUpdateStatement.AddDbParameter(new DbParameter(
                TimeFormat,
                DBTYPE.NVarChar,
                256,
                strTimeFormat));
 
            m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// Writes only the IsFirstLogin column of the given row.
        /// </summary>
        public void Update(int iGeneralConfigurationId,
                            bool isFirstLogin)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());

            objUpdateStatement.SetCondition(GeneralConfigurationId + " = " + iGeneralConfigurationId.ToString());

            objUpdateStatement.AddDbParameter(new DbParameter(
                IsFirstLogin,
                isFirstLogin));

            m_objDbProvider.Update(objUpdateStatement);
 
        }

        /// <summary>
        /// Same as the five-argument overload without the time zone; here AttachmentMaxSize is
        /// given an explicit Int type with size 4.
        /// </summary>
        public void Update(int iGeneralConfigurationId,
                            int iAttachmentMaxSize,                            
                            string strDateFormat,
                            string strTimeFormat)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());

            objUpdateStatement.SetCondition(GeneralConfigurationId + " = " + iGeneralConfigurationId.ToString());

            objUpdateStatement.AddDbParameter(new DbParameter(
                AttachmentMaxSize,
                DBTYPE.Int,
                4,
                iAttachmentMaxSize));

            objUpdateStatement.AddDbParameter(new DbParameter(
                DateFormat,
                DBTYPE.NVarChar,
                256,
                strDateFormat));

            objUpdateStatement.AddDbParameter(new DbParameter(
                TimeFormat,
                DBTYPE.NVarChar,
                256,
                strTimeFormat));

            m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// Stores the timeout text in the Ext1 column of the given row as NVarChar 256; the select
        /// list has no separate timeout column.
        /// </summary>
        public void UpdateTimeout(int iGeneralConfigurationId,
                    		                    string strTimeout)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());

            objUpdateStatement.SetCondition(GeneralConfigurationId + " = " + iGeneralConfigurationId.ToString());

            objUpdateStatement.AddDbParameter(new DbParameter(
                Ext1,
                DBTYPE.NVarChar,
                256,
                strTimeout));

            m_objDbProvider.Update(objUpdateStatement);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Single source of the table name for the select and every update.
        /// </summary>
        static private string GetTableName()
        {
            return "ITA_GeneralConfiguration";
        }

        /// <summary>
        /// Produces "SELECT ITA_GeneralConfiguration.X AS X," for each column in declaration order,
        /// then " FROM ITA_GeneralConfiguration". Aliasing each column to its bare name lets
        /// callers index the result by the static field strings.
        /// </summary>
        private SqlStatement GetSelectStatement()
        {
            StringBuilder sbSelect = new StringBuilder("SELECT ");

            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                GeneralConfigurationId);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                AttachmentMaxSize);

            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                IsTimeZoneSameAsMachine);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                TimeZone);

            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                DateFormat);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                TimeFormat);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                DBVersion);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                ITADBTag);

            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                IsFirstLogin);

            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                PlanType);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                UserCount);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                FreePlanIssueCountLimit);


            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                Ext1);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                Ext2);
            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                Ext3);
            // The last column has no trailing comma, so the FROM clause can follow directly; a
            // column added after it must move the comma.
            sbSelect.AppendFormat("{0}.{1} AS {1}",
                GetTableName(),
                Ext4);
            sbSelect.AppendFormat(" FROM {0}",
                GetTableName());

            SqlStatement objSqlState = new SqlStatement(sbSelect);
            return objSqlState;
        }
        #endregion
    }
    #endregion
}
