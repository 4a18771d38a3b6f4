using UnityEngine;

namespace Temple.Mobile
{
    /// <summary>
    /// The display's size in pixels and its scale factor (Android's density: dpi / 160, so 1 at 160 dpi).
    /// </summary>
    public static class DeviceDisplayInfo
    {
        public static float Width
        {
            get { return Screen.width; }
        }

        public static float Height
        {
            get { return Screen.height; }
        }

        public static float ScaleFactor
        {
            get { return Screen.dpi > 0f ? Screen.dpi / 160f : 1f; }
        }
    }
}
