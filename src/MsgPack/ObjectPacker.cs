/*
 * Packs an object as a MessagePack map of its fields, named and found through ReflectionCache,
 * and unpacks such a map back into a new object. Values may be integers, bool, float, string,
 * enums, arrays, lists and nested objects. Unpack stops after the map, so the zero bytes of AES
 * zero padding behind it are ignored; malformed data throws FormatException.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MessagePack;


namespace MsgPack
{
	public class ObjectPacker
	{
		/// <summary>
		/// Writes into a growable buffer and copies the written bytes out; Flush must come before
		/// reading WrittenSpan, or bytes still held by the writer would be missing.
		/// </summary>
		public byte[] Pack( object o )
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter( buffer );
			Write( ref writer, o );
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		/// <summary>
		/// Any exception other than FormatException, from reading, reflection or the cast to T, is
		/// wrapped, so callers need to catch only FormatException.
		/// </summary>
		public T Unpack<T>( byte[] buf )
		{
			var reader = new MessagePackReader( new ReadOnlyMemory<byte>( buf ) );
			try
			{
				return (T)Read( ref reader, typeof( T ) );
			}
			catch ( Exception e ) when ( !( e is FormatException ) )
			{
				throw new FormatException( "malformed MessagePack data", e );
			}
		}

		/// <summary>
		/// Cases are matched by the runtime type of o, and a byte[] is an IList, so it becomes an
		/// array of integers rather than binary data.
		/// </summary>
		static void Write( ref MessagePackWriter writer, object o )
		{
			switch ( o )
			{
				case null: writer.WriteNil(); return;
				case bool b: writer.Write( b ); return;
				case string s: writer.Write( s ); return;
				case float f: writer.Write( f ); return;
				case double d: writer.Write( d ); return;
				case Enum e: writer.Write( Convert.ToInt64( e ) ); return;
				// ulong has its own case because Convert.ToInt64 would overflow above
				// long.MaxValue, for example on ulong.MaxValue.
				case ulong u: writer.Write( u ); return;
				// Each smaller integer type widens to long, whose writer picks the shortest
				// encoding; an int 5 becomes a single fixint byte.
				case sbyte or byte or short or ushort or int or uint or long: writer.Write( Convert.ToInt64( o ) ); return;
				case IList list:
					writer.WriteArrayHeader( list.Count );
					foreach ( object item in list )
					{
						Write( ref writer, item );
					}
					return;
			}
			// Any other object, structs included, becomes a map with one string key per FieldMap
			// entry and each value written recursively.
			IDictionary<string, FieldInfo> fields = ReflectionCache.Lookup( o.GetType() ).FieldMap;
			writer.WriteMapHeader( fields.Count );
			foreach ( KeyValuePair<string, FieldInfo> pair in fields )
			{
				writer.Write( pair.Key );
				Write( ref writer, pair.Value.GetValue( o ) );
			}
		}

		/// <summary>
		/// Dispatch follows the declared type, not the data; a nil in the data gives null for any
		/// type.
		/// </summary>
		static object Read( ref MessagePackReader reader, Type type )
		{
			if ( reader.TryReadNil() )
			{
				return null;
			}
			if ( type == typeof( bool ) ) return reader.ReadBoolean();
			if ( type == typeof( string ) ) return reader.ReadString();
			if ( type == typeof( float ) ) return reader.ReadSingle();
			if ( type == typeof( double ) ) return reader.ReadDouble();
			if ( type == typeof( ulong ) ) return reader.ReadUInt64();
			if ( type.IsEnum ) return Enum.ToObject( type, reader.ReadInt64() );
			// The remaining primitives are read as long and narrowed by Convert.ChangeType, which
			// throws OverflowException when the value does not fit (300 into a byte), and Unpack
			// turns that into FormatException.
			if ( type.IsPrimitive ) return Convert.ChangeType( reader.ReadInt64(), type );
			if ( type.IsArray || typeof( IList ).IsAssignableFrom( type ) )
			{
				int count = reader.ReadArrayHeader();
				// A list's item type is its first generic argument, so list types must be generic.
				Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[ 0 ];
				IList list = type.IsArray ? Array.CreateInstance( itemType, count ) : (IList)Activator.CreateInstance( type );
				for ( int i = 0; i < count; i++ )
				{
					object item = Read( ref reader, itemType );
					if ( type.IsArray ) list[ i ] = item; else list.Add( item );
				}
				return list;
			}
			// The true flag allows a non-public parameterless constructor; fields absent from the
			// data keep the values the constructor gave them.
			object o = Activator.CreateInstance( type, true );
			IDictionary<string, FieldInfo> fields = ReflectionCache.Lookup( type ).FieldMap;
			int n = reader.ReadMapHeader();
			for ( int i = 0; i < n; i++ )
			{
				FieldInfo field;
				// Key order does not matter, and a key with no matching field is skipped together
				// with its value, so data with extra fields still reads.
				if ( fields.TryGetValue( reader.ReadString(), out field ) )
				{
					field.SetValue( o, Read( ref reader, field.FieldType ) );
				}
				else
				{
					reader.Skip();
				}
			}
			return o;
		}
	}
}
