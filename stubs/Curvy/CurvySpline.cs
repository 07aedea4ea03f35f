// Stand-in for the spline asset: a spline.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public enum OrientationAxisEnum { Forward, Backward }

    /// <summary>
    /// The polyline through the control points (children carrying CurvySplineSegment, in child
    /// order). Lengths and TF (0..1 share of Length) are measured in world space.
    /// </summary>
    public class CurvySpline : MonoBehaviour
    {
        public float Length => PathLength(Points());

        static float PathLength(List<Vector3> p)
        {
            float length = 0f;
            for (int i = 1; i < p.Count; i++)
                length += Vector3.Distance(p[i - 1], p[i]);
            return length;
        }

        /// <summary>TF of the polyline point nearest to localPos (in this spline's local space).</summary>
        public float GetNearestPointTF(Vector3 localPos)
        {
            List<Vector3> p = Points();
            Vector3 world = transform.TransformPoint(localPos);
            float total = 0f, best = float.MaxValue, bestAt = 0f;
            for (int i = 1; i < p.Count; i++)
            {
                Vector3 seg = p[i] - p[i - 1];
                float len = seg.magnitude;
                float t = len > 0f ? Mathf.Clamp01(Vector3.Dot(world - p[i - 1], seg) / (len * len)) : 0f;
                float d = Vector3.Distance(world, p[i - 1] + seg * t);
                if (d < best)
                {
                    best = d;
                    bestAt = total + len * t;
                }
                total += len;
            }
            return total > 0f ? bestAt / total : 0f;
        }

        internal static List<Transform> ControlPoints(Transform spline)
        {
            List<Transform> points = new List<Transform>();
            foreach (Transform child in spline)
                if (child.GetComponent<CurvySplineSegment>() != null)
                    points.Add(child);
            return points;
        }

        List<Vector3> Points()
        {
            return ControlPoints(transform).ConvertAll(t => t.position);
        }

        /// <summary>World position at tf and the path's direction there.</summary>
        internal Vector3 Interpolate(float tf, out Vector3 tangent)
        {
            List<Vector3> p = Points();
            tangent = Vector3.forward;
            if (p.Count == 0)
                return transform.position;
            float at = Mathf.Clamp01(tf) * PathLength(p);
            for (int i = 1; i < p.Count; i++)
            {
                Vector3 seg = p[i] - p[i - 1];
                float len = seg.magnitude;
                if (len > 0f)
                    tangent = seg / len;
                if (at <= len && len > 0f)
                    return p[i - 1] + seg * (at / len);
                at -= len;
            }
            return p[p.Count - 1];
        }
    }
}
