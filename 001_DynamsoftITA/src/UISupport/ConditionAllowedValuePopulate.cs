/*
 * Builds a list of allowed value strings for a condition field by reading rows through
 * ConditionAllowedValueAccess on a caller-supplied DbProvider. Field id 4 draws its values from
 * the states of all projects, and every other id uses the values stored for that field id. Both
 * paths copy the AllowedValue column of each row, in row order, into the returned ArrayList.
 * Errors are logged and then rethrown.
 */
using System;
using System.Collections;
using System.Data;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for ConditonAllowedValues.
	/// </summary>
	public class ConditionAllowedValuePopulate
	{
		/// <summary>
		/// Supplied by the caller and shared with each access object created here; this class never
		/// opens or closes it.
		/// </summary>
		private DbProvider m_objDbProvider;
		public ConditionAllowedValuePopulate(DbProvider objDbProvider)
		{
			this.m_objDbProvider =objDbProvider;
		}
		/// <summary>
		/// Get AllowedValue with iFieldId
		/// </summary>
		/// <param name="iFieldId"></param>
		/// <returns></returns>
		public ArrayList GetAllowedValueOfField(int  iFieldId)
		{
			// Returned empty when the query yields no rows.
			ArrayList alReturn=new ArrayList();
			try
			{
				ConditionAllowedValueAccess objConditionAllowedValueAccess =new ConditionAllowedValueAccess(m_objDbProvider);
				// Id 4 uses a separate query that is not filtered by field id.
				if(iFieldId==4)
				{
					//Handle the State field

				
					DataResultTable objDataResultTable = objConditionAllowedValueAccess.SelectStatesInAllProjects();
					if(objDataResultTable.GetRows().Count!=0||objDataResultTable!=null)
					{
						foreach(DataResultRow objRow in objDataResultTable.GetRows())
						{
							alReturn.Add(objRow.GetString(ConditionAllowedValueAccess.AllowedValue));
						}
					}

				}
				else
				{
					DataResultTable objDataResultTable =objConditionAllowedValueAccess.SelectByFieldId(iFieldId);
					if(objDataResultTable.GetRows().Count!=0||objDataResultTable!=null)
					{
						foreach(DataResultRow objRow in objDataResultTable.GetRows())
						{
							alReturn.Add(objRow.GetString(ConditionAllowedValueAccess.AllowedValue));
						}
					}
				}
			}
			catch(ITAException e)
			{
				// Both catch blocks log the message against the current method and rethrow, so
				// callers still receive the exception.
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;
			}


			return alReturn;
		}

	}
}
