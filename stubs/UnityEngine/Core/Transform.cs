// Stand-in for the engine's Transform, RectTransform and RectTransformUtility (no layout, screen points are world points).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
        internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) { return m_Children[index]; }
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform found = null;
                foreach (var c in t.m_Children)
                    if (!c.m_Destroyed && c.m_GameObject.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent)) return;
            bool wasActive = m_GameObject.activeInHierarchy;
            Engine.RectChange(this, () =>
            {
                Vector3 wp = position, ws = lossyScale;
                Quaternion wr = rotation;
                Attach(parent);
                if (worldPositionStays)
                {
                    position = wp;
                    rotation = wr;
                    if (parent == null) m_LocalScale = ws;
                    else
                    {
                        var ps = parent.lossyScale;
                        m_LocalScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
                    }
                }
            });
            bool nowActive = m_GameObject.activeInHierarchy;
            if (wasActive != nowActive)
            {
                if (nowActive) Engine.Activate(m_GameObject); else Engine.Deactivate(m_GameObject);
            }
        }

        internal void Attach(Transform parent)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent != null) parent.m_Children.Add(this);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? q : m_Parent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return Unscale(Quaternion.Inverse(m_LocalRotation) * (q - localPosition));
        }

        Vector3 Unscale(Vector3 v)
        {
            var s = m_LocalScale;
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100, 100);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        internal bool IsRootCanvas
        {
            get
            {
                if (m_Parent != null || m_GameObject == null) return false;
                foreach (var c in m_GameObject.m_Components)
                    if (c.GetType().Name == "Canvas") return true;
                return false;
            }
        }

        RectTransform ParentRect { get { return m_Parent as RectTransform; } }

        Vector2 Size
        {
            get
            {
                // Every parentless object with a Canvas gets the screen size and a centred
                // position, whatever its render mode. In Unity only screen-space canvases are
                // sized by the screen, and world-space canvases keep their own sizeDelta.
                if (IsRootCanvas) return new Vector2(Screen.width, Screen.height);
                var pr = ParentRect;
                if (pr == null) return m_SizeDelta;
                return Vector2.Scale(pr.rect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
            }
        }

        Vector2 AnchorReference(RectTransform pr)
        {
            var r = pr.rect;
            var a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
            return r.min + Vector2.Scale(r.size, a);
        }

        internal override Vector3 GetLocalPosition()
        {
            if (IsRootCanvas) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, m_LocalPosition.z);
            var pr = ParentRect;
            Vector2 p = pr == null ? m_AnchoredPosition : AnchorReference(pr) + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            m_LocalPosition.z = v.z;
            if (IsRootCanvas) return;
            var pr = ParentRect;
            m_AnchoredPosition = pr == null ? (Vector2)v : (Vector2)v - AnchorReference(pr);
        }

        public Rect rect
        {
            get
            {
                var size = Size;
                var pv = pivot;
                return new Rect(-pv.x * size.x, -pv.y * size.y, size.x, size.y);
            }
        }

        public Vector2 pivot
        {
            get { return IsRootCanvas ? new Vector2(0.5f, 0.5f) : m_Pivot; }
            set { Engine.RectChange(this, () => m_Pivot = value); }
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Engine.RectChange(this, () => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Engine.RectChange(this, () => m_AnchorMax = value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Engine.RectChange(this, () => m_SizeDelta = value); } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                var offset = value - offsetMin;
                Engine.RectChange(this, () =>
                {
                    m_SizeDelta -= offset;
                    m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
                });
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                var offset = value - offsetMax;
                Engine.RectChange(this, () =>
                {
                    m_SizeDelta += offset;
                    m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
                });
            }
        }

        internal void CopyFrom(RectTransform o)
        {
            m_AnchorMin = o.m_AnchorMin;
            m_AnchorMax = o.m_AnchorMax;
            m_AnchoredPosition = o.m_AnchoredPosition;
            m_SizeDelta = o.m_SizeDelta;
            m_Pivot = o.m_Pivot;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the result is always true, with the screen point
            // taken as a world point at the rect's depth. Unity projects the point through a
            // non-null camera onto the rect's plane and returns false when that ray misses the
            // plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // The camera is ignored here as well, so for a canvas drawn by a camera the answer can
            // differ from Unity's.
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            return rect.rect.Contains(local);
        }
    }
}
