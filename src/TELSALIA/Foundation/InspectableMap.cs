/*
 * Generic map that keeps its entries in a serialized list the inspector can edit and builds a
 * lookup dictionary from that list on first use. Reads go through the dictionary. Add leaves the
 * dictionary behind the list unless sync is true; Sync or ClearDictionary brings them back into
 * step. Reimport copies the dictionary back into the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////

namespace TELSALIA.Foundation
{
	[Serializable]
	public class InspectableMap< TKey, TValue, TPair > where TKey : System.IComparable where TPair : InspectableKvp< TKey, TValue >, new()
	{
	#region properties

		protected Dictionary< TKey, TValue > _dict;
		[SerializeField]
		protected List< TPair > _list = new List< TPair >();

		public virtual TValue this[ TKey key ]
		{
			get { return GetValue( key ); }
		}

		public int Count
		{
			get
			{
				if( _dict == null ) Sync();
				return _dict.Count;
			}
		}

	#endregion properties


	#region map

		public List< TPair > GetList()
		{
			return _list;
		}

		public Dictionary< TKey, TValue > GetDictionary()
		{
			if( null == _dict ) { Sync(); }
			return _dict;
		}

		/// <summary>
		/// Returns the type's default value when the key is missing.
		/// </summary>
		public TValue GetValue( TKey key )
		{
			TValue value;
			TryGetValue( key, out value );
			return value;
		}

		public bool TryGetValue( TKey key, out TValue value )
		{
			return GetDictionary().TryGetValue( key, out value );
		}

		public bool Add( TKey key, TValue value, bool sync = false )
		{
			var item = new TPair();
			item.Key = key;
			item.Value = value;
			return Add( item, sync );
		}

		/// <summary>
		/// Duplicate keys are found in the list with CompareTo, so the first entry for a key wins
		/// and the call returns false. With sync true and no dictionary yet, the dictionary is
		/// built from the list, which already holds the new pair.
		/// </summary>
		public bool Add( TPair pair, bool sync = false )
		{
			var item = _list.Find( item_ => item_.Key.CompareTo( pair.Key ) == 0 );
			if( item != null ) { return false; }

			_list.Add( pair );

			if( sync == false ) { return true; }

			var dict = _dict;
			if( dict == null ) { dict = GetDictionary(); }
			else
			{
				if( dict.ContainsKey( pair.Key ) == true ) { return false; }
				dict.Add( pair.Key, pair.Value );
			}

			return true;
		}

		public void SetValue( TKey key, TValue value )
		{
			var dict = GetDictionary();
			if( dict.ContainsKey( key ) == true )
			{
				dict[ key ] = value;

				var item = _list.Find( item_ => item_.Key.CompareTo( key ) == 0 );
				if( item != null ) { item.Value = value; }
			}
			else
			{
				Add( key, value, sync: true );
			}
		}

		public void Clear()
		{
			_list.Clear();
			if( _dict != null ) { _dict.Clear(); }
		}

		public void ClearDictionary()
		{
			_dict = null;
		}

		/// <summary>
		/// Dictionary.Add throws if the list holds two entries with equal keys.
		/// </summary>
		public void Sync()
		{
			if( _dict == null ) { _dict = new Dictionary< TKey, TValue >(); }
			else { _dict.Clear(); }

			foreach( var pair in _list )
			{
				_dict.Add( pair.Key, pair.Value );
			}
		}

		/// <summary>
		/// If no dictionary has been built, the list ends up empty.
		/// </summary>
		public void Reimport()
		{
			_list.Clear();
			if( _dict != null )
			{
				foreach( var pair in _dict )
				{
					Add( pair.Key, pair.Value, sync: false );
				}
			}
		}

	#endregion map
	}

	[Serializable]
	public class InspectableKvp< TKey, TValue >
	{
	#region properties
		public TKey Key;
		public TValue Value;
	#endregion properties
	}
}
