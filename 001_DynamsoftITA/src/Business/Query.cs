namespace Dynamsoft.ITA.Business
{
	using System;
	using System.Data;
	using System.Text.RegularExpressions;
	using Dynamsoft.ITA.Framework;
	using Dynamsoft.ITA.DataAccess;
	
	/// <summary>
	/// Represents the logic of Query on ITA.

	/// </summary>
	public class Query
	{
		/// <summary>
		/// 
		/// </summary>
		private const string BLANK = " ";
		/// <summary>
		/// 
		/// </summary>
		private const string ITA_V_ISSUEWITHCOMMENT  = "ITA_V_IssueWithComment";
		/// <summary>
		/// 
		/// </summary>
		private const string ITA_V_ISSUE = "ITA_V_Issue";

		/// <summary>
		/// 
		/// </summary>
		private int m_iQueryId;
		/// <summary>
		/// 
		/// </summary>
		private string m_strName;
		/// <summary>
		/// 
		/// </summary>
		private int m_iProjectId;
		/// <summary>
		/// 
		/// </summary>
		private bool m_isPublic;
		/// <summary>
		/// 
		/// </summary>
		private int m_iOwnerId;
		/// <summary>
		/// 
		/// </summary>
		private EnumQueryType m_enumQueryType;
		/// <summary>
		/// 
		/// </summary>
		private string m_strQueryText;
		/// <summary>
		/// 
		/// </summary>
		private int m_iRecordsPerPage;
		/// <summary>
		/// 
		/// </summary>
		private DbProvider m_objDbProvider;

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public int GetQueryId()
		{
			return this.m_iQueryId;
		}
        /// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public string GetName()
		{
			return this.m_strName;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public int GetProjectId()
		{
			return this.m_iProjectId;
		}
		/// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public bool GetIsPublic()
		{
			return this.m_isPublic;
		}
		/// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public int GetOwnerId()
		{
			return this.m_iOwnerId;
		}
		/// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
		public EnumQueryType GetQueryType()
		{
			return this.m_enumQueryType;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public string GetQueryText()
		{
			return this.m_strQueryText;
		}
        /// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public int GetRecordsPerPage()
		{
			return this.m_iRecordsPerPage;
		}

		/// <summary>
		/// A constructer which initialize query object By query id.

		/// </summary>
		/// <param name="iQueryId">The query id of the object you want to initialize.</param>
		/// <param name="objDbProvider">The database provider object.</param>
		/// <exception cref="ITAException">Value of EnumITAException can be :QueryNotExist.</exception> 
		public Query(int iQueryId, DbProvider objDbProvider)
		{
			try
			{
				//Assert objProvider to be not null, otherwise assert fail and stop the function.

				AssertHelper.Assert(objDbProvider != null,"DbProvider cannot be null.");

				this.m_objDbProvider = objDbProvider;

				//Get query information from database.

				DataResultTable drtQuery = null;

				QueryAccess queryAccess =new QueryAccess(this.m_objDbProvider);

				//Select table by QueryId.

				drtQuery = queryAccess.SelectByQueryId(iQueryId);

				//Assert the DataResultTable to be not null.

				//If assert fail, it means the there is a error on the database or database connection, assert the function and through a exception;

				AssertHelper.AssertNotNull(drtQuery, "DataResultTable drtQuery");

				//Assert the ResultTable only have 1 or 0 data row, don't have query id repeated to another.

				//If assert fail, it means the database is not correct, assert the function and through a exception;

				AssertHelper.Assert(drtQuery.GetRows().Count < 2, "Query id should be unique.");

				//Check if it is 0 row, which means the query not exist, throw a exception.

				if(drtQuery.GetRows().Count == 0)
				{
					// No row means the id is unknown. More than one row was already rejected above
					// as a database error.
					throw new ITAException(EnumITAException.enumQueryNotExist);
				}

				//Get data Info, initial member feild.

				DataResultRow drrQuery = drtQuery.GetRow(0);

				this.m_iQueryId = drrQuery.GetInt32(QueryAccess.QueryId);

				// Any stored type other than the common value is treated as a watch query.
				this.m_enumQueryType = 
					drrQuery.GetInt32(QueryAccess.QueryType) == (int)EnumQueryType.enumCommon
					? EnumQueryType.enumCommon
					: EnumQueryType.enumMyWatch;

				this.m_iOwnerId = drrQuery.GetInt32(QueryAccess.OwnerId);

				this.m_strName = drrQuery.GetString(QueryAccess.QueryName);

				this.m_iProjectId = drrQuery.GetInt32(QueryAccess.ProjectId);

				this.m_iRecordsPerPage = drrQuery.GetInt32(QueryAccess.RecordsPerPage);

				this.m_isPublic = drrQuery.GetBoolean(QueryAccess.IsPublic);

				this.m_strQueryText = drrQuery.GetString(QueryAccess.QueryText);
			}
			catch(ITAException e)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);

				throw e;
			}
			catch(SystemException e)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);

				throw e;
			}
		}

		/// <summary>
        /// Used to create a new query in database.
        /// </summary>
        /// <param name="iQueryId">Query Id.</param>
        /// <param name="strName">Query Name.</param>
        /// <param name="iProjectId">Project Id.</param>
        /// <param name="isPublic">Is this query a public query used to all project members.</param>
        /// <param name="iOwerId">Query Owner's user id.</param>
        /// <param name="enumQueryType">Type of Query</param>
        /// <param name="strQueryText">strQueryText</param>
        /// <param name="iRecordsPerPage">Records per page when show on web page such as issue list.</param>
        /// <param name="objDbProvider">objDbProvider</param>
		public Query(int iQueryId, string strName, int iProjectId, bool isPublic, int iOwerId, EnumQueryType enumQueryType, string strQueryText, int iRecordsPerPage, DbProvider objDbProvider)
		{
			this.m_iQueryId = iQueryId;

			this.m_strName = strName;

			this.m_iProjectId = iProjectId;

			this.m_isPublic = isPublic;

			this.m_iOwnerId = iOwerId;

			this.m_enumQueryType = enumQueryType;

			this.m_strQueryText = strQueryText;

			this.m_iRecordsPerPage = iRecordsPerPage;

			this.m_objDbProvider = objDbProvider;
		}

		/// <summary>
        /// Set query name of the object.
        /// </summary>
        /// <remarks>
		/// 1.Begin transaction;
		/// 2.Operator databse;
		/// 3.Commit;
		/// 4.Catch (expITAException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same  exception;
		/// 5.Catch (expSystemException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same exception;
        /// </remarks>
		/// <param name="strName">query name.</param>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryReNameMyWatchFail, QueryNameExist, QueryNameEmpty, QueryNameLengthError.</exception> 
		public void SetQueryInfo(string strName)
		{
			// The transaction begins before the watch-type check because both catch blocks always
			// roll back. The name is trimmed before validation, so all-blank text is reported as
			// empty. A null name throws at Trim and takes the SystemException path.
			try
			{
				//Begin access database,the following operate database can do as a transaction.

				this.m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				//Special check for ReName error, if Query type is MyWatch throw exception.

				if(this.m_enumQueryType == EnumQueryType.enumMyWatch)
				{
					throw new ITAException(EnumITAException.enumQueryReNameMyWatchFail);
				}

				//Trim space both before and after string.

				strName = strName.Trim();

				//Check all parent caller give value, make sure is valid before save to database.

				ValidateFields(strName);

				//Update query name to database.

				QueryAccess queryAcess = new QueryAccess(this.m_objDbProvider);

				queryAcess.UpdateQueryName(this.m_iQueryId, strName);

				//Commit to update database.

				this.m_objDbProvider.CommitTransaction();

				//Update to object if is OK.

				this.m_strName = strName;

			}
			catch(ITAException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				// m_strName still holds the name from before the call, because it is assigned only
				// after commit.
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
				
				//Add name to exception message for better user information.

				throw new ITAException("query \"" + this.m_strName + "\"", e);
			}
			catch(SystemException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);

				//Through it to uplevel function caller.

				throw e;
			}
		}
        /// <summary>
        /// Set records per page value of current query object.
        /// </summary>
        /// <param name="iRecordsPerPage"> RecordsPerPage.</param>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryPageSizeError.</exception> 
		public void SetQueryInfo(int iRecordsPerPage)
		{
			try
			{
				//Begin access database,the following operate database can do as a transaction.

				this.m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				//Make sure this value is between 1 to 1000. 1000 is specified by product manager.

				if(iRecordsPerPage <=0 || iRecordsPerPage > 1000)
				{
					// Accepted range is 1 to 1000. Both 0 and 1001 are rejected.
					throw new ITAException(EnumITAException.enumQueryPageSizeError);
				}

				//Update records per page to database.

				QueryAccess queryAcess = new QueryAccess(this.m_objDbProvider);

				queryAcess.UpdateRecordsPerPage(this.m_iQueryId, iRecordsPerPage);

				//Commit to update database.

				this.m_objDbProvider.CommitTransaction();

				//Update to object if is OK.

				this.m_iRecordsPerPage = iRecordsPerPage;

			}
			catch(ITAException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				
				//Add name to exception message for better user information.

				throw new ITAException("query \"" + this.m_strName + "\"", e);
			}
			catch(SystemException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);

				//Through it to uplevel function caller.

				throw e;
			}
		}

		/// <summary>
        /// Set query values and display columns to a specify query.
        /// </summary>
		/// <remarks>
		/// 1.Begin transaction;
		/// 2.Operator databse;
		/// 3.Commit;
		/// 4.Catch (expITAException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same  exception;
		/// 5.Catch (expSystemException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same exception;
		/// </remarks>
		/// <param name="aryQueryDisplayColumn">aryQueryDisplayColumn</param>
		/// <param name="iRecordsPerPage">iRecordsPerPage</param>
        /// <exception cref="ITAException">Value of EnumITAException can be : all QueryPageSizeError or other exception throw from called function.</exception> 
		public void SetDisplayColumn(QueryDisplayColumnArray aryQueryDisplayColumn, int iRecordsPerPage)
		{
			try
			{
				//Begin access database,the following operate database can do as a transaction.

				this.m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead); 

				//Update display columns.

				QueryDisplayColumns queryDisplayColumns = new QueryDisplayColumns(this.m_iQueryId, this.m_objDbProvider);

				queryDisplayColumns.SetDisplayColumn(aryQueryDisplayColumn);

				//Update query values.

				this.SetQueryInfo(iRecordsPerPage);

				//Commit to update database.

				this.m_objDbProvider.CommitTransaction();

				//Update to object if is OK.

				this.m_iRecordsPerPage = iRecordsPerPage;

			}
			catch(ITAException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				
				//Add name to exception message for better user information.

				throw new ITAException("query \"" + this.m_strName + "\"", e);
			}
			catch(SystemException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);

				//Through it to uplevel function caller.

				throw e;
			}
		}

		/// <summary>
        /// Delete query and its conditions, orderby and fieldview.
        /// </summary>
		/// <remarks>
		/// 1.Begin transaction;
		/// 2.Operator databse;
		/// 3.Commit;
		/// 4.Catch (expITAException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same  exception;
		/// 5.Catch (expSystemException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same exception;
		/// </remarks>
		public void Delete()
		{
			this.Delete(false);
		}
		/// <summary>
        /// Delete query object.
        /// </summary>
        /// <param name="isDeleteMyWatch">Belong that Myfavorites and Myissues for current query object or not.</param>
		public void Delete(bool isDeleteMyWatch)
		{
			try
			{
				// Watch queries can be removed only by passing true. The parameterless Delete
				// always passes false.
				if(!isDeleteMyWatch && this.m_enumQueryType == EnumQueryType.enumMyWatch)
				{
					throw new ITAException(EnumITAException.enumQueryDeleteMyWatchFail);
				}

				//Begin access database,the following operate database can do as a transaction.

				this.m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

				//Delete query conditions.

				Dynamsoft.ITA.Business.MyFavorites.DeleteByQueryId(this.m_iQueryId,this.m_objDbProvider);

                // Dependent rows are removed first and the query row last, so nothing is left
                // referring to a deleted query id.
                QueryConditions queryConditions = new QueryConditions(this.m_iQueryId, this.m_objDbProvider);

				queryConditions.Delete(isDeleteMyWatch);

				//Delete order by.

                QueryOrder queryOrder = new QueryOrder(this.m_iQueryId, this.m_objDbProvider);

				queryOrder.Delete();

				//Delete query display columns.

				QueryDisplayColumns queryDisplayColumns = new QueryDisplayColumns(this.m_iQueryId, this.m_objDbProvider);

				queryDisplayColumns.Delete();

				//Delete query.

				QueryAccess queryAcess =new QueryAccess(this.m_objDbProvider);

				queryAcess.Delete(this.m_iQueryId);

				//Commit to update database.

				this.m_objDbProvider.CommitTransaction();
			}
			catch(ITAException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				
				//Add name to exception message for better user information.

				throw new ITAException("query \"" + this.m_strName + "\"", e);
			}
			catch(SystemException e)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);

				//Through it to uplevel function caller.

				throw e;
			}
		}

		/// <summary>
        /// Get query conditions of the current object.
        /// </summary>
        /// <returns>The query condition object.</returns>
		public QueryConditions GetQueryConditions()
		{
			QueryConditions queryConditions = new QueryConditions(this.m_iQueryId, this.m_objDbProvider);

			return queryConditions;
		}

		/// <summary>
        /// Get QueryOrder.
        /// </summary>
        /// <returns></returns>
		public QueryOrder GetQueryOrder()
		{
			QueryOrder queryOrder = new QueryOrder(this.GetQueryId(),this.m_objDbProvider);

			return queryOrder;
		}

		/// <summary>
        /// Get display columns of the current query object.
        /// </summary>
        /// <returns>The display columns object.</returns>
		public QueryDisplayColumns GetQueryDisplayColumns()
		{
			QueryDisplayColumns queryDisplayColumns = new QueryDisplayColumns(this.m_iQueryId, this.m_objDbProvider);

			return queryDisplayColumns;
		}

		/// <summary>
        /// Check all parent caller give value, make sure is valid before save to database.
        /// </summary>
        /// <param name="strName">the name of query</param>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryReNameMyWatchFail, QueryNameExist, QueryNameEmpty, QueryNameLengthError.</exception> 
		private void ValidateFields(string strName)
		{
			this.IsValidName(strName);
		}
        		/// <summary>
		/// Check all parent caller give value, make sure is valid. Test is query name exist,if is empty, out off length.
		/// </summary>
		/// <param name="strName">the name of query.</param>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryReNameMyWatchFail, QueryNameExist, QueryNameEmpty, QueryNameLengthError.</exception> 
		private void IsValidName(string strName)
		{
			//1.Check Name;

			//A.Check Is NULL OR empty.

			if(strName == null || strName == "")
			{
				throw new ITAException(EnumITAException.enumQueryNameEmpty);
			}

			//B.Check Length.

			if(!Dynamsoft.ITA.Framework.Common.CheckLenIsNotLargerThan256(strName))
			{
				throw new ITAException(EnumITAException.enumQueryNameLengthError);
			}

			//C.Check name whether is duplicate, muse be unique;

			if(this.IsNameUsedByOther(strName) == true)
			{
				throw new ITAException(EnumITAException.enumQueryNameExist);
			}
		}
        		/// <summary>
		/// Check whethe the query name is used by other query.

		/// </summary>
		/// <param name="strName">The query name you want to check.</param>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryReNameMyWatchFail, QueryNameExist, QueryNameEmpty, QueryNameLengthError.</exception> 
		private bool IsNameUsedByOther(string strName)
		{
			QueryAccess queryAccess = new QueryAccess(this.m_objDbProvider);

			DataResultTable queryDataResultTable = queryAccess.SelectByQueryName(this.m_iOwnerId, this.m_iProjectId, strName, this.m_isPublic);
			
			if(queryDataResultTable != null && queryDataResultTable.GetRows().Count > 0)
			{
                foreach (DataResultRow queryDataResultRow in queryDataResultTable.GetRows())
				{
					// The query's own row is ignored, so renaming a query to its current name is
					// not a clash. The lookup is limited to the same owner, project and public
					// flag.
					if(queryDataResultRow.GetInt32(QueryAccess.QueryId) != this.m_iQueryId)
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
        ///	Set Query Text to database, for ISSUE LIST.
        /// </summary>
		/// <remarks>
		/// 1.Begin transaction;
		/// 2.Operator databse;
		/// 3.Commit;
		/// 4.Catch (expITAException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same  exception;
		/// 5.Catch (expSystemException)
		///	  Rollback or RepeatableRead transaction,
		///	  Throw the same exception;
		/// </remarks>
		/// <exception cref="ITAException">Value of EnumITAException can be : all QueryPageSizeError or other exception throw from called function.</exception> 
		public void SetQueryText()
		{
			try
			{
				//Assemble query text.

				string strQueryText = "";

				string strIssueId = StringHelper.GetFieldViewColumnById((int)EnumSystemAndCommonField.enumIssueId);

				//Begin access database,the following operate database can do as a transaction.

				this.m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				QueryDisplayColumnArray queryDisplayColumnArray = this.GetQueryDisplayColumns().GetQueryDisplayColumns();

				bool isHaveComments = false;


				for(int i = 0; i < queryDisplayColumnArray.Count; i++)
				{
					QueryDisplayColumn queryDisplayColumn = queryDisplayColumnArray.Get(i);

					int iFieldId = queryDisplayColumn.GetFieldId();

					try
					{
						Field field = new Field(iFieldId, this.m_objDbProvider);

						string strFieldViewColumn = StringHelper.GetFieldViewColumnById(iFieldId);

						if(i == 0)
						{
							// The first display column opens the statement and later ones are
							// joined by commas, for example "SELECT c1, c2 FROM ITA_V_Issue WHERE
							// …".
							strQueryText += "SELECT";
						}
						else
						{
							strQueryText += ",";
						}

						strQueryText += " " + strFieldViewColumn;
					}
					catch(ITAException exp)
					{
						if(exp.GetExceptionEnum() == EnumITAException.enumFieldNotExist)
						{
							throw new ITAException(EnumITAException.enumQueryDisplayColumnFieldNotExist);
						}
						else
						{
							throw exp;
						}
					}
				}

				string strWhere = "";

				QueryConditionArray queryConditionArray = this.GetQueryConditions().GetQueryConditions();

				//If is my watch query;

				if(this.m_enumQueryType == EnumQueryType.enumMyWatch)
				{
					// Watch queries ignore stored conditions. They select the user's watched
					// issues through placeholders that are filled in at run time.
					strWhere += strWhere + " WHERE " + strIssueId + " IN (SELECT " + strIssueId + " FROM ITA_Issue_Watch WHERE UserId = '@CurrentUserId') ";

					if(this.m_iProjectId != 0)
					{
						strWhere += " AND Project = '@Project' ";
					}
				}
				else
				{
					//Not My Watch query;

					//5.6.Append Where Condition!

					if(queryConditionArray != null && queryConditionArray.Count > 0)
					{
						strWhere += " WHERE ";
					}

					bool isTheFirstCondition = true;

					foreach(QueryCondition queryCondition in queryConditionArray)
					{
						// Any condition on the comment field makes the query use the comment view.
						if(queryCondition.GetFieldId() == (int)EnumSystemAndCommonField.enumComment)
						{
							isHaveComments = true;
						}

						strWhere += this.GetSqlFromOneQueryCondtion(
							queryCondition.GetAndOr(), queryCondition.GetOpenParenthesis(), queryCondition.GetFieldId(),
							queryCondition.GetOperator(), queryCondition.GetValue(), queryCondition.GetCloseParenthesis(),
							isTheFirstCondition);

						isTheFirstCondition = false;
					}
				}

				if(isHaveComments)
				{
					strQueryText += " FROM " + ITA_V_ISSUEWITHCOMMENT + " " + strWhere;
				}
				else
				{
					strQueryText += " FROM " + ITA_V_ISSUE + " " + strWhere;
				}

				QueryAccess queryAcess = new QueryAccess(this.m_objDbProvider);

				queryAcess.UpdateQueryText(this.m_iQueryId, strQueryText);

				//Commit to update database.

				this.m_objDbProvider.CommitTransaction();

				//Set to local object.

				this.m_strQueryText = strQueryText;
			}
			catch(ITAException exp)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),exp.Message);

				//Through it to uplevel function caller.

				this.ThrowExceptionWhenSetQueryText(exp);
			}
			catch(SystemException exp)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),exp.Message);

				//Through it to uplevel function caller.

				throw exp;
			}
		}
		
        /// <summary>
        /// Throw exception when SetQueryText operate fail.
        /// </summary>
        /// <param name="expITAException">expITAException</param>
        /// <exception cref="ITAException">Value of EnumITAException can be : QueryDisplayColumnFieldNotExist or all QueryConditionInvalid.</exception> 
		private void ThrowExceptionWhenSetQueryText(ITAException expITAException)
		{
			try
			{
				//Begin access database,the following operate database can do as a transaction.

				this.m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				//Clear query text in database.

				QueryAccess queryAcess = new QueryAccess(this.m_objDbProvider);

				// A failed rebuild stores empty text rather than keeping the previous text. The
				// method always ends by throwing with the query name added.
				queryAcess.UpdateQueryText(this.m_iQueryId, string.Empty);

				//Commit to update database.

				this.m_objDbProvider.CommitTransaction();

				//Clear to local object.

				this.m_strQueryText = string.Empty;

				//Certain throw, add query name to indicated which query error on the upper level.

				throw new ITAException("query \"" + this.m_strName + "\"", expITAException);
			}
			catch(ITAException exp)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),exp.Message);

				//Through it to uplevel function caller.

				throw exp;
			}
			catch(SystemException exp)
			{
				//Rollback database.

				this.m_objDbProvider.RollbackTransaction();

				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),exp.Message);

				//Through it to uplevel function caller.

				throw exp;
			}
		}

		/// <summary>
        /// 
        /// </summary>
        /// <param name="strAndOr"></param>
        /// <param name="strOpenParenthesis"></param>
        /// <param name="iFieldId"></param>
        /// <param name="strOperator"></param>
        /// <param name="strValue"></param>
        /// <param name="strCloseParenthesis"></param>
        /// <param name="isTheFirstCondition"></param>
        /// <returns></returns>
		/// <exception cref="ITAException">Value of EnumITAException can be : QueryConditionFieldNotExist or all QueryConditionInvalid.</exception> 
		private string GetSqlFromOneQueryCondtion(
			string strAndOr, string strOpenParenthesis, int iFieldId, string strOperator,
			string strValue, string strCloseParenthesis, bool isTheFirstCondition)
		{
			string strQuerySql = "";

			//2.Append conjunction.

			if(!isTheFirstCondition)
			{
				// The conjunction is compared case-insensitively, so "and" and "OR" are both
				// accepted. The first condition never gets one.
				if(string.Compare(strAndOr, "And", true) == 0)
				{
					strQuerySql += " AND ";
				}
				else if(string.Compare(strAndOr, "Or", true) == 0)
				{
					strQuerySql += " OR ";
				}
				else
				{
					throw new ITAException(EnumITAException.enumQueryConditionAndOrInvalid);
				}
			}

			//3.Append open parenthesis.

			if(strOpenParenthesis == "" || strOpenParenthesis == "(" || strOpenParenthesis == "((" || strOpenParenthesis == "(((")
			{
				// Each condition may open at most three parentheses. Whether they balance across
				// conditions is checked by CheckParenthesis.
				if(strOpenParenthesis != "")
				{
					strQuerySql += " " + strOpenParenthesis + " ";
				}
			}
			else
			{
				throw new ITAException(EnumITAException.enumQueryConditionOpenParenthesisInvalid);
			}
			try
			{
				//Initial a field object.

				Field objField = new Field(iFieldId, this.m_objDbProvider);
				
				//Append field id.

				string strFieldViewColumn = StringHelper.GetFieldViewColumnById(objField.GetFieldId());

				//Append value.

				//4.Value is null.

				if(strValue == null)
				{
					// A null value maps to IS NULL for "Contains" and "=", and to IS NOT NULL for
					// "<>". Every other operator is rejected.
					if(string.Compare(strOperator, "Contains", true) == 0 
						|| string.Compare(strOperator, "=", true) == 0)
					{
						strQuerySql += " " + strFieldViewColumn + " IS NULL ";
					}
					else if(string.Compare(strOperator, "<>", true) == 0)
					{
						strQuerySql += " " + strFieldViewColumn + " IS NOT NULL ";
					}
					else
					{
						throw new ITAException(EnumITAException.enumQueryConditionValueCannotBeNullWhenThisOperator);
					}
				}
				else
				{
					//5.Other value not null.

					if(objField.GetFieldDataType() != EnumFieldDataType.enumDate 
						&& objField.GetFieldDataType() != EnumFieldDataType.enumDateTime)
					{
						strQuerySql += " " + strFieldViewColumn + " ";

						// "Contains" and "Does not contains" map to LIKE and NOT LIKE. Every other
						// operator must be one of the six comparisons.
						if(string.Compare(strOperator, "Contains", true) == 0)
						{
							strQuerySql += "LIKE";
						}
						else if(string.Compare(strOperator, "Does not contains", true) == 0)
						{
							strQuerySql += "NOT LIKE";
						}
						else
						{
							strQuerySql += GetComparisonOperator(strOperator);
						}

						//5.6.Filter unusual characters.
						if (string.Compare(strOperator, "Contains", true) == 0
							|| string.Compare(strOperator, "Does not contains", true) == 0)
						{
							strValue = FilterUnusualCharactors(strValue, true);
						}
						else
						{
							strValue = FilterUnusualCharactors(strValue, false);
						}

						if(string.Compare(strOperator, "Contains", true) == 0
							|| string.Compare(strOperator, "Does not contains", true) == 0)
						{
							// The value gets % on both sides so LIKE matches it anywhere in the
							// column.
							strValue = "'%" + strValue + "%'";
						}
						else if(objField.GetFieldDataType() == EnumFieldDataType.enumDecimal)
						{
							double dValue;

							// A value that parses as an invariant-culture number is left unquoted:
							// "1.5" stays 1.5, while "1,5" becomes '1,5'.
							if(!double.TryParse(strValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue))
							{
								strValue = "'" + strValue + "'";
							}
						}
						else
						{
							strValue = "'" + strValue + "'";
						}
						
						strQuerySql += " " + strValue + " ";
					}
					else
					{
						//The code below mean the field data type is Date or DateTime;
						

						//Convert strValue to UnixTick;

						//Judge whether the value is in the form of '@today' or '@today+1'. 

						bool isDateTimeValue = false;

						string strTick = "";
						string strTickFrom = "";
						string strTickTo = "";

						// The value must begin with lowercase "@today", because IndexOf is
						// case-sensitive, even though the pattern accepts any case. Such values
						// stay as text markers in the stored query and are turned into ticks only
						// when the query runs, so a saved query stays relative to the day it is
						// run.
						if(strValue.IndexOf("@today") == 0 
							&& Regex.IsMatch(strValue, @"(\@(t|T)(o|O)(d|D)(a|A)(y|Y))|(\@(t|T)(o|O)(d|D)(a|A)(y|Y)(\+|\-)[0-9]+)"))
						{
							strValue = FilterUnusualCharactors(strValue, false);

							Regex regex = new Regex("[0-9]+");

							if(regex.IsMatch(strValue))
							{
								int iValue = int.Parse(regex.Match(strValue).Value);
										
								if(strValue.IndexOf("+") >=0 )
								{
									strTickFrom = strValue ;
									// This gives a one-day window: "@today+3" runs from "@today+3"
									// up to "@today+4".
									strTickTo = "@today+" + (iValue + 1).ToString();
								}
								else if(strValue.IndexOf("-") >=0 )
								{
									strTickFrom = strValue;
									// "@today-3" runs from "@today-3" up to "@today-2", again a
									// one-day window.
									strTickTo = "@today-" + (iValue - 1).ToString();
								}
							}
								else
								{
									// Plain "@today" runs from "@today" up to "@today+1".
									strTickFrom = strValue;
									strTickTo = strValue + "+1";
								}
						}
						else
						{
							//Convert date time value.

							try
							{
								DateTimeHelper objDateTimeHelper = new DateTimeHelper();

								// Anything longer than 11 characters is read as a date-time and
								// compared exactly. Shorter text is read as a date and becomes a
								// whole-day window.
								if(strValue.Length > 11)
								{
									//Means that it is date time.

									isDateTimeValue = true;

									DateTime dtTemp = objDateTimeHelper.ParseDateTime(strValue);

									// The "@day" prefix marks the tick count so that Replace_day
									// can find and convert it at run time.
									strTick = "@day" + dtTemp.Ticks.ToString();
								}
								else
								{
									//Means that it is date.

									strTickFrom = "@day" + objDateTimeHelper.ParseDate(strValue).Date.Ticks.ToString();

									// The window is half-open: from midnight of the day up to but
									// excluding midnight of the next day.
									strTickTo = "@day" + objDateTimeHelper.ParseDate(strValue).Date.AddDays(1).Ticks.ToString();
								}
							}
							catch
							{
								// Any parse failure is reported with the date or date-time code of
								// the field. This branch is only reached for those two data types.
								if(objField.GetFieldDataType() == EnumFieldDataType.enumDate)
								{
                                    throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDate);
								}
								else if(objField.GetFieldDataType() == EnumFieldDataType.enumDateTime)
								{
									throw new ITAException(EnumITAException.enumQueryConditionValueInvalidForDateTime);
								}
							}
						}

						// All three values are quoted, whichever were set. This gives the "
						// '@today…'" and " '@day…'" shapes the run-time replacements look for.
						strTick = "'" + strTick + "'";

						strTickFrom = "'" + strTickFrom + "'";

						strTickTo = "'" + strTickTo + "'";

						string strConditionValue ="";

						//6.6.If is datetime.

						if(isDateTimeValue)
						{
							//<, <=, <>, =, >, >=
							strConditionValue = strFieldViewColumn + " " + GetComparisonOperator(strOperator) + " " + strTick;
						}
						else
						{
							//=, <>
							if(string.Compare(strOperator, "=", true) == 0)
							{
								// On a day D, "=" means D <= x < D+1 and "<>" means x < D or x >=
								// D+1.
								strConditionValue += "("
									+ strFieldViewColumn + " >= " + strTickFrom 
									+ " AND " 
									+ strFieldViewColumn + " < " + strTickTo + ")" ;
							}
							else if(string.Compare(strOperator, "<>", true) == 0)
							{
								strConditionValue += "("
									+ strFieldViewColumn + " < " + strTickFrom 
									+ " OR " 
									+ strFieldViewColumn + " >= " + strTickTo + ")" ;
							}
							else if(string.Compare(strOperator, "<=", true) == 0)
							{
								// "<=" includes the whole day, so the bound is the start of the
								// next day.
								strConditionValue += strFieldViewColumn + " < " + strTickTo ;
							}
							else if(string.Compare(strOperator, "<", true) == 0)
							{
								strConditionValue += strFieldViewColumn + " < " + strTickFrom ;
							}
							else if(string.Compare(strOperator, ">=", true) == 0)
							{
								strConditionValue += strFieldViewColumn + " >= " + strTickFrom ;
							}
							else if(string.Compare(strOperator, ">", true) == 0)
							{
								// ">" excludes the whole day, so the bound is the start of the
								// next day.
								strConditionValue += strFieldViewColumn + " >= " + strTickTo ;
							}
						}

						strQuerySql += " " + strConditionValue + " ";
					}
				}
			}
			catch(ITAException exp)
			{
				// A missing field is reported as a condition error so the caller knows which part
				// of the query is broken.
				if(exp.GetExceptionEnum() == EnumITAException.enumFieldNotExist)
				{
					throw new ITAException(EnumITAException.enumQueryConditionFieldNotExist);
				}
				else
				{
					throw exp;
				}
			}

			//7.Append close parenthesis!

            //7.1.check close parenthesis first!

			if(strCloseParenthesis == "" 
				|| strCloseParenthesis == ")" 
				|| strCloseParenthesis == "))" 
				|| strCloseParenthesis == ")))")
			{
				// Each condition may close at most three parentheses. Any other text is rejected.
				if(strCloseParenthesis != "")
				{
					strQuerySql += " " + strCloseParenthesis + " ";
				}
			}
			else
			{
				throw new ITAException(EnumITAException.enumQueryConditionCloseParenthesisInvalid);
			}

			return strQuerySql;
		}

		/// <summary>
		/// Returns the comparison operator of a condition as it goes into the sql text.
		/// </summary>
		/// <param name="strOperator">The operator of the condition.</param>
		/// <returns>One of =, &lt;&gt;, &lt;, &lt;=, &gt;, &gt;=.</returns>
		private static string GetComparisonOperator(string strOperator)
		{
			// The operator is trimmed before it is compared. Null becomes empty and is rejected
			// like any unknown operator.
			string strTrimmed = strOperator == null ? "" : strOperator.Trim();

			if(strTrimmed == "=" || strTrimmed == "<>" || strTrimmed == "<"
				|| strTrimmed == "<=" || strTrimmed == ">" || strTrimmed == ">=")
			{
				return strTrimmed;
			}

			throw new ArgumentException("Operator of query condition is not supported.", "strOperator");
		}

		/// <summary>
        /// Run query for GetIssuesReady
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iRecordsCount"></param>
        /// <returns></returns>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryTextIsNull, ExceptionFromCallFunction.</exception> 
		public DataResultTable Run(int iUserId, out long iRecordsCount)
		{
			// Page index 0 selects the unpaged path, so the count stays 0. Order field 0 falls
			// back to the stored query order.
			return this.Run(iUserId, 0, 0, EnumOrderType.enumAscending, null, out iRecordsCount);
		}
        /// <summary>
		/// 
		/// </summary>
		/// <param name="iUserId"></param>
		/// <param name="iPageIndex"></param>
		/// <param name="iRecordsCount"></param>
		/// <returns></returns>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryTextIsNull, ExceptionFromCallFunction.</exception> 
		public DataResultTable Run(int iUserId, int iPageIndex, out long iRecordsCount)
		{
			return this.Run(iUserId, iPageIndex, 0, EnumOrderType.enumAscending, null, out iRecordsCount);
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="iUserId"></param>
		/// <param name="iPageIndex"></param>
		/// <param name="withOtherConditions"></param>
		/// <param name="iRecordsCount"></param>
		/// <returns></returns>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryTextIsNull, ExceptionFromCallFunction.</exception> 
		public DataResultTable Run(int iUserId, int iPageIndex, QueryConditionArray withOtherConditions,
			out long iRecordsCount)
		{
			return this.Run(iUserId, iPageIndex, 0, EnumOrderType.enumAscending, withOtherConditions, out iRecordsCount);
		}
		/// <summary>
        /// 
        /// </summary>
        /// <param name="iUserId"></param>
        /// <param name="iPageIndex"></param>
        /// <param name="iOrderByFieldId"></param>
        /// <param name="enumOrderType"></param>
        /// <param name="withOtherConditions"></param>
        /// <param name="iRecordsCount"></param>
        /// <returns></returns>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryTextIsNull, ExceptionFromCallFunction.</exception> 
		public DataResultTable Run(int iUserId, int iPageIndex, int iOrderByFieldId, EnumOrderType enumOrderType,
			QueryConditionArray withOtherConditions, out long iRecordsCount)
		{
			LongArray expAryIssueId;
			return this.Run(iUserId, iPageIndex, iOrderByFieldId, enumOrderType, withOtherConditions, out iRecordsCount, out expAryIssueId);
		}
        /// <summary>
        /// Run query for GetIssuesReady.
        /// </summary>
        /// <param name="iUserId">UserId</param>
        /// <param name="iPageIndex">PageIndex</param>
        /// <param name="iOrderByFieldId">OrderByFieldId</param>
        /// <param name="enumOrderType">enumOrderType</param>
        /// <param name="withOtherConditions">withOtherConditions</param>
        /// <param name="iRecordsCount">iRecordsCount</param>
        /// <param name="aryIssueId">aryIssueId</param>
        /// <returns>DataResultTable</returns>
        /// <exception cref="ITAException">Value of EnumITAException can be :QueryTextIsNull, ExceptionFromCallFunction.</exception>
		public DataResultTable Run(int iUserId, int iPageIndex, int iOrderByFieldId,
			EnumOrderType enumOrderType, QueryConditionArray withOtherConditions, 
			out long iRecordsCount, out LongArray aryIssueId)
		{
			DataResultTable drt = new DataResultTable();
			string strIssueId = StringHelper.GetFieldViewColumnById((int)EnumSystemAndCommonField.enumIssueId);
			// The same variable serves as the column alias in the batch and as the reader key
			// below, so the two stay in step.
			string strIssueIdFieldName = "IssueId";//Modify the field name form ISSUEID to IssueId, because the Issue attribute's name is IssueId.
			iRecordsCount = 0;
			aryIssueId = new LongArray();
			//7.Set initial values.
			bool isHaveComments = false;

			//8.Check QueryText.

			this.CheckQueryText();

			//9.If is ForMyWatch mode, replace with user id!

			if(this.m_enumQueryType == EnumQueryType.enumMyWatch)
			{
				// Watch queries keep '@CurrentUserId' as text in the stored query. The id of the
				// running user is put in here.
				this.m_strQueryText = this.m_strQueryText.Replace("@CurrentUserId", iUserId.ToString());
			}

			//10.If query text == null, return null;

			if(this.m_strQueryText == "")
			{
                // SetQueryText leaves the stored text empty when rebuilding fails, and such a
                // query returns null here.
                return null;
			}

			//11.If is the View with Comments!

			if(this.m_strQueryText.IndexOf(" FROM") == this.m_strQueryText.IndexOf(" FROM " + ITA_V_ISSUEWITHCOMMENT))
			{
				isHaveComments = true;
			}

			//12.Append Where Condition!
			bool isNoWhereItemInQueryText = false;
			if(this.m_strQueryText.IndexOf("WHERE") < 0)
			{
				isNoWhereItemInQueryText = true;
			}
			
			string strOtherWhere = "";
			
			if(withOtherConditions != null)
			{
				// The first extra condition is written without a conjunction only when the stored
				// text has no WHERE. Otherwise its own AND/OR joins it to the stored conditions.
				if(isNoWhereItemInQueryText && withOtherConditions.Count > 0)
				{
					strOtherWhere += " WHERE ";
				}
			
				foreach(QueryCondition queryCondition in withOtherConditions)
				{
					if(queryCondition.GetFieldId() == (int)EnumSystemAndCommonField.enumComment)
					{
						isHaveComments = true;
					}

					strOtherWhere += this.GetSqlFromOneQueryCondtion(
						queryCondition.GetAndOr(), queryCondition.GetOpenParenthesis(), queryCondition.GetFieldId(),
						queryCondition.GetOperator(), queryCondition.GetValue(), queryCondition.GetCloseParenthesis(),
						isNoWhereItemInQueryText);

					isNoWhereItemInQueryText = false;
				}
			}

			string strViewName = "";

			if(isHaveComments)
			{
				strViewName = ITA_V_ISSUEWITHCOMMENT;
			}
			else
			{
				strViewName = ITA_V_ISSUE;
			}
			//With view.
			string strSqlText = "";

			// The stored conditions are put in parentheses so an extra condition joined with OR
			// cannot split them. WHERE never sits at position 0 because stored text starts with
			// SELECT.
			if(this.m_strQueryText.IndexOf("WHERE")  > 0 )
			{
				strSqlText = this.m_strQueryText.Substring(0, this.m_strQueryText.IndexOf(" FROM") + 1)
					+ " FROM " + strViewName + " WHERE ( "
					+ this.m_strQueryText.Substring(this.m_strQueryText.IndexOf("WHERE") + "WHERE".Length)
									+ " )  "
					+ strOtherWhere;
			}
			else
			{
				strSqlText = this.m_strQueryText.Substring(0, this.m_strQueryText.IndexOf(" FROM") + 1)
					+ " FROM " + strViewName + " " 
					+ strOtherWhere;
			}

			// The whole WHERE is wrapped once more so the project filter appended below binds to
			// everything before it. Stored "A OR B" plus extra "AND C" becomes "WHERE ( ( A OR B )
			// AND C ) AND ProjectId IN (...)".
			if(strSqlText.IndexOf("WHERE") > 0)
			{
                strSqlText = strSqlText.Substring(0, strSqlText.IndexOf("WHERE")) 
					+ "WHERE ( "
					+ strSqlText.Substring(strSqlText.IndexOf("WHERE") + "WHERE".Length)
					+ " ) ";
			}
			
			//Parse Query text.
			
			//13.Replace unvisible condition item!Mostly for I/We, and Watch;

			strSqlText = this.Replace_Me_Project_Today(strSqlText, iUserId);
			
			// This runs after the @today replacement. Those values come out as bare tick counts
			// without the @day prefix, so this pass leaves them untouched.
			strSqlText = this.Replace_day(strSqlText);

			//14.Replace WhereDynamicItem for authentication.
			Projects projects = new Projects(this.m_objDbProvider);
			ProjectArray expProjectArray = projects.GetMyAllCanDoTwoProjects(iUserId, EnumProjectPermissionType.enumEditIssues, EnumProjectPermissionType.enumViewIssues);
			if(strSqlText.IndexOf("WHERE") < 0)
			{
				strSqlText += " WHERE "; 
			}
			else
			{
				strSqlText += " AND ";
			}
			strSqlText += " ProjectId IN ( ";
			// With no permitted project the list becomes "IN ( -1 )". This keeps the statement
			// valid, because an empty IN list is a syntax error, and it matches only a project
			// whose id is -1.
			if(expProjectArray != null && expProjectArray.Count > 0)
			{
				for(int iProjectCount = 0; iProjectCount < expProjectArray.Count; iProjectCount++)
				{
					if(iProjectCount > 0)
					{
						strSqlText += ",";
					}
					strSqlText += expProjectArray.Get(iProjectCount).GetId();
				}
			}
			else
			{
				strSqlText += " -1 " ;
			}
			strSqlText += " ) ";
			//15.Append orderby item!

			string strOrderBy = "";

			string strFieldViewOrderByColumn = "";

			// An order field of 0 means no override, and the query's stored order is used instead.
			if(iOrderByFieldId != 0)
			{
				strOrderBy += this.GetOrderByCondtion(iOrderByFieldId, enumOrderType);

				// The inner DISTINCT select lists the order column so the outer ORDER BY can reach
				// it through N. The issue id is skipped because it is already listed, and a
				// derived table cannot hold two columns of the same name.
				if(iOrderByFieldId != (int)EnumSystemAndCommonField.enumIssueId)
				{
                    strFieldViewOrderByColumn = "," + StringHelper.GetFieldViewColumnById(iOrderByFieldId);
				}
			}
			else
			{
				int iQueryOrderFieldId = this.GetQueryOrder().GetFieldId();

				strOrderBy += this.GetOrderByCondtion(iQueryOrderFieldId, this.GetQueryOrder().GetOrderType());

				if(iQueryOrderFieldId != (int)EnumSystemAndCommonField.enumIssueId)
				{
					strFieldViewOrderByColumn = "," + StringHelper.GetFieldViewColumnById(iQueryOrderFieldId);
				}
			}
			
			//Add OrderBy.
			strSqlText = strSqlText + " " + strOrderBy + " " ;
			
			//Paginated the query! Using temp table!
			string strPagedSqlText = "";
			
			if(iPageIndex != 0)
			{
				// Paging runs as one batch. The distinct issue ids are numbered in sort order in
				// #vitmpdb, where the identity column i gives each id its position. Only the rows
				// whose position falls inside the page are then selected. With 25 records per
				// page, page 3 takes positions 51 through 75.
				strPagedSqlText = 
					"IF OBJECT_ID(N'#vitmpdb') IS NOT NULL DROP TABLE #vitmpdb "
					+ " CREATE TABLE #vitmpdb(i BIGINT PRIMARY KEY IDENTITY ,x BIGINT)"
					+ "  INSERT INTO #vitmpdb(x) SELECT N."+ strIssueId + " FROM ( SELECT DISTINCT TOP 100 PERCENT  "
					+ strIssueId + strFieldViewOrderByColumn + " " + strSqlText.Substring(strSqlText.IndexOf(" FROM"))  + ") AS N  "
					+ strOrderBy
					+ " ";
				// The page rows are read from ITA_V_Issue joined on the numbered ids, so the
				// output columns come from that view even when the comment view did the filtering.
				// The join gives no order by itself, which is why the ORDER BY is appended again
				// next.
				strPagedSqlText += strSqlText.Substring(0, strSqlText.IndexOf(" FROM") + 1) 
					 + " FROM ITA_V_Issue INNER JOIN #vitmpdb" +
					" ON ITA_V_Issue." + strIssueId + " = #vitmpdb.x"
					+ " AND  #vitmpdb.i BETWEEN  " + ((iPageIndex - 1) * this.m_iRecordsPerPage + 1)  
					+ " AND " + (iPageIndex * this.m_iRecordsPerPage);

				// The batch returns three result sets in this order: the page rows, the total
				// count as ISSUECOUNT, and then every matching issue id in sort order. The reader
				// below consumes them in exactly that order, so no statement that returns rows may
				// be placed between them.
				strPagedSqlText = strPagedSqlText + " " + strOrderBy + " ";

				//Count total issue count for this query.

                strPagedSqlText += " SELECT Count(#vitmpdb.x) AS ISSUECOUNT FROM #vitmpdb ";
				
				//Select specified issue id.

				strPagedSqlText = strPagedSqlText + " SELECT #vitmpdb.x AS " + strIssueIdFieldName + " FROM #vitmpdb ";
				
				//Clear temp table #vitmpdb.
				strPagedSqlText += " DROP TABLE #vitmpdb ";

			} 

			else
			{
				strPagedSqlText = strSqlText ;
			}

			//16.Select from database.

			LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),strPagedSqlText);

			System.Data.IDataReader objDataReader = null;

			SqlStatement objSqlStatement = null;

			try
			{
				objSqlStatement = new SqlStatement(strPagedSqlText);

				objDataReader = this.m_objDbProvider.Read(objSqlStatement);

				drt = this.m_objDbProvider.SelectTable(objDataReader);

				// An unpaged run (page index 0) yields a single result set. NextResult is then
				// false, the count stays 0 and the id list stays empty.
				if(objDataReader.NextResult())
				{
					while(objDataReader.Read())
					{
						iRecordsCount = int.Parse(objDataReader["ISSUECOUNT"].ToString());
					}
				}

				if(objDataReader.NextResult())
				{
					while(objDataReader.Read())
					{
						aryIssueId.Add(Convert.ToInt64(objDataReader[strIssueIdFieldName].ToString()));
					}
				}
			}
			catch(Exception exp)
			{
				throw exp;
			}
			finally
			{
				if(objDataReader != null)
				{
					objDataReader.Close();
					objDataReader.Dispose();
					objDataReader = null;
				}
			}

			return drt;
		}
        /// <summary>
		/// Run query for ExportIssueListToCSVFile.
		/// </summary>
		/// <param name="iUserId">UserId</param>
		/// <param name="iPageIndex">PageIndex</param>
		/// <param name="iOrderByFieldId">OrderByFieldId</param>
		/// <param name="enumOrderType">enumOrderType</param>
		/// <param name="withOtherConditions">withOtherConditions</param>
		/// <returns>DataResultTable</returns>
        /// <exception cref="ITAException">Value of EnumITAException can be : QueryTextIsNull.</exception>
		public DataResultTable RunForExport(int iUserId, int iPageIndex, int iOrderByFieldId,
			EnumOrderType enumOrderType, QueryConditionArray withOtherConditions)
		{
			DataResultTable drt = new DataResultTable();

			string strIssueId = StringHelper.GetFieldViewColumnById((int)EnumSystemAndCommonField.enumIssueId);

			string strIssueIdFieldName = "IssueId";//Modify the field name form ISSUEID to IssueId, because the Issue attribute's name is IssueId.

			//7.Set initial values.

			bool isHaveComments = false;

			// Export always uses the paged batch with an unbounded page size. Page index 1 gives
			// BETWEEN 1 AND 9223372036854775807, which takes every row.
			long iPageSize = long.MaxValue;
			//8.Check QueryText.
			CheckQueryText();

			//9.If is ForMyWatch mode, replace with user id!

			if(this.m_enumQueryType == EnumQueryType.enumMyWatch)
			{
				this.m_strQueryText 
					= this.m_strQueryText.Replace("@CurrentUserId", iUserId.ToString());
			}

			//10.If query text == null, return null;

			if(this.m_strQueryText == "")
			{
				return null;
			}

			//11.If is the View with Comments!

			if(this.m_strQueryText.IndexOf(" FROM") 
				== this.m_strQueryText.IndexOf(" FROM " + ITA_V_ISSUEWITHCOMMENT))
			{
				isHaveComments = true;
			}

			//12.Append Where Condition!

			bool isNoWhereItemInQueryText = false;
			if (this.m_strQueryText.IndexOf("WHERE") < 0)
			{
				isNoWhereItemInQueryText = true;
			}

			string strOtherWhere = "";
			
			if(withOtherConditions != null)
			{
				if(isNoWhereItemInQueryText && withOtherConditions.Count > 0)
				{
					strOtherWhere += " WHERE ";
				}
			
				foreach(QueryCondition queryCondition in withOtherConditions)
				{
					if(queryCondition.GetFieldId() == (int)EnumSystemAndCommonField.enumComment)
					{
						isHaveComments = true;
					}

					strOtherWhere += this.GetSqlFromOneQueryCondtion(
						queryCondition.GetAndOr(), queryCondition.GetOpenParenthesis(), queryCondition.GetFieldId(),
						queryCondition.GetOperator(), queryCondition.GetValue(), queryCondition.GetCloseParenthesis(),
						isNoWhereItemInQueryText);

					isNoWhereItemInQueryText = false;
				}
			}

			string strViewName = "";

			if(isHaveComments)
			{
				strViewName = ITA_V_ISSUEWITHCOMMENT;
			}
			else
			{
				strViewName = ITA_V_ISSUE;
			}
			//With view.
			string strSqlText = "";

			if(this.m_strQueryText.IndexOf("WHERE") > 0)
			{
				strSqlText = this.m_strQueryText.Substring(0, this.m_strQueryText.IndexOf(" FROM") + 1)
					+ " FROM " + strViewName + " WHERE ( "
					+ this.m_strQueryText.Substring(this.m_strQueryText.IndexOf("WHERE") + "WHERE".Length)
									+ " )  "
					+ strOtherWhere;
			}
			else
			{
				strSqlText = this.m_strQueryText.Substring(0, this.m_strQueryText.IndexOf(" FROM") + 1)
					+ " FROM " + strViewName + " " 
					+ strOtherWhere;
			}

			if(strSqlText.IndexOf("WHERE") > 0)
			{
                strSqlText = strSqlText.Substring(0, strSqlText.IndexOf("WHERE")) 
					+ "WHERE ( "
					+ strSqlText.Substring(strSqlText.IndexOf("WHERE") + "WHERE".Length)
					+ " ) ";
			}

			//Parse Query text.

			//13.Replace unvisible condition item!Mostly for I/We, and Watch;
			strSqlText = this.Replace_Me_Project_Today(strSqlText, iUserId);


			strSqlText = this.Replace_day(strSqlText);

			//14.Replace WhereDynamicItem for authentication.
			Projects projects = new Projects(this.m_objDbProvider);
			ProjectArray expProjectArray = projects.GetMyAllCanDoTwoProjects(iUserId, EnumProjectPermissionType.enumEditIssues, EnumProjectPermissionType.enumViewIssues);
			if(strSqlText.IndexOf("WHERE") < 0)
			{
				strSqlText += " WHERE "; 
			}
			else
			{
				strSqlText += " AND ";
			}
			strSqlText += " ProjectId IN ( ";
			if(expProjectArray != null && expProjectArray.Count > 0)
			{
				for(int iProjectCount = 0; iProjectCount < expProjectArray.Count; iProjectCount++)
				{
					if(iProjectCount > 0)
					{
						strSqlText += ",";
					}
					strSqlText += expProjectArray.Get(iProjectCount).GetId();
				}
			}
			else
			{
				strSqlText += " -1 " ;
			}
			strSqlText += " ) ";

			//15.Append orderby item!

			string strOrderBy = "";

			string strFieldViewOrderByColumn = "";
			if(iOrderByFieldId != 0)
			{
				strOrderBy += this.GetOrderByCondtion(iOrderByFieldId, enumOrderType);

				if(iOrderByFieldId != (int)EnumSystemAndCommonField.enumIssueId)
				{
                    strFieldViewOrderByColumn = "," + StringHelper.GetFieldViewColumnById(iOrderByFieldId);
				}
			}
			else
			{
				int iQueryOrderFieldId = this.GetQueryOrder().GetFieldId();

				strOrderBy += this.GetOrderByCondtion(iQueryOrderFieldId, this.GetQueryOrder().GetOrderType());

				if(iQueryOrderFieldId != (int)EnumSystemAndCommonField.enumIssueId)
				{
					strFieldViewOrderByColumn = "," + StringHelper.GetFieldViewColumnById(iQueryOrderFieldId);
				}
			}

			//Add OrderBy.
			strSqlText = strSqlText + " " + strOrderBy + " " ;

			//Paginated the query! Using temp table!

			string strPagedSqlText = "";

			strPagedSqlText = 
				"IF OBJECT_ID(N'#vitmpdb') IS NOT NULL DROP TABLE #vitmpdb "
				+ " CREATE TABLE #vitmpdb(i BIGINT PRIMARY KEY IDENTITY ,x BIGINT)"
				+ "  INSERT INTO #vitmpdb(x) SELECT N."+ strIssueId + " FROM ( SELECT DISTINCT TOP 100 PERCENT  "
				+ strIssueId + strFieldViewOrderByColumn + " " + strSqlText.Substring(strSqlText.IndexOf(" FROM"))  + ") AS N  "
				+ strOrderBy
				+ " ";
			strPagedSqlText += strSqlText.Substring(0, strSqlText.IndexOf(" FROM") + 1) 
				 + " FROM ITA_V_Issue INNER JOIN #vitmpdb" +
				" ON ITA_V_Issue." + strIssueId + " = #vitmpdb.x"
				+ " AND  #vitmpdb.i BETWEEN  " + ((iPageIndex - 1) * iPageSize + 1)  
				+ " AND " + (iPageIndex * iPageSize);

			strPagedSqlText = strPagedSqlText + " " + strOrderBy + " ";

			//Count total issue count for this query.

            strPagedSqlText += " SELECT Count(#vitmpdb.x) AS ISSUECOUNT FROM #vitmpdb ";

			//Select specified issue id.

			strPagedSqlText = strPagedSqlText + " SELECT #vitmpdb.x AS " + strIssueIdFieldName + " FROM #vitmpdb ";

			//Clear temp table #vitmpdb.
			strPagedSqlText += " DROP TABLE #vitmpdb ";

			//16.Select from database.

			LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),strPagedSqlText);

			System.Data.IDataReader objDataReader = null;

			SqlStatement objSqlStatement = null;

			try
			{
				objSqlStatement = new SqlStatement(strPagedSqlText);

				objDataReader = this.m_objDbProvider.Read(objSqlStatement);

				// Only the first result set, the rows, is read here. The count and id sets of the
				// batch are not consumed.
				drt = this.m_objDbProvider.SelectTable(objDataReader);
			}
			catch(Exception exp)
			{
				throw exp;
			}
			finally
			{
				if(objDataReader != null)
				{
					objDataReader.Close();
					objDataReader.Dispose();
					objDataReader = null;
				}
			}

			return drt;
		}
        /// <summary>
        /// Build a sql about OrderBy.
        /// </summary>
        /// <param name="iFieldId">field id of order by.</param>
        /// <param name="enumOrderType">order type ACS or DESC</param>
        /// <returns> "ORDER By SqlField ASC|DESC"</returns>
        /// <exception cref="ITAException">Value of EnumITAException can be : FieldNotExist.</exception> 
		private string GetOrderByCondtion(int iFieldId, EnumOrderType enumOrderType)
		{
			string strOrderByConditionItem = "";

			string strFieldViewColumn = StringHelper.GetFieldViewColumnById(iFieldId);

			if(enumOrderType == EnumOrderType.enumAscending)
			{
				strOrderByConditionItem = "ORDER BY " + strFieldViewColumn + " ASC";
			}
			else if(enumOrderType == EnumOrderType.enumDescending)
			{
				strOrderByConditionItem = "ORDER BY " + strFieldViewColumn + " DESC";
			}

			// Any order type other than ascending or descending yields an empty string, and the
			// SQL then has no ORDER BY.
			return strOrderByConditionItem;
		}
		/// <summary>
        /// 
        /// </summary>
        /// <exception cref="ITAException">Value of EnumITAException can be : QueryConditionInvalid or QueryParenthesisNotMatch or QueryDisplayColumnInvalid.</exception> 
		public void CheckQueryText()
		{
			// Before anything is built, every condition and display column is checked to refer to
			// an existing field, and the parentheses are checked to balance. A missing field is
			// reported with a query-specific code.
			string strParenthesis = "";

			foreach(QueryCondition queryCondition in this.GetQueryConditions().GetQueryConditions())
			{
				strParenthesis += queryCondition.GetOpenParenthesis();
				strParenthesis += queryCondition.GetCloseParenthesis();

				try
				{
					//Initial a field object.

					Field field = new Field(queryCondition.GetFieldId(), this.m_objDbProvider);
				}
				catch(ITAException exp)
				{
					if(exp.GetExceptionEnum() == EnumITAException.enumFieldNotExist)
					{
						throw new ITAException(EnumITAException.enumQueryConditionFieldNotExist);
					}
					else
					{
						throw exp;
					}
				}
			}

			if(!this.CheckParenthesis(strParenthesis))
			{
				throw new ITAException(EnumITAException.enumQueryParenthesisNotMatch);
			}

			foreach(QueryDisplayColumn queryDisplayColumn in this.GetQueryDisplayColumns().GetQueryDisplayColumns())
			{
				try
				{
					//Initial a field object.

					Field field = new Field(queryDisplayColumn.GetFieldId(), this.m_objDbProvider);
				}
				catch(ITAException exp)
				{
					if(exp.GetExceptionEnum() == EnumITAException.enumFieldNotExist)
					{
						throw new ITAException(EnumITAException.enumQueryDisplayColumnFieldNotExist);
					}
					else
					{
						throw exp;
					}
				}
			}
		}

		/// <summary>
        /// 
        /// </summary>
        /// <param name="strParenthesis"></param>
        /// <returns></returns>
		private bool CheckParenthesis(string strParenthesis)
		{
			// Parentheses from all conditions are counted in order. A running count below zero
			// fails at once, and the count must end at zero. "((" then ")" then ")" passes; ")("
			// fails on its first character.
			int iOpen = 0;

			foreach(char cTemp in strParenthesis.ToCharArray())
			{
				if(cTemp == '(')
				{
					iOpen++;
				}
				else if(cTemp == ')')
				{
					iOpen--;
				}

				if(iOpen<0)
				{
					return false;
				}
			}

			if(iOpen == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
        /// 
        /// </summary>
        /// <param name="strSourceText"></param>
        /// <param name="iUserId"></param>
        /// <returns></returns>
		/// <exception cref="ITAException">Value of EnumITAException can be :FieldNotExist.</exception> 
		private string Replace_Me_Project_Today(string strSourceText, int iUserId)
		{
			//Replace Today.

			Regex regexTime = new Regex(@"( '\@(t|T)(o|O)(d|D)(a|A)(y|Y)')|( '\@(t|T)(o|O)(d|D)(a|A)(y|Y)(\+|\-)[0-9]+')");

			MatchEvaluator meTime = new MatchEvaluator(this.ReplaceDateTime);

			strSourceText = regexTime.Replace(strSourceText, meTime);
			
			//Replect me to uesr name.

			User user = new User(iUserId, this.m_objDbProvider);

			string strMe = FilterUnusualCharactors(user.GetUserName(), false);

			// "$" is doubled because Regex.Replace treats "$" in the replacement as a group
			// reference. A name containing "$1" would otherwise be substituted.
			strMe = strMe.Replace("$","$$");

			// The "@me" marker is replaced by the current user's name, matched in any case and
			// only in the " '@me'" form.
			strSourceText = Regex.Replace(strSourceText, " '\\@(m|M)(e|E)'", " '" + strMe + "'");

			//Replace project.

			if(this.m_iProjectId != 0)
			{
				// This resolves the " '@Project'" placeholder written by SetQueryText for watch
				// queries. It runs under the same non-zero project id test that wrote it.
				Project project = new Project(m_iProjectId, this.m_objDbProvider);

				string strProject = FilterUnusualCharactors(project.GetName(), false);

				strProject = strProject.Replace("$","$$");

				strSourceText 
					= Regex.Replace(
						strSourceText, " '\\@(p|P)(r|R)(o|O)(j|J)(e|E)(c|C)(t|T)'", " '" + strProject + "'");
			}

			return strSourceText;
		}
		/// <summary>
        /// 
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
		private string ReplaceDateTime(Match match)
		{
			string strReturnValue = "";

			string strValue = match.Value;

			DateTimeHelper dtHelper = new DateTimeHelper();

			long sysTime = dtHelper.GetSystemDateNow().Ticks;

			Regex regex = new Regex("[0-9]+");

			if(regex.IsMatch(strValue))
			{
				string strTemp = regex.Match(strValue).Value;

				// The number is taken as whole days. "+2" adds 2 × 864000000000 = 1728000000000
				// ticks to the current system date.
				TimeSpan ts = new TimeSpan(int.Parse(strTemp), 0, 0, 0, 0);

				long lTimeTicks = ts.Ticks;

				if(strValue.IndexOf("+") >=0 )
				{
					long lReturn = sysTime + lTimeTicks;

					strReturnValue = lReturn.ToString();
				}
				else if(strValue.IndexOf("-") >=0 )
				{
					strReturnValue = (sysTime - lTimeTicks).ToString();
				}
			}
			else
			{
				strReturnValue = sysTime.ToString();
			}

			// The match included the leading space and the quotes, so they are written back around
			// the new value.
			return " '" + strReturnValue + "' ";
		}
        /// <summary>
		/// 
		/// </summary>
		/// <param name="strSourceText"></param>
		/// <returns></returns>
		private string Replace_day(string strSourceText)
		{
			// Only tick counts of exactly 18 digits match. That covers dates from about year 318
			// to about year 3169.
			Regex regexTime = new Regex(" '" + @"\@(d|D)(a|A)(y|Y)[0-9]{18}" + "'");

			MatchEvaluator meTime = new MatchEvaluator(this.ReplaceDay);

			strSourceText = regexTime.Replace(strSourceText, meTime);

			return strSourceText;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="match"></param>
		/// <returns></returns>
		private string ReplaceDay(Match match)
		{
			string strReturnValue = "";

			string strValue = match.Value;

			Regex regex = new Regex("[0-9]+");

			if(regex.IsMatch(strValue))
			{
				string strTemp = regex.Match(strValue).Value;
				
				DateTime dt = new DateTime(Convert.ToInt64(strTemp));
				
				DateTimeHelper objDateTimeHelper = new DateTimeHelper();
				
				strReturnValue = objDateTimeHelper.ToSystemDateTime(dt).Ticks.ToString();
			}

			// The tick count is parsed back into a DateTime and passed through ToSystemDateTime.
			// The result is written out as ticks.
			return " '" + strReturnValue + "' ";
		}
		/// <summary>
        /// 
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="isContainOperator"></param>
        /// <returns></returns>
		private string FilterUnusualCharactors(string str1, bool isContainOperator)
		{
			if(isContainOperator)
			{
				// "[" is escaped first. Done later, it would re-escape the brackets added for %
				// and _. "50%_a'b" becomes "50[%][_]a''b".
				str1 = str1.Replace("[","[[]");

				str1 = str1.Replace("%","[%]");

				str1 = str1.Replace("_","[_]");

				str1 = str1.Replace("'","''");
			}
			else
			{
				// Outside LIKE only the quote needs doubling, because the value goes inside a
				// quoted SQL literal.
				str1 = str1.Replace("'","''");
			}

			return str1;
		}
	}
}
