/*
 * Drifts a cloud along +x. On the first Update, and again after it passes x = 40, it re-rolls
 * speed, x, z and scale with GenRand. It then moves by speed times frame time until it crosses 40
 * again, and its y position is never changed.
 */
using UnityEngine;
using TELSALIA.Foundation;
using TELSALIA.Utility;
using Giant.Scene.Runner;

namespace Giant.Scene.Runner
{
	public class Cloud : MonoBehaviour
	{
		float _speed;
		bool _needsInitialize = true;
		
		// Use this for initialization
		void Start ()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
			Vector3 position = transform.localPosition;
			if (_needsInitialize)
			{
				_speed = MathHelper.GenRand(5.0f, 10.0f);
				position.x = MathHelper.GenRand(-10.0f, -30.0f);
				position.z = MathHelper.GenRand(0.0f, 20.0f);
				Vector3 scale = transform.localScale;
				scale.x = MathHelper.GenRand(5.0f, 10.0f);
				scale.y = MathHelper.GenRand(1.0f, 2.0f);
				transform.localScale = scale;
				
				_needsInitialize = false;
			}
			else
			{
				position.x += Director.DeltaTime * _speed;

				// The re-roll happens on the following frame, since this frame still writes the
				// moved position.
				if (position.x > 40)
				{
					_needsInitialize = true;
				}
			}
			
			transform.localPosition = position;
		}
	}
}
