using System;
using System.Data;
using System.Reflection;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Field is the entity of one row of ITA_Field: its id, name, description, data type, digit
	/// number, category and whether rules can be added to it. It is read through FieldAccess.
	/// Only custom (user defined) fields can be renamed or deleted.
	/// </summary>
	public class Field
	{
		#region declaration
		private int m_iFieldId;
		private string m_strFieldName;
		private string m_strDescription;
		private EnumFieldDataType m_enumFieldDataType;
		private short m_nDigitNum;
		private EnumFieldCategory m_enumFieldCategory;
		private bool m_isCanAddRules;
		private DbProvider m_objDbProvider;

		public int GetFieldId()
		{
			return m_iFieldId;
		}

		public string GetFieldName()
		{
			return m_strFieldName;
		}

		public string GetDescription()
		{
			return m_strDescription;
		}

		public EnumFieldDataType GetFieldDataType()
		{
			return m_enumFieldDataType;
		}

		public short GetDigitNum()
		{
			return m_nDigitNum;
		}

		public EnumFieldCategory GetFieldCategory()
		{
			return m_enumFieldCategory;
		}

		public bool GetCanAddRules()
		{
			return m_isCanAddRules;
		}
		#endregion

		/// <summary>
		/// Constructor method that loads an existing field by its ID.
		/// </summary>
		/// <param name="iFieldId">The ID of the field in the ITA_Field table</param>
		/// <param name="objDbProvider">DB provider instance</param>
		public Field(int iFieldId, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				m_objDbProvider = objDbProvider;
				FieldAccess objFieldAccess = new FieldAccess(m_objDbProvider);
				DataResultTable drtField = objFieldAccess.SelectByFieldId(iFieldId);
				AssertHelper.AssertNotNull(drtField, "DataResultTable drtField cannot be null.");
				AssertHelper.Assert(drtField.GetRows().Count < 2, "Field id should be unique.");
				if (drtField.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumFieldNotExist);
				}
				DataResultRow drr = drtField.GetRow(0);
				m_iFieldId = drr.GetInt32(FieldAccess.FieldId);
				m_strFieldName = drr.GetString(FieldAccess.Name);
				m_strDescription = drr.GetString(FieldAccess.Description);
				m_enumFieldDataType = (EnumFieldDataType)drr.GetInt32(FieldAccess.DataType);
				m_nDigitNum = (short)drr.GetInt32(FieldAccess.DigitNum);
				m_enumFieldCategory = (EnumFieldCategory)drr.GetInt32(FieldAccess.FieldCategory);
				m_isCanAddRules = drr.GetBoolean(FieldAccess.CanAddRules);
			}
			catch (ITAException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (SystemException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Constructor method that builds an instance from values already read; the database is
		/// not queried.
		/// </summary>
		public Field(int iFieldId, string strFieldName, string strDescription, EnumFieldDataType enumFieldDataType, short nDigitNum, EnumFieldCategory enumFieldCategory, bool isCanAddRules, DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
			m_objDbProvider = objDbProvider;
			m_iFieldId = iFieldId;
			m_strFieldName = strFieldName;
			m_strDescription = strDescription;
			m_enumFieldDataType = enumFieldDataType;
			m_nDigitNum = nDigitNum;
			m_enumFieldCategory = enumFieldCategory;
			m_isCanAddRules = isCanAddRules;
		}

		/// <summary>
		/// The name of the data type as the field pages show it.
		/// </summary>
		public string EnumFieldDataTypeToString()
		{
			string strType = "";
			switch (m_enumFieldDataType)
			{
				case EnumFieldDataType.enumDate:
					strType = "Date";
					break;
				case EnumFieldDataType.enumDateTime:
					strType = "DateTime";
					break;
				case EnumFieldDataType.enumDecimal:
					strType = "Double";
					break;
				case EnumFieldDataType.enumHTML:
					strType = "HTML";
					break;
				case EnumFieldDataType.enumInteger:
					strType = "Integer";
					break;
				case EnumFieldDataType.enumPlainText:
					strType = "PlainText";
					break;
				case EnumFieldDataType.enumString:
					strType = "String";
					break;
				case EnumFieldDataType.enumUser:
					strType = "User";
					break;
				default:
					AssertHelper.Assert(false, "invalid EnumFieldDataType.");
					break;
			}
			return strType;
		}

		/// <summary>
		/// The projects that have an issue type holding this field.
		/// </summary>
		public ProjectArray GetProjectsTheFiledIn()
		{
			return new Projects(m_objDbProvider).GetAllProjectsTheFieldIn(m_iFieldId);
		}

		/// <summary>
		/// Renames a custom field and changes its description. The name is trimmed and must be
		/// unique among the other fields.
		/// </summary>
		public void SetFieldInfo(string strFieldName, string strDescription)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				if (m_enumFieldCategory != EnumFieldCategory.enumUserDefined)
				{
					throw new ITAException(EnumITAException.enumFieldUpdateSystemOrCommentFieldFail);
				}
				if (strFieldName != null)
				{
					strFieldName = strFieldName.Trim();
				}
				ValidateFields(strFieldName, strDescription);

				FieldAccess objFieldAccess = new FieldAccess(m_objDbProvider);
				objFieldAccess.Update(m_iFieldId, strFieldName, strDescription);
				m_objDbProvider.CommitTransaction();

				m_strFieldName = strFieldName;
				m_strDescription = strDescription;
			}
			catch (ITAException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (SystemException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Deletes a custom field that no issue type of a project or project template holds: its
		/// row, and its columns in the issue and history tables.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				if (m_enumFieldCategory != EnumFieldCategory.enumUserDefined)
				{
					throw new ITAException(EnumITAException.enumFieldDeleteSystemOrCommentFieldFail);
				}
				if (GetProjectsTheFiledIn().Count > 0
					|| new ProjectTemplates(m_objDbProvider).GetAllProjectTemplatesTheFieldIn(m_iFieldId).Count > 0)
				{
					throw new ITAException(EnumITAException.enumFieldUsed);
				}

				FieldAccess objFieldAccess = new FieldAccess(m_objDbProvider);
				objFieldAccess.Delete(m_iFieldId);
				objFieldAccess.DeleteIssueColumn(m_iFieldId);
				objFieldAccess.DeleteIssueHistoryColumn(m_iFieldId);
				objFieldAccess.UpdateView();
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (SystemException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		#region Field validate method
		private void ValidateFields(string strFieldName, string strDescription)
		{
			IsValidFieldName(strFieldName);
			IsValidDescription(strDescription);
		}

		private void IsValidFieldName(string strName)
		{
			if (strName == null || strName == "")
			{
				throw new ITAException(EnumITAException.enumFieldNameEmpty);
			}
			if (!Common.CheckLenIsNotLargerThan256(strName))
			{
				throw new ITAException(EnumITAException.enumFieldNameLengthError);
			}
			// The field's own row does not count, so keeping the name is allowed.
			FieldAccess objFieldAccess = new FieldAccess(m_objDbProvider);
			foreach (DataResultRow drr in objFieldAccess.SelectByFieldName(strName).GetRows())
			{
				if (drr.GetInt32(FieldAccess.FieldId) != m_iFieldId)
				{
					throw new ITAException(EnumITAException.enumFieldNameExist);
				}
			}
		}

		private void IsValidDescription(string strDescription)
		{
			if (!Common.CheckLenIsNotLargerThan512(strDescription))
			{
				throw new ITAException(EnumITAException.enumFieldDescriptioLengthError);
			}
		}
		#endregion
	}
}
