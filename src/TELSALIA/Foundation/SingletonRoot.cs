/*
 * Singleton that keeps its game object alive across scene loads when it is the owning instance.
 */
using UnityEngine;


namespace TELSALIA.Foundation
{
	public class SingletonRoot : Singleton< SingletonRoot >
	{
		protected override void Awake()
		{
			if( IsOwner == false ) return;
			if( CheckInstance() == false ) return;
            DontDestroyOnLoad( gameObject );
		}
	}
}
