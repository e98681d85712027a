/*
 * Drives a destructible scrolling object. When it is first touched, it plays a sound chosen by its
 * id, emits particles, adds its record's value to the score and counts one destruction in the
 * model. Unlike the base StateMain, it keeps scrolling after destruction and does not clear
 * contact while the player is invincible.
 */
using UnityEngine;
using TELSALIA.Utility;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Media;

namespace Giant.Scene.Runner
{
	public class ScrollObj200 : ScrollObject
	{
    //------------------------------------------------------
    // Protected Method
    //------------------------------------------------------
		protected override StateStackResult StateMain()
		{
            StateStackResult stateResult = StateStackResult.Yield;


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
				//--- Sound ---
				if( Id >= 400 )
				{
					// Ids of 400 and above use SE_08; all others use SE_01.
					Singleton< SoundManager >.Instance.Play("SE_08", 1f, 1f );
				}
				else
				{
					Singleton< SoundManager >.Instance.Play("SE_01", 1f, 1f );
				}


			    GenerateParticle();


				//--- スコア加算処理 ---
				Model.ApplyAddScore( MasterRecord.Value );


				Model.ApplyDestruction();


				BodyNormal.SetActive( false );
				BodyDestruction.SetActive( true );
				Collider.enabled = false;


				Destructed = true;
			}

            pos.z  = (float)(_worldPosition.z - Controller.Distance);
            transform.localPosition = pos;


			return stateResult;
		}
    }
}
