/*
 * A launcher that fires its linked missile once. SetMissile stores the missile and locks it. On
 * the first frame the launcher is within 6 units and not destroyed, it unlocks the missile and
 * plays a sound, and Phase 1 prevents a repeat. Contact adds the record's value to the score and
 * destroys the launcher, after which it never fires.
 */
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Media;

namespace Giant.Scene.Runner {
    public class ScrollObj130 : ScrollObject {
        ScrollObj121 _missile;
        // -------------------------------------------------- //
        public void SetMissile( ScrollObj121 missile){
            _missile = missile;
            missile.Lock();
        }
        // -------------------------------------------------- //
        protected override StateStackResult StateMain(){
            var ret = StateStackResult.Yield;
            if( Sm.Began){
                WorldPosition = transform.localPosition;
            }
            var pos = transform.localPosition;
            if( IsScreenOutside(pos)){
                Sm.Swap( StateExit);
                return StateStackResult.Continue;
            }
            if( IsContacted && ! IsDestructed){
                GenerateParticle( true);
                Model.ApplyAddScore( MasterRecord.Value);
                BodyNormal.SetActive( false);
                BodyDestruction.SetActive( true);
                Collider.enabled = false;
                Destructed = true;
            }
            pos.z = (float)( WorldPosition.z - Controller.Distance);
            transform.localPosition = pos;
            // SetMissile must have been called before the launcher reaches this point.
            if( Sm.Phase == 0 && ! IsDestructed && pos.z < 6){
                _missile.Unlock();
                Singleton<SoundManager>.Instance.Play( "SE_10", 1.0f, 1.0f);
                Sm.Phase = 1;
            }
            return ret;
        }
	}
}
