/*
 * Base for components reached through a static Instance, which is found by type on first access
 * and then cached. In Awake, an owner that is not that instance destroys its own game object
 * immediately.
 */
using UnityEngine;


namespace TELSALIA.Foundation
{
	public class Singleton< T > : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;
		[SerializeField] private bool _isOwner = true;
		public static T Instance
		{
			get
			{
				if( _instance == null )
				{
					_instance = GameObject.FindObjectOfType( typeof( T ) ) as T;
				}
				return _instance;
			}
		}
		public bool IsOwner
		{
			get { return _isOwner; }
		}

		protected virtual void Awake()
		{
			if( IsOwner ) { CheckInstance(); }
		}

		protected bool CheckInstance()
		{
			if( Instance == this as T ) return true;
			DestroyImmediate( this.gameObject );
			return false;
		}
	}
}
