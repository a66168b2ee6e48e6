// Stand-in for UnityEngine (not Unity's code): RectTransform - anchored layout inside the parent rect.

namespace UnityEngine
{
    // rect size = parent size * (anchorMax - anchorMin) + sizeDelta; the pivot sits at anchoredPosition from
    // the anchor reference point (anchors interpolated by the pivot). Without a RectTransform parent the
    // parent rect is empty, so rect size = sizeDelta and localPosition = anchoredPosition.
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _anchoredPosition;
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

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

        public Vector2 anchoredPosition
        {
            get { return _anchoredPosition; }
            set { _anchoredPosition = value; }
        }

        /// <summary>
        /// Like the other setters here, this only stores the value. Unity also calls
        /// OnRectTransformDimensionsChange on the object's components when the rect's size changes,
        /// and this stub never does.
        /// </summary>
        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(_anchoredPosition.x - _sizeDelta.x * _pivot.x, _anchoredPosition.y - _sizeDelta.y * _pivot.y); }
            set
            {
                Vector2 current = offsetMin;
                var delta = new Vector2(value.x - current.x, value.y - current.y);
                _sizeDelta = new Vector2(_sizeDelta.x - delta.x, _sizeDelta.y - delta.y);
                _anchoredPosition = new Vector2(_anchoredPosition.x + delta.x * (1f - _pivot.x), _anchoredPosition.y + delta.y * (1f - _pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(_anchoredPosition.x + _sizeDelta.x * (1f - _pivot.x), _anchoredPosition.y + _sizeDelta.y * (1f - _pivot.y)); }
            set
            {
                Vector2 current = offsetMax;
                var delta = new Vector2(value.x - current.x, value.y - current.y);
                _sizeDelta = new Vector2(_sizeDelta.x + delta.x, _sizeDelta.y + delta.y);
                _anchoredPosition = new Vector2(_anchoredPosition.x + delta.x * _pivot.x, _anchoredPosition.y + delta.y * _pivot.y);
            }
        }

        private Rect ParentRect
        {
            get { return _parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect;
                float width = parentRect.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                float height = parentRect.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * width, -_pivot.y * height, width, height);
            }
        }

        // Anchor reference point in the parent's local space.
        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect;
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(parentRect.x + parentRect.width * ax, parentRect.y + parentRect.height * ay);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference();
            return new Vector3(reference.x + _anchoredPosition.x, reference.y + _anchoredPosition.y, _localPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference();
            _anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            _localPosition = new Vector3(0f, 0f, value.z);
        }

        internal override void CopyLayoutFrom(Transform other)
        {
            base.CopyLayoutFrom(other);
            if (other is RectTransform r)
            {
                _anchorMin = r._anchorMin;
                _anchorMax = r._anchorMax;
                _anchoredPosition = r._anchoredPosition;
                _sizeDelta = r._sizeDelta;
                _pivot = r._pivot;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect parentRect = ParentRect;
            if (axis == Axis.Horizontal)
            {
                _sizeDelta = new Vector2(size - parentRect.width * (_anchorMax.x - _anchorMin.x), _sizeDelta.y);
            }
            else
            {
                _sizeDelta = new Vector2(_sizeDelta.x, size - parentRect.height * (_anchorMax.y - _anchorMin.y));
            }
        }

        // Corners in order bottom-left, top-left, top-right, bottom-right.
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            GetLocalCorners(fourCornersArray);
            Matrix4x4 toWorld = localToWorldMatrix;
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = toWorld.MultiplyPoint3x4(fourCornersArray[i]);
            }
        }
    }
}
