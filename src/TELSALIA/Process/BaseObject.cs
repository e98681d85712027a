/*
 * Base component for game objects. Each instance takes the next number from a static counter as
 * its Id and carries its own StateStack under two names, a visibility flag and the last delta time
 * passed to Tick.
 */
using UnityEngine;
using TELSALIA.Foundation;


namespace TELSALIA.Process
{
	// 게임 인스턴스용 최상위 스크립트
	public class BaseObject : MonoBehaviour
	{
		private static long _masterId = 0;
		private static long MasterId { get { return _masterId; } set { _masterId = value; } }
		
		private long _id;
		public long Id { get{ return _id; } private set { _id = value; } }
		
		/// <summary>
		/// The counter is static and shared by every subclass, so ids start at 1 and keep growing
		/// across all types.
		/// </summary>
		public BaseObject()
		{
			++MasterId;
			Id = MasterId;
		}

		private float _dt;
		public float Dt { get { return _dt; } set { _dt = value; } }
		
		private StateStack _automaton = new StateStack();
		public StateStack Automaton { get { return _automaton; } }
		public StateStack Sm { get { return _automaton; } }
		
		private bool _visible = true;
		public virtual bool IsVisible { get { return _visible; } }
		protected bool Visible { set { _visible = value; } }

		protected virtual void Awake() {}
		
		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}
		
		public virtual void SetActive( bool value = true )
		{
			gameObject.SetActive( value );
		}
		
		public virtual void SetVisible( bool value = true )
		{
			Visible = value;
		}
		
		public virtual void Tick( float dt )
		{
			Dt = dt;
		}
	}
}
