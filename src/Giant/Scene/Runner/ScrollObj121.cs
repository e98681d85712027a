/*
 * A projectile that waits locked and then flies. While locked it only scrolls with the
 * controller's Distance and skips the contact check. After Unlock it also advances WorldPosition
 * by Velocity each frame, and on first contact with a non-invincible player it deals damage,
 * blinks, plays a sound and is destroyed.
 */
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Media;

namespace Giant.Scene.Runner {
    public class ScrollObj121 : ScrollObject {
        /// <summary>
        /// A new instance starts locked; a launcher's SetMissile locks it again.
        /// </summary>
        bool _locked = true;
        // -------------------------------------------------- //
        bool Locked{
            get{ return _locked;}
            set{ _locked = value;}
        }
        // -------------------------------------------------- //
        public void Lock(){
            Locked = true;
        }
        public void Unlock(){
            Locked = false;
        }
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
            if( Locked){
                pos.z = (float)( WorldPosition.z - Controller.Distance);
                transform.localPosition = pos;
            }else{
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
            }
            return ret;
        }
	}
}
