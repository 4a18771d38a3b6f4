using System;
using UnityEngine;

public class LineUtils
{
	/// <summary>
	/// Treats both as infinite lines, not segments, written as Ax + By = C. Example: (0,0)-(2,2)
	/// and (0,2)-(2,0) give delta -8 and the point (1,1).
	/// </summary>
	public static Vector2 LineIntersectionPoint(Vector2 ps1, Vector2 pe1, Vector2 ps2, Vector2 pe2)
	{
		// Get A,B,C of first line - points : ps1 to pe1
		float A1 = pe1.y - ps1.y;
		float B1 = ps1.x - pe1.x;
		float C1 = A1 * ps1.x + B1 * ps1.y;
 
		// Get A,B,C of second line - points : ps2 to pe2
		float A2 = pe2.y - ps2.y;
		float B2 = ps2.x - pe2.x;
		float C2 = A2 * ps2.x + B2 * ps2.y;
 
		// Get delta and check if the lines are parallel
		float delta = A1 * B2 - A2 * B1;
		// This compares exactly to zero. It catches parallel or identical lines, and lines whose
		// two points coincide.
		if (delta == 0)
		{
			throw new Exception("Lines are parallel");
		}
 
		// now return the Vector2 intersection point
		return new Vector2(
			(B2 * C1 - B1 * C2) / delta,
			(A1 * C2 - A2 * C1) / delta
		);
	}
	
	/// <summary>
	/// Takes infinite lines given by a point and a direction. The directions need not be
	/// normalized.
	/// </summary>
	public static bool LineLineIntersection(
		out Vector3 intersection, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{

		Vector3 lineVec3 = linePoint2 - linePoint1;
		Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
		Vector3 crossVec3and2 = Vector3.Cross(lineVec3, lineVec2);

		float planarFactor = Vector3.Dot(lineVec3, crossVec1and2);

		//is coplanar, and not parallel
		if (Mathf.Abs(planarFactor) < 0.0001f && crossVec1and2.sqrMagnitude > 0.0001f)
		{
			// s is the distance along lineVec1 in units of its length.
			float s = Vector3.Dot(crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;
			intersection = linePoint1 + (lineVec1 * s);
			return true;
		}
		else
		{
			intersection = Vector3.zero;
			return false;
		}
	}
}
