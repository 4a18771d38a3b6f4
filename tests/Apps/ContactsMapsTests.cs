/*
 * Tests of the contacts and maps apps, run against a game server that each test starts for itself.
 * Each test gets a fresh device, registers and signs in a new user, and waits until the
 * repositories hold the characters, locations or jobs it needs. It then opens the app scene and
 * drives its views directly. It checks what the views show, which viewed signals fired, and what
 * the server recorded as seen for that player, which Seen reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalvaVan.UI;
using Common.Repositories;
using GalnoRex;
using SeldeTra.ContactsApp;
using SeldeTra.History;
using SeldeTra.MapApp;
using SeldeTra.Stubs.GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static SeldeTra.Tests.App;
using static SeldeTra.Tests.SceneParts;
using Object = UnityEngine.Object;

namespace SeldeTra.Tests.Apps
{
    public class ContactsMapsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each Fact, so each test has its own server
        /// and its own data.
        /// </summary>
        private readonly GameServer _server = new GameServer(0);

        public ContactsMapsTests()
        {
            // Points the app's data at a fresh folder before anything starts, so no stored session
            // or prefs carry over from an earlier test and SignedIn goes through registration.
            NewDevice();
            _server.Start();
        }

        public void Dispose()
        {
            // The app is torn down while its server still exists; the server goes last.
            Stop();
            _server.Dispose();
        }

        private HashSet<uint> Seen(DiContainer container, string type)
        {
            // The server record is looked up by the client's current auth token. TryGetValue
            // leaves seen null when nothing of that type was reported yet, so callers get an empty
            // set instead of null and can call Contains at once.
            _server.Player(container.Resolve<BackendService>().AuthToken).Seen.TryGetValue(type, out var seen);
            return seen ?? new HashSet<uint>();
        }

        [Fact]
        public void ContactList_ListsTheVisibleCharactersFeaturedFirst_ALockedOneWithoutItsName()
        {
            var container = SignedIn(_server, NewUser("list"));
            // Until gives up after 1000 frames without failing, so the assertions after it are
            // what catch data that never loaded.
            Until(() => container.Resolve<CharacterRepository>().GetAllCharacters().Any());
            var scene = OpenApp<ContactsAppInstaller>(container, container.Resolve<AllSeldeTra>().ContactsApp, typeof(ContactListView));

            // Rows are compared in on-screen order. The locked character's row shows the lock
            // message where its name would be.
            var rows = scene.GetComponentsInChildren<ContactListItemView>().OrderBy(r => r.transform.GetSiblingIndex());
            Assert.Equal(new[] { "Captain Vira", "You haven't unlocked this content yet" },
                rows.Select(r => Get<TMP_Text>(r, "_characterName").text));
        }

        [Fact]
        public void ContactDetails_TellTheServerTheCharacterWasMet_AndShowItsRelatedContactAndLocation()
        {
            var container = SignedIn(_server, NewUser("meet"));
            var characters = container.Resolve<CharacterRepository>();
            // Also waits for the locked character 202 and location 601, since both are used
            // further down.
            Until(() => characters.GetCharacterById(202) != null && container.Resolve<MapLocationRepository>().GetLocationById(601) != null);
            var scene = OpenApp<ContactsAppInstaller>(container, container.Resolve<AllSeldeTra>().ContactsApp);
            var viewed = new List<uint>();
            container.Resolve<CharacterDetailsViewedSignal>().Event += c => viewed.Add(c.Id);

            var main = In<ContactsMainView>(scene);
            In<Common.LockedContentView>(scene).gameObject.AddComponent<Page>();
            main.ShowContactDetails(characters.GetCharacterById(201));
            // The seen report reaches the server only after some frames, so the test ticks until
            // it arrives and then asserts.
            Until(() => Seen(container, "character").Contains(201));
            Assert.Contains(201u, Seen(container, "character"));
            // Opening the details fires the viewed signal exactly once, for 201 only.
            Assert.Equal(new[] { 201u }, viewed);
            var details = In<ContactDetailView>(scene);
            Assert.Equal("Captain Vira in full", Get<TMP_Text>(details, "_characterDescription").text);
            Assert.Single(In<RelatedContactsListView>(scene).GetComponentsInChildren<ContactRelatedView>());
            Assert.Single(In<EpisodeDetailListView>(scene).GetComponentsInChildren<SeldeTra.VideosApp.EpisodeListItemView>());
            var location = In<LocationDetailItemView>(scene);
            Assert.True(location.gameObject.activeSelf);
            Assert.Equal("Harbour", Get<TMP_Text>(location, "_mapTitle").text);

            // A locked character opens the locked view with its hint, and is not met.
            main.ShowContactDetails(characters.GetCharacterById(202));
            Assert.Equal("Watch the first episode", Get<TextMeshProUGUI>(In<Common.LockedContentView>(scene), "_hintText").text);
            // Checked without ticking, so this only shows that nothing for 202 was recorded by
            // this point.
            Assert.DoesNotContain(202u, Seen(container, "character"));

            // The location opens the maps app.
            Set(location, "_mapSettings", container.Resolve<AllSeldeTra>().MapsApp);
            location.OnLocationClick();
            Until(() => Loaded("MapsApp"));
            Assert.True(Loaded("MapsApp"));
        }

        [Fact]
        public void ContactRow_OpensTheCharactersDetails_OnlyOnceTheTutorialJobIsDone()
        {
            var container = SignedIn(_server, NewUser("row"));
            // Waits until the tutorial job has loaded, so the first click below meets a job that
            // is not done rather than one that is missing.
            Until(() => container.Resolve<PlayerJobRepository>().TutorialJob != null);
            var scene = OpenApp<ContactsAppInstaller>(container, container.Resolve<AllSeldeTra>().ContactsApp, typeof(ContactListView));
            var vira = scene.GetComponentsInChildren<ContactListItemView>().First(r => r.name == "Captain Vira");

            vira.ShowDetailPage();
            // A fixed 20 ticks instead of Until, because the expected outcome is that nothing
            // happens; Until would run to its 1000-frame limit.
            for (var i = 0; i < 20; i++) EngineHost.Tick();
            Assert.Empty(Seen(container, "character"));

            var backend = container.Resolve<BackendService>();
            // Finishes job 701 on the server in order: start, complete task 1, complete the job.
            // Settle ticks until the chain ends and rethrows any rejection.
            Settle(backend.JobStart(701).Then(_ => backend.JobCompleteTask(701, 1)).Then(_ => backend.JobComplete(701)));
            vira.ShowDetailPage();
            Until(() => Seen(container, "character").Contains(201));
            Assert.Contains(201u, Seen(container, "character"));
        }

        [Fact]
        public void Chats_AnUnlockedCharactersRowAndChatButtonOpenItsTenMessagesOnTheirSides_ALockedOneHasNoRow()
        {
            var container = SignedIn(_server, NewUser("chat"));
            var characters = container.Resolve<CharacterRepository>();
            // 203 is the second unlocked character whose chat is opened below.
            Until(() => characters.GetCharacterById(203) != null);
            // The bubble prefabs hold the user's and the character's kind of bubble.
            var scene = OpenApp<ContactsAppInstaller>(container, container.Resolve<AllSeldeTra>().ContactsApp, installer =>
            {
                // The installer's bubble objects are destroyed immediately and replaced by made
                // ones of the two bubble types, so each shown bubble's side can be told from its
                // type.
                foreach (var field in new[] { "_userChatMessageView", "_botChatMessageView" }) Object.DestroyImmediate(Get<Component>(installer, field).gameObject);
                Set(installer, "_userChatMessageView", Make<UserChatMessageView>());
                Set(installer, "_botChatMessageView", Make<BotChatMessageView>());
            });
            var main = In<ContactsMainView>(scene);
            var chat = Get<ChatDetailView>(main, "_chatDetailView");
            var unlocked = new[] { characters.GetCharacterById(201), characters.GetCharacterById(203) };
            // The expected messages come from the same conversation repository the view uses. They
            // are (received, text) pairs, one array per unlocked character, in the same order as
            // unlocked.
            var messages = unlocked.Select(c => Get<Common.ConversationRepository>(main, "_conversationRepository").GetConversationForCharacter(c).Messages
                .Select(m => (m.IsRecievedMessage, m.Text)).ToArray()).ToArray();
            // One tick lets the chat view fill. It must then show character i's name and its ten
            // messages in order, with each received message in a bot bubble.
            void Shows(int i)
            {
                EngineHost.Tick();
                Assert.Equal(unlocked[i].Name, Get<TMP_Text>(chat, "_recipientName").text);
                Assert.Equal(10, messages[i].Length);
                Assert.Equal(messages[i], Get<Transform>(chat, "_messages").GetComponentsInChildren<ChatMessageBubbleView>()
                    .Select(b => (b is BotChatMessageView, Get<TMP_Text>(b, "_text").text)));
            }

            // Mordo is locked: no row.
            var rows = In<ChatListView>(scene).GetComponentsInChildren<ChatListItemView>();
            // The list holds exactly the two unlocked characters in order, each previewing its
            // last message.
            Assert.Equal(unlocked.Select((c, i) => (c.Name, messages[i].Last().Text)),
                rows.Select(r => (Get<TMP_Text>(r, "_recipientName").text, Get<TMP_Text>(r, "_lastMessage").text)));
            // Each chat is first opened from its list row.
            for (var i = 0; i < 2; i++)
            {
                rows[i].ShowChatDetailPage();
                Shows(i);
            }
            // Each chat is then opened a second way, from the contact's details, and must show the
            // same messages.
            for (var i = 0; i < 2; i++)
            {
                main.ShowContactDetails(unlocked[i]);
                Get<ContactDetailView>(main, "_contactDetailView").ShowChatDetailPage();
                Shows(i);
            }
        }

        [Fact]
        public void WorldMapMarker_OpensItsLocationInTheCarousel()
        {
            var container = SignedIn(_server, NewUser("marker"));
            // Waits for exactly two locations, matching the two markers expected next.
            Until(() => container.Resolve<MapLocationRepository>().GetAllLocations().Count() == 2);
            var scene = OpenApp<MapsAppInstaller>(container, container.Resolve<AllSeldeTra>().MapsApp, typeof(WorldMapView));
            var viewed = new List<uint>();
            container.Resolve<MapLocationViewedSignal>().Event += viewed.Add;

            var markers = scene.GetComponentsInChildren<MapLocationItem>();
            Assert.Equal(new[] { 601u, 602u }, markers.Select(m => m.Id));
            // Clicks the second marker, location 602, with no event data.
            markers[1].OnPointerClick(null);
            Until(() => viewed.Any());
            Assert.Equal(new[] { 602u }, viewed);
            // The carousel must hold a view titled with location 602's name.
            Assert.Contains(scene.GetComponentsInChildren<MapLocationView>(), v => Get<TMP_Text>(v, "_locationTitle").text == "Crystal Cave");

            // Dragging the map with the mouse (no touches) pans its content.
            var canvas = Child(scene, "Canvas");
            ((RectTransform)canvas.AddComponent<Canvas>().transform).sizeDelta = new Vector2(1080, 1920);
            var zoom = Child(canvas, "Map").AddComponent<MapZoomController>();
            Wire(zoom, 0);
            zoom.Diameter = 2000;
            EngineHost.Tick();
            var content = Get<RectTransform>(zoom, "_content");
            // In Unity's event system pointerId -1 is the left mouse button, so this is a mouse
            // drag with a 30-unit horizontal delta.
            var drag = new PointerEventData(null) { pointerId = -1, delta = new Vector2(30, 0) };
            zoom.OnPointerDown(drag);
            zoom.OnDrag(drag);
            zoom.OnEndDrag(drag);
            // One down-drag-end sequence must move the content by exactly the drag's x delta.
            Assert.Equal(30f, content.localPosition.x);
        }

        [Fact]
        public void LocationDetails_AreReportedViewed_AndListTheCharactersRelatedToTheLocation()
        {
            var container = SignedIn(_server, NewUser("detail"));
            var locations = container.Resolve<MapLocationRepository>();
            Until(() => locations.GetLocationById(601) != null && container.Resolve<CharacterRepository>().GetCharacterById(202) != null);
            var scene = OpenApp<MapsAppInstaller>(container, container.Resolve<AllSeldeTra>().MapsApp);
            var viewed = new List<uint>();
            container.Resolve<MapLocationDetailsViewedSignal>().Event += l => viewed.Add(l.Id);

            In<MapsMainView>(scene).ShowMapLocationDetailPage(locations.GetLocationById(601));
            // Checked without ticking: the viewed signal must fire within the
            // ShowMapLocationDetailPage call itself.
            Assert.Equal(new[] { 601u }, viewed);
            Assert.Equal("The old harbour", Get<TMP_Text>(In<MapLocationDetailView>(scene), "_locationDescription").text);
            // Location 601 has one related character.
            Assert.Single(In<RelatedContactsListView>(scene).GetComponentsInChildren<ContactRelatedView>());
        }

        [Fact]
        public void StreetView_VisitIsToldTheServer_AndFindingTheActiveJobsItemThereCompletesItsTask()
        {
            var container = SignedIn(_server, NewUser("street"));
            var locations = container.Resolve<MapLocationRepository>();
            var jobs = container.Resolve<PlayerJobRepository>();
            Until(() => locations.GetLocationById(601) != null && jobs.GetPlayerJobById(702) != null);
            // Starts job 702 through the app's own controller and waits for the server, so it is
            // the active job when the street view opens.
            Settle(container.Resolve<SeldeTra.ForHireApp.PlayerJobController>().StartJob(jobs.GetPlayerJobById(702)));
            var scene = OpenApp<MapsAppInstaller>(container, container.Resolve<AllSeldeTra>().MapsApp);
            // The server's live record for this player, read again in the Until below as the
            // client reports progress.
            var me = _server.Player(container.Resolve<BackendService>().AuthToken).Me;

            In<MapsMainView>(scene).ShowStreetView(locations.GetLocationById(601));
            // Waits both for the visit report and for the job's item to be placed in the street
            // view.
            Until(() => Seen(container, "map_location").Contains(601) && scene.GetComponentsInChildren<StreetViewItem>().Any());
            Assert.Contains(601u, Seen(container, "map_location"));
            Assert.Equal(2, scene.GetComponentsInChildren<StreetViewPart>().Length);

            // An update of the active job's content re-places its item instead of adding a second one.
            container.Resolve<Common.User.ContentUpdatedSignal.Trigger>().Fire(702);
            // One tick to handle the update; exactly one item must remain afterwards.
            EngineHost.Tick();
            Assert.Single(scene.GetComponentsInChildren<StreetViewItem>());

            // Exploring was the job's task; the next one is the key hidden here.
            var key = scene.GetComponentsInChildren<StreetViewItem>().Single();
            // The key sits at anchored position (140, -60) in the street view.
            Assert.Equal(new Vector2(140, -60), key.GetComponent<RectTransform>().anchoredPosition);
            key.OnPointerClick(null);
            // Waits until the server's only active job has moved on to task 2. Single also fails
            // if the job count changed.
            Until(() => me.jobs.active.Single().nr == 2);
            Assert.Equal(2, me.jobs.active.Single().nr);
        }
    }
}
