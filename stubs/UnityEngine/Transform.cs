// Stand-in for the Unity engine (not Unity's code): Transform and RectTransform. World values compose
// through the parent chain (scale, rotation, then translation), so a child rides along with its parent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 localPositionV;
        internal Quaternion localRotationV = Quaternion.identity;
        internal Vector3 localScaleV = Vector3.one;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPositionV; set => localPositionV = value; }
        public Quaternion localRotation { get => localRotationV; set => localRotationV = value; }
        public Vector3 localScale { get => localScaleV; set => localScaleV = value; }
        public Vector3 localEulerAngles { get => localRotationV.eulerAngles; set => localRotationV = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? localPositionV : parentT.TransformPoint(localPositionV);
            set => localPositionV = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotationV : parentT.rotation * localRotationV;
            set => localRotationV = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScaleV : Vector3.Scale(parentT.lossyScale, localScaleV);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// This matches only a direct child whose name is exactly n. Unity's Find also follows a
        /// path such as "a/b" down the hierarchy.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.name == n);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Engine.ChangeHierarchy(gameObject, () =>
            {
                parentT?.children.Remove(this);
                parentT = newParent;
                newParent?.children.Add(this);
            });
            // A child put under an asset becomes part of it.
            if (newParent != null && newParent.gameObject.isAsset && !gameObject.isAsset) Engine.Prefab(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScaleV = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            }
        }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place here. Unity moves it to the front of the scene's root
            // objects.
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(0, this);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotationV = localRotationV * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPositionV + localRotationV * Vector3.Scale(localScaleV, point);
            return parentT == null ? local : parentT.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentT == null ? point : parentT.InverseTransformPoint(point);
            Vector3 q = Quaternion.Inverse(localRotationV) * (p - localPositionV);
            return new Vector3(q.x / localScaleV.x, q.y / localScaleV.y, q.z / localScaleV.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            // This is read and written as the local x and y, whatever the anchors, pivot and
            // parent size are. Unity measures it from the anchors' reference point.
            get => new Vector2(localPositionV.x, localPositionV.y);
            set => localPositionV = new Vector3(value.x, value.y, localPositionV.z);
        }
    }
}
