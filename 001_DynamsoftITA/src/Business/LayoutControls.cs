/*
 * Reads, builds, copies and deletes the layout rows of one issue type: a form, a tab group under
 * it, tabs, and field controls positioned by X and Y. Every method works through the DbProvider
 * given to the constructor, and each writing method opens a transaction on it and commits or rolls
 * back before returning. InitForm, SaveTabs and CopyFromLayoutControls call the private add
 * methods inside their own outer transaction, so transactions nest, and DbProvider decides how an
 * inner commit or rollback affects the outer one. Order matters when building: AddTab creates a
 * tab group when none exists, and AddTabGroup creates a form when none exists. Failures are logged
 * through LogHelper and rethrown, some wrapped in an ITAException naming a field or "form".
 */
using System;
using System.Data;
using System.Reflection;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;


namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for LayoutControls.
	/// </summary>
	public class LayoutControls
	{
		/// <summary>
		/// Issue type whose layout rows every query and insert in this class is scoped to; set once
		/// in the constructor.
		/// </summary>
		private int m_iIssueTypeId;
		/// <summary>
		/// Shared connection and transaction holder; passed on to every LayoutControlAccess,
		/// IssueType, Field and LayoutControl created here, so they all join whatever transaction
		/// is open on it.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		/// <summary>
		/// Fails with enumIssueTypeNotExist when loading the IssueType for the id does not give
		/// back the same id, so an instance only exists for an issue type that passes this check;
		/// the check runs in its own short transaction.
		/// </summary>
		public LayoutControls( int iIssueTypeId, DbProvider objDbProvider )
		{
			m_objDbProvider = objDbProvider;
			m_iIssueTypeId = iIssueTypeId;
			try
			{
				m_objDbProvider.BeginTransaction();

				IssueType objIssueType = new IssueType(iIssueTypeId, objDbProvider);
				if (objIssueType == null || objIssueType.GetIssueTypeId() != iIssueTypeId )
				{
					throw new ITAException( EnumITAException.enumIssueTypeNotExist);
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(System.Exception ex)
			{
				m_objDbProvider.RollbackTransaction();
				
				throw ex;
			}
		}


		/// <summary>
		/// Returns every layout row of the issue type, of all layout control types, in the order
		/// the access layer's position query returns them; no transaction is opened here, so it
		/// reads under whatever transaction the caller holds.
		/// </summary>
		public LayoutControlArray GetLayoutControlListOrderByPosition()
		{
			LayoutControlArray objLayoutControlArray;
			LayoutControlAccess objLayoutControlAccess;
			DataTable dt;
			int iLayoutControlId;
			int iLayoutControlId2;
			EnumLayoutControlType enumLayoutControlType;
			int iParentControlId;
			int iX_Position;
			int iY_Position;
			int iFieldId;
			int iHeight;
			EnumFieldControlType enumFieldControlType;
			LayoutControl objLayoutControl;
			
			try
			{
				objLayoutControlArray = new LayoutControlArray();

				objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				dt = objLayoutControlAccess.GetListByIssueTypeOrderByPosition(m_iIssueTypeId);
				// A null or empty table gives an empty array, never null, so callers can iterate
				// without a null check.
				if( dt != null && dt.Rows.Count != 0 )
				{
					foreach( DataRow dr in dt.Rows)
					{
						// Each column goes through ToString before Convert.ToInt32, so a DBNull
						// column becomes "" and throws FormatException; that is a SystemException
						// and ends in the second catch, logged and rethrown.
						iLayoutControlId = Convert.ToInt32( dr[LayoutControlAccess.LayoutControlId].ToString() );
						// The issue type id is passed as the second LayoutControl constructor
						// argument under this name.
						iLayoutControlId2 = m_iIssueTypeId;
						// The cast does not validate, so a stored number with no matching enum
						// member still produces an enum value.
						enumLayoutControlType = (EnumLayoutControlType)Convert.ToInt32( dr[LayoutControlAccess.LayoutControlType].ToString() );

						iParentControlId = Convert.ToInt32( dr[LayoutControlAccess.ParentLayoutControlId].ToString() );
						iX_Position = Convert.ToInt32( dr[LayoutControlAccess.X_Position].ToString() );
						iY_Position = Convert.ToInt32( dr[LayoutControlAccess.Y_Position].ToString() );
						iFieldId = Convert.ToInt32( dr[LayoutControlAccess.FieldID].ToString() );
						iHeight = Convert.ToInt32( dr[LayoutControlAccess.Height].ToString());
						enumFieldControlType = (EnumFieldControlType)Convert.ToInt32( dr[LayoutControlAccess.FieldControlType].ToString());

						objLayoutControl = new	LayoutControl( iLayoutControlId, iLayoutControlId2, enumLayoutControlType, iParentControlId, iX_Position, iY_Position, iFieldId, enumFieldControlType, iHeight, m_objDbProvider);

						objLayoutControlArray.Add( objLayoutControl );
					}
				}

				return objLayoutControlArray;
			}
			catch(ITAException itaex)
			{
				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Same row-to-LayoutControl mapping as the untyped position list, but the rows come from
		/// GetListByIssueTypeForChangeHeight, so which rows and what order are decided by that
		/// query.
		/// </summary>
		public LayoutControlArray GetLayoutControlListForChangeHeight()
		{
			LayoutControlArray objLayoutControlArray;
			LayoutControlAccess objLayoutControlAccess;
			DataTable dt;
			int iLayoutControlId;
			int iLayoutControlId2;
			EnumLayoutControlType enumLayoutControlType;
			int iParentControlId;
			int iX_Position;
			int iY_Position;
			int iFieldId;
			int iHeight;
			EnumFieldControlType enumFieldControlType;
			LayoutControl objLayoutControl;
			
			try
			{
				objLayoutControlArray = new LayoutControlArray();

				objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				dt = objLayoutControlAccess.GetListByIssueTypeForChangeHeight(m_iIssueTypeId);
				if( dt != null && dt.Rows.Count != 0 )
				{
					foreach( DataRow dr in dt.Rows)
					{
						iLayoutControlId = Convert.ToInt32( dr[LayoutControlAccess.LayoutControlId].ToString() );
						iLayoutControlId2 = m_iIssueTypeId;
						enumLayoutControlType = (EnumLayoutControlType)Convert.ToInt32( dr[LayoutControlAccess.LayoutControlType].ToString() );

						iParentControlId = Convert.ToInt32( dr[LayoutControlAccess.ParentLayoutControlId].ToString() );
						iX_Position = Convert.ToInt32( dr[LayoutControlAccess.X_Position].ToString() );
						iY_Position = Convert.ToInt32( dr[LayoutControlAccess.Y_Position].ToString() );
						iFieldId = Convert.ToInt32( dr[LayoutControlAccess.FieldID].ToString() );
						iHeight = Convert.ToInt32( dr[LayoutControlAccess.Height].ToString());
						enumFieldControlType = (EnumFieldControlType)Convert.ToInt32( dr[LayoutControlAccess.FieldControlType].ToString());

						objLayoutControl = new	LayoutControl( iLayoutControlId, iLayoutControlId2, enumLayoutControlType, iParentControlId, iX_Position, iY_Position, iFieldId, enumFieldControlType, iHeight, m_objDbProvider);

						objLayoutControlArray.Add( objLayoutControl );
					}
				}

				return objLayoutControlArray;
			}
			catch(ITAException itaex)
			{
				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Returns only rows of one layout control type, read inside a transaction; tab lists are
		/// additionally sorted by LayoutControlArray.Sort(true) after loading, while other types
		/// keep the query order.
		/// </summary>
		public LayoutControlArray GetLayoutControlListOrderByPosition( EnumLayoutControlType enumLayoutControlType )
		{
			LayoutControlArray objLayoutControlArray = new LayoutControlArray ();

			try
			{
				m_objDbProvider.BeginTransaction();
				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				DataTable dt = objLayoutControlAccess.GetListByIssueTypeAndLayoutControlTypeOrderByPosition( m_iIssueTypeId, enumLayoutControlType );
				if( dt != null && dt.Rows.Count != 0 )
				{
					foreach( DataRow dr in dt.Rows)
					{
						int iLayoutControlId = Convert.ToInt32( dr[LayoutControlAccess.LayoutControlId].ToString() );
						int iParentControlId = Convert.ToInt32( dr[LayoutControlAccess.ParentLayoutControlId].ToString() );
						int iX_Position = Convert.ToInt32( dr[LayoutControlAccess.X_Position].ToString() );
						int iY_Position = Convert.ToInt32( dr[LayoutControlAccess.Y_Position].ToString() );
						int iFieldId = Convert.ToInt32( dr[LayoutControlAccess.FieldID].ToString() );						
						int iHeight = Convert.ToInt32( dr[LayoutControlAccess.Height].ToString());
						EnumFieldControlType enumFieldControlType = (EnumFieldControlType)Convert.ToInt32( dr[LayoutControlAccess.FieldControlType].ToString());

						// The requested type is used for every object instead of being read from
						// the row, since the query is already filtered by it.
						LayoutControl objLayoutControl = new LayoutControl( iLayoutControlId, m_iIssueTypeId, enumLayoutControlType, iParentControlId, iX_Position, iY_Position, iFieldId, enumFieldControlType, iHeight, m_objDbProvider);
						objLayoutControlArray.Add( objLayoutControl );
					}
					// Sorting runs only when there was at least one row; an empty result skips it.
					if(enumLayoutControlType == EnumLayoutControlType.enumTab)
					{
						objLayoutControlArray.Sort( true );
					}

				}
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
			// Reached only after a commit, since both catch blocks rethrow.
			return objLayoutControlArray;
		}		


		/// <summary>
		/// Despite the name, rows come from the same position-ordered, type-filtered query as the
		/// typed position overload, with no tab sorting and no transaction of its own.
		/// </summary>
		public LayoutControlArray GetLayoutControlListOrderByLabel( EnumLayoutControlType enumLayoutControlType )
		{
			LayoutControlArray objLayoutControlArray;
			LayoutControlAccess objLayoutControlAccess;
			DataTable dt;
			int iLayoutControlId;
			int iParentControlId;
			int iX_Position;
			int iY_Position;
			int iFieldId;
			int iHeight;
			EnumFieldControlType enumFieldControlType;
			LayoutControl objLayoutControl;

			try
			{
				objLayoutControlArray = new LayoutControlArray ();

				objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				dt = objLayoutControlAccess.GetListByIssueTypeAndLayoutControlTypeOrderByPosition( m_iIssueTypeId, enumLayoutControlType );
				if( dt != null && dt.Rows.Count != 0 )
				{
					foreach( DataRow dr in dt.Rows)
					{
						iLayoutControlId = Convert.ToInt32( dr[LayoutControlAccess.LayoutControlId].ToString() );
						iParentControlId = Convert.ToInt32( dr[LayoutControlAccess.ParentLayoutControlId].ToString() );
						iX_Position = Convert.ToInt32( dr[LayoutControlAccess.X_Position].ToString() );
						iY_Position = Convert.ToInt32( dr[LayoutControlAccess.Y_Position].ToString() );
						iFieldId = Convert.ToInt32( dr[LayoutControlAccess.FieldID].ToString() );						
						iHeight = Convert.ToInt32( dr[LayoutControlAccess.Height].ToString());
						enumFieldControlType = (EnumFieldControlType)Convert.ToInt32( dr[LayoutControlAccess.FieldControlType].ToString());						

						objLayoutControl = new LayoutControl( iLayoutControlId, m_iIssueTypeId, enumLayoutControlType, iParentControlId, iX_Position, iY_Position, iFieldId, enumFieldControlType, iHeight, m_objDbProvider);
						objLayoutControlArray.Add( objLayoutControl );
					}
				}

				return objLayoutControlArray;
			}
			catch(ITAException itaex)
			{
				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}
		
		/// <summary>
		/// Inserts a field control for the issue type and returns the new layout control id; the
		/// field must belong to the issue type and must not already have a layout row here.
		/// </summary>
		public int AddField( int iXPosition, int iYPosition, int iFieldId, int iHeight )		
		{
			string strFieldName = "";
			try
			{
				// The range check runs before the transaction begins; it throws a plain Exception,
				// which is neither ITAException nor SystemException, so neither catch runs and
				// nothing is logged. Example: iHeight 0 or 1001 fails here, 1 and 1000 pass.
				if( iHeight < 1 || iHeight > 1000 )
				{
					throw new Exception("Error: Please enter an integer between 1 and 1000.");
				}

				// Serializable isolation keeps the existence checks, the position shift and the
				// insert consistent with each other.
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				Field objField = new Field( iFieldId, m_objDbProvider );
				// Read early so the ITAException wrapper can name the field; if loading the field
				// fails, the name is still "" in the message.
				strFieldName = objField.GetFieldName();

				//check the field should be in this issuetype
				FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType( m_iIssueTypeId, m_objDbProvider );
				bool isExistInIssueType = objFieldsInIssueType.GetIsExistInIssueType( iFieldId );
				if(!isExistInIssueType)
				{
					throw new ITAException( EnumITAException.enumFieldsFieldNotExist);
				}

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);

				// At most one layout row per field per issue type; a second add of the same field
				// throws enumFormControlAlreadyExist.
				DataRow dr = objLayoutControlAccess.SelectByIssueTypeAndField( m_iIssueTypeId, iFieldId );
				if( dr != null )
				{
					throw new ITAException( EnumITAException.enumFormControlAlreadyExist );
				}
				
				// X 0 always triggers MoveDown at row Y before the insert; any other X triggers it
				// only when (X, Y) is already taken. Example from InitForm: (1,2) then (2,2) uses
				// a free slot, so the second add shifts nothing.
				if(iXPosition == 0)
				{ 
					objLayoutControlAccess.MoveDown( m_iIssueTypeId, iYPosition );
				}
				else if(objLayoutControlAccess.IsExist( m_iIssueTypeId, iXPosition, iYPosition ))
				{
					objLayoutControlAccess.MoveDown( m_iIssueTypeId, iYPosition );
				}

				// Field controls are stored with parent id 0 and the enumFieldControl field
				// control type.
				int iLayoutControlId = objLayoutControlAccess.Add(m_iIssueTypeId, EnumLayoutControlType.enumControl, 0, iXPosition, iYPosition, iFieldId, iHeight, EnumFieldControlType.enumFieldControl);
				
				m_objDbProvider.CommitTransaction();
				return iLayoutControlId;
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				// The original ITAException is kept as the inner exception while the outer one
				// carries the quoted field name.
				throw new ITAException( "field \"" + strFieldName + "\"", itaex );
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Adds one tab of the given control type, or returns the existing tab's id when that type
		/// already has one, so repeated calls do not duplicate tabs.
		/// </summary>
		private int AddTab( EnumFieldControlType enumFieldControlType, int iXPosition, int iHeight )		
		{
			try
			{
				// X must be at least 1 and height 1 to 1000; the ArgumentException thrown is a
				// SystemException, so the second catch logs and rethrows it.
				if( iXPosition < 1 )
				{
					throw new ArgumentException("Error: Please enter an integer no less than 1.");
				}
				if( iHeight < 1 || iHeight > 1000 )
				{
					throw new ArgumentException("Error: Please enter an integer between 1 and 1000.");
				}
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				//check the same tab has been added or not
				int iParentTabGroupControlId = 0;
				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				// When the tab exists its stored X and height are left unchanged; the passed
				// values are ignored and the read is committed.
				DataRow dr = objLayoutControlAccess.SelectByIssueTypeAndFieldControlType( m_iIssueTypeId, enumFieldControlType );
				if( dr != null )
				{
					m_objDbProvider.CommitTransaction();
					return Convert.ToInt32( dr[LayoutControlAccess.LayoutControlId].ToString());
				}

				//first check the tabgroup is exist or not
				DataTable dtTab = objLayoutControlAccess.GetListByIssueTypeAndLayoutControlTypeOrderByPosition( m_iIssueTypeId, EnumLayoutControlType.enumTabGroup);
				// With no tab group yet, one is created (and a form too if needed) and its id
				// becomes the new tab's parent.
				if( dtTab == null || dtTab.Rows.Count == 0 )
				{
					iParentTabGroupControlId = AddTabGroup();
				}

				// Tabs are stored with Y and field id 0; only X orders them.
				int iLayoutControlId = objLayoutControlAccess.Add(m_iIssueTypeId, EnumLayoutControlType.enumTab, iParentTabGroupControlId, iXPosition, 0, 0, iHeight, enumFieldControlType );
					
				m_objDbProvider.CommitTransaction();

				return iLayoutControlId;
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Creates a tab group under the issue type's form, creating the form first when none
		/// exists; it does not check for an existing tab group, so callers that call it directly
		/// add one every time.
		/// </summary>
		private int AddTabGroup()
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				int iParentFormControlId = 0;

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);

				//first check the form is exist or not
				DataTable dt = objLayoutControlAccess.GetListByIssueTypeAndLayoutControlTypeOrderByPosition( m_iIssueTypeId, EnumLayoutControlType.enumForm);
				if( dt == null || dt.Rows.Count == 0 )
				{
					iParentFormControlId = AddForm();
				}
				else
				{
					// With several forms, the first row of the position-ordered list is taken as
					// parent.
					iParentFormControlId = Convert.ToInt32( dt.Rows[0][LayoutControlAccess.LayoutControlId] );
				}

				// Tab groups carry no position, field or height, and use enumDefault as field
				// control type.
				int iLayoutControlId = objLayoutControlAccess.Add(m_iIssueTypeId, EnumLayoutControlType.enumTabGroup, iParentFormControlId, 0, 0, 0, 0, EnumFieldControlType.enumDefault);
				
				m_objDbProvider.CommitTransaction();

				return iLayoutControlId;
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}
		
		/// <summary>
		/// Builds a default layout inside one outer transaction: a form, four fields with fixed
		/// ids, positions and heights, a tab group, then four tabs at X 1 to 4 with height 200. Any
		/// step failing, such as a field not belonging to the issue type, rolls the whole layout
		/// back.
		/// </summary>
		public void InitForm()
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );
				// AddForm runs before AddTabGroup so that AddTabGroup finds this form and does not
				// create a second one.
				AddForm();
				AddField(0, 1, 7, 20);
				AddField(1, 2, 4, 20);
				AddField(2, 2, 5, 20);
				AddField(0, 3, 8, 60);

				// The tab group is created before the tabs so each AddTab sees an existing tab
				// group and does not create another.
				AddTabGroup();
				AddTab(EnumFieldControlType.enumCommentControl, 1, 200);
				AddTab(EnumFieldControlType.enumAttachmentsControl, 2, 200);
				AddTab(EnumFieldControlType.enumLinksControl, 3, 200);
				AddTab(EnumFieldControlType.enumHistoryControl, 4, 200);

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Inserts a form row with parent 0 and no position, field or height, and returns its id;
		/// it does not check whether a form already exists.
		/// </summary>
		private int AddForm()
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );
				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				int iForm = objLayoutControlAccess.Add(m_iIssueTypeId, EnumLayoutControlType.enumForm, 0, 0, 0, 0, 0, EnumFieldControlType.enumDefault);
				
				m_objDbProvider.CommitTransaction();
				return iForm;
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Removes every layout row of the issue type, forms, tab groups, tabs and fields alike.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				objLayoutControlAccess.DeleteByIssueType( m_iIssueTypeId );
				
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw new ITAException( "form", itaex );
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Removes only tab rows; the form and tab group stay, so later AddTab calls reuse the
		/// existing tab group.
		/// </summary>
		public void DeleteAllTabs()
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				objLayoutControlAccess.DeleteByIssueTypeAndLayoutControlType( m_iIssueTypeId, EnumLayoutControlType.enumTab );
				
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw new ITAException( "form", itaex );
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Deletes, through LayoutControl.Delete, each layout row the access layer lists for the
		/// field id; the call receives no issue type id.
		/// </summary>
		public void DeleteByField( int iFieldId)
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				DataTable dt = objLayoutControlAccess.GetListByFieldId( iFieldId );
				if( dt != null && dt.Rows.Count != 0 )
				{
					foreach( DataRow dr in dt.Rows)
					{
						// A failure while loading or deleting one row is caught and ignored, so
						// the loop continues with the next row and the transaction still commits.
						try
						{
							int iLayoutControlId = Convert.ToInt32( dr[LayoutControlAccess.LayoutControlId].ToString() );
							LayoutControl objLayoutControl = new LayoutControl( iLayoutControlId, m_objDbProvider );
							objLayoutControl.Delete();
						}
						catch(Exception)
						{}
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();

 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw new ITAException( "form", itaex );
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Throws an ITAException with enumFieldUsed when the field has a layout row in this issue
		/// type, so a normal return always yields false.
		/// </summary>
		public bool CheckTheFieldIsUsedInLayoutControls( int iField )
		{
			LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
			bool bLayoutControlAccess = objLayoutControlAccess.IsFieldBeenUsed( iField, m_iIssueTypeId);

			if(bLayoutControlAccess)
			{
				IssueType objIssueType = new IssueType( m_iIssueTypeId, m_objDbProvider);
				throw new ITAException( "form", EnumITAException.enumFieldUsed );
			}
			
			return bLayoutControlAccess;
		}	

		//when in issue type design,to save the tabs in the tabgroup
		public void SaveTabs( int iIssueTypeId, StringArray aryTabName, IntArray aryXPosition, int iHeight)
		{
			// Replaces all tabs of the issue type: deletes them, then re-adds one tab per
			// recognised name, with X taken from aryXPosition at the same index and the same
			// height for every tab. aryXPosition needs at least as many entries as aryTabName.
			// Names other than History, Links, Attachments and Comments are skipped; a repeated
			// name adds nothing, since AddTab returns the tab already added for that type.
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );
				// Runs inside the outer transaction, so a failing AddTab also undoes this delete.
				this.DeleteAllTabs();

				if(aryTabName != null && aryTabName.Count != 0)
				{
					for(int i=0; i<aryTabName.Count; i++)
					{
						switch(aryTabName.Get(i))
						{
							case "History":
								EnumFieldControlType enumFieldControlType4 =  EnumFieldControlType.enumHistoryControl;
								AddTab(enumFieldControlType4, aryXPosition.Get(i), iHeight);
								break;
							case "Links":
								EnumFieldControlType enumFieldControlType5 =  EnumFieldControlType.enumLinksControl;
								AddTab(enumFieldControlType5, aryXPosition.Get(i), iHeight);
								break;
							case "Attachments":
								EnumFieldControlType enumFieldControlType6 =  EnumFieldControlType.enumAttachmentsControl;
								AddTab(enumFieldControlType6, aryXPosition.Get(i), iHeight);
								break;
							case "Comments":
								EnumFieldControlType enumFieldControlType7 =  EnumFieldControlType.enumCommentControl;
								AddTab(enumFieldControlType7, aryXPosition.Get(i), iHeight);
								break;
							default:
								break;
						}
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		private void SetLabel( int iFieldId, string strFieldName  )
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.RepeatableRead );

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}

		/// <summary>
		/// Rebuilds a source layout under this issue type in one transaction: a new form, each
		/// source field control in the source's position order, a tab group, then each source tab
		/// in the source's sorted tab order.
		/// </summary>
		public void CopyFromLayoutControls( LayoutControls objSourceLayoutControls )
		{
			try
			{
				m_objDbProvider.BeginTransaction( System.Data.IsolationLevel.Serializable );

				LayoutControlAccess objLayoutControlAccess = new LayoutControlAccess(m_objDbProvider);
				this.AddForm();
				// The source reads through its own provider and opens its own transaction for each
				// list.
				LayoutControlArray objLayoutControlArray = objSourceLayoutControls.GetLayoutControlListOrderByPosition( EnumLayoutControlType.enumControl );
				if(objLayoutControlArray != null && objLayoutControlArray.Count != 0)
				{
					foreach(LayoutControl objLayoutControl in objLayoutControlArray)
					{
						// Each field goes through AddField, so it must belong to this issue type,
						// the height rules apply, the position shifting may run, and a field
						// already laid out here aborts the whole copy.
						AddField( objLayoutControl.GetXPosition(), objLayoutControl.GetYPosition(), objLayoutControl.GetFieldId(), objLayoutControl.GetHeight());
					}
				}

				AddTabGroup();
				objLayoutControlArray = objSourceLayoutControls.GetLayoutControlListOrderByPosition( EnumLayoutControlType.enumTab );
				if(objLayoutControlArray != null && objLayoutControlArray.Count != 0)
				{
					foreach(LayoutControl objLayoutControl in objLayoutControlArray)
					{
						// Only control type, X and height are copied; source ids and parents are
						// not, and AddTab links each tab to a tab group on its own.
						AddTab( objLayoutControl.GetFieldControlType(), objLayoutControl.GetXPosition(), objLayoutControl.GetHeight());
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException itaex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), itaex.Message);
				throw itaex;
			}
			catch(System.SystemException sysex)
			{
				m_objDbProvider.RollbackTransaction();
 				LogHelper.Write( MethodBase.GetCurrentMethod(), sysex.Message);
				throw sysex;
			}
		}
	}
}
