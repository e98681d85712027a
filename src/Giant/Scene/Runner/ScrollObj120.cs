/*
 * A hazard that also travels on its own. After placing itself at WorldPosition.z minus Distance,
 * it advances WorldPosition by Velocity each frame, so each step shows on the next frame. Contact
 * while the player isn't invincible damages once, blinks, plays a sound and destroys the body.
 */
using UnityEngine;
using TELSALIA.Process;
using TELSALIA.Foundation;
using TELSALIA.Media;

namespace Giant.Scene.Runner {
    public class ScrollObj120 : ScrollObject {
        [SerializeField]
        GameObject _alert;
        Rect _viewportRect = new Rect( 0, 0, 1, 1);
        // -------------------------------------------------- //
        protected override StateStackResult StateMain(){
            var ret = StateStackResult.Yield;
            var player = Model.Player;
            if( Sm.Began){
                WorldPosition = transform.localPosition;
            }
            var pos = transform.localPosition;
            if( IsScreenOutside(pos)){
                Sm.Swap( StateExit);
                return StateStackResult.Continue;
            }
			if( player.IsInvincible){
				Contacted = false;
			}
            if( IsContacted && ! IsDestructed){
                GenerateParticle( true);
                Singleton<SoundManager>.Instance.Play( "SE_06", 1.0f, 1.0f);
                Model.ApplyDamage( MasterRecord.Value);
                Model.ApplyBlinking( 1.0f);
                BodyNormal.SetActive( false);
                BodyDestruction.SetActive( true);
                Collider.enabled = false;
                Destructed = true;
            }
            pos.z = (float)( WorldPosition.z - Controller.Distance);
            transform.localPosition = pos;
            WorldPosition += Velocity * Dt;
            return ret;
        }
        /// <summary>
        /// The alert is visible only while the object is at least 14.5 and under 20 units ahead,
        /// and it is pinned at z 14.5.
        /// </summary>
        void LateUpdate (){
            _alert.SetActive( false);
            float z = (float)( WorldPosition.z - Controller.Distance);
            if( z >= 20.0f || z < 14.5f){
                return ;
            }
            _alert.SetActive( true);
            var pos = _alert.transform.position;
            pos.z = 14.5f;
            _alert.transform.position = pos;
        }
	}
}
