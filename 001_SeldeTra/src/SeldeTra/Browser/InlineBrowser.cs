/*
 * Holds a URL and an on-screen rectangle for an Android inline web view and passes them to
 * Prime31.EtceteraAndroid calls. By default the rectangle covers the full device display from
 * origin 0,0. The setters divide incoming values by DeviceDisplayInfo.ScaleFactor and truncate to
 * int. SetUrl and any rect change must come before Open, since only Open sends them, while Goto
 * changes the page of a view already shown.
 */
using Temple.Mobile;
using UnityEngine;

namespace Common.Browser
{
    public class InlineBrowser
    {
        private string _url;
        private int _x;
        private int _y;
        private int _width;
        private int _height;

        public InlineBrowser()
        {
            _x = 0;
            _y = 0;
            _width = (int) DeviceDisplayInfo.Width;
            _height = (int) DeviceDisplayInfo.Height;
        }

        public void SetUrl(string url)
        {
            _url = url;
        }

        public void SetPostion(Vector2 pos)
        {
            _x = (int)(pos.x / DeviceDisplayInfo.ScaleFactor);
            _y = (int)(pos.y / DeviceDisplayInfo.ScaleFactor);
        }

        public void SetWidth(float width)
        {
            _width = (int)(width / DeviceDisplayInfo.ScaleFactor);
        }

        public void SetHeight(float height)
        {
            _height = (int)(height / DeviceDisplayInfo.ScaleFactor);
        }

        public void SetRect(Rect rect)
        {
            SetPostion(rect.position);
            SetWidth(rect.width);
            SetHeight(rect.height);
        }

        public void MatchRectTransform(RectTransform rectTransform)
        {
            // The screen rect goes through SetRect, so its position and size are scaled like any
            // other input.
            var screenRect = rectTransform.GetScreenRect();
            SetRect(screenRect);
        }

        public void Open()
        {
            Prime31.EtceteraAndroid.inlineWebViewShow(_url, _x, _y, _width, _height);
        }

        public void Goto(string url)
        {
            Prime31.EtceteraAndroid.inlineWebViewSetUrl(url);
        }

        public void Close()
        {
            Prime31.EtceteraAndroid.inlineWebViewClose();
        }
    }
}
