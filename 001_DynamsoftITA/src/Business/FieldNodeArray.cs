/*
 * Loads the fields configured for one issue type into an ordered list of FieldNode objects, and
 * keeps a Hashtable from field id to list position so lookups by id need no scan. The loading
 * constructor reads the rows, sorted by field name, inside a transaction on the given DbProvider.
 * The parameterless constructor starts empty, for callers that fill the array through Add.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class FieldNodeArray : CollectionBase
	{
		DbProvider m_objDbProvider;
		int m_iIssueTypeId;
		/// <summary>
		/// Maps each field id to its index in List; the indices stay correct only while nodes enter
		/// through Add and none are removed or reordered.
		/// </summary>
		Hashtable m_hashFieldId;

		public FieldNodeArray(int iIssueTypeId, DbProvider objDbProvider)
		{
			m_iIssueTypeId = iIssueTypeId;
			m_objDbProvider = objDbProvider;
			m_hashFieldId = new Hashtable();

            // On any failure the transaction is rolled back and both the list and the id map are
            // emptied before rethrowing, so a half-loaded array is never left behind.
            try
            {
                objDbProvider.BeginTransaction();
                
                FieldsInIssueTypeAccess objFieldsInIssueTypeAccess = new FieldsInIssueTypeAccess(m_iIssueTypeId, m_objDbProvider);
                DataResultTable objFieldsTable =  objFieldsInIssueTypeAccess.GetFieldsOrderByName();

                foreach (DataResultRow objFieldRow in objFieldsTable.GetRows())
                {
                    int iFieldId = objFieldRow.GetInt32(FieldAccess.FieldId);
                    // Every node built here is marked as coming from the issue type, whatever the
                    // row holds.
                    EnumFieldsConfigurationFromType enumFromType = EnumFieldsConfigurationFromType.enumIssueType;
                    string strFieldName = objFieldRow.GetString(FieldAccess.Name);
                    EnumFieldDataType enumFieldDataType = (EnumFieldDataType)objFieldRow.GetInt32(FieldAccess.DataType);
                    int iDigitNum = objFieldRow.GetInt32(FieldAccess.DigitNum);
                    bool bCanAddRules = objFieldRow.GetBoolean(FieldAccess.CanAddRules);

                    FieldNode objFieldNode = new FieldNode(iFieldId, enumFromType, strFieldName, enumFieldDataType, iDigitNum, bCanAddRules);
                    Add(objFieldNode);
                }

                objDbProvider.CommitTransaction();
            }
            catch (System.Exception)
            {
                objDbProvider.RollbackTransaction();
                m_hashFieldId.Clear();
                Clear();
                throw;
            }
		}

		public FieldNodeArray()
		{
			m_hashFieldId = new Hashtable();
		}

		public void Add(FieldNode objFieldNode)
		{
			// List.Add returns the new position, which becomes the id's value in the map;
			// Hashtable.Add throws ArgumentException on a duplicate field id.
			int iIndex = List.Add(objFieldNode);
			m_hashFieldId.Add(objFieldNode.GetFieldId(), iIndex);
		}

		public FieldNode Get(int index)
		{
			return (FieldNode)List[index];
		}

		public bool Exists(int iFieldId)
		{
			return m_hashFieldId.Contains(iFieldId);
		}

		public FieldNode GetFieldNodeByFieldId(int iFieldId)
		{
			// If the id is absent and the assertion returns, the caller gets null.
			FieldNode objFieldNode = null;
			if (m_hashFieldId.Contains(iFieldId))
            {
				int iIndex = (int)m_hashFieldId[iFieldId];
				objFieldNode = Get(iIndex);
			}
            else
            {
				AssertHelper.Assert(false, "Field node doesnot exist.");
			}
			return objFieldNode;
		}

		public int GetIndex(int iFieldId)
		{
			// -1 signals an unknown field id.
			int iIndex = -1;
			if (m_hashFieldId.Contains(iFieldId))
            {
				iIndex = (int)m_hashFieldId[iFieldId];
			}
			return iIndex;
		}
	}
}
