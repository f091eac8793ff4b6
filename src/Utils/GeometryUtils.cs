/*
 * Static vector helpers for lines, planes, rotations and areas, with no shared state.
 * DistanceToLine builds on NearestPointOnLine, and ProjectPointOnPlane builds on
 * SignedDistancePlanePoint and SetVectorLength.
 */
using System;
using UnityEngine;
using Logger = Pitaya.Logger;

namespace BRIBEVEL.Kart.Utils
{
    public static class GeometryUtils
    {
        public static Vector3 NearestPointOnLine(Vector3 linePnt, Vector3 lineDir, Vector3 pnt)
        {
            // Normalizing makes d a true length along the line. A zero direction normalizes to
            // zero, so the result is then linePnt itself.
            lineDir.Normalize();
            var v = pnt - linePnt;
            var d = Vector3.Dot(v, lineDir);
            return linePnt + lineDir * d;
        }

        public static float DistanceToLine(Vector3 linePnt, Vector3 lineDir, Vector3 pnt)
        {
            return Vector3.Distance(NearestPointOnLine(linePnt, lineDir, pnt), pnt);
        }

        public static float PointSideOfALine(Vector3 start, Vector3 end, Vector3 pnt)
        {
            // Uses only x and y. For start (0,0), end (0,1) and pnt (1,0), the value is 1, and
            // Mathf.Sign also returns 1 for a point on the line.
            return Mathf.Sign((pnt.x - start.x) * (end.y - start.y) -
                              (pnt.y - start.y) * (end.x - start.x));
        }

        public static Vector3 GetPositionOnSegment(Vector3 a, Vector3 b, Vector3 point)
        {
            // Projects onto the infinite line through a and b without clamping: a (0,0,0), b
            // (2,0,0) and point (5,1,0) give (5,0,0).
            return Vector3.Project(point - a, b - a) + a;
        }

        public static float ProjectionDistance(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
        {
            var lineVector = lineEnd - lineStart;
            var closestPoint = Vector3.Project(point - lineStart, lineVector);
            Debug.DrawLine(lineStart + closestPoint, lineEnd);
            // Returns the length from the projected point to lineEnd. Start (0,0,0), end (10,0,0)
            // and point (3,5,0) give 10 − 3 = 7, and the debug line covers the same span.
            return (lineVector - closestPoint).magnitude;
        }

        public static float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
        {
            // In Unity's axes, fwd (0,0,1) and targetDir (1,0,0) with up (0,1,0) give 1, the
            // mirror case gives −1, and parallel directions give 0.
            var cross = Vector3.Dot(Vector3.Cross(fwd, targetDir), up);
            if (cross > 0f)
                return 1f;
            if (cross < 0f)
                return -1f;
            return 0f;
        }

        public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
        {
            // The dot product is the true signed distance only when planeNormal is unit length.
            // Moving by its negation along the normal puts the point on the plane.
            var distance = SignedDistancePlanePoint(planeNormal, planePoint, point);
            distance *= -1;
            var translationVector = SetVectorLength(planeNormal, distance);
            return point + translationVector;
        }

        public static Vector3 SetVectorLength(Vector3 vector, float size)
        {
            var vectorNormalized = Vector3.Normalize(vector);
            return vectorNormalized * size;
        }

        public static float SignedDistancePlanePoint(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
        {
            return Vector3.Dot(planeNormal, (point - planePoint));
        }

        public static Vector3 RotatePointAroundPoint(Vector3 point, Vector3 pivotPoint, Vector3 rotationAxis,
            float angleDegrees)
        {
           
            Vector3 direction = point - pivotPoint; // get point direction relative to pivot
            var rotationObj = Quaternion.AngleAxis(angleDegrees, rotationAxis); // rotate it
            Vector3 rotatedDirection = rotationObj * direction;
            return rotatedDirection + pivotPoint;
        }

        public static Vector3 RotatePointAroundPivot(Quaternion rotation, Vector3 point, Vector3 pivot)
        {
            // Expands a unit quaternion into its rotation matrix and applies it to the offset from
            // the pivot. For 90 degrees about y, q = (0, 0.7071, 0, 0.7071) gives yy = 1 and wy =
            // 1, so offset (1,0,0) maps to (0,0,−1).
            float x = rotation.x * 2.0F;
            float y = rotation.y * 2.0F;
            float z = rotation.z * 2.0F;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;

            float pX = point.x - pivot.x;
            float pY = point.y - pivot.y;
            float pZ = point.z - pivot.z;

            float outX = (float)((1.0 - (yy + zz)) * pX + (xy - wz) * pY + (xz + wy) * pZ) + pivot.x;
            float outY = (float)((xy + wz) * pX + (1.0 - (xx + zz)) * pY + (yz - wx) * pZ) + pivot.y;
            float outZ = (float)((xz - wy) * pX + (yz + wx) * pY + (1.0 - (xx + yy)) * pZ) + pivot.z;

            point.x = outX;
            point.y = outY;
            point.z = outZ;

            return point;
        }

        public static float AreaOfTriangle(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            var a = Vector3.Distance(p1, p2);
            var b = Vector3.Distance(p2, p3);
            var c = Vector3.Distance(p3, p1);

            // Uses Heron's formula: sides 3, 4 and 5 give s = 6 and an area of √(6·3·2·1) = 6.
            var s = (a + b + c) / 2;
            return Mathf.Sqrt(s * (s - a) * (s - b) * (s - c));
        }

        public static float AreaOfPolygon(ref Vector3[] vertices)
        {
            float dx = 0f;
            float dy = 0f;
            float dz = 0f;
            // Sums the cross products of each vertex with the previous one, wrapping around from
            // the last, to get the vector area of a planar polygon in any orientation. A unit
            // square in the xy plane gives dz = −1 and an area of 1, and an empty array gives 0.
            for (int i = 0, last = vertices.Length - 1; i < vertices.Length; ++i)
            {
                dx += (vertices[i].y * vertices[last].z - vertices[i].z * vertices[last].y) * 0.5f;
                dy += (vertices[i].z * vertices[last].x - vertices[i].x * vertices[last].z) * 0.5f;
                dz += (vertices[i].x * vertices[last].y - vertices[i].y * vertices[last].x) * 0.5f;

                last = i;
            }

            return Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
