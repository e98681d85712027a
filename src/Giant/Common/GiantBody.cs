/*
 * Gathers once in Awake the GameObjects that GameHelper.CollectGameObjects returns for this object
 * and turns off shadow receiving on their skinned meshes. Callers can then show or hide those
 * meshes, or set a tone flag on the materials of every renderer among them.
 */
using UnityEngine;
using System.Collections.Generic;
using TELSALIA.Utility;
using Giant;

namespace Giant.Common
{
	public class GiantBody : MonoBehaviour
	{
		private List<GameObject> _parts = new List<GameObject>();
		
		private void Awake()
		{
			GameHelper.CollectGameObjects( _parts, gameObject );

			for ( int i = 0; i < _parts.Count; i++ )
			{
				// 影を受けない
				SkinnedMeshRenderer smr = _parts[ i ].GetComponent<SkinnedMeshRenderer>();
				if ( smr == null )
				{
					continue;
				}

				smr.receiveShadows = false;
			}
		}

		// 可視フラグを設定
		public void SetVisible( bool visible )
		{
			for ( int i = 0; i < _parts.Count; i++ )
			{
				SkinnedMeshRenderer smr = _parts[ i ].GetComponent<SkinnedMeshRenderer>();
				if ( smr == null )
				{
					continue;
				}

				smr.enabled = visible;
			}
		}

		// マテリアル制御
		public void SetMaterial( int toneFlag )
		{
			for ( int i = 0; i < _parts.Count; i++ )
			{
				GameObject go = _parts[ i ];
				Renderer renderer = go.GetComponent<Renderer>();
				
				if ( renderer != null )
				{
					Material[] materials = renderer.materials;
					for ( int j = 0; j < materials.Length; j++ )
					{
						// Reading Renderer.materials gives the renderer its own material
						// instances, so the _ToneFlag value changes only this body; any Renderer
						// counts here, not only skinned ones.
						materials[ j ].SetInt( "_ToneFlag", toneFlag );
					}
				}
			}
		}
	}

} // namespace Giant.Common
