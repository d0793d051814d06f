// Stand-in for UnityEngine's Transform (engine, not rebuilt): parents, children, local and world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => _parent;
            // Unity logs a warning when a RectTransform's parent is set through this property.
            // This stub sets it silently, and world position, rotation and scale are kept, as in
            // Unity.
            set => SetParent(value);
        }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => _children.Count;

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent)) return;
            for (var ancestor = parent; ancestor != null; ancestor = ancestor._parent)
            {
                if (ReferenceEquals(ancestor, this))
                {
                    Debug.LogError($"Cannot make '{name}' a child of its own descendant.");
                    return;
                }
            }
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = LossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null)
            {
                // An object taken out of a hierarchy stays in the scene of its former root.
                gameObject._scene = root.gameObject._scene;
                _parent._children.Remove(this);
            }
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = parent == null ? Vector3.one : parent.LossyScale;
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Lifecycle.RefreshHierarchy(gameObject);
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up => rotation * Vector3.up;

        internal Vector3 LossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.LossyScale, _localScale);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Rotate(Vector3 axis, float angle)
        {
            _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
        }

        // Local to world: this transform's scale, rotation and position, then its parent's, up to the root.
        public Vector3 TransformPoint(Vector3 position)
        {
            var point = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return _parent == null ? point : _parent.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var point = _parent == null ? position : _parent.InverseTransformPoint(position);
            point = Quaternion.Inverse(_localRotation) * (point - _localPosition);
            return new Vector3(Divide(point.x, _localScale.x), Divide(point.y, _localScale.y), Divide(point.z, _localScale.z));
        }

        private static float Divide(float value, float scale) => scale == 0f ? 0f : value / scale;

        internal void CopyLocal(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => ChangeLayout(() => _pivot = value);
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => ChangeLayout(() => _sizeDelta = value);
        }

        // The pivot's offset from the anchor reference point inside the parent's rect.
        public Vector2 anchoredPosition
        {
            // This stub stores localPosition and derives anchoredPosition from it, while Unity
            // stores anchoredPosition and moves localPosition to match. Example: a child with
            // anchors at (0, 0) under a parent 200 wide with pivot 0.5 has an anchor reference x
            // of -100. If the parent widens to 400, the reference becomes -200, so the child's
            // anchoredPosition.x grows by 100 here. Unity would instead keep anchoredPosition and
            // shift the child. A later change of this pivot with split anchors shifts
            // anchoredPosition in the same way.
            get => (Vector2)localPosition - AnchorReference();
            set
            {
                var reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                var size = Size;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = ParentSize;
            var delta = _sizeDelta;
            if (axis == Axis.Horizontal) delta.x = size - parentSize.x * (_anchorMax.x - _anchorMin.x);
            else delta.y = size - parentSize.y * (_anchorMax.y - _anchorMin.y);
            sizeDelta = delta;
        }

        // Bottom left, top left, top right, bottom right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        private Vector2 ParentSize => _parent is RectTransform parentRect ? parentRect.Size : Vector2.zero;

        private Vector2 Size => _sizeDelta + ParentSize * (_anchorMax - _anchorMin);

        private Vector2 AnchorReference()
        {
            if (!(_parent is RectTransform parentRect)) return Vector2.zero;
            var area = parentRect.rect;
            return new Vector2(
                area.x + area.width * (_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x),
                area.y + area.height * (_anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y));
        }

        private void ChangeLayout(System.Action change)
        {
            var before = Size;
            change();
            if (Size != before) DimensionsChanged();
        }

        // Unity's OnRectTransformDimensionsChange, to this object's scripts and to stretched children.
        private void DimensionsChanged()
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (var component in gameObject._components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.isActiveAndEnabled) Lifecycle.Call(behaviour, "OnRectTransformDimensionsChange");
            }
            foreach (var child in _children.ToArray())
            {
                if (child is RectTransform childRect && childRect._anchorMin != childRect._anchorMax) childRect.DimensionsChanged();
            }
        }

        internal void CopyLayout(RectTransform source)
        {
            _anchorMin = source._anchorMin;
            _anchorMax = source._anchorMax;
            _pivot = source._pivot;
            _sizeDelta = source._sizeDelta;
        }

        // Unity's AddComponent<RectTransform>: the object's Transform is replaced by a RectTransform in its place.
        internal static RectTransform Upgrade(GameObject go)
        {
            if (go._transform is RectTransform existing) return existing;
            var old = go._transform;
            var upgraded = new RectTransform { _gameObject = go, _parent = old._parent };
            upgraded.CopyLocal(old);
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = upgraded;
            foreach (var child in old._children)
            {
                child._parent = upgraded;
                upgraded._children.Add(child);
            }
            go._components[go._components.IndexOf(old)] = upgraded;
            go._transform = upgraded;
            old._destroyed = true;
            return upgraded;
        }
    }
}
