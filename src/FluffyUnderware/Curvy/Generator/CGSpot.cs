/*
 * Holds one serializable generator placement: an index plus a position, rotation and scale. It can
 * be read as a TRS matrix or copied onto a Transform's local values. As a struct it is copied on
 * assignment, so setters change only the copy they are called on.
 */
using UnityEngine;
using System;
using FluffyUnderware.DevTools.Extensions;
using FluffyUnderware.DevTools;
using FluffyUnderware.Curvy.Utils;

namespace FluffyUnderware.Curvy.Generator
{
    /*! \cond */
    [Serializable]
    public struct CGSpot
    {
        [SerializeField]
        [Label("Idx", "")]
        int m_Index;
        [SerializeField]
        [VectorEx("Pos", "", Options = AttributeOptionsFlags.Compact, Precision = 4)]
        Vector3 m_Position;
        [SerializeField]
        [VectorEx("Rot", "", Options = AttributeOptionsFlags.Compact, Precision = 4)]
        Quaternion m_Rotation;
        [SerializeField]
        [VectorEx("Scl", "", Options = AttributeOptionsFlags.Compact, Precision = 4)]
        Vector3 m_Scale;
        
        /// <summary>
        /// Defaults to an identity placement: origin, no rotation, unit scale.
        /// </summary>
        public CGSpot(int index) : this(index, Vector3.zero, Quaternion.identity, Vector3.one)
        {
        }

        public CGSpot(int index, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.m_Index = index;
            this.m_Position = position;
            this.m_Rotation = rotation;
            this.m_Scale = scale;
        }

        /// <summary>
        /// Index has no setter, so it stays fixed after construction.
        /// </summary>
        public int Index
        {
            get
            {
                return m_Index;
            }
        }

        public Vector3 Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                // Unity's Vector3 == treats vectors within a tiny tolerance as equal, so a change
                // smaller than that is not stored.
                if (m_Position != value)
                {
                    m_Position = value;
                }
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return m_Rotation;
            }
            set
            {
                if (m_Rotation != value)
                {
                    m_Rotation = value;
                }
            }
        }

        public Vector3 Scale
        {
            get
            {
                return m_Scale;
            }
            set
            {
                if (m_Scale != value)
                {
                    m_Scale = value;
                }
            }
        }

        public Matrix4x4 Matrix
        {
            get
            {
                // Applies scale, then rotation, then translation. Position (1,0,0) with no
                // rotation and scale 2 maps point (1,0,0) to (3,0,0).
                return Matrix4x4.TRS(m_Position, m_Rotation, m_Scale);
            }
        }

        public void ToTransform(Transform transform)
        {
            // Local values are written, so the spot is placed relative to the transform's parent.
            transform.localPosition = Position;
            transform.localRotation = Rotation;
            transform.localScale = Scale;
        }

    }
    /*! \endcond */
}
