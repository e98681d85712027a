// Stands in for the Math3d helper script: 3D line-line intersection.
using System;
using UnityEngine;

public static class Math3d
{
	// Lines p1 + s * v1 and p2 + t * v2; false when parallel or skew.
	public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{
		var d = new Vector3(linePoint2.x - linePoint1.x, linePoint2.y - linePoint1.y, linePoint2.z - linePoint1.z);
		var c12 = Cross(lineVec1, lineVec2);
		var cd2 = Cross(d, lineVec2);
		float c12Sqr = Dot(c12, c12);
		float planar = Dot(d, c12);
		if (c12Sqr < 1e-8f || Math.Abs(planar) >= 1e-4f) {
			intersection = Vector3.zero;
			return false;
		}
		float s = Dot(cd2, c12) / c12Sqr;
		intersection = new Vector3(linePoint1.x + lineVec1.x * s, linePoint1.y + lineVec1.y * s, linePoint1.z + lineVec1.z * s);
		return true;
	}

	static Vector3 Cross(Vector3 a, Vector3 b)
	{
		return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}

	static float Dot(Vector3 a, Vector3 b)
	{
		return a.x * b.x + a.y * b.y + a.z * b.z;
	}
}
