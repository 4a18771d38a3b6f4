/*
 * Drives the episode listener app and the video player against a stub game server. The environment
 * variable `ACRCLOUD_HEARS` chooses what the ACRCloud listener "hears" and is reset on dispose.
 * Listener tests assemble the listener scene by hand and then check the signals raised, the page
 * shown, the server's record and the cooldowns. Video tests fill the global video player prefab's
 * fields, play a vlog or an episode through `VideoController`, and check the viewed and stopped
 * signals and what the server stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVan.UI;
using Common;
using Common.Repositories;
using GalnoRex;
using RenderHeads.Media.AVProVideo;
using SeldeTra.EpisodeListenerApp;
using SeldeTra.Stubs.GameServer;
using SeldeTra.VideoPlayerApp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;

namespace SeldeTra.Tests.Apps
{
    public class ListenerVideosTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        public ListenerVideosTests()
        {
            _server.Start();
            NewDevice();
        }

        public void Dispose()
        {
            // The variable is cleared here so that a value set by one test cannot leak into the
            // next.
            Environment.SetEnvironmentVariable("ACRCLOUD_HEARS", null);
            Stop();
            _server.Dispose();
        }

        [Fact]
        public void Listener_HearingAKnownEpisode_IdentifiesItOnTheServer_AndStartsTheCooldowns()
        {
            // Code "acr-501" resolves to episode 501, which is checked against the detected signal
            // below.
            Environment.SetEnvironmentVariable("ACRCLOUD_HEARS", "acr-501");
            var container = SignedIn(_server, NewUser("lis"));
            var view = ListenerScene(container, out var pages);
            Common.Content.AcrEpisode detected = null;
            container.Resolve<EpisodeDetectedSignal>().Event += e => detected = e;

            Until(() => pages["Reward"].gameObject.activeSelf);
            Assert.Equal(501u, detected.Id);
            view.CollectReward();
            // The buttons stay off from the server's answer until the reward overlay closes.
            Until(() => !view.GetComponent<CanvasGroup>().interactable);

            Assert.Contains(501u, _server.Player(container.Resolve<BackendService>().AuthToken).Seen["episode"]);
            var cooldowns = container.Resolve<CooldownController>();
            // The episode's cooldown is close to an hour, and the second cooldown is under a
            // minute. Each range allows for the seconds already elapsed.
            Assert.InRange(cooldowns.GetDuration(501), 3590, 3600);
            Assert.InRange(cooldowns.GetDuration(3), 50, 60);
            Assert.True(pages["Wait"].gameObject.activeSelf);
        }

        [Fact]
        public void Listener_UnknownCodeOrSilentMicrophone_FailsWithItsCode()
        {
            // "acr-999" matches no episode, so detection fails with the code "None".
            Environment.SetEnvironmentVariable("ACRCLOUD_HEARS", "acr-999");
            var container = SignedIn(_server, NewUser("lis"));
            var failures = new List<string>();
            container.Resolve<EpisodeDetectionFailedSignal>().Event += failures.Add;
            ListenerScene(container, out var pages);
            Until(() => failures.Count > 0);
            Assert.Equal(new[] { "None" }, failures);
            Assert.True(pages["Failed"].gameObject.activeSelf);

            // With the variable cleared, no sound is heard at all, and the failure code becomes
            // "NoMic".
            Environment.SetEnvironmentVariable("ACRCLOUD_HEARS", null);
            failures.Clear();
            // A second listener scene is built on the same container; `pages` is rebound so that
            // the assertion reads the new scene's pages.
            ListenerScene(container, out pages);
            Until(() => failures.Count > 0);
            Assert.Equal(new[] { "NoMic" }, failures);
            Assert.True(pages["Failed"].gameObject.activeSelf);
        }

        [Fact]
        public void PlayingAVlog_ReportsTheWatch_AndFiresVlogViewed()
        {
            var container = SignedIn(_server, NewUser("vid"));
            VideoPlayerPrefab();
            Common.Content.VlogVideo viewed = null;
            container.Resolve<VlogVideoViewedSignal>().Event += v => viewed = v;
            var vlog = container.Resolve<VlogRepository>().GetVlogById(301);

            // Playing the vlog fires the viewed signal with the same instance; the server's record
            // may arrive later, so it is waited for separately.
            Settle(container.Resolve<VideoController>().Play(vlog));

            Assert.Same(vlog, viewed);
            Until(() => _server.Player(container.Resolve<BackendService>().AuthToken).Seen.ContainsKey("character_video"));
            Assert.Contains(301u, _server.Player(container.Resolve<BackendService>().AuthToken).Seen["character_video"]);
        }

        [Fact]
        public void PlayingAnEpisode_WithASwordChoice_CreatesTheStory_AndClosingALaterClipReportsTheStop()
        {
            var container = SignedIn(_server, NewUser("vid"));
            var choice = VideoPlayerPrefab();
            Common.Content.EpisodeVideo viewed = null;
            container.Resolve<EpisodeVideoViewedSignal>().Event += v => viewed = v;
            var episode = container.Resolve<VideoRepository>().GetEpisodeById(401);

            // `Play` is not settled yet, because the episode halts at the sword choice until an
            // option is clicked.
            var played = container.Resolve<VideoController>().Play(episode);
            var options = container.Resolve<VideoPlayer>().GetComponentsInChildren<SwordChoiceOption>(true);
            // Options are clicked only once they have been filled, meaning option B's label is no
            // longer empty.
            Until(() => options[1].GetComponentInChildren<TMP_Text>(true).text != "");
            options[1].GetComponentInChildren<Button>(true).onClick.Invoke();
            Settle(played);

            Assert.Same(episode, viewed);
            var player = _server.Player(container.Resolve<BackendService>().AuthToken);
            Until(() => player.Me.storyCombinations.Any());
            // Choosing option B stores "102" as the story combination for episode 401.
            Assert.Equal(new[] { "102" }, player.Me.storyCombinations.Single(s => s.id == 401).combinations);

            // Played again and closed during the clip after the choice: the stop is reported, not a view.
            Common.Content.EpisodeVideo stopped = null;
            container.Resolve<EpisodeVideoStoppedSignal>().Event += v => stopped = v;
            viewed = null;
            // The second play is left unsettled; the test closes the player before it could
            // finish.
            container.Resolve<VideoController>().Play(episode);
            var videoPlayer = container.Resolve<VideoPlayer>();
            // Option A's parent is the choice page, so this waits until the second play reaches
            // the choice.
            Until(() => videoPlayer.GetComponentInChildren<PageGroup>(true).CurrentPage == options[0].transform.parent.GetComponent<Page>());
            var started = false;
            videoPlayer.VideoStartedPlaying += () => started = true;
            options[0].GetComponentInChildren<Button>(true).onClick.Invoke();
            // Hiding after the later clip has started is what counts as a stop; the viewed signal
            // must stay unset.
            Until(() => started);
            videoPlayer.Hide();
            Assert.Same(episode, stopped);
            Assert.Null(viewed);
        }

        // The listener scene as the EpisodeListenerApp scene holds it: its installer, the ACRCloud listener, the main view
        // with its pages, the timed listener on the listen page.
        private static EpisodeListenerMainView ListenerScene(DiContainer container, out Dictionary<string, Page> pages)
        {
            Until(() => Loaded(container.Resolve<AppSettings>().StartQuavaVio.AppScene));
            var root = new GameObject("EpisodeListener", typeof(RectTransform));
            // The root stays inactive while its fields are filled, because Unity defers `Awake`
            // and `OnEnable` on an inactive object until it is activated.
            root.SetActive(false);
            var view = root.AddComponent<EpisodeListenerMainView>();
            root.AddComponent<CanvasGroup>();
            var group = Child(root, "Pages").AddComponent<PageGroup>();
            pages = new[] { "Start", "Listen", "Success", "Failed", "Reward", "Wait" }
                .ToDictionary(n => n, n => Child(group.gameObject, n).AddComponent<Page>());
            foreach (var page in pages)
            {
                page.Value.gameObject.SetActive(false);
                // Builds each field name from its page key: "Start" becomes "_startPage", and
                // "Reward" becomes "_rewardPage".
                Set(view, "_" + char.ToLower(page.Key[0]) + page.Key.Substring(1) + "Page", page.Value);
            }
            Set(view, "_pageGroup", group);
            Set(view, "_grupAnimator", root.AddComponent<Animator>());
            var countdown = Child(root, "Countdown").AddComponent<CountDown>();
            foreach (var field in new[] { "_hours", "_minutes", "_seconds" })
            {
                Set(countdown, field, Child(countdown.gameObject, field).AddComponent<TextMeshProUGUI>());
            }
            Set(view, "_countdown", countdown);
            Set(view, "_episodeThumbnail", Child(root, "Thumbnail").AddComponent<RawImage>());
            var timed = pages["Listen"].gameObject.AddComponent<TimedListener>();
            Set(timed, "_timerText", Child(pages["Listen"].gameObject, "Timer").AddComponent<TextMeshProUGUI>());
            // The listen page's timer is set to 20 seconds.
            Set(timed, "_listenTime", 20f);
            var installer = root.AddComponent<EpisodeListenerInstaller>();
            Set(installer, "_mainView", view);
            Set(installer, "_acrListener", root.AddComponent<AcrCloudListener>());
            var scene = new GameObject("SceneContext");
            // The context object is kept inactive until its installer has been added, so that its
            // `Awake` sees the installer. It is activated before the view's root, so the bindings
            // exist before the view wakes.
            scene.SetActive(false);
            scene.AddComponent<SceneContext>().Installers.Add(installer);
            scene.SetActive(true);
            root.SetActive(true);
            return view;
        }

        // The "[VideoPlayer]" prefab as GlobalInstaller holds it: the media player and display, the page group with the
        // video and sword choice pages, the choice view with its two options. Returns the choice view.
        private static SwordChoiceView VideoPlayerPrefab()
        {
            // The prefab referenced by `GlobalInstaller` is edited in place, so later instances
            // the installer makes from it include these parts.
            var installer = ProjectContext.Instance.GetComponentInChildren<GlobalInstaller>(true);
            var prefab = Get<VideoPlayer>(installer, "_videoPlayer");
            var go = prefab.gameObject;
            Set(prefab, "_mediaPlayer", go.AddComponent<MediaPlayer>());
            Set(prefab, "_videoDisplay", go.AddComponent<DisplayUGUI>());
            var group = Child(go, "Pages").AddComponent<PageGroup>();
            Set(prefab, "_pageGroup", group);
            Set(prefab, "_videoPage", Child(group.gameObject, "Video").AddComponent<Page>());
            var choicePage = Child(group.gameObject, "Choice").AddComponent<Page>();
            Set(prefab, "_swordChoicePage", choicePage);
            var choice = choicePage.gameObject.AddComponent<SwordChoiceView>();
            Set(prefab, "_swordChoiceView", choice);
            foreach (var name in new[] { "_optionA", "_optionB" })
            {
                var option = Child(choicePage.gameObject, name).AddComponent<SwordChoiceOption>();
                Set(option, "_swordImage", Child(option.gameObject, "Image").AddComponent<RawImage>());
                Set(option, "_button", option.gameObject.AddComponent<Button>());
                Set(option, "_buttonText", Child(option.gameObject, "Text").AddComponent<TextMeshProUGUI>());
                // "_optionA" and "_optionB" are created in that order, so
                // `GetComponentsInChildren` returns them as [0] and [1].
                Set(choice, name, option);
            }
            return choice;
        }
    }
}
