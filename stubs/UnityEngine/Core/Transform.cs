// Stand-in for the Unity engine: UnityEngine.Transform, position, rotation and scale in a parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return this.m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            this.m_LocalPosition = value;
        }

        public Vector3 localPosition
        {
            get { return this.GetLocalPosition(); }
            set { this.SetLocalPosition(value); }
        }

        public Quaternion localRotation
        {
            get { return this.m_LocalRotation; }
            set { this.m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return this.m_LocalScale; }
            set { this.m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return this.m_Parent == null ? this.localPosition : this.m_Parent.TransformPoint(this.localPosition); }
            set { this.localPosition = this.m_Parent == null ? value : this.m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return this.m_Parent == null ? this.m_LocalRotation : this.m_Parent.rotation * this.m_LocalRotation; }
            set { this.m_LocalRotation = this.m_Parent == null ? value : Quaternion.Inverse(this.m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return this.rotation.eulerAngles; }
            set { this.rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return this.rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return this.rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return this.rotation * Vector3.up; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(this.localPosition, this.m_LocalRotation, this.m_LocalScale);
                return this.m_Parent == null ? local : this.m_Parent.localToWorldMatrix * local;
            }
        }

        internal Vector3 LossyScale()
        {
            var s = this.m_LocalScale;
            return this.m_Parent == null ? s : Vector3.Scale(this.m_Parent.LossyScale(), s);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = this.m_LocalRotation * Vector3.Scale(this.m_LocalScale, point) + this.localPosition;
            return this.m_Parent == null ? p : this.m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = this.m_Parent == null ? point : this.m_Parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(this.m_LocalRotation) * (p - this.localPosition);
            return Divide(p, this.m_LocalScale);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return this.rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(this.rotation) * direction;
        }

        public void Translate(float x, float y, float z)
        {
            this.Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            this.position = this.position + (relativeTo == Space.Self ? this.TransformDirection(translation) : translation);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            var delta = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
                this.m_LocalRotation = this.m_LocalRotation * delta;
            else
                this.rotation = delta * this.rotation;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - this.position;
            if (direction != Vector3.zero)
                this.rotation = Quaternion.LookRotation(direction, worldUp);
        }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public Transform parent
        {
            get { return this.m_Parent; }
            set { this.SetParent(value, true); }
        }

        public Transform root
        {
            get { return this.m_Parent == null ? this : this.m_Parent.root; }
        }

        public void SetParent(Transform parent)
        {
            this.SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == this.m_Parent)
                return;
            for (var p = parent; p != null; p = p.m_Parent)
            {
                if (p == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
                    return;
                }
            }
            var worldPosition = this.position;
            var worldRotation = this.rotation;
            var worldScale = this.LossyScale();
            if (this.m_Parent != null)
                this.m_Parent.m_Children.Remove(this);
            this.m_Parent = parent;
            if (parent != null)
                parent.m_Children.Add(this);
            if (worldPositionStays)
            {
                this.rotation = worldRotation;
                this.m_LocalScale = parent == null ? worldScale : Divide(worldScale, parent.LossyScale());
                this.position = worldPosition;
            }
            Lifecycle.RefreshActive(this.m_GameObject);
        }

        public int childCount
        {
            get { return this.m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return this.m_Children[index];
        }

        public Transform Find(string name)
        {
            var current = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return this.Find(name);
        }

        public int GetSiblingIndex()
        {
            return this.m_Parent == null ? Lifecycle.RootIndex(this.m_GameObject) : this.m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform is left where it is in this stub, while Unity's SetSiblingIndex
            // also reorders the root objects of a scene.
            if (this.m_Parent == null)
                return;
            var siblings = this.m_Parent.m_Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsLastSibling()
        {
            this.SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_Children.ToArray().GetEnumerator();
        }

        internal IEnumerable<GameObject> Descendants(bool includeSelf)
        {
            if (includeSelf)
                yield return this.m_GameObject;
            foreach (var child in this.m_Children.ToArray())
            {
                foreach (var go in child.Descendants(true))
                    yield return go;
            }
        }
    }
}
