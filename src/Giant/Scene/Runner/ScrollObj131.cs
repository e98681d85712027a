/*
 * Drives a scrolling object that scores when touched and, while intact, calls Unlock on a paired
 * missile once the player comes close in front of it. SetMissile locks the missile when pairing.
 * StateMain keeps the object aligned with the scroll distance and does the unlock only while in
 * phase 0.
 */
using UnityEngine;
using TELSALIA.Utility;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Media;
using Giant.DataModel;

namespace Giant.Scene.Runner
{
	public class ScrollObj131 : ScrollObject
	{
        private ScrollObj121 _missile;

    //------------------------------------------------------
    // Public Method
    //------------------------------------------------------
        public void SetMissile( ScrollObj121 missile )
        {
            _missile = missile;
            missile.Lock();
        }


	//------------------------------------------------------
	// Protected Method
	//------------------------------------------------------
		protected override StateStackResult StateMain()
		{
			StateStackResult stateResult = StateStackResult.Yield;
			Player player = Model.Player;


			//--- "InitStateMain" Processing ---
			if( Sm.Began )
			{
				WorldPosition = transform.localPosition;
			}


			//--- Update Process ---
			Vector3 pos = transform.localPosition;


			// スクリーン外にいるか？
			if( IsScreenOutside(pos) )
			{
				Sm.Swap(StateExit, 0, 0, 0f);
				return StateStackResult.Continue;
			}


			// 接触しているか？
			if( IsContacted && !IsDestructed )
			{
				GenerateParticle();


				//--- スコア加算処理 ---
				Model.ApplyAddScore( MasterRecord.Value );


				BodyNormal.SetActive( false );
				BodyDestruction.SetActive( true );
				Collider.enabled = false;


				Destructed = true;
				// Returning here skips this frame's z update, so the object resumes scrolling on
				// the next frame.
				return stateResult;
			}


			pos.z  = (float)(_worldPosition.z - Controller.Distance);
            transform.localPosition = pos;


            if (Sm.Phase == 0)
            {
                if( IsDestructed == false)
                {
                    Vector3 playerPos = player.transform.localPosition;
                    Vector3 deltaPos = pos - playerPos;
                    // Needs the object within 1 unit sideways and less than 8 units ahead. For
                    // example, an object at x 0.5, z 6 with the player at the origin fires. A
                    // negative z difference also passes this test.
                    if( Mathf.Abs(deltaPos.x) < 1f && deltaPos.z < 8f)
                    {
                        _missile.Unlock();
                        Singleton< SoundManager >.Instance.Play("SE_10", 1f, 1f );
                        // Moving to phase 1 makes the unlock and the sound happen only once.
                        Sm.Phase = 1;
                    }
                }
            }


			return stateResult;
		}
	}
}
