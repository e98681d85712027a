/*
 * Base for scrolling objects that a ScrollController steps through OnUpdate. Each object runs a
 * state stack. StateMain places the object at its recorded world z minus the controller's distance
 * and swaps to StateExit once it falls behind the screen. StateExit stops particles and then asks
 * the controller to remove the object. Subclasses override StateMain for contact effects, using
 * the flags that ApplyContact and Reset maintain and the lazily created particle.
 */
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Media;
using TELSALIA.Process;
using Giant.MasterData;


namespace Giant.Scene.Runner
{
	public class ScrollObject : MonoBehaviour
	{
	//------------------------------------------------------
	// Member Variable
	//------------------------------------------------------
        [SerializeField]
        private int _id;


        /// <summary>
        /// Master data for this object; it is replaced whenever Id is set while Model is assigned.
        /// </summary>
        [SerializeField]
        private GiantTerrainRecord _record;

		[SerializeField]
		private GameObject _bodyNormal;
		[SerializeField]
		private GameObject _bodyDestruction;
		[SerializeField]
		private Collider _collider;
		[SerializeField]
		private Vector3 _velocity = Vector3.zero;
		[SerializeField]
		protected GameObject _particlePrefab;


		private float _dt;
		protected bool _contacted;
		protected bool _destructed;


		protected TheModel _model;
		protected ScrollController _controller;
		/// <summary>
		/// World position captured when StateMain begins; its z is the object's depth at scroll
		/// distance zero.
		/// </summary>
		protected Vector3 _worldPosition = Vector3.zero;
		protected int _direction;


		private VoxelParticle _particle;
 
        private StateStack _state = new StateStack();


	//------------------------------------------------------
	// Property
	//------------------------------------------------------
		protected StateStack Sm
	    {
	        get { return _state; }
	    }
	    protected float Dt
	    {
	        get { return _dt; }
	        private set { _dt = value; }
	    }


	    public int Id
	    {
	        get { return _id; }
	        // Without a Model, the id changes but the record keeps its previous value, so Model
	        // should be assigned before Id.
	        set
            {
            	_id = value;
            	if(Model!=null){
	            	_record = Model.GetTerrainRecordWithId(value);        			
            	}
            }
	    }

		protected GiantTerrainRecord MasterRecord
		{
			get{ return _record;}
		}


        public Vector3 Velocity
	    {
	        get { return _velocity; }
	        set { _velocity = value; }
	    }


	    protected GameObject BodyNormal
	    {
	        get { return _bodyNormal; }
	    }


	    protected GameObject BodyDestruction
	    {
	        get { return _bodyDestruction; }
	    }


	    protected Collider Collider
	    {
	        get { return _collider; }
	    }


	    protected GameObject ParticlePrefab
	    {
	        get { return _particlePrefab; }
	    }
	    public VoxelParticle Particle
	    {
	        get { return _particle; }
	        protected set { _particle = value; }
	    }

		public TheModel Model
		{
            get { return _model; }
			set { _model = value; }
		}


		public ScrollController Controller
		{
            get { return _controller; }
			set { _controller = value; }
		}


		protected bool IsContacted
		{
			get { return _contacted; }
		}
		protected bool Contacted
		{
			set { _contacted = value; } 
		}


		protected bool IsDestructed
		{
			get { return _destructed; }
		}
		protected bool Destructed
		{
			set { _destructed = value; }
		}
        protected Vector3 WorldPosition
        {
            get { return _worldPosition;}
            set { _worldPosition = value;}
        }


		/// <summary>
		/// Set from outside but readable only by subclasses, which use its sign as the sideways
		/// direction.
		/// </summary>
		public int Direction { protected get{ return _direction; } set{ _direction = value; } }




	//------------------------------------------------------
	// Unity Event Method
	//------------------------------------------------------
		protected virtual void Awake()
		{
			Reset();
		}


		protected virtual void Update()
		{
		}


	//------------------------------------------------------
	// Public Method
	//------------------------------------------------------
	    public virtual void Reset()
	    {
	        Contacted = false;
            Destructed = false;

			BodyNormal.SetActive( true );
			if( BodyDestruction != null && BodyDestruction != BodyNormal )
			{
				BodyDestruction.SetActive( false );
			}


            if (_collider != null)
            {
                _collider.enabled = true;
            }

			if( Particle != null )
			{
				Particle.Stop();
			}

			Sm.Init(StateMain);
	    }


		/// <summary>
		/// Contact is ignored once the object is destroyed, so contact effects happen only once per
		/// life.
		/// </summary>
		public virtual void ApplyContact()
		{
			if( !IsDestructed )
			{
				Contacted = true;
			}
		}


        public bool IsScreenOutside(Vector3 p)
        {
            // True once the object is more than 8 units behind the origin, for example at z -8.5.
            return p.z < -8f;
        }


		/// <summary>
		/// Creates the particle instance only on first use, parented to this object at its
		/// position, and reuses it afterwards. The VoxelParticle is looked for on the instance
		/// first, then in its children. Without a prefab or a VoxelParticle, nothing plays.
		/// </summary>
		protected void GenerateParticle( bool play = true )
		{
			if( Particle == null )
			{
				//パーティクルをインスタンスして、親を設定します。
				if( ParticlePrefab == null ){ return; }
				GameObject instance = Instantiate( ParticlePrefab );
				if( instance == null ){ return; }


				instance.transform.position = transform.position;
				instance.transform.parent = transform;

				Particle = instance.GetComponent<VoxelParticle>();
				if( Particle == null )
				{
					Particle = instance.GetComponentInChildren<VoxelParticle>();
				}
			}

			if( play && Particle != null ){ Particle.Play(); }
		}


		public virtual int OnUpdate( float dt )
		{
			// Dt is stored before the state update so the running state reads this frame's delta;
			// the result is always 0.
			Dt = dt;
			Sm.Update();
			return 0;
		}


	//------------------------------------------------------
	// Protected Method
	//------------------------------------------------------
		protected virtual StateStackResult StateMain()
		{
			StateStackResult stateResult = StateStackResult.Yield;
			Player player = Model.Player;


			//--- "InitStateMain" Processing ---
			if( Sm.Began )
			{
				WorldPosition = transform.localPosition;
			}


			//--- Update Process ---
			Vector3 pos = transform.localPosition;


			// スクリーン外にいるか？
			if( IsScreenOutside(pos) )
            {
                Sm.Swap(StateExit, 0, 0, 0f);
				return StateStackResult.Continue;
			}


			if( player.IsInvincible )
			{
				Contacted = false;
			}


			// A world z of 40 at distance 35.5 gives z 4.5. Once distance passes 48, z drops below
			// -8 and the next update moves to StateExit.
			pos.z  = (float)(_worldPosition.z - Controller.Distance);
			transform.localPosition = pos;


			return stateResult;
		}


		/// <summary>
		/// Removal takes two updates: phase 0 stops the particles, and phase 1 on a later update
		/// asks the controller to remove this object.
		/// </summary>
		protected virtual StateStackResult StateExit()
		{
			StateStackResult stateResult = StateStackResult.Yield;


			if( Sm.Phase == 0 )
			{
				if( Particle != null ){ Particle.Stop(); }
				Sm.Phase = 1;
			}
			else if( Sm.Phase == 1 )
			{
				Controller.RemoveObject( this );
			}

			return stateResult;
		}
    }
}
