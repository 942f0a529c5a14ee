/*
 * Loads field definitions from the database into FieldArray collections and adds new user-defined
 * fields. Each Get method builds a new FieldAccess on the shared provider and turns every result
 * row into a Field. If a read fails with an ITAException or SystemException, the method logs the
 * message and rethrows. AddField trims and validates the name and description, then does all of
 * its writes inside one serializable transaction: the field row, one column for the issue table,
 * one for the issue history table, and a view refresh. It then commits, or rolls back on failure.
 * FieldArray and RuleArray are typed wrappers over CBase's List.
 */
using System;
using System.Data;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{	
	#region Fields object
	/// <summary>
	/// Create Fields, and check exist.
	/// </summary>
	public class Fields
	{
		#region Private member data
		/// <summary>
		/// The provider given to the constructor. Every FieldAccess created here uses it, so in
		/// AddField the name lookup and the inserts run on the same provider the transaction was
		/// begun on.
		/// </summary>
		private DbProvider m_objDbProvider;
		#endregion
		
		#region Public member functions
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		#endregion
		
		#region Constructors
		public Fields(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		#endregion

		/// <summary>
		/// Maps each row from FieldAccess.GetList to a Field. DigitNum is narrowed to short, and
		/// DataType and FieldCategory are cast to their enums without any range check. An empty
		/// table gives an empty array. On failure the exception is rethrown, so callers never
		/// receive the null assigned in the catch blocks.
		/// </summary>
		public FieldArray GetAllFields()
		{
			FieldArray objFieldArray = new FieldArray();

			try
			{
				FieldAccess fieldAccess = new FieldAccess(m_objDbProvider);
				DataResultTable dt = fieldAccess.GetList();
				Field newField;
				foreach(DataResultRow row in dt.GetRows())
				{
					newField = new Field(
						row.GetInt32(FieldAccess.FieldId), 
						row.GetString(FieldAccess.Name), 
						row.GetString(FieldAccess.Description), 
						(EnumFieldDataType)row.GetInt32(FieldAccess.DataType),
						(short)row.GetInt32(FieldAccess.DigitNum), 
						(EnumFieldCategory)row.GetInt32(FieldAccess.FieldCategory), 
						row.GetBoolean(FieldAccess.CanAddRules), 
						m_objDbProvider);
					objFieldArray.Add(newField);
				}
			}
			catch(ITAException	ex)
			{
				objFieldArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException	ex)
			{
				objFieldArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return objFieldArray;
		}

		/// <summary>
		/// Uses the same row mapping as GetAllFields, over the rows that GetFieldsByDataType
		/// returns. Each Field still takes its type from the row's own DataType column.
		/// </summary>
		public FieldArray GetFieldsByDataType(EnumFieldDataType enumDataType)
		{
			FieldArray objFieldArray = new FieldArray();
			try
			{
				FieldAccess fieldAccess = new FieldAccess(m_objDbProvider);
				DataResultTable dt = fieldAccess.GetFieldsByDataType(enumDataType);
				Field newField;
				foreach(DataResultRow row in dt.GetRows())
				{
					newField = new Field(
						row.GetInt32(FieldAccess.FieldId), 
						row.GetString(FieldAccess.Name), 
						row.GetString(FieldAccess.Description), 
						(EnumFieldDataType)row.GetInt32(FieldAccess.DataType),
						(short)row.GetInt32(FieldAccess.DigitNum), 
						(EnumFieldCategory)row.GetInt32(FieldAccess.FieldCategory), 
						row.GetBoolean(FieldAccess.CanAddRules), 
						m_objDbProvider);
					objFieldArray.Add(newField);
				}
			}
			catch(ITAException	ex)
			{
				objFieldArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException	ex)
			{
				objFieldArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return objFieldArray;
		}
	
		/// <summary>
		/// Uses the same row mapping as GetAllFields, over the rows returned for enumFieldCategory.
		/// </summary>
		public FieldArray GetFieldsByFieldCategory(EnumFieldCategory enumFieldCategory)
		{
			FieldArray objFieldArray = new FieldArray();
			try
			{
				FieldAccess objFieldTable = new FieldAccess(m_objDbProvider);
				DataResultTable dt=objFieldTable.GetFieldsByFieldCategory(enumFieldCategory);
				Field newField;
				foreach(DataResultRow row in dt.GetRows())
				{
					newField = new Field(
						row.GetInt32(FieldAccess.FieldId), 
						row.GetString(FieldAccess.Name), 
						row.GetString(FieldAccess.Description), 
						(EnumFieldDataType)row.GetInt32(FieldAccess.DataType),
						(short)row.GetInt32(FieldAccess.DigitNum), 
						(EnumFieldCategory)row.GetInt32(FieldAccess.FieldCategory), 
						row.GetBoolean(FieldAccess.CanAddRules), 
						m_objDbProvider);
					objFieldArray.Add(newField);
				}
			}
			catch(ITAException	ex)
			{
				objFieldArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException	ex)
			{
				objFieldArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return objFieldArray;
		}

		#region Add a new field
		/// <summary>
		/// Returns the id produced by Insert. Any exception after the transaction begins rolls it
		/// back. An ITAException comes back wrapped with the field name, and a SystemException is
		/// rethrown unchanged.
		/// </summary>
		public int AddField(string strFieldName, string strDescription,EnumFieldDataType enumDataType, short nDigitNum)
		{
			// This check sees the untrimmed name. "  " passes here, becomes "" after Trim, and is
			// then rejected by IsValidFieldName with enumFieldNameEmpty. A null name also passes
			// here, then fails at Trim with a NullReferenceException, which is a SystemException
			// and so rolls back.
			AssertHelper.Assert(strFieldName != "", "Field Name cannot be empty!");

			try
			{
				// Begun before validation, so the duplicate-name lookup and the four writes below
				// all happen between BeginTransaction and CommitTransaction.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				FieldAccess	objFieldTable	= new FieldAccess(m_objDbProvider);

				//	Trim the name of field first.
				strFieldName = strFieldName.Trim();
				//	Can add empty description.
				ValidateFields(strFieldName, strDescription);

				// Only decimal fields have their digit count range-checked. For every other type,
				// nDigitNum is passed unchanged to Insert and to both column calls.
				if(enumDataType == EnumFieldDataType.enumDecimal)
				{
					AssertHelper.Assert(nDigitNum >= 1 && nDigitNum <= 6, "short nDigitNum should be between 1 and 6.");
				}

				// Every field added here is stored as enumUserDefined with CanAddRules set to
				// true. The returned id then keys both column inserts.
				int	iFieldId		= objFieldTable.Insert(strFieldName, strDescription, enumDataType, nDigitNum, EnumFieldCategory.enumUserDefined, true); 
				objFieldTable.InsertIssueColumn(iFieldId, EnumFieldDataTypeToDBTYPE(enumDataType), nDigitNum);
				objFieldTable.InsertIssueHistoryColumn(iFieldId, EnumFieldDataTypeToDBTYPE(enumDataType), nDigitNum);
				objFieldTable.UpdateView();
				// Committed only after the view update, so a failure at any earlier write leaves
				// none of them committed.
				m_objDbProvider.CommitTransaction();

				return iFieldId;
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("field \"" + strFieldName + "\"", ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Integer maps to Int; Date and DateTime map to BigInt; Decimal maps to Decimal; HTML and
		/// PlainText map to NText. Any other value falls through to NVarChar.
		/// </summary>
		public static DBTYPE EnumFieldDataTypeToDBTYPE(EnumFieldDataType enumDataType)
		{
			if(enumDataType == EnumFieldDataType.enumInteger)
			{
				return DBTYPE.Int;
			}
			else if(enumDataType == EnumFieldDataType.enumDate || enumDataType == EnumFieldDataType.enumDateTime)
			{
				return DBTYPE.BigInt;
			}
			else if(enumDataType == EnumFieldDataType.enumDecimal)
			{
				return DBTYPE.Decimal;
			}
			else if(enumDataType == EnumFieldDataType.enumHTML || enumDataType == EnumFieldDataType.enumPlainText)
			{
				return DBTYPE.NText;
			}
					
			return DBTYPE.NVarChar;
		}

		#endregion

		#region	Fields validate method
		/// <summary>
		/// The name is checked before the description, so input that fails both checks reports the
		/// name error.
		/// </summary>
		private void ValidateFields(string strFieldName, string strDescription)
		{
			IsValidFieldName(strFieldName);
			IsValidDescription(strDescription);
		}

		/// <summary>
		/// Checks run in this order: empty, over 256 characters, then the database lookup. The
		/// lookup is reached only by names that pass both local checks.
		/// </summary>
		private void IsValidFieldName(string strName)
		{
			if(strName == null || strName == ""	)
			{
				throw new ITAException(EnumITAException.enumFieldNameEmpty);
			}
			else
			{
				//	Can't be larger than 256 character
				if(!Common.CheckLenIsNotLargerThan256(strName))
				{
					throw new ITAException(EnumITAException.enumFieldNameLengthError);
				}
				if(IsFieldNameUsed(strName))
				{
					throw new ITAException(EnumITAException.enumFieldNameExist);
				}
			}				
		}

		private void IsValidDescription(string strDescription)
		{
			//	Can't be larger than 512 characters
			if(!Common.CheckLenIsNotLargerThan512(strDescription))
			{
				throw new ITAException(EnumITAException.enumFieldDescriptioLengthError);
			}
		}
		#endregion
		#region Check if a name is already used
		/// <summary>
		/// Any row returned for the name counts as used. A null table or zero rows counts as free.
		/// </summary>
		private bool IsFieldNameUsed(string strFieldName)
		{
			FieldAccess fieldAccess = new FieldAccess(m_objDbProvider);
			DataResultTable dt = fieldAccess.SelectByFieldName(strFieldName);
			if(dt == null || dt.GetRows().Count <= 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		#endregion
	}
	#endregion
	#region FieldArray
	/// <summary>
	/// Add rejects null with ArgumentNullException. Set accepts null and does nothing for an index
	/// outside 0 to Count-1.
	/// </summary>
	public class FieldArray : CBase
	{
		# region Add a Field
		public void Add(Field objField)
			{
				if(objField == null)
				{
					throw new System.ArgumentNullException("objField", "'objField' argument cannot be null.");
				}
				List.Add(objField);
			}
		#endregion

		#region Get a field item
		public Field Get(int index)
		{
			// There is no bounds check here, unlike Set. The cast fails if the slot holds
			// something that is not a Field.
			return (Field)List[index];
		}
		#endregion

		# region Replace a field item
		public void Set(int index, Field objField)
		{
			// An out-of-range index is ignored silently. Nothing is appended, and the caller gets
			// no error.
			if( index >= 0 && index < Count)
			{
				List[index] = objField;
			}
		}
		#endregion
	}
	#endregion

	#region	RuleArray
	/// <summary>
	/// Has the same contract as FieldArray, for Rule items.
	/// </summary>
	public class RuleArray : CBase
	{
		#region Add a Rule
		public void Add(Rule objRule)
		{
			if(objRule == null)
			{
				throw new System.ArgumentNullException("objRule", "'objRule' argument cannot be null.");
			}
			List.Add(objRule);
		}
		#endregion

		#region Get a rule item
		public Rule Get(int index)
		{
			return (Rule)List[index];
		}
		#endregion

		#region Replace a rule item
		public void Set(int index, Rule objRule)
		{
			if( index >= 0 && index < Count)
			{
				List[index] = objRule;
			}
		}
		#endregion
	}
	#endregion
}
