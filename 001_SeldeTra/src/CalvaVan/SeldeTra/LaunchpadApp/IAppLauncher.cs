/*
 * Puts launching behind a single parameterless Launch method.
 */
namespace CalvaVan.SeldeTra.LaunchpadApp
{
    public interface IAppLauncher
    {
        void Launch();
    }
}
