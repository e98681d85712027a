/*
 * A stationary hazard that takes its spawn position as its world position, scrolls past by
 * subtracting the controller's Distance from that z each frame, and exits once off-screen. The
 * first contact while the player isn't invincible deals the record's value as damage, starts a
 * one-second blink, plays the _se sound, swaps to the destroyed body and disables the collider.
 */
using UnityEngine;
using TELSALIA.Media;
using TELSALIA.Process;
using TELSALIA.Foundation;

namespace Giant.Scene.Runner {
    public class ScrollObj103 : ScrollObject {
        [SerializeField]
        string _se = "SE_09";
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
			// Clearing Contacted while invincible makes the contact check below fail.
			if( player.IsInvincible){
				Contacted = false;
			}
            if( IsContacted && ! IsDestructed){
                GenerateParticle( true);
                Model.ApplyDamage( MasterRecord.Value);
                Model.ApplyBlinking( 1.0f);
                Singleton<SoundManager>.Instance.Play( _se, 1.0f, 1.0f);
                BodyNormal.SetActive( false);
                BodyDestruction.SetActive( true);
                Collider.enabled = false;
                Destructed = true;
            }
            pos.z = (float)( WorldPosition.z - Controller.Distance);
            transform.localPosition = pos;
            return ret;
        }
	}
}
