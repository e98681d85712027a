// The device around the game: starts it as Unity's player would and turns typed commands into touches, taps on buttons and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TELSALIA.UI;
using Giant.Scene.Runner;

namespace Host
{
	public static class Game
	{
		// A paused application runs no frames.
		static bool _paused;

		// Set by `quit`.
		public static bool Quit { get; private set; }

		/// <summary>
		/// Resets the quit and pause flags and the engine so a fresh game starts; layers 8 to 10
		/// are defined before Boot.Build and any scene, because RunnerField and RunnerScene look
		/// Landform and Figure up by name.
		/// </summary>
		public static void Start( string persistentFolder )
		{
			Quit = false;
			_paused = false;
			Engine.Reset();
			Engine.SetPersistentDataPath( persistentFolder );
			Engine.DefineLayer( 8, "Landform" );
			Engine.DefineLayer( 9, "Platform" );
			Engine.DefineLayer( 10, "Figure" );
			Engine.Build( Boot.Build );
			SceneManager.Register( "Runner", RunnerScene.Build );
			SceneManager.Register( "PlayerSelect", PlayerSelectScene.Build );
			SceneManager.Register( "Gacha", GachaScene.Build );
			SceneManager.Register( "Reward", RewardScene.Build );
			SceneManager.Register( "DebugMenu", DebugMenuScene.Build );
			// Runner is the first scene loaded, and one frame is run before any command.
			SceneManager.LoadScene( "Runner" );
			Engine.Frame();
		}

		// Runs one command; returns what it shows ("" when nothing).
		public static string Execute( string line )
		{
			// A null separator splits on any whitespace and empty entries are dropped, so "tap
			// 0.5   0.5" with extra spaces still gives three words.
			string[] w = line.Trim().Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
			if( w.Length == 0 ) return "";
			switch( w[0] )
			{
			case "wait":
				// While paused no frames run, so wait does nothing.
				if( !_paused ) Engine.Run( Num( w[1] ) );
				return "";
			case "tap":
				// Coordinates are fractions of the screen: tap 0.5 0.25 on a 1080 by 1920 screen
				// lands at (540, 480); one Began frame, one Ended frame, then the touch list is
				// cleared.
				var at = new Vector2( Num( w[1] ) * Screen.width, Num( w[2] ) * Screen.height );
				Touches( TouchPhase.Began, at );
				Touches( TouchPhase.Ended, at );
				Engine.SetTouches();
				return "";
			case "swipe":
				// Frame count is duration times target frame rate, at least 1: swipe left 0.5 at
				// 60 fps gives 30 Moved frames stepping from the centre to 0.3 screen widths left,
				// the last one exactly at the end point.
				int frames = Math.Max( 1, (int)Math.Round( Num( w[2] ) * Application.targetFrameRate ) );
				if( w[1] != "left" && w[1] != "right" ) return "unknown direction " + w[1];
				float sign = w[1] == "left" ? -1f : 1f;
				var from = new Vector2( 0.5f * Screen.width, 0.5f * Screen.height );
				var to = from + new Vector2( sign * 0.3f * Screen.width, 0f );
				Touches( TouchPhase.Began, from );
				for( int i = 1; i <= frames; i++ )
				{
					Touches( TouchPhase.Moved, new Vector2( Mathf.Lerp( from.x, to.x, (float)i / frames ), from.y ) );
				}
				Touches( TouchPhase.Ended, to );
				Engine.SetTouches();
				return "";
			case "click":
				var button = Find<Button>( w[1] );
				if( button == null ) return "no button " + w[1];
				// The click goes straight to the button with no raycast, then one frame runs.
				button.OnPointerClick( new PointerEventData( null ) );
				Engine.Frame();
				return "";
			case "slide":
				var slider = Find<Slider>( w[1] );
				if( slider == null ) return "no slider " + w[1];
				// Setting value clamps it to the slider's range and fires onValueChanged only when
				// the value changes.
				slider.value = Num( w[2] );
				Engine.Frame();
				return "";
			case "toggle":
				var toggle = Find<Toggle>( w[1] );
				if( toggle == null ) return "no toggle " + w[1];
				toggle.OnPointerClick( new PointerEventData( null ) );
				Engine.Frame();
				return "";
			case "pause":
			case "resume":
				// The flag stops wait from running frames; the engine is told of the pause either
				// way.
				_paused = w[0] == "pause";
				Engine.SendApplicationPause( _paused );
				return "";
			case "show":
				return Show();
			case "quit":
				Quit = true;
				return "";
			}
			return "unknown command " + w[0];
		}

		static float Num( string s )
		{
			// Invariant culture, so 0.5 parses the same in any locale.
			return float.Parse( s, CultureInfo.InvariantCulture );
		}

		// One frame with one finger at `position`.
		static void Touches( TouchPhase phase, Vector2 position )
		{
			var touch = new Touch();
			touch.fingerId = 0;
			touch.phase = phase;
			touch.position = position;
			Engine.SetTouches( touch );
			Engine.Frame();
		}

		static T Find<T>( string name ) where T : Component
		{
			foreach( GameObject go in Engine.Objects )
			{
				// The first active object with this name that has a T wins, in Engine.Objects
				// order.
				if( go.name != name || !go.activeInHierarchy ) continue;
				var c = go.GetComponent<T>();
				if( c != null ) return c;
			}
			return null;
		}

		/// <summary>
		/// Each active object adds one line per component kind it has, so one object can appear on
		/// several lines.
		/// </summary>
		static string Show()
		{
			var s = new StringBuilder();
			s.Append( "scene " ).Append( SceneManager.GetActiveScene().name ).Append( '\n' );
			foreach( GameObject go in Engine.Objects )
			{
				if( !go.activeInHierarchy ) continue;
				var text = go.GetComponent<Text>();
				if( text != null ) s.Append( go.name ).Append( ": text \"" ).Append( text.text ).Append( "\"\n" );
				var number = go.GetComponent<UGuiNumber>();
				if( number != null ) s.Append( go.name ).Append( ": number " ).Append( number.Value ).Append( " \"" ).Append( number.Buffer ).Append( "\"\n" );
				var button = go.GetComponent<Button>();
				if( button != null ) s.Append( go.name ).Append( button.interactable ? ": button\n" : ": button (not interactable)\n" );
				var toggle = go.GetComponent<Toggle>();
				if( toggle != null ) s.Append( go.name ).Append( toggle.isOn ? ": toggle on\n" : ": toggle off\n" );
				var slider = go.GetComponent<Slider>();
				if( slider != null ) s.Append( go.name ).Append( ": slider " ).Append( slider.value.ToString( CultureInfo.InvariantCulture ) ).Append( '\n' );
				var hp = go.GetComponent<HpBar>();
				if( hp != null )
				{
					// HP is the private body bar's x scale read by reflection: a bar scaled to
					// 0.75 prints hp 0.75.
					var fill = (RectTransform)typeof( HpBar ).GetField( "_barBodyTransform", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( hp );
					s.Append( go.name ).Append( ": hp " ).Append( fill.localScale.x.ToString( "0.00", CultureInfo.InvariantCulture ) ).Append( '\n' );
				}
			}
			return s.ToString().TrimEnd( '\n' );
		}
	}
}
