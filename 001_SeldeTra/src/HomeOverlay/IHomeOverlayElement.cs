/*
 * Lets an overlay element be shown or hidden through one boolean.
 */
namespace HomeOverlay
{
    public interface IHomeOverlayElement
    {
        void SetVisible(bool visible);
    }
}
