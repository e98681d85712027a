// The framework's parts that the game itself does not call, each through its own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using TELSALIA.Foundation;
using TELSALIA.Media;
using TELSALIA.Process;
using TELSALIA.UI;
using TELSALIA.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Giant.Tests
{
	/// <summary>
	/// Tests of framework pieces, built by hand through Engine.Build and Build.Set, with private
	/// members reached by reflection through Get and Call. Most tests begin with Engine.Reset.
	/// </summary>
	public class FrameworkTests
	{
		/// <summary>
		/// GetField does not return a private field declared on a base class, so the loop asks each
		/// type in turn, from the object's own type up its base chain, and reads the first match. A
		/// name that no type declares throws MissingFieldException.
		/// </summary>
		static object Get( object target, string field )
		{
			for( var t = target.GetType(); t != null; t = t.BaseType )
			{
				var f = t.GetField( field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				if( f != null ) return f.GetValue( target );
			}
			throw new MissingFieldException( field );
		}

		/// <summary>
		/// Searches only non-public instance methods as seen from the runtime type, so a private
		/// method of a base class is not found. A name that is not found gives null, and Invoke on
		/// it then throws NullReferenceException. An overloaded name throws
		/// AmbiguousMatchException.
		/// </summary>
		static object Call( object target, string method, params object[] args )
		{
			return target.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( target, args );
		}

		// A SpriteNumber whose '1' is 10 wide and '2' 20 wide (drawn 3 higher), with a margin of 2.
		static SpriteNumber MakeNumber( SpriteTextAlignment alignment, bool kerning )
		{
			// Assigned inside the Engine.Build callback and returned once that callback has run.
			SpriteNumber number = null;
			Engine.Build( () =>
			{
				var prefab = Build.Asset( Build.Obj( "Char" ) );
				prefab.AddComponent<SpriteRenderer>();
				prefab.AddComponent<SpriteChar>();
				var glyphs = new GlyphMap();
				foreach( var (c, width, rise) in new[] { ('1', 10, 0f), ('2', 20, 3f) } )
				{
					var glyph = new Glyph();
					// The texture width is the glyph width that the kerning cases below measure.
					// The offset set next is the rise that shows up as y = 3 for '2'.
					var sprite = UnityEngine.Sprite.Create( new Texture2D( width, 8 ), new Rect( 0, 0, width, 8 ), Vector2.zero );
					sprite.name = "Glyph" + c;
					Build.Set( glyph, "_sprite", sprite );
					Build.Set( glyph, "_offset", new Vector2( 0, rise ) );
					glyphs.Add( c, glyph );
				}
				number = Build.Obj<SpriteNumber>( "Number" );
				Build.Set( number, "_charPrefab", prefab );
				Build.Set( number, "_glyphMap", glyphs );
				Build.Set( number, "_alignment", alignment );
				Build.Set( number, "_kerning", kerning );
				Build.Set( number, "_margine", 2f );
			} );
			return number;
		}

		/// <summary>
		/// For 12 the characters are '1' then '2'. Left with kerning puts '1' at 0 and '2' at 10 +
		/// margin 2 = 12. Right ends the row at 0, so the row 10 + 2 + 20 = 32 wide starts at -32
		/// and puts '2' at -32 + 12 = -20. '2' always sits 3 higher because of its glyph offset.
		/// </summary>
		[Theory]
		[InlineData( SpriteTextAlignment.Left, true, 0f, 12f )]
		[InlineData( SpriteTextAlignment.Center, false, -14f, -1f )]
		[InlineData( SpriteTextAlignment.Right, true, -32f, -20f )]
		public void SpriteTextPlacesCharactersByAlignmentKerningAndMargin( SpriteTextAlignment alignment, bool kerning, float x0, float x1 )
		{
			Engine.Reset();
			var number = MakeNumber( alignment, kerning );
			number.Value = 12;
			Engine.Frame();
			Assert.Equal( new Vector3( x0, 0, 0 ), number[0].transform.localPosition );
			Assert.Equal( new Vector3( x1, 3, 0 ), number[1].transform.localPosition );
		}

		[Fact]
		public void SpriteTextHidesSpareCharactersAndReusesThem()
		{
			Engine.Reset();
			var number = MakeNumber( SpriteTextAlignment.Left, true );
			number.Value = 12;
			Engine.Frame();
			var second = number[1];
			// Going from 12 to 1 hides the second character rather than destroying it. For 21 that
			// same object is shown again, so only two SpriteChar objects ever exist and index 2
			// gives null.
			number.Value = 1;
			Engine.Frame();
			Assert.False( second.gameObject.activeSelf );
			number.Value = 21;
			// Characters follow the digits in order, so for 21 the first shows Glyph2 and the
			// reused second shows Glyph1, which is the one SetColorAt(…, 1) colours.
			number.SetColorAt( new Color( 1f, 0f, 0f, 1f ), 1 );
			Engine.Frame();
			Engine.Frame();
			Assert.Same( second, number[1] );
			Assert.True( second.gameObject.activeSelf );
			Assert.Null( number[2] );
			Assert.Equal( 2, Engine.Objects.Count( o => o.GetComponent<SpriteChar>() != null ) );
			Assert.Equal( "Glyph2", number[0].GetComponent<SpriteRenderer>().sprite.name );
			Assert.Equal( "Glyph1", second.GetComponent<SpriteRenderer>().sprite.name );
			Assert.Equal( new Color( 1f, 0f, 0f, 1f ), second.GetComponent<SpriteRenderer>().color );
		}

		static SpriteGauge MakeGauge( SpriteGaugeIncreaseType type )
		{
			SpriteGauge gauge = null;
			Engine.Build( () =>
			{
				gauge = Build.Obj<SpriteGauge>( "Gauge" );
				Build.Set( gauge, "_increaseType", type );
			} );
			return gauge;
		}

		// Ten steps over 0.2 s: after 0.07 s three steps are taken, of a tenth each when constant,
		// of 10, 9 and 8 fifty-fifths when decelerating; linear moves 0.07 / 0.2 of the way.
		[Theory]
		[InlineData( SpriteGaugeIncreaseType.Linear, 65f )]
		[InlineData( SpriteGaugeIncreaseType.Constant, 70f )]
		[InlineData( SpriteGaugeIncreaseType.Deceleration, 100f - 2700f / 55f )]
		public void SpriteGaugeStepsTowardTheRequestedValue( SpriteGaugeIncreaseType type, float midway )
		{
			Engine.Reset();
			var gauge = MakeGauge( type );
			// The gauge starts at 100 (see the task-tree test below), and a request of -50 ends at
			// 0. The midway figures fit a target of 0: linear moves 100 × 0.07 / 0.2 = 35, giving
			// 65. The 0.2 s tick finishes the move in every type, and the x scale follows the
			// value down to 0.
			gauge.RequestValue = -50f;
			gauge.Tick( 0.07f );
			Assert.Equal( midway, gauge.CurrentValue, 3 );
			gauge.Tick( 0.2f );
			Assert.Equal( 0f, gauge.CurrentValue );
			Assert.Equal( 0f, gauge.transform.localScale.x );
		}

		[Fact]
		public void SpriteGaugeInATaskTreeIsTickedByTheTreeAlone()
		{
			Engine.Reset();
			var gauge = MakeGauge( SpriteGaugeIncreaseType.Constant );
			TaskManager root = null;
			Engine.Build( () => root = Build.Obj<TaskManager>( "Root" ) );
			root.Append( gauge );
			root.OnEnterFrame();
			gauge.RequestValue = 0f;
			// Once the gauge is in the tree, Engine.Frame leaves it at 100 even though a request
			// of 0 is pending. Only root.Tick moves it, and a 1 s tick, longer than the gauge's
			// 0.2 s run, takes it all the way.
			Engine.Frame();
			Assert.Equal( 100f, gauge.CurrentValue );
			root.Tick( 1f );
			Assert.Equal( 0f, gauge.CurrentValue );
		}

		/// <summary>
		/// Runs counts how often the layer's single state runs. The state returns Yield, which in
		/// these tests gives one run per frame while the layer is on top. Next is cleared before it
		/// is invoked, so a queued action runs once and may queue another.
		/// </summary>
		public class TestLayer : SceneLayerBase
		{
			public int Runs;
			public Action<TestLayer> Next;
			public object[] Argv;
			public override void Initialize( params object[] argv ) { base.Initialize( argv ); Argv = argv; }
			/// <summary>
			/// Makes Run the first state of the layer's state machine. The Wait methods push wait
			/// states above it, and Run resumes when they end.
			/// </summary>
			public override void OnEnter() { Sm.Init( Run ); }
			StateStackResult Run() { Runs++; var next = Next; Next = null; next?.Invoke( this ); return StateStackResult.Yield; }
			public void WaitFrames( int frames ) { PushStateWaitForFrames( frames ); }
			public void WaitRealSeconds( float seconds ) { PushStateWaitForRealSeconds( seconds ); }
			public void WaitDeltaSeconds( float seconds ) { PushStateWaitForDeltaSeconds( seconds ); }
		}

		/// <summary>
		/// A separate type, so FindLayer&lt;OtherLayer&gt; can tell c apart from the plain
		/// TestLayers.
		/// </summary>
		public class OtherLayer : TestLayer {}

		/// <summary>
		/// _updateEnabled is set so the frame updates its layers. Layers are pushed in the order
		/// given, so the last one is on top.
		/// </summary>
		static SceneFrameBase MakeFrame( params SceneLayerBase[] layers )
		{
			SceneFrameBase frame = null;
			Engine.Build( () =>
			{
				frame = Build.Obj<SceneFrameBase>( "Frame" );
				Build.Set( frame, "_updateEnabled", true );
			} );
			foreach( var layer in layers ) frame.PushLayer( layer );
			return frame;
		}

		[Fact]
		public void SceneLayersPushSwapPullAndAreFoundFromTheTop()
		{
			Engine.Reset();
			TestLayer a = null, b = null, d = null;
			OtherLayer c = null;
			Engine.Build( () => { a = Build.Obj<TestLayer>( "A" ); b = Build.Obj<TestLayer>( "B" ); c = Build.Obj<OtherLayer>( "C" ); d = Build.Obj<TestLayer>( "D" ); } );
			var frame = MakeFrame( a, b );
			Engine.Frame();
			// Only the top layer runs: after one frame a has 0 runs and b has 1. The typed and
			// named searches both start from the top.
			Assert.Equal( (0, 1), (a.Runs, b.Runs) );
			Assert.Same( b, frame.FindLayer<TestLayer>() );
			Assert.Same( a, frame.FindLayer( "A" ) );
			Assert.Null( frame.FindLayer<OtherLayer>() );

			b.Next = layer => layer.SwapLayer( c );
			Engine.Frame();
			// Checked with == rather than Assert.Null, because the destroyed object is still
			// referenced and only UnityEngine.Object's overloaded == reports it as null.
			Assert.True( b == null );
			// c takes b's place directly above a.
			Assert.Same( a, c.PrevLayer );
			Assert.Same( c, frame.FindLayer<OtherLayer>() );
			Assert.Null( frame.FindLayer( "B" ) );

			c.Next = layer => layer.PullLayer();
			Engine.Frame();
			// The first frame runs c, which pulls itself; a, on top again, runs in the second
			// frame.
			Engine.Frame();
			Assert.True( c == null );
			Assert.Equal( 1, a.Runs );
			Assert.True( a.IsTopMost );

			// The bottom layer swapped: its successor takes its place under the frame.
			a.Next = layer => layer.SwapLayer( d );
			Engine.Frame();
			Assert.True( a == null );
			Assert.Same( d, frame.FindLayer( "D" ) );
			Assert.Same( frame.transform, d.transform.parent );
		}

		[Fact]
		public void SceneLayerWaitStatesHoldTheLayer()
		{
			Engine.Reset();
			TestLayer a = null;
			Engine.Build( () => a = Build.Obj<TestLayer>( "A" ) );
			MakeFrame( a );
			Engine.Frame();
			// Engine.Run is given whole frames of 1/30 s. WaitFrames(2) holds the layer through
			// two frames, and Run comes back on the third.
			a.WaitFrames( 2 );
			Engine.Run( 2f / 30 );
			Assert.Equal( 1, a.Runs );
			Engine.Frame();
			Assert.Equal( 2, a.Runs );

			// Game time at half speed: 0.04 s of it take three frames, where real time would take two.
			Director.TimeScale = 0.5f;
			a.WaitDeltaSeconds( 0.04f );
			Engine.Run( 3f / 30 );
			Assert.Equal( 2, a.Runs );
			Engine.Frame();
			Assert.Equal( 3, a.Runs );

			// 0.04 real seconds is 1.2 frames, so the layer is held through two frames and runs on
			// the third, even though game time still runs at half speed.
			a.WaitRealSeconds( 0.04f );
			Engine.Run( 2f / 30 );
			Engine.Frame();
			Assert.Equal( 4, a.Runs );

			// With game time stopped, a game-time wait ends at once.
			Director.TimeScale = 0f;
			a.WaitDeltaSeconds( 10f );
			Engine.Run( 2f / 30 );
			Assert.Equal( 5, a.Runs );
		}

		[Fact]
		public void SceneModelInstantiatesPrefabsAndLayersByKey()
		{
			Engine.Reset();
			SceneModel model = null;
			Engine.Build( () =>
			{
				model = Build.Obj<SceneModel>( "Model" );
				var pause = Build.Asset( Build.Obj( "Pause" ) );
				pause.AddComponent<TestLayer>();
				model.Prefabs.Add( "pause", pause );
				model.Prefabs.Add( "plain", Build.Asset( Build.Obj( "Plain" ) ) );
			} );
			// Arguments after the key reach the layer's Initialize, where they are kept in Argv.
			// The instance is named as its prefab.
			var layer = model.InstantiateLayer<TestLayer>( "pause", 3, "x" );
			Assert.Equal( "Pause", layer.name );
			Assert.Equal( new object[] { 3, "x" }, layer.Argv );
			// A prefab without the requested layer component gives null, and its instance does not
			// stay in the world. An unknown key also gives null.
			Assert.Null( model.InstantiateLayer<TestLayer>( "plain" ) );
			Assert.DoesNotContain( Engine.Objects, o => o.name.StartsWith( "Plain" ) );
			Assert.Null( model.InstantiatePrefab( "none" ) );
		}

		[Fact]
		public void CheckeredBgScrollsItsPatternAndWraps()
		{
			Engine.Reset();
			RawImage image = null;
			Engine.Build( () => { image = Build.Obj<RawImage>( "Bg" ); image.gameObject.AddComponent<CheckeredBg>(); } );
			// One second scrolls the pattern by 1/16 of the texture, and one 1/30 s frame adds
			// 1/480. A y that passes 1 comes back by 1: 0.999 + 0.0021 = 1.0011 becomes about
			// 0.0011.
			Engine.Run( 1f );
			Assert.Equal( 1f / 16, image.uvRect.y, 4 );
			image.uvRect = new Rect( 0, 0.999f, 1, 1 );
			Engine.Frame();
			Assert.Equal( 0.999f + 1f / 480 - 1f, image.uvRect.y, 4 );
		}

		[Fact]
		public void GraphicCastTakesItsRectButDrawsNothing()
		{
			Engine.Reset();
			var cast = Build.Obj<RectTransform>( "Hit" ).gameObject.AddComponent<GraphicCast>();
			var image = Build.Obj<RectTransform>( "Image" ).gameObject.AddComponent<Image>();
			int Vertices( Graphic g ) { var vh = new VertexHelper(); Call( g, "OnPopulateMesh", vh ); return vh.currentVertCount; }
			// A plain Image fills a quad of 4 vertices, while GraphicCast keeps its rect but adds
			// no vertices.
			Assert.Equal( 4, Vertices( image ) );
			Assert.Equal( 0, Vertices( cast ) );
		}

		[Fact]
		public void AssetManagerSharesAnItemByReferenceAndForgetsItAtZero()
		{
			Engine.Reset();
			AssetManager manager = null;
			Engine.Build( () => manager = Build.Obj<AssetManager>( "Assets" ) );
			var info = new AssetInfo { Path = "ui/title" };
			( (Dictionary<string, AssetInfo>)Get( Get( manager, "_catalog" ), "_items" ) ).Add( info.Path, info );
			AssetData Append() { return (AssetData)Call( manager, "Append", info.Path ); }
			void Remove() { Call( manager, "Remove", info.Path ); }

			var data = Append();
			// Append turns the item into an AssetData whose path gains ".unity3d" and whose name
			// is the last part of the path, here "title".
			Assert.Equal( "ui/title.unity3d", data.Path );
			Assert.Equal( "title", data.Name );
			data.State = AssetDataState.Done;
			( (List<AssetData>)Get( manager, "_request" ) ).Add( data );
			manager.Tick();
			// The reference count goes: Append 1, Append 2 (same object), Remove 1, Append 2,
			// Remove 1, Remove 0. At 0 the manager forgets the data, and the next Append makes a
			// new one.
			Assert.Same( data, Append() );
			Assert.Equal( 2, data.RefCount );
			Remove();
			Assert.Same( data, Append() );
			Remove();
			Remove();
			Assert.Equal( 0, data.RefCount );
			Assert.NotSame( data, Append() );
		}

		[Fact]
		public void AssetDataUnloadsOnlyAFinishedUnreferencedBundle()
		{
			var data = new AssetData();
			data.State = AssetDataState.Done;
			// Unloading needs a bundle, no lock and the Done state. Without a bundle it fails. A
			// lock blocks it until Unlock, which returns true for the single lock here. Loading
			// blocks it too. Once unloaded, a second call fails.
			Assert.False( data.UnloadImmediate() );
			Build.Set( data, "_bundle", new AssetBundle() );
			data.Lock();
			Assert.False( data.UnloadImmediate() );
			Assert.True( data.Unlock() );
			data.State = AssetDataState.Loading;
			Assert.False( data.UnloadImmediate() );
			data.State = AssetDataState.Done;
			Assert.True( data.UnloadImmediate() );
			Assert.False( data.UnloadImmediate() );
		}

		// A music or sound manager with the clips "A" and "B", started.
		static T MakeAudio<T>( string name ) where T : MonoBehaviour
		{
			Engine.Reset();
			T manager = null;
			Engine.Build( () =>
			{
				manager = Build.Obj<T>( name );
				var clips = new AudioClipMap();
				clips.Add( "A", Build.Clip( "A" ) );
				clips.Add( "B", Build.Clip( "B" ) );
				Build.Set( manager, "_audioClipMap", clips );
			} );
			// After this frame the manager's own object carries the AudioSource that MakeMusic
			// returns.
			Engine.Frame();
			return manager;
		}

		static (MusicManager, AudioSource) MakeMusic()
		{
			var music = MakeAudio<MusicManager>( "Music" );
			return (music, music.GetComponent<AudioSource>());
		}

		[Fact]
		public void MusicQueueFadesInThenExchangesTracks()
		{
			var (music, source) = MakeMusic();
			// Into silence, Enqueue fades the track in: part way at 0.25 s and at full volume by
			// 0.75 s.
			music.Enqueue( "A" );
			Engine.Run( 0.25f );
			Assert.Equal( "A", source.clip.name );
			Assert.True( source.isPlaying );
			Assert.InRange( source.volume, 0.1f, 0.9f );
			Engine.Run( 0.5f );
			Assert.Equal( 1f, source.volume );

			// With A playing, B waits while A fades. A is still on at 0.25 s, B is on and fading
			// in by 0.85 s, and B reaches full volume by 1.85 s.
			music.Enqueue( "B" );
			Engine.Run( 0.25f );
			Assert.Equal( "A", source.clip.name );
			Assert.InRange( source.volume, 0.1f, 0.9f );
			Engine.Run( 0.6f );
			Assert.Equal( "B", source.clip.name );
			Assert.InRange( source.volume, 0.1f, 0.9f );
			Engine.Run( 1f );
			Assert.Equal( 1f, source.volume );

			// Within a second, DequeueAll leaves the source stopped with no clip.
			music.DequeueAll();
			Engine.Run( 1f );
			Assert.False( source.isPlaying );
			Assert.Null( source.clip );
		}

		[Fact]
		public void MusicMoveVolumeFadesTheSourceOverItsSpeed()
		{
			var (music, source) = MakeMusic();
			music.Play( "A" );
			// From the full volume Play gives, the source is between 0.3 and 0.7 at 0.25 s and at
			// 0 by 0.75 s.
			music.MoveVolume( 0f, 0.5f );
			Engine.Run( 0.25f );
			Assert.InRange( source.volume, 0.3f, 0.7f );
			Engine.Run( 0.5f );
			Assert.Equal( 0f, source.volume );
		}

		[Fact]
		public void SoundResumeRestartsOnlyThePlayersThatWerePlaying()
		{
			var sound = MakeAudio<SoundManager>( "Sound" );
			var looping = sound.AddPlayer( "A", true );
			var finished = sound.AddPlayer( "A" );
			// The second player is stopped by hand before Pause, so Resume leaves it stopped and
			// restarts only the looping one that was playing.
			finished.Source.Stop();
			sound.Pause();
			Assert.False( looping.IsPlaying );
			sound.Resume();
			Assert.True( looping.IsPlaying );
			Assert.False( finished.IsPlaying );
		}

		[Fact]
		public void StateStackYieldWaitsRunTheirCallUntilTheyEnd()
		{
			Engine.Reset();
			// Game time is frozen before the StateStack is made, and the game-time wait at the end
			// of this test relies on that.
			Director.TimeScale = 0f;
			Engine.Frame();
			var sm = new StateStack();
			int runs = 0, calls = 0;
			sm.Push( () => { runs++; return StateStackResult.Yield; } );
			// While the three-frame wait lasts, each Update runs its call instead of the state
			// beneath. Three updates give 3 calls and 0 runs, and the fourth update reaches the
			// state.
			sm.YieldWaitFrames( 3, () => calls++ );
			for( int n = 0; n < 3; n++ ) sm.Update();
			Assert.Equal( (0, 3), (runs, calls) );
			sm.Update();
			Assert.Equal( 1, runs );

			sm.YieldWaitForRealSeconds( 0.05f, () => calls++ );
			// The real-time wait runs its call on two more updates (calls 3 → 5) and gives way on
			// the third.
			sm.Update();
			sm.Update();
			Assert.Equal( (1, 5), (runs, calls) );
			sm.Update();
			Assert.Equal( 2, runs );

			// Game time is stopped: a game-time wait does not end.
			sm.YieldWaitForDeltaSeconds( 0.05f );
			// Unlike a layer's game-time wait, which ends at once when the time scale is 0, this
			// wait holds through ten updates.
			for( int n = 0; n < 10; n++ ) sm.Update();
			Assert.Equal( 2, runs );
		}

		[Fact]
		public void StateStackRepeatsContinueButStopsAnEndlessLoopAndAnEmptyPull()
		{
			var sm = new StateStack();
			int runs = 0;
			sm.Push( () => ++runs < 3 ? StateStackResult.Continue : StateStackResult.Yield );
			// Continue reruns the state inside the same Update, so one Update gives all 3 runs;
			// the third returns Yield.
			sm.Update();
			Assert.Equal( 3, runs );
			sm.Swap( () => StateStackResult.Continue );
			// A state that always continues is stopped by an Exception whose message contains
			// "interrupted".
			Assert.Contains( "interrupted", Assert.Throws<Exception>( () => sm.Update() ).Message );
			sm.Pull();
			Assert.True( sm.IsEmpty() );
			// Pull on an empty stack also throws, with "empty" in the message.
			Assert.Contains( "empty", Assert.Throws<Exception>( () => sm.Pull() ).Message );
		}

		/// <summary>
		/// Logs its name on each update, so the log shows the run order. It counts OnLeave calls
		/// before passing each one on to the base.
		/// </summary>
		public class OrderNode : TaskNode
		{
			public List<string> Log;
			public int Leaves;
			public override int OnUpdate( float dt ) { Log.Add( name ); return 0; }
			public override void OnLeave( bool recursive = true ) { Leaves++; base.OnLeave( recursive ); }
		}

		[Fact]
		public void TaskNodesRunByPriorityAndKilledOnesLeave()
		{
			Engine.Reset();
			var log = new List<string>();
			TaskManager root = null;
			var nodes = new Dictionary<string, OrderNode>();
			Engine.Build( () =>
			{
				root = Build.Obj<TaskManager>( "Root" );
				foreach( var (name, priority) in new[] { ("m3", -3), ("p1", 1), ("m1", -1), ("p5", 5), ("g", 0) } )
				{
					var node = Build.Obj<OrderNode>( name );
					node.Priority = priority;
					node.Log = log;
					nodes[name] = node;
				}
			} );
			foreach( var name in new[] { "m3", "p1", "m1", "p5" } ) root.Append( nodes[name] );
			// The second argument makes g a child of p1: killing p1 below also removes g and calls
			// OnLeave on both.
			root.Append( nodes["g"], nodes["p1"] );
			root.OnEnterFrame();
			root.Tick( 0.1f );
			// Higher priority runs first: 5, 1, 0, -1, -3. An id of 0 finds nothing.
			Assert.Equal( new[] { "p5", "p1", "g", "m1", "m3" }, log );
			Assert.Same( nodes["g"], root.FindWithId( nodes["g"].Id ) );
			Assert.Null( root.FindWithId( 0 ) );

			nodes["p1"].Kill();
			// A priority changed between ticks takes effect on the next tick, so m3, now at 9,
			// runs first.
			nodes["m3"].Priority = 9;
			Assert.Null( root.FindWithId( nodes["g"].Id ) );
			log.Clear();
			root.OnEnterFrame();
			root.Tick( 0.1f );
			Assert.Equal( new[] { "m3", "p5", "m1" }, log );
			Assert.Equal( (1, 1), (nodes["p1"].Leaves, nodes["g"].Leaves) );
			// After the tick the killed node is out of Children, and its object is gone after the
			// next engine frame.
			Assert.DoesNotContain( nodes["p1"], root.Children );
			Engine.Frame();
			Assert.True( nodes["p1"] == null );
		}

		[Fact]
		public void InspectableMapKeepsItsListAndDictionaryInStep()
		{
			var map = new StringMap();
			Assert.True( map.Add( "a", "1" ) );
			Assert.Equal( 1, map.Count );
			// A duplicate key is refused with false, and the first value is kept.
			Assert.False( map.Add( "a", "2" ) );
			Assert.Equal( "1", map["a"] );
			map.Add( "b", "2" );
			// The indexer does not see "b" from a second Add until Sync. SetValue, by contrast, is
			// seen at once for both an existing key and a new one, and keeps the list order.
			Assert.Null( map["b"] );
			map.Sync();
			Assert.Equal( "2", map["b"] );
			map.SetValue( "a", "9" );
			map.SetValue( "c", "3" );
			Assert.Equal( "3", map["c"] );
			Assert.Equal( new[] { "a9", "b2", "c3" }, map.GetList().Select( p => p.Key + p.Value ) );
			// Reimport brings the list in line with an entry removed through GetDictionary.
			map.GetDictionary().Remove( "b" );
			map.Reimport();
			Assert.Equal( new[] { "a9", "c3" }, map.GetList().Select( p => p.Key + p.Value ) );
		}

		[Fact]
		public void StringHelperFallsBackToTheDefault()
		{
			Assert.Equal( "-", StringHelper.Safety( null, "-" ) );
			Assert.Equal( 7, StringHelper.IntValue( "", 7 ) );
			// "99999999999" exceeds the int range, so it falls back like an unparsable string.
			// "-1" does the same for ulong, and the upper-case "FALSE" still reads as false.
			Assert.Equal( 7, StringHelper.IntValue( "99999999999", 7 ) );
			Assert.Equal( 42, StringHelper.IntValue( "42", 7 ) );
			Assert.Equal( 7L, StringHelper.LongValue( "x", 7L ) );
			Assert.Equal( 7UL, StringHelper.UlongValue( "-1", 7UL ) );
			Assert.Equal( 7f, StringHelper.FloatValue( "x", 7f ) );
			Assert.Equal( 7.0, StringHelper.DoubleValue( "x", 7.0 ) );
			Assert.True( StringHelper.BooleanValue( "1", true ) );
			Assert.False( StringHelper.BooleanValue( "FALSE", true ) );
		}

		[Fact]
		public void MathHelperMeasuresAnglesFromPlusZTowardPlusX()
		{
			Assert.Equal( 270f, MathHelper.NormalizedDegrees( -90f ) );
			Assert.Equal( 5f, MathHelper.NormalizedDegrees( 725f ) );
			// Angles grow from +Z (0) toward +X (90). From (1,0,1) to (0,0,1) the direction is -X,
			// which gives 270.
			Assert.Equal( 0f, MathHelper.VectorToDegrees( Vector3.zero, new Vector3( 0, 0, 2 ) ) );
			Assert.Equal( 90f, MathHelper.VectorToDegrees( Vector3.zero, new Vector3( 2, 0, 0 ) ) );
			Assert.Equal( 270f, MathHelper.VectorToDegrees( new Vector3( 1, 0, 1 ), new Vector3( 0, 0, 1 ) ) );
			// Gives the signed turn the short way across 0/360, not a new angle. From 350 to 10 is
			// +20; from 10 to 350 is -20, cut to -5 by the step of 5.
			Assert.Equal( 20f, MathHelper.MoveTowardsDegrees( 350f, 10f ) );
			Assert.Equal( -5f, MathHelper.MoveTowardsDegrees( 10f, 350f, 5f ) );
		}

		[Fact]
		public void GameHelperResolvesLayersAndSpreadsThemOverAHierarchy()
		{
			Engine.Reset();
			Engine.DefineLayer( 8, "Landform" );
			Engine.DefineLayer( 9, "Platform" );
			Engine.DefineLayer( 10, "Figure" );
			// 32 is 1 << 5, Unity's built-in UI layer. The Figure mask follows from the name
			// "Figure" defined as layer 10 above.
			Assert.Equal( 32, GameHelper.UILayerMask );
			Assert.Equal( 1 << 10, GameHelper.FigureLayerMask );
			Assert.Equal( 1 << 10, GameHelper.LayerMask( "Figure" ) );
			// Layer 9, named "Platform", counts as scaffold; the Figure layer does not.
			Assert.True( GameHelper.IsScaffoldLayer( 9 ) );
			Assert.False( GameHelper.IsScaffoldLayer( GameHelper.FigureLayer ) );

			var root = Build.Obj( "Root" );
			var leaf = Build.Obj( "Leaf", Build.Obj( "Branch", root.transform ).transform );
			root.layer = 10;
			// Copies the root's layer to every descendant, here down to a grandchild.
			GameHelper.SetLayerToAllGameObjects( root );
			Assert.Equal( 10, leaf.layer );
			GameHelper.SetTagAndLayerToAllGameObjects( root, "Player", 9 );
			Assert.Equal( ("Player", 9), (leaf.tag, leaf.layer) );
		}

		[Fact]
		public void DirectorBuildsDevicePathsAndTheUiSize()
		{
			Engine.Reset();
			Engine.Build( () => Build.Obj<Director>( "Director" ) );
			// Relative paths are lower-cased and joined with a slash under the device folders. The
			// asset-bundle path gets "/android", and the streaming path points into the package at
			// "!/assets/android". The URIs add a scheme and escape a space as %20.
			Assert.Equal( Application.persistentDataPath + "/save/slot.bytes", Director.RelativeToDocumentPath( "Save/Slot.bytes" ) );
			Assert.Equal( Application.temporaryCachePath + "/a.png", Director.RelativeToCachePath( "A.png" ) );
			Assert.Equal( "/android/ui/title", Director.RelativeToAssetBundlePath( "UI/Title" ) );
			Assert.Equal( Application.dataPath + "!/assets/android/main.obb", Director.RelativeToStreamingAssetsPath( "Main.obb" ) );
			Assert.Equal( "jar:file://" + Application.dataPath + "!/assets/android/main.obb", Director.RelativeToStreamingAssetsUri( "Main.obb" ) );
			Assert.Equal( "file://" + Application.persistentDataPath + "/my%20file", Director.RelativeToDocumentUri( "My File" ) );
			// A portrait 640 x 1136 screen: UI 768 high, and as wide as the screen's shape allows.
			Assert.Equal( 768, Director.UIHeight );
			// The width is 768 × 640 / 1136 ≈ 432.7, given as 433.
			Assert.Equal( 433, Director.UIWidth );
		}

		[Fact]
		public void TransitionFadesOutLoadsHoldsWhileWaitingAndFadesIn()
		{
			Engine.Reset();
			// Registers a scene named "Next" whose build makes a NextRoot object, for LoadScene to
			// load.
			SceneManager.Register( "Next", () => Build.Obj( "NextRoot" ) );
			TransitionController transition = null;
			TransitionFade fade = null;
			Engine.Build( () =>
			{
				transition = Build.Obj<TransitionController>( "Transition" );
				fade = transition.gameObject.AddComponent<TransitionFade>();
				Build.Set( fade, "_materials", new[] { new Material( Shader.Find( "Transition/Alpha" ) ) } );
				Build.Set( transition, "_behaviours", new MonoBehaviour[] { fade } );
			} );
			Engine.Frame();
			float Ratio() { return fade.material.GetFloat( "_Ratio" ); }

			transition.IsWaiting = true;
			// With IsWaiting set, the 0.2 s fade-out runs first, and the old scene is still active
			// part way through. Next becomes active at full cover (ratio 1), and the transition
			// stays busy while IsWaiting holds.
			transition.LoadScene( "Next", 0.2f );
			Engine.Run( 0.1f );
			Assert.InRange( Ratio(), 0.2f, 0.8f );
			Assert.NotEqual( "Next", SceneManager.GetActiveScene().name );
			Engine.Run( 0.5f );
			Assert.Equal( "Next", SceneManager.GetActiveScene().name );
			Assert.Equal( 1f, Ratio() );
			Assert.True( transition.IsBusy );

			// Clearing IsWaiting starts the fade-in. When it ends, the transition is no longer
			// busy and the fade behaviour is disabled.
			transition.IsWaiting = false;
			Engine.Run( 0.2f );
			Assert.InRange( Ratio(), 0.2f, 0.8f );
			Engine.Run( 0.3f );
			Assert.False( transition.IsBusy );
			Assert.False( fade.enabled );
		}
	}
}
