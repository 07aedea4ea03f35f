// Stand-in for the spline asset: the spline input of a mesh generator (state only).
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator.Modules
{
    public class InputSplinePath : MonoBehaviour
    {
        public CurvySpline Spline;
    }
}
