// Stand-in for Unity's Standard Assets camera scripts: turns its object toward a target.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public class LookatTarget : MonoBehaviour
    {
        [SerializeField] Transform m_Target;

        public void SetTarget(Transform newTransform)
        {
            m_Target = newTransform;
        }

        void LateUpdate()
        {
            if (m_Target != null)
                transform.LookAt(m_Target);
        }
    }
}
