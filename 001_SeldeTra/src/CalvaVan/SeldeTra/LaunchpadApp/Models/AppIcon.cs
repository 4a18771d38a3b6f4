/*
 * Data model holding a launchpad app icon's badge count.
 */
namespace CalvaVan.SeldeTra.LaunchpadApp.Models
{
    public class AppIcon
    {
        public int BadgeCount { get; set; }
    }
}
