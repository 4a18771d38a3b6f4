using UnityEngine;

namespace Temple.Mobile
{
    public static class RectTransformExt
    {
        /// <summary>
        /// The rect's bounds in screen pixels, for a screen-space overlay canvas (world space is screen space).
        /// </summary>
        public static Rect GetScreenRect(this RectTransform rectTransform)
        {
            Rect rect = rectTransform.rect;
            Vector3 min = rectTransform.TransformPoint(new Vector3(rect.xMin, rect.yMin, 0f));
            Vector3 max = rectTransform.TransformPoint(new Vector3(rect.xMax, rect.yMax, 0f));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }
}
