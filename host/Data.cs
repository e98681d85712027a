// The project's assets that live as JSON in data/: the master data and the field strips, read into the game's ScriptableObjects.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Giant.Scene.Runner;

namespace Host
{
	public static class Data
	{
		public static string Folder = Path.Combine( AppContext.BaseDirectory, "data" );

		public static T Master<T>( string file ) where T : ScriptableObject
		{
			return Load<T>( Path.Combine( Folder, file + ".json" ) );
		}

		// Each strip of data/strips, counted as its importer would.
		public static List<FieldStrip> Strips()
		{
			var strips = new List<FieldStrip>();
			string[] files = Directory.GetFiles( Path.Combine( Folder, "strips" ), "*.json" );
			Array.Sort( files, StringComparer.Ordinal );
			foreach( string file in files )
			{
				var strip = Load<FieldStrip>( file );
				strip.SetupRecoverCount();
				strips.Add( strip );
			}
			return strips;
		}

		static T Load<T>( string path ) where T : ScriptableObject
		{
			var asset = ScriptableObject.CreateInstance<T>();
			asset.name = Path.GetFileNameWithoutExtension( path );
			JsonUtility.FromJsonOverwrite( File.ReadAllText( path ), asset );
			return asset;
		}
	}
}
