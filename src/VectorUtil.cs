/*
 * Rotates a Vector3 in place about one axis by an angle in radians, and gives a 2D dot product.
 */
using UnityEngine;

public class VectorUtil
{
    public static void RotateZ(ref Vector3 v, float angle)
    {
        float sinAngle = Mathf.Sin(angle);
        float cosAngle = Mathf.Cos(angle);
        // Copies are needed because v.x is overwritten before v.y uses the old value. Example:
        // (1,0,0) rotated by π/2 becomes (0,1,0).
        float xTemp = v.x;
        float yTemp = v.y;

        v.x = (cosAngle * xTemp) - (sinAngle * yTemp);
        v.y = (cosAngle * yTemp) + (sinAngle * xTemp);
    }

    public static void RotateY(ref Vector3 v, float angle)
    {
        float sinAngle = Mathf.Sin(angle);
        float cosAngle = Mathf.Cos(angle);
        float xTemp = v.x;
        float zTemp = v.z;

        // Example: (1,0,0) rotated by π/2 becomes (0,0,1) here.
        v.x = (cosAngle * xTemp) - (sinAngle * zTemp);
        v.z = (cosAngle * zTemp) + (sinAngle * xTemp);
    }

    public static void RotateX(ref Vector3 v, float angle)
    {
        float sinAngle = Mathf.Sin(angle);
        float cosAngle = Mathf.Cos(angle);
        float yTemp = v.y;
        float zTemp = v.z;

        // Example: (0,1,0) rotated by π/2 becomes (0,0,1).
        v.y = (cosAngle * yTemp) - (sinAngle * zTemp);
        v.z = (cosAngle * zTemp) + (sinAngle * yTemp);
    }

    /// <summary>
    /// Returns xa*xb + ya*yb, for example (1,2) and (3,4) give 11.
    /// </summary>
    public static float  Dot2d(float xa, float ya, float xb, float yb)
    {
        Vector2 vA = new Vector2(xa, ya);
        Vector2 vB = new Vector2(xb, yb);

        return Vector2.Dot(vA, vB);
    }
}
