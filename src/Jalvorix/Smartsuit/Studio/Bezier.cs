/*
 * Evaluates a Bezier curve of any degree by repeated linear interpolation between neighbouring
 * points, and samples it at evenly spaced parameters from 0 to 1.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public static class Bezier
	{
		public static Vector2[] GetBezierApproximation(Vector2[] controlPoints, int outputSegmentCount)
		{
			Vector2[] points = new Vector2[outputSegmentCount + 1];
			for (int i = 0; i <= outputSegmentCount; i++)
			{
				// With outputSegmentCount 4, t takes the values 0, 0.25, 0.5, 0.75 and 1, so the
				// first and last control points are reproduced exactly.
				float t = (float)i / (float)outputSegmentCount;
				points[i] = GetBezierPoint(t, controlPoints, 0, controlPoints.Length);
			}
			return points;
		}

		public static Vector2 GetBezierPoint(float t, Vector2[] controlPoints, int index, int count)
		{
			if (count == 1)
				return controlPoints[index];
			// Each level makes two recursive calls, so the work doubles with every extra control
			// point.
			var P0 = GetBezierPoint(t, controlPoints, index, count - 1);
			var P1 = GetBezierPoint(t, controlPoints, index + 1, count - 1);
			return new Vector2((1 - t) * P0.x + t * P1.x, (1 - t) * P0.y + t * P1.y);
		}
	}
}
