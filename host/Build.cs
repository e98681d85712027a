// The host's helpers for building objects as a scene file or prefab would: make objects, set serialized fields, wire events.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TELSALIA.UI;

namespace Host
{
	public static class Build
	{
		public static GameObject Obj( string name, Transform parent = null )
		{
			var go = new GameObject( name );
			// worldPositionStays is false, so the new object keeps its default local transform
			// under the parent; with no parent it stays at the scene root.
			if( parent != null ) go.transform.SetParent( parent, false );
			return go;
		}

		public static T Obj<T>( string name, Transform parent = null ) where T : Component
		{
			// Returns the added component; callers reach the object through .gameObject or
			// .transform.
			return Obj( name, parent ).AddComponent<T>();
		}

		public static void Set( object target, string field, object value )
		{
			// Walks from the runtime type up through each base type, since DeclaredOnly lookups
			// miss private fields declared on a base; the most derived declaration wins.
			for( Type t = target.GetType(); t != null; t = t.BaseType )
			{
				FieldInfo f = t.GetField( field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				if( f == null ) continue;
				f.SetValue( target, value );
				return;
			}
			// Reached only when no type in the chain declares the field, naming the runtime type.
			throw new MissingFieldException( target.GetType().Name, field );
		}

		public static Button Button( string name, Transform parent, UnityAction onClick )
		{
			var go = Obj( name, parent );
			go.AddComponent<Image>();
			var button = go.AddComponent<Button>();
			button.onClick.AddListener( onClick );
			return button;
		}

		public static Text Text( string name, Transform parent, string text = "" )
		{
			var label = Obj<Text>( name, parent );
			label.text = text;
			return label;
		}

		public static Sprite Sprite( string name )
		{
			// A blank 16 by 16 texture with a centred pivot; only the name tells these sprites
			// apart.
			var sprite = UnityEngine.Sprite.Create( new Texture2D( 16, 16 ), new Rect( 0, 0, 16, 16 ), new Vector2( 0.5f, 0.5f ) );
			sprite.name = name;
			return sprite;
		}

		public static AudioClip Clip( string name )
		{
			// Zero samples, one channel, 44100 Hz, not streamed.
			return AudioClip.Create( name, 0, 1, 44100, false );
		}

		public static GameObject Asset( GameObject go )
		{
			Engine.MarkAsset( go );
			return go;
		}

		// The char prefab and glyph map every number shares: a blank sprite per digit and sign.
		static GameObject _charPrefab;
		static GlyphMap _glyphs;

		public static UGuiNumber Number( string name, Transform parent )
		{
			// Built on the first Number call and reused by every later one.
			if( _charPrefab == null )
			{
				_charPrefab = Obj( "Char" );
				_charPrefab.AddComponent<RectTransform>();
				_charPrefab.AddComponent<Image>();
				_charPrefab.AddComponent<UGuiChar>();
				Asset( _charPrefab );
				_glyphs = new GlyphMap();
				// Thirteen glyphs: ten digits, minus, comma and point, with sprites named like
				// Digit_7 or Digit_-.
				foreach( char c in "0123456789-,." )
				{
					var glyph = new Glyph();
					Set( glyph, "_sprite", Sprite( "Digit_" + c ) );
					_glyphs.Add( c, glyph );
				}
			}
			var number = Obj<UGuiNumber>( name, parent );
			Set( number, "_charPrefab", _charPrefab );
			Set( number, "_glyphMap", _glyphs );
			return number;
		}
	}
}
