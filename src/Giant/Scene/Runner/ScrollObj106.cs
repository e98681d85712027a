/*
 * A hazard that moves sideways along its Direction once it scrolls within 3 units, paired with an
 * off-screen warning marker. StateMain follows the hazard pattern: z tracks WorldPosition.z minus
 * the controller's Distance, contact while not invincible damages once and destroys the body, and
 * off-screen objects exit. LateUpdate runs after that each frame and shows _alert only when the
 * object is off-screen on the side its Direction points to.
 */
using UnityEngine;
using TELSALIA.Process;

namespace Giant.Scene.Runner {
    public class ScrollObj106 : ScrollObject {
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
            var rot = BodyNormal.transform.localEulerAngles;
            if( IsScreenOutside(pos)){
                Sm.Swap( StateExit);
                return StateStackResult.Continue;
            }
			if( player.IsInvincible){
				Contacted = false;
			}
            if( IsContacted && ! IsDestructed){
                GenerateParticle( true);
                Model.ApplyDamage( MasterRecord.Value);
                Model.ApplyBlinking( 1.0f);
                BodyNormal.SetActive( false);
                BodyDestruction.SetActive( true);
                Collider.enabled = false;
                Destructed = true;
            }
            pos.z = (float)( WorldPosition.z - Controller.Distance);
            if( pos.z < 3){
                // The sideways offset builds up on the transform, while z is recomputed from
                // WorldPosition each frame.
                pos += Velocity * Dt * Direction;
            }
            rot.y = 0;
            // The body is turned 180 degrees around y for a positive Direction.
            if( Direction > 0){
                rot.y = 180;
            }
            transform.localPosition = pos;
            BodyNormal.transform.localEulerAngles = rot;
            return ret;
        }
        void LateUpdate (){
            var cam = Model.MainCamera;
            var pos = cam.WorldToViewportPoint( transform.position);
            _alert.SetActive( false);
            if( _viewportRect.Contains( pos)){
            }else if( (pos.x < 0 && Direction < 0) || (pos.x > 1 && Direction > 0)){
                var pos2 = cam.WorldToViewportPoint( transform.position + Velocity * Direction);
                pos.z = 0;
                pos2.z = 0;
                Vector3 dir = Vector3.zero;
                if( Direction > 0){
                    dir = Vector3.right;
                }
                Vector3 intersection = Vector3.zero;
                // Intersects the object's viewport-space heading with the vertical screen edge: x
                // = 1 for a positive Direction, x = 0 otherwise.
                if( Math3d.LineLineIntersection( out intersection, pos, pos2 - pos, dir, Vector3.up)){
                    var camForward = cam.transform.forward;
                    Vector3 p3 = cam.ViewportToWorldPoint( intersection);
                    // Slides the world point along the camera's forward axis down to y = 0, then
                    // nudges the marker half a unit along Direction and lifts it 1 unit.
                    p3 -= camForward * (p3.y / camForward.y);
                    p3.x += 0.5f * Direction;
                    p3.y += 1;
                    _alert.SetActive( true);
                    _alert.transform.position = p3;
                }
            }
        }
	}
}
