/*
 * Exposes one column of a DataResultTable to data binding as a property whose value lives in a
 * DataResultRow at a fixed column index. ComponentType and PropertyType stay null until their
 * setters are called, so whoever builds the descriptor must set both.
 */
using System;
using System.ComponentModel;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Describes one column of a DataResultTable for data binding; the value is read from the
	/// row by the column's index.
	/// </summary>
	public class DataResultColumnPropertyDescriptor : PropertyDescriptor
	{
		private int m_iColumnIndex;
		private Type m_typeComponentType;
		private Type m_typePropertyType;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="strColumnName"></param>
		/// <param name="iColumnIndex"></param>
		/// <param name="attrs"></param>
		public DataResultColumnPropertyDescriptor( string strColumnName, int iColumnIndex, Attribute[] attrs )
			: base( strColumnName, attrs )
		{
			m_iColumnIndex = iColumnIndex;
		}

		public void SettypeComponentType( Type typeComponentType )
		{
			m_typeComponentType = typeComponentType;
		}

		public void SettypePropertyType( Type typePropertyType )
		{
			m_typePropertyType = typePropertyType;
		}

		public override Type ComponentType
		{
			get
			{
				return m_typeComponentType;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return m_typePropertyType;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override object GetValue( object component )
		{
			// The component must be a DataResultRow; any other object fails the cast.
			return ((DataResultRow)component)[m_iColumnIndex];
		}

		public override void SetValue( object component, object value )
		{
			((DataResultRow)component).SetValue( m_iColumnIndex, value );
			// Raising the change event after the write lets bound controls refresh.
			OnValueChanged( component, EventArgs.Empty );
		}

		public override bool CanResetValue( object component )
		{
			// Resetting is not supported, so ResetValue does nothing.
			return false;
		}

		public override void ResetValue( object component )
		{
		}

		public override bool ShouldSerializeValue( object component )
		{
			return false;
		}
	}
}
