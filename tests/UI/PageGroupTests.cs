/*
 * Builds a page group with two pages, plus an observer for the second page standing in for a tab,
 * all in code. It checks which page objects are active, what the observer reports, and that both
 * switching and hiding wait for a half-second tween before deactivating the outgoing page.
 */
using CalvaVan.UI;
using UnityEngine;
using Xunit;
using static SeldeTra.Tests.SceneParts;

namespace SeldeTra.Tests.UI
{
    public class PageGroupTests
    {
        private static Page AddPage(PageGroup group, string name) => Child(group.gameObject, name).AddComponent<Page>();

        [Fact]
        public void GroupKeepsOnePageShown_SwitchingHidesThePreviousOnceItsTweenHasPlayed()
        {
            EngineHost.Reset();
            var group = new GameObject("Group", typeof(RectTransform)).AddComponent<PageGroup>();
            Page first = AddPage(group, "First"), second = AddPage(group, "Second");
            Set(group, "_startPage", first);
            var tab = new GameObject("Tab");
            // The tab is kept inactive until its fields are set, so the observer does not wake
            // with a null group or page.
            tab.SetActive(false);
            var observer = tab.AddComponent<PageGroupObserver>();
            Set(observer, "_pageGroup", group);
            Set(observer, "_page", second);
            tab.SetActive(true);
            string tabState = null;
            observer.ActivatedEvent.AddListener(() => tabState = "active");
            observer.DeactivatedEvent.AddListener(() => tabState = "inactive");

            // The first tick shows the start page; the observer reports inactive because its page
            // is not current.
            EngineHost.Tick();
            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);
            Assert.Equal("inactive", tabState);

            var slow = new PageTweenSettings();
            Set(slow, "_duration", 0.5f);
            // The new page is current and active at once, while the old one stays active until the
            // slow tween in has played.
            group.SetCurrentPage(second, null, slow);
            Assert.Same(second, group.CurrentPage);
            Assert.True(second.gameObject.activeSelf);
            Assert.Equal("active", tabState);
            Assert.True(first.gameObject.activeSelf);
            // Forty ticks are taken as long enough for the half-second tween.
            for (int i = 0; i < 40; i++) EngineHost.Tick();
            Assert.False(first.gameObject.activeSelf);

            // Giving the current page a slow tween out keeps HideAllPromise from resolving before
            // ticks pass.
            Set(second, "_tweenOut", slow);
            bool hidden = false;
            group.HideAllPromise().Then(() => hidden = true);
            Assert.False(hidden);
            for (int i = 0; i < 40; i++) EngineHost.Tick();
            Assert.True(hidden);
            Assert.False(second.gameObject.activeSelf);
            // After hiding everything, no page is current and the observer turns inactive again.
            Assert.Null(group.CurrentPage);
            Assert.Equal("inactive", tabState);
        }
    }
}
