/*
 * Small vector helpers for 2D work on Vector3 and Vector2: rotation in the XY plane, and distance
 * checks with a fixed or given tolerance.
 */
using UnityEngine;

public static class MathUtils {

    /// <summary>
    /// Multiply degrees by this to get radians. For example, 90 * DEG_TO_RAD ≈ 1.5708.
    /// </summary>
    public const float DEG_TO_RAD = Mathf.PI / 180f;

    /// <summary>
    /// The angle is in radians. The z component is dropped to 0. For example, (1,0) rotated by π/2
    /// gives about (0,1).
    /// </summary>
    public static Vector3 RotateVectorIn2D(Vector3 vector, float angle)
    {
        return new Vector3(
            vector.x * Mathf.Cos(angle) - vector.y * Mathf.Sin(angle),
            vector.x * Mathf.Sin(angle) + vector.y * Mathf.Cos(angle)
         );
    }

    /// <summary>
    /// Just a wrapper around UnityEngine.Vector3.Distance()
    /// </summary>
    public static bool ArePointsAlmostEqual(Vector3 firstPoint, Vector3 secondPoint)
    {
        // True when the points are at most 0.01 apart in 3D.
        return Vector3.Distance(firstPoint, secondPoint) <= .01f;
    }

    public static bool Are2DPointsAlmostEqual(Vector2 firstPoint, Vector2 secondPoint)
    {
        // Uses a 0.01 tolerance and compares squared distances, avoiding a square root.
        return Are2DPointsAlmostEqual(firstPoint, secondPoint, .01f, true);
    }

    public static float GetSquaredDistance(Vector3 firstVector, Vector3 secondVector)
    {
        // Uses only x and y, so points that differ only in z give 0.
        return Mathf.Pow(secondVector.x - firstVector.x, 2) + Mathf.Pow(secondVector.y - firstVector.y, 2);
    }

    public static float GetDistance(Vector2 firstVector, Vector2 secondVector)
    {
        // Raising to the power 0.5 is the square root. For example, (0,0) to (3,4) gives 5.
        return Mathf.Pow( Mathf.Pow(secondVector.x - firstVector.x, 2) + Mathf.Pow(secondVector.y - firstVector.y, 2), 0.5f);
    }

    public static bool Are2DPointsAlmostEqual(Vector2 firstPoint, Vector2 secondPoint, float threshold, bool useSquaredDistance = true)
    {
        if (!useSquaredDistance)
            return Vector2.Distance(firstPoint, secondPoint) <= threshold;

        // Compares against the squared threshold. For example, 0.01 becomes 0.0001, so points
        // 0.005 apart (squared 0.000025) count as equal.
        return GetSquaredDistance(firstPoint, secondPoint) <= (threshold * threshold);
    }
}
