// The Runner scene's scroll prefabs, one per terrain id, as the project's prefab assets hold them.
using UnityEngine;
using Giant.Scene.Runner;
using B = Host.Build;

namespace Host
{
	public static class RunnerField
	{
		// Builds the prefab map of the ScrollController: ground and water on Landform, the rest off it.
		public static ScrollController.FieldPrefabMap Prefabs()
		{
			var particle = B.Obj( "VoxelParticle" );
			var system = particle.AddComponent<ParticleSystem>();
			B.Set( particle.AddComponent<VoxelParticle>(), "_particle", system );
			B.Asset( particle );

			var map = new ScrollController.FieldPrefabMap();
			int landform = LayerMask.NameToLayer( "Landform" );
			// Ground: 7 wide, top at y 0; water: top at y -1, where the giant sinks.
			foreach( int id in new[] { 1, 4 } )
			{
				map.Add( id, Prefab<ScrollObj001>( id, new Vector3( 0f, -0.5f, 0f ), new Vector3( 7f, 1f, 1f ), particle, landform ) );
			}
			foreach( int id in new[] { 2, 3 } )
			{
				map.Add( id, Prefab<ScrollObj001>( id, new Vector3( 0f, -1.5f, 0f ), new Vector3( 7f, 1f, 1f ), particle, landform ) );
			}
			var small = new Vector3( 0.6f, 0.6f, 0.6f );
			var block = new Vector3( 0.8f, 1f, 0.8f );
			foreach( int id in new[] { 100, 101, 102 } )
			{
				map.Add( id, Prefab<ScrollObj001>( id, new Vector3( 0f, 0.4f, 0f ), small, particle ) );
			}
			for( int id = 160; id <= 172; id++ )
			{
				map.Add( id, Prefab<ScrollObj001>( id, new Vector3( 0f, 0.3f, 0f ), new Vector3( 0.6f, 0.6f, 0.2f ), particle ) );
			}
			map.Add( 103, Prefab<ScrollObj103>( 103, new Vector3( 0f, 0.5f, 0f ), block, particle ) );
			map.Add( 106, Prefab<ScrollObj106>( 106, new Vector3( 0f, 0.5f, 0f ), new Vector3( 1.5f, 1f, 0.8f ), particle, -1, new Vector3( 6f, 0f, 0f ) ) );
			// Coins: silver 108 and gold 109 share the coin script.
			foreach( int id in new[] { 108, 109 } )
			{
				map.Add( id, Prefab<ScrollObj108>( id, new Vector3( 0f, 0.5f, 0f ), small, particle ) );
			}
			map.Add( 110, Prefab<ScrollObj110>( 110, new Vector3( 0f, 0.5f, 0f ), small, particle ) );
			map.Add( 111, Prefab<ScrollObj110>( 111, new Vector3( 0f, 0.5f, 0f ), small, particle ) );
			map.Add( 120, Prefab<ScrollObj120>( 120, new Vector3( 0f, 0.5f, 0f ), block, particle, -1, new Vector3( 0f, 0f, -5f ) ) );
			map.Add( 121, Prefab<ScrollObj121>( 121, new Vector3( 0f, 0.5f, 0f ), new Vector3( 0.4f, 0.4f, 0.8f ), particle, -1, new Vector3( 0f, 0f, -8f ) ) );
			// ScrollController looks up the launcher of 130 as ScrollObj131 and that of 131 as ScrollObj130.
			map.Add( 130, Prefab<ScrollObj131>( 130, new Vector3( 0f, 0.75f, 0f ), new Vector3( 0.8f, 1.5f, 0.8f ), particle ) );
			map.Add( 131, Prefab<ScrollObj130>( 131, new Vector3( 0f, 0.75f, 0f ), new Vector3( 0.8f, 1.5f, 0.8f ), particle ) );
			map.Add( 140, Prefab<ScrollObj140>( 140, new Vector3( 0f, 0.5f, 0f ), new Vector3( 1f, 1f, 0.8f ), particle, -1, new Vector3( 4f, 0f, 0f ) ) );
			for( int id = 200; id <= 205; id++ )
			{
				map.Add( id, Prefab<ScrollObj200>( id, new Vector3( 0f, 0.5f, 0f ), block, particle ) );
			}
			for( int id = 300; id <= 305; id++ )
			{
				map.Add( id, Prefab<ScrollObj200>( id, new Vector3( 0f, 0.75f, 0f ), new Vector3( 0.9f, 1.5f, 0.9f ), particle ) );
			}
			for( int id = 400; id <= 406; id++ )
			{
				map.Add( id, Prefab<ScrollObj200>( id, new Vector3( 0f, 1f, 0f ), new Vector3( 0.95f, 2f, 0.95f ), particle ) );
			}
			return map;
		}

		// Rigidbody and BoxCollider on the root, BodyNormal and BodyDestruction children, an Alert child where the class has one.
		static GameObject Prefab<T>( int id, Vector3 center, Vector3 size, GameObject particle, int layer = -1, Vector3 velocity = default( Vector3 ) ) where T : ScrollObject
		{
			var go = B.Obj( "ScrollObj" + id );
			if( layer >= 0 ) go.layer = layer;
			go.AddComponent<Rigidbody>();
			var box = go.AddComponent<BoxCollider>();
			box.center = center;
			box.size = size;
			var so = go.AddComponent<T>();
			B.Set( so, "_id", id );
			B.Set( so, "_bodyNormal", B.Obj( "BodyNormal", go.transform ) );
			B.Set( so, "_bodyDestruction", B.Obj( "BodyDestruction", go.transform ) );
			B.Set( so, "_collider", box );
			B.Set( so, "_velocity", velocity );
			B.Set( so, "_particlePrefab", particle );
			if( so is ScrollObj106 || so is ScrollObj120 || so is ScrollObj140 )
			{
				var alert = B.Obj( "Alert", go.transform );
				alert.SetActive( false );
				B.Set( so, "_alert", alert );
			}
			return B.Asset( go );
		}
	}
}
