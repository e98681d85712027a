/*
 * A recovery pickup that spins 30 degrees per second around y and scrolls with the controller's
 * Distance. On first contact it plays a sound, applies the record's value through ApplyRecover,
 * shows its destroyed body and turns its collider off. It doesn't check invincibility, and it
 * exits once off-screen.
 */
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Media;

namespace Giant.Scene.Runner {
    public class ScrollObj110 : ScrollObject {
        // -------------------------------------------------- //
        // -------------------------------------------------- //
        protected override StateStackResult StateMain(){
            var ret = StateStackResult.Yield;
            if( Sm.Began){
                WorldPosition = transform.localPosition;
            }
            var pos = transform.localPosition;
            var rot = BodyNormal.transform.localEulerAngles;
            if( IsScreenOutside(pos)){
                Sm.Swap( StateExit);
                return StateStackResult.Continue;
            }
            if( IsContacted && ! IsDestructed){
                GenerateParticle( true);
                Singleton<SoundManager>.Instance.Play( "SE_02", 1.0f, 1.0f);
                Model.ApplyRecover( MasterRecord.Value);
                BodyNormal.SetActive( false);
                BodyDestruction.SetActive( true);
                Collider.enabled = false;
                Destructed = true;
            }
            pos.z = (float)( WorldPosition.z - Controller.Distance);
            rot.y += 30.0f * Dt;
            transform.localPosition = pos;
            BodyNormal.transform.localEulerAngles = rot;
            return ret;
        }
	}
}
