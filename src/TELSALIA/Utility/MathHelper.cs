/*
 * Static helpers for random numbers and for angles in degrees, where 0 points along +z and angles
 * increase toward +x.
 */
using UnityEngine;

namespace TELSALIA.Utility
{
	public class MathHelper : MonoBehaviour
	{
		public static float GenRand(float min = 0, float max = 1f)
		{
			return Random.Range(min, max);
		}
		
		public static int GenRand(int min, int max)
		{
			// Unity's integer Random.Range excludes max, so (0, 3) yields 0, 1 or 2.
			return Random.Range(min, max);
		}
		
		public static float NormalizedDegrees(float value)
		{
			float deg = value % 360;
			if (deg < 0) { deg += 360; }
			return deg;
		}
		
		public static float VectorToDegrees(Vector3 p0, Vector3 p1)
		{
			float deg = Mathf.Atan2(p1.z - p0.z, p1.x - p0.x) * Mathf.Rad2Deg;			//vector to deg.
			// A direction of (1,0,0) gives atan2 0, then (0-90)*-1 = 90; a direction of (0,0,1)
			// gives 0.
			deg = NormalizedDegrees((deg - 90) * -1);  	//rotate to vertical default. (0deg is up.)
			return deg;
		}
		
		public static float DeltaDegrees(float deg0, float deg1)
		{
			return Mathf.DeltaAngle(deg0, deg1);
		}	//rotatable delta always.
		
		public static float MoveTowardsDegrees(float deg0, float deg1, float maxDelta = float.MaxValue)
		{
			float deg = DeltaDegrees(deg0, deg1);
			if (Mathf.Abs(deg) > maxDelta)
			{
				// Returns the clamped delta, not a new angle: 350 to 10 gives 20, and with
				// maxDelta 5 it gives 5.
				deg = maxDelta * Mathf.Sign(deg);
			}
			return deg;
		}
	}
}
