/*
 * Checks that player state follows the stub server: PlayerController mirrors the signed-in player
 * and then the events in later answers, and CooldownController keeps cooldowns across a restart
 * but not across accounts. Each test starts a new device and server; SignedIn with a NewUser
 * registers an account, and without one it restarts with the stored session.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.User;
using GalnoRex;
using SeldeTra.Stubs.GameServer;
using UnityEngine;
using Xunit;
using static SeldeTra.Tests.App;

namespace SeldeTra.Tests.Data
{
    public class PlayerTests : IDisposable
    {
        private readonly GameServer _server = new GameServer(0);

        public PlayerTests()
        {
            NewDevice();
            _server.Start();
        }

        public void Dispose()
        {
            Stop();
            _server.Dispose();
        }

        [Fact]
        public void PlayerController_ReflectsMe_ThenTheEventsOfLaterAnswers()
        {
            var container = App.Start(_server);
            var updates = 0;
            // Subscribed on the container from App.Start and passed into SignedIn, so updates
            // raised during sign-in are counted.
            container.Resolve<PlayerUpdatedSignal>().Event += () => updates++;
            container = SignedIn(_server, NewUser("buyer"), container);
            var player = container.Resolve<PlayerController>();
            var backend = container.Resolve<BackendService>();
            var me = _server.Player(backend.AuthToken).Me;
            Assert.Equal(me.credits, player.GetCredits());
            Assert.Equal(1, player.GetLevel());
            var rank = player.GetRankInfo().Rank;
            Assert.True(updates > 0);

            // Buying a sword: its answer's credits and swordUnlock events reach the state.
            Settle(backend.BuySword(102));
            Assert.Equal(me.credits, player.GetCredits());
            Assert.Equal(2, player.GetLevel());
            Assert.True(player.GetRankInfo().Rank > rank, "the rank rises with the level");
        }

        [Fact]
        public void Cooldown_SetBeforeARestart_StillRunsAfterIt()
        {
            var container = SignedIn(_server, NewUser("cooler"));
            var cooldowns = container.Resolve<CooldownController>();
            cooldowns.SetCooldown(7, 3600);
            cooldowns.SetCooldown(8, 2);

            // The restart: the world and the context go, a new controller reads the same profile at the stored session's login.
            container = SignedIn(_server);
            cooldowns = container.Resolve<CooldownController>();
            var ready = new List<uint>();
            container.Resolve<CooldownReadySignal>().Event += ready.Add;
            // The lower bound leaves up to ten seconds for time spent on the restart.
            Assert.InRange(cooldowns.GetDuration(7), 3590, 3600);
            Assert.InRange(cooldowns.GetDuration(8), 0, 2);
            // 200 ticks of 1/30 s is about 6.7 seconds: long enough for cooldown 8 (2 s) to end,
            // far short of 7 (3600 s), so only 8 is signalled.
            for (var i = 0; i < 200; i++) EngineHost.Tick(1f / 30);
            Assert.Equal(new[] { 8u }, ready);

            // Another account, registered after logging out, has its own profile.
            container.Resolve<LoginController>().Logout();
            Assert.Equal(0, SignedIn(_server, NewUser("other")).Resolve<CooldownController>().GetDuration(7));
        }
    }
}
