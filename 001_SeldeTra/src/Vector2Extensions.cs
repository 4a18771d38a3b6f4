/*
 * Treats a Vector2 as a range from x to y, for linear interpolation and random picks.
 */
using UnityEngine;
using System;

public static class Vector2Extensions
{
	/// <summary>
	/// Unclamped: (2,6) at 0.25 gives 0.75*2 + 0.25*6 = 3, and values outside 0..1 extrapolate.
	/// </summary>
	public static float Progress( this Vector2 v, float progress )
	{
		return (1f - progress) * v.x + progress * v.y;
	}

	public static Vector2 Progress( this Vector2 v, Vector2 t, float progress )
	{
		return new Vector2(Progress(new Vector2( v.x,t.x ),progress),Progress(new Vector2( v.y,t.y),progress));
	}

    public static float RandomRange( this float v )
    {
        return UnityEngine.Random.Range(-v, v);
    }

    public static float RandomRange( this Vector2 v )
    {
        return UnityEngine.Random.Range(v.x, v.y);
    }
}
