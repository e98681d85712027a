// The start: `dotnet run --project host [--data DIR] [COMMANDS_FILE]`; commands come from the file or, without one, from standard input.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static void Main( string[] args )
		{
			string folder = "save";
			string file = null;
			for( int i = 0; i < args.Length; i++ )
			{
				if( args[i] == "--data" ) folder = args[++i];
				else file = args[i];
			}

			Game.Start( folder );
			TextReader input = file != null ? new StreamReader( file ) : Console.In;
			string line;
			while( !Game.Quit && ( line = input.ReadLine() ) != null )
			{
				if( file != null ) Console.WriteLine( "> " + line );
				string output = Game.Execute( line );
				if( output.Length > 0 ) Console.WriteLine( output );
			}
		}
	}
}
