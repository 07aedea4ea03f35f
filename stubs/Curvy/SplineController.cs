// Stand-in for the spline asset: moves an object along a spline.
using UnityEngine;

namespace FluffyUnderware.Curvy.Controllers
{
    /// <summary>
    /// Setting Spline, OrientationAxis or InitialPosition places this object at once (also while
    /// inactive) at InitialPosition (0..1 of the spline's length), facing along the path (Forward)
    /// or against it (Backward).
    /// </summary>
    public class SplineController : MonoBehaviour
    {
        [SerializeField] CurvySpline m_Spline;
        [SerializeField] OrientationAxisEnum m_OrientationAxis = OrientationAxisEnum.Forward;
        [SerializeField] float m_InitialPosition;

        public CurvySpline Spline
        {
            get { return m_Spline; }
            set { m_Spline = value; Place(); }
        }

        public OrientationAxisEnum OrientationAxis
        {
            get { return m_OrientationAxis; }
            set { m_OrientationAxis = value; Place(); }
        }

        public float InitialPosition
        {
            get { return m_InitialPosition; }
            set { m_InitialPosition = Mathf.Clamp01(value); Place(); }
        }

        void Place()
        {
            if (m_Spline == null)
                return;
            Vector3 tangent;
            transform.position = m_Spline.Interpolate(m_InitialPosition, out tangent);
            transform.rotation = Quaternion.LookRotation(m_OrientationAxis == OrientationAxisEnum.Backward ? -tangent : tangent);
        }
    }
}
