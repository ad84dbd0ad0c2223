/*
 * Draws a debug marker on the z=0 plane: a square of half-width size around the point, crossed by
 * both diagonals, with each line lasting duration seconds.
 */
using UnityEngine;

public class DebugUtil 
{
	public static void DrawPoint(Vector2 point, Color color, float size = 1f, float duration = 1f)
	{
		Debug.DrawLine(new Vector3(point.x - size, point.y - size, 0), new Vector3(point.x + size, point.y - size, 0),  color, duration);
		Debug.DrawLine(new Vector3(point.x + size, point.y - size, 0), new Vector3(point.x + size, point.y + size, 0), color, duration);
		Debug.DrawLine(new Vector3(point.x + size, point.y + size, 0), new Vector3(point.x - size, point.y + size, 0), color, duration);
		Debug.DrawLine(new Vector3(point.x - size, point.y + size, 0), new Vector3(point.x - size, point.y - size, 0), color, duration);
		// These two lines form the X; with size 1 the square runs from one unit below to one unit
		// above the point on each axis.
		Debug.DrawLine(new Vector3(point.x - size, point.y - size, 0), new Vector3(point.x + size, point.y + size, 0), color, duration);
		Debug.DrawLine(new Vector3(point.x + size, point.y - size, 0), new Vector3(point.x - size, point.y + size, 0), color, duration);
	}
}
