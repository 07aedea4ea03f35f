// Stand-in for Unity's Standard Assets utility scripts: keeps its object at a target plus an offset.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class FollowTarget : MonoBehaviour
    {
        public Transform target;
        public Vector3 offset = new Vector3(0f, 7.5f, 0f);

        void LateUpdate()
        {
            if (target != null)
                transform.position = target.position + offset;
        }
    }
}
