// Stand-in for the spline asset: a control point of a spline.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySplineSegment : MonoBehaviour
    {
        /// <summary>
        /// Turns this point to face along the path: toward the next control point (the last one
        /// faces away from the previous). The argument is not used.
        /// </summary>
        public void BakeOrientation(bool value)
        {
            if (transform.parent == null)
                return;
            List<Transform> points = CurvySpline.ControlPoints(transform.parent);
            int i = points.IndexOf(transform);
            Vector3 direction = i + 1 < points.Count ? points[i + 1].position - transform.position
                : i > 0 ? transform.position - points[i - 1].position : Vector3.zero;
            if (direction.sqrMagnitude > 0f)
                transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
