/*
 * One entry of an issue type's form layout: position, parent, field, height and two control kinds.
 * An instance is built from the row found by layout control id, from the row for an issue type and
 * field pair, or from values already read. GetChildrenLayoutControlList uses the last form to
 * build children from a single query. SetHeight and Delete each write in their own transaction,
 * roll back on failure and relabel an ITAException with the tab or field concerned. Every method
 * logs an ITAException or SystemException before letting it out.
 */
using System;
using System.Data ;
using System.Reflection;

using Dynamsoft.ITA.DataAccess ;
using Dynamsoft.ITA.Framework ;

namespace Dynamsoft.ITA.Business
{
	public class LayoutControl
	{
		//instance fields
		private int m_iLayoutControlId ;
		private int m_iIssueTypeId ;
		private EnumLayoutControlType m_enumLayoutControlType;
		/// <summary>
		/// Id of the containing control. GetChildrenLayoutControlList finds the rows whose parent
		/// is this control's own id.
		/// </summary>
		private int m_iParentLayoutControlId ;
		private int m_iXPosition ;
		/// <summary>
		/// Besides placing the control, Delete uses this to test whether the control's row is left
		/// empty.
		/// </summary>
		private int m_iYPosition ;
		private int m_iFieldId ;
		private int m_iHeight;
        /// <summary>
        /// Besides describing the control, this picks the label that SetHeight and Delete put on
        /// their errors.
        /// </summary>
        private EnumFieldControlType m_enumFieldControlType;

		private DbProvider m_objDbProvider ;

		//properties
		public int GetLayoutControlId()
		{
			return m_iLayoutControlId ;
		}

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId ;
		}

		public EnumLayoutControlType GetLayoutControlType()
		{
			return m_enumLayoutControlType ;
		}

		public int GetParentLayoutControlId()
		{
			return m_iParentLayoutControlId ;
		}

		public int GetXPosition()
		{
			return m_iXPosition ;
		}

		public int GetYPosition()
		{
			return m_iYPosition ;
		}

		public int GetFieldId()
		{
			return m_iFieldId ;
		}

        public EnumFieldControlType GetFieldControlType() 
        {
            return m_enumFieldControlType;
        }

		public int GetHeight()
		{
			return m_iHeight ;
		}

		/// <summary>
		/// A missing row throws enumFormNotExist. Each column goes through ToString and
		/// Convert.ToInt32, so a null column becomes an empty string and Convert.ToInt32 throws
		/// FormatException, which is logged and rethrown.
		/// </summary>
		public LayoutControl(int iLayoutControlId, DbProvider objDbProvider)
		{
			try 
			{
				m_objDbProvider = objDbProvider ;
				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				DataRow objLayoutControlRow = objLayoutControlAccess.SelectByLayoutControlId(iLayoutControlId);

				if (objLayoutControlRow == null )
				{
					throw new ITAException(EnumITAException.enumFormNotExist);
				}

				m_iLayoutControlId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.LayoutControlId].ToString());
				m_iIssueTypeId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.IssueTypeId].ToString());
				// The enum cast accepts any integer, including values that have no named member.
				m_enumLayoutControlType = (EnumLayoutControlType)Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.LayoutControlType].ToString());
				m_iParentLayoutControlId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.ParentLayoutControlId].ToString());
				m_iXPosition = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.X_Position].ToString());
				m_iYPosition = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.Y_Position].ToString());
				m_iFieldId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.FieldID].ToString());
				m_iHeight = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.Height].ToString());
                m_enumFieldControlType = (EnumFieldControlType)Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.FieldControlType].ToString());
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// A Field is constructed for iFieldId first, so anything that constructor throws comes out
		/// before the layout table is read. The row is then parsed the same way as in the id-based
		/// constructor.
		/// </summary>
		public LayoutControl(int iIssueTypeId, int iFieldId, DbProvider objDbProvider)
		{
			try 
			{
				m_objDbProvider = objDbProvider ;
				Field objField = new Field(iFieldId, objDbProvider);

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				DataRow objLayoutControlRow = objLayoutControlAccess.SelectByIssueTypeAndField(iIssueTypeId,iFieldId);

				if (objLayoutControlRow == null )
				{
					throw new ITAException(EnumITAException.enumFormNotExist);
				}

				m_iLayoutControlId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.LayoutControlId].ToString());
				m_iIssueTypeId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.IssueTypeId].ToString());
				m_enumLayoutControlType = (EnumLayoutControlType)Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.LayoutControlType].ToString());
				m_iParentLayoutControlId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.ParentLayoutControlId].ToString());
				m_iXPosition = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.X_Position].ToString());
				m_iYPosition = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.Y_Position].ToString());
				m_iFieldId = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.FieldID].ToString());
				m_iHeight = Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.Height].ToString());
                m_enumFieldControlType = (EnumFieldControlType)Convert.ToInt32(objLayoutControlRow[LayoutControlAccess.FieldControlType].ToString());
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

        /// <summary>
        /// Only copies the given values and makes no database call. GetChildrenLayoutControlList
        /// uses it for rows it has already read.
        /// </summary>
        public LayoutControl(int iLayoutControlId, int iIssueTypeId, EnumLayoutControlType enumlayoutControlType, int iParentLayoutControlId, int iXPosition, int iYPosition, int iFieldId, EnumFieldControlType enumFieldControlType, int iHeight, DbProvider objDbProvider)
        {
            try
            {
                m_objDbProvider = objDbProvider;

                m_iLayoutControlId = iLayoutControlId;
                m_iIssueTypeId = iIssueTypeId;
                m_enumLayoutControlType = enumlayoutControlType;
                m_iParentLayoutControlId = iParentLayoutControlId;
                m_iXPosition = iXPosition;
                m_iYPosition = iYPosition;
                m_iFieldId = iFieldId;
                m_enumFieldControlType = enumFieldControlType;
                m_iHeight = iHeight;
            }
            catch (ITAException ex)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

		/// <summary>
		/// Valid heights are 1 through 1000 inclusive; 0 or 1001 throws enumFormSetHeightError. The
		/// check runs after BeginTransaction, so the rollback in the catch has an open transaction
		/// to end. m_iHeight changes only after the commit, so a failure leaves the object at its
		/// old height.
		/// </summary>
		public void SetHeight(int iHeight) 
		{
			try 
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.RepeatableRead);

				if (iHeight<1 || iHeight>1000)
				{
					throw new ITAException(EnumITAException.enumFormSetHeightError);
				}
				
				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				objLayoutControlAccess.UpdateHeight(m_iLayoutControlId, iHeight);

				m_objDbProvider.CommitTransaction();

				m_iHeight = iHeight;
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                // The label names the tab for attachments, comment, history and links controls,
                // and otherwise the field id, e.g. field "12". The new ITAException is built from
                // this label and the original exception.
                string strFormName = "";
                if (m_enumFieldControlType == EnumFieldControlType.enumAttachmentsControl)
                {
                    strFormName = "attachment tab";
                }
                else if (m_enumFieldControlType == EnumFieldControlType.enumCommentControl)
                {
                    strFormName = "comment tab";
                }
                else if (m_enumFieldControlType == EnumFieldControlType.enumHistoryControl)
                {
                    strFormName = "history tab";
                }
                else if (m_enumFieldControlType == EnumFieldControlType.enumLinksControl)
                {
                    strFormName = "links tab";
                }
                else
                {
                    strFormName = "field \"" + m_iFieldId + "\"";
                }
				throw new ITAException(strFormName,ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Removes this control's row under Serializable isolation and leaves the in-memory object
		/// unchanged. Only for an enumControl entry, it then checks the same Y position for other
		/// controls and may call MoveUp.
		/// </summary>
		public void Delete() 
		{
			try 
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				objLayoutControlAccess.DeleteByLayoutControlId(m_iLayoutControlId);

				if (m_enumLayoutControlType == EnumLayoutControlType.enumControl)
				{
					// Runs after this control's own row is deleted, so that row does not count.
					// MoveUp is called only when both IsExist calls, with 1 and with 2, find
					// nothing for this issue type at this Y position.
					if ( !objLayoutControlAccess.IsExist(m_iIssueTypeId,1,m_iYPosition) && !objLayoutControlAccess.IsExist(m_iIssueTypeId,2,m_iYPosition) )
					{
						objLayoutControlAccess.MoveUp(m_iIssueTypeId, m_iYPosition);
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
                string strFormName = "";
                if (m_enumFieldControlType == EnumFieldControlType.enumAttachmentsControl)
                {
                    strFormName = "attachment tab";
                }
                else if (m_enumFieldControlType == EnumFieldControlType.enumCommentControl)
                {
                    strFormName = "comment tab";
                }
                else if (m_enumFieldControlType == EnumFieldControlType.enumHistoryControl)
                {
                    strFormName = "history tab";
                }
                else if (m_enumFieldControlType == EnumFieldControlType.enumLinksControl)
                {
                    strFormName = "links tab";
                }
                else
                {
                    strFormName = "field \"" + m_iFieldId + "\"";
                }
				throw new ITAException(strFormName,ex);
			}
			catch(SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Runs outside any transaction. A null or empty table gives an empty array, not null. Each
		/// row is parsed like the constructors do and handed to the value-copying constructor, so
		/// no query is made per child. Only direct children are returned.
		/// </summary>
		public LayoutControlArray GetChildrenLayoutControlList() 
		{
			try 
			{
				LayoutControlArray objLayoutControlArray = new LayoutControlArray();

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				DataTable objTable = objLayoutControlAccess.GetListByParentLayoutControlId(m_iLayoutControlId);
				
				if (objTable != null && objTable.Rows.Count != 0)
				{
					foreach(DataRow objRow in objTable.Rows)
					{
						int iLayoutControlId = Convert.ToInt32(objRow[LayoutControlAccess.LayoutControlId].ToString());
						int iIssueTypeId = Convert.ToInt32(objRow[LayoutControlAccess.IssueTypeId].ToString());
						EnumLayoutControlType enumLayoutControlType = (EnumLayoutControlType)Convert.ToInt32(objRow[LayoutControlAccess.LayoutControlType].ToString());
						int iParentLayoutControlId = Convert.ToInt32(objRow[LayoutControlAccess.ParentLayoutControlId].ToString());
						int iXPosition = Convert.ToInt32(objRow[LayoutControlAccess.X_Position].ToString());
						int iYPosition = Convert.ToInt32(objRow[LayoutControlAccess.Y_Position].ToString());
						int iFieldId = Convert.ToInt32(objRow[LayoutControlAccess.FieldID].ToString());
						int iHeight = Convert.ToInt32(objRow[LayoutControlAccess.Height].ToString());
						EnumFieldControlType enumFieldControlType = (EnumFieldControlType)Convert.ToInt32(objRow[LayoutControlAccess.FieldControlType].ToString());

						LayoutControl objLayoutControl = new LayoutControl(iLayoutControlId, iIssueTypeId, enumLayoutControlType, iParentLayoutControlId, iXPosition, iYPosition, iFieldId, enumFieldControlType, iHeight, m_objDbProvider);
						objLayoutControlArray.Add(objLayoutControl);
					}
				}

				return objLayoutControlArray;
			}
			catch(ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	}
}
