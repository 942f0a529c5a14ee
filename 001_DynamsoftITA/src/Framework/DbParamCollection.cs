/*
 * A typed list of DbParameter objects built on CollectionBase, whose members cast to and from the
 * untyped inner List. Its nested enumerator wraps the base enumerator so that foreach over the
 * collection yields DbParameter values directly.
 */
using System.Collections;
using System;


namespace Dynamsoft.ITA.Framework
{
	#region DbParamCollection

	[Serializable]
	//	A collection of DbParameter objects.
	public class DbParamCollection : CollectionBase {
		public DbParamCollection () {
		}

		public DbParamCollection(DbParamCollection value)
		{
			// Copies each element into this new collection in order; a null argument throws a
			// NullReferenceException when its count is read.
			this.AddRange(value);
		}

		public DbParamCollection(DbParameter[] value)
		{
			this.AddRange(value);
		}

		/// <summary>
		/// The indexer is read-only, so replacing an element goes through Insert and Remove.
		/// </summary>
		public DbParameter this[int index]
		{
			get{return (DbParameter)List[index];}  
		}

		public int Add(DbParameter value)
		{
			return List.Add(value);
		}

		public void AddRange(DbParameter[] value)
		{
			for (int i = 0; i < value.Length; i++){
				Add(value[i]);
			}
		}

		public void AddRange(DbParamCollection value)
		{
			for (int i = 0; i < value.Count; i++)	{
				this.Add((DbParameter)value.List[i]);
			}
		}

		public bool Contains(DbParameter value)
		{
			return List.Contains(value);
		}

		public void CopyTo(DbParameter[] array, int index)
		{
			List.CopyTo(array,index);
		}

		public int IndexOf(DbParameter value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, DbParameter value)
		{
			List.Insert(index,value);
		}
		
		public void Remove(DbParameter value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Returns the typed enumerator instead of CollectionBase's, so foreach binds to a
		/// DbParameter Current without a cast.
		/// </summary>
		public DPCollectionEnumerator GetEnumerator()
		{
			return new DPCollectionEnumerator(this);
		}

		public class DPCollectionEnumerator : IEnumerator 
		{
			private IEnumerator _enumerator;

			private IEnumerable _temp;

			public DPCollectionEnumerator(DbParamCollection mappings) 
			{
				this._temp =  mappings;
				this._enumerator = _temp.GetEnumerator();
			}

			public DbParameter Current 
			{
				get 
				{
					return (DbParameter) _enumerator.Current;
				}
			}

			object IEnumerator.Current 
			{
				get 
				{
					return _enumerator.Current;
				}
			}

			public bool MoveNext() 
			{
				return _enumerator.MoveNext();
			}

			/// <summary>
			/// The explicit interface members forward to the same base enumerator as the public
			/// ones, so both paths share one position.
			/// </summary>
			bool IEnumerator.MoveNext() 
			{
				return _enumerator.MoveNext();
			}

			public void Reset() 
			{
				_enumerator.Reset();
			}

			void IEnumerator.Reset() 
			{
				_enumerator.Reset();
			}
		}
	}
	#endregion
}
