/*
 * Drives a hazard that scrolls towards the player and, once closer than a random start depth,
 * slides sideways, wrapping from one edge to the other until it is destroyed. Touching it damages
 * the player and starts blinking, unless the player is invincible. LateUpdate shows an alert only
 * while the object is still in phase 0, before its sideways movement has begun.
 */
using UnityEngine;
using TELSALIA.Utility;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Media;
using Giant.DataModel;

namespace Giant.Scene.Runner
{
	public class ScrollObj140 : ScrollObject
	{
        [SerializeField]
        private GameObject _alert;

        /// <summary>
        /// Depth below which sideways movement starts, picked once when StateMain begins, between 7
        /// and 15.
        /// </summary>
        private float _startZ;
		private Rect _viewportRect = new Rect( 0f, 0f, 1f, 1f );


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
				_startZ = MathHelper.GenRand( 7f, 15f );
			}


			//--- Update Process ---
			Vector3 pos = transform.localPosition;
			Vector3 eul = BodyNormal.transform.localEulerAngles;


			// スクリーン外にいるか？
			if( IsScreenOutside(pos) )
			{
				Sm.Swap(StateExit, 0, 0, 0f);
				return StateStackResult.Continue;
			}


			if( player.IsInvincible )
			{
				// Clears any contact reported while the player is invincible, so no damage is
				// dealt during that time.
				Contacted = false;
			}


			// 接触しているか？
			if( IsContacted && !IsDestructed )
			{
				GenerateParticle();


				Model.ApplyDamage( MasterRecord.Value );
				Model.ApplyBlinking(1f);


				BodyNormal.SetActive( false );
				BodyDestruction.SetActive( true );
				Collider.enabled = false;


				// No return follows, so the destroyed object keeps scrolling and sliding.
				Destructed = true;
			}


			pos.z = (float)(_worldPosition.z - Controller.Distance);


			// 移動処理
			if( pos.z < _startZ )
			{
			    // Only x accumulates across frames. z is recomputed from the world position every
			    // frame, so the z part of Velocity shifts the object for one frame only.
			    pos += (Velocity * Dt) * Direction;

                if (Sm.Phase == 0)
                {
                    Singleton< SoundManager >.Instance.Play("SE_09", 1f, 1f );
					Sm.Phase = 1;
				}
			}


			if( Direction > 0 )
			{
                // Wrapping stops after destruction, so a destroyed object can slide past the edge.
                // For example, with Direction 1, x 7.2 is moved to -7.
                if (pos.x >= 7f && !IsDestructed)
				{
                    Singleton< SoundManager >.Instance.Play("SE_09", 1f, 1f );
					pos.x = -7f;
				}


				eul.y = 180f;
			}
			else
			{
                // A Direction of zero also takes this branch.
                if (pos.x < -7f && !IsDestructed)
				{
                    Singleton< SoundManager >.Instance.Play("SE_09", 1f, 1f );
					pos.x = 7f;
				}


				eul.y = 0f;
			}


            transform.localPosition = pos;
			BodyNormal.transform.localEulerAngles = eul;


			return stateResult;
		}

        void LateUpdate()
        {
            _alert.SetActive(false);

            if( Sm.Phase > 0)
            {
                return;
            }

            _alert.SetActive(true);
            Vector3 pos = _alert.transform.position;
            if(Direction < 0)
            {
                // The alert sits on the side the object comes from: x 2 when it moves towards
                // negative x, otherwise -2.
                pos.x = 2f;
            }
            else
            {
                pos.x = -2f;
            }
            _alert.transform.position = pos;
        }
	}
}
