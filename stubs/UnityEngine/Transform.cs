// Stand-in for the Unity engine's Transform and RectTransform: world position, heading (z angle),
// scale and the parent/child hierarchy. No Quaternion: the 2D game turns about z only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 angles;

        /// <summary>
        /// Stored as given, so moving a parent does not move its children here; in Unity a child's
        /// world position follows its parent.
        /// </summary>
        public Vector3 position { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 eulerAngles
        {
            get => angles;
            set => angles = new Vector3(Mathf.Repeat(value.x, 360f), Mathf.Repeat(value.y, 360f), Mathf.Repeat(value.z, 360f));
        }

        public Vector3 up => new Vector3(-Mathf.Sin(angles.z * Mathf.Deg2Rad), Mathf.Cos(angles.z * Mathf.Deg2Rad), 0);

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (was != gameObject.activeInHierarchy)
            {
                Host.ActiveChanged(gameObject, !was);
            }
        }

        public void Rotate(float x, float y, float z)
        {
            eulerAngles += new Vector3(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
    }
}
