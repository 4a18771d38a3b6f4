// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent/children/siblings) with local and
// world position, rotation and scale, and the RectTransform layout fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        internal void MoveStateTo(Transform other)
        {
            other._gameObject = _gameObject;
            other._parent = _parent;
            other._children.AddRange(_children);
            foreach (Transform c in _children)
            {
                c._parent = other;
            }
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(this)] = other;
            }
            other._localPosition = _localPosition;
            other._localRotation = _localRotation;
            other._localScale = _localScale;
            _children.Clear();
            _destroyed = true;
        }

        internal virtual void CopyFrom(Transform src)
        {
            _localPosition = src._localPosition;
            _localRotation = src._localRotation;
            _localScale = src._localScale;
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public bool hasChanged { get; set; }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent)
            {
                return;
            }
            for (Transform t = p; t != null; t = t._parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot set the parent of a transform to itself or one of its children.");
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            var before = Lifecycle.Snapshot(_gameObject);
            _parent?._children.Remove(this);
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
                foreach (GameObject g in _gameObject.SelfAndDescendants(true))
                {
                    g._scene = p._gameObject._scene;
                }
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            hasChanged = true;
            Lifecycle.Apply(before);
            OnParentChanged();
        }

        internal virtual void OnParentChanged()
        {
        }

        static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return _children[index];
        }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                if (part == "..")
                {
                    cur = cur._parent;
                }
                else
                {
                    cur = cur._children.FirstOrDefault(c => c.name == part);
                }
                if (cur == null)
                {
                    return null;
                }
            }
            return cur;
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToList().GetEnumerator();
        }

        /// <summary>
        /// Every root object gives 0 here, where Unity returns its position among the root objects
        /// of its scene.
        /// </summary>
        public int GetSiblingIndex()
        {
            return _parent == null ? 0 : _parent._children.IndexOf(this);
        }

        /// <summary>
        /// On a root object this does nothing, where Unity reorders it among the root objects of
        /// its scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (_parent == null)
            {
                return;
            }
            List<Transform> list = _parent._children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = _parent == null ? p : _parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(_localRotation) * (v - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                _anchorMin = r._anchorMin;
                _anchorMax = r._anchorMax;
                _sizeDelta = r._sizeDelta;
                _pivot = r._pivot;
            }
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        /// <summary>
        /// The stub stores only localPosition and derives anchoredPosition from it, so changing
        /// anchors, pivot or the parent's size changes anchoredPosition and leaves the object in
        /// place. In Unity, anchoredPosition and sizeDelta are what is kept, and the rect moves
        /// instead.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y) - AnchorReference(); }
            set
            {
                Vector2 p = value + AnchorReference();
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        Rect ParentRect()
        {
            return _parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        // The point in the parent's local space that anchoredPosition is measured from (the anchor reference point).
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            float ax = Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x);
            float ay = Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y);
            return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect();
                float w = pr.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                float h = pr.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchorValue = end ? 1f : 0f;
            Vector2 min = _anchorMin, max = _anchorMax, sd = _sizeDelta;
            min[axis] = anchorValue;
            max[axis] = anchorValue;
            sd[axis] = size;
            _anchorMin = min;
            _anchorMax = max;
            _sizeDelta = sd;
            Vector2 ap = anchoredPosition;
            ap[axis] = end ? -inset - size * (1f - _pivot[axis]) : inset + size * _pivot[axis];
            anchoredPosition = ap;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

    }
}
