/*
 * Keeps the client's copy of the player's server state current and answers questions about it.
 * SyncPlayerState replaces the whole State held by Player with a fresh profile and also reloads
 * the display name. The constructor subscribes one handler to each of many event signals, and
 * these handlers patch that same State in place: credits, unlocks, swords, chests, upgrades, jobs,
 * time games, community games, daily reward, stories, trophies and achievements. After most
 * changes the handlers fire ContentUpdatedSignal with the affected id or PlayerUpdatedSignal so
 * views can refresh. The queries and handlers dereference State and its lists without null checks,
 * apart from a few guarded queries, so PlayerState must be set before they run.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex;
using static GalnoRex.EventsResponseVO.Event;
using static GalnoRex.MeResponseVO;
using static GalnoRex.MeResponseVO.State;
using static GalnoRex.MeResponseVO.State.Jobs;
using static GalnoRex.MeResponseVO.State.TimeGames;
using GalnoRex.Signals;
using Common.Signals;
using RSG;
using Dalton;
using UnityEngine;
using Zenject;
using Dalton.Response;

namespace Common.User
{
    public class PlayerController
    {
        /// <summary>
        /// Holds both PlayerState and Name; every read and write in this class goes through it, so
        /// replacing PlayerState changes what all methods see.
        /// </summary>
        private readonly Player _player;
        private readonly PlayerRank _playerRank;
        private readonly BackendService _backendService;
        private readonly DaltonService _daltonService;

        /// <summary>
        /// The content trigger is always fired with the id of the item that changed, while the
        /// player trigger carries no arguments and signals a general profile change.
        /// </summary>
        private readonly ContentUpdatedSignal.Trigger _contentUpdatedTrigger;
        private readonly PlayerUpdatedSignal.Trigger _playerUpdatedTrigger;
        private readonly PlayerJobStartedSignal.Trigger _playerJobStartedTrigger;
        private readonly PlayerJobCompletedSignal.Trigger _playerJobCompletedTrigger;
        private readonly AdventureJobStartedSignal.Trigger _adventureJobStartedTrigger;
        private readonly AdventureJobCompletedSignal.Trigger _adventureJobCompletedTrigger;
        private readonly DailyRewardEventSignal _dailyRewardEventSignal;
        /// <summary>
        /// Receives each community game's duration whenever one starts or is shortened.
        /// </summary>
        private readonly CooldownController _cooldownController;

        /// <summary>
        /// Zenject calls this constructor. The event signals are used only to attach handlers
        /// below, so every handler is live from construction on, even before the first
        /// SyncPlayerState has filled the state.
        /// </summary>
        [Inject]
        public PlayerController(Player player,
                                PlayerRank playerRank,
                                BackendService backendService,
                                DaltonService daltonService,
                                CooldownController cooldownController,
                                ContentUpdatedSignal.Trigger contentUpdatedTrigger,
                                PlayerUpdatedSignal.Trigger playerUpdatedTrigger,
                                PlayerJobStartedSignal.Trigger playerJobStartedTrigger,
                                PlayerJobCompletedSignal.Trigger playerJobCompletedTrigger,
                                AdventureJobStartedSignal.Trigger adventureJobStartedTrigger,
                                AdventureJobCompletedSignal.Trigger adventureJobCompletedTrigger,
                                CreditsEventSignal creditsEventSignal,
                                ContentItemUnlockEventSignal contentItemUnlockEventSignal,
                                RewardCollectionUpgradeSignal rewardCollectionUpgradeSignal,
                                SwordUnlockEventSignal swordUnlockEventSignal,
                                RewardCollectionSignal rewardCollectionSignal,
                                JobStartedEventSignal jobStartedEventSignal,
                                JobCompletedEventSignal jobCompletedEventSignal,
                                JobCompletedTaskEventSignal jobCompletedTaskEventSignal,
                                JobStoppedEventSignal jobStoppedEventSignal,
                                TimeGameStartedEventSignal timeGameStartedEventSignal,
                                TimeGameCompletedEventSignal timeGameCompletedEventSignal,
                                TimeGameShortenedEventSignal timeGameShortenedEventSignal,
                                TimeGameStoppedEventSignal timeGameStoppedEventSignal,
                                CommunityGameStartedEventSignal communityGameStartedEventSignal,
                                CommunityGameCompletedEventSignal communityGameCompletedEventSignal,
                                CommunityGameShortenedEventSignal communityGameShortenedEventSignal,
                                DailyRewardEventSignal dailyRewardEventSignal,
                                StoryCreatedEventSignal storyCreatedEventSignal,
                                TrophyEventSignal trophyEventSignal,
                                AchievementEventSignal achievementEventSignal)
        {
            _player = player;
            _playerRank = playerRank;
            _backendService = backendService;
            _daltonService = daltonService;
            _cooldownController = cooldownController;

            _contentUpdatedTrigger = contentUpdatedTrigger;
            _playerUpdatedTrigger = playerUpdatedTrigger;
            _playerJobStartedTrigger = playerJobStartedTrigger;
            _playerJobCompletedTrigger = playerJobCompletedTrigger;
            _adventureJobStartedTrigger = adventureJobStartedTrigger;
            _adventureJobCompletedTrigger = adventureJobCompletedTrigger;
            _dailyRewardEventSignal = dailyRewardEventSignal;

            creditsEventSignal.Event += HandleCreditsEvent;
            contentItemUnlockEventSignal.Event += HandleContentItemUnlockEvent;
            swordUnlockEventSignal.Event += HandleSwordUnlockEvent;
            rewardCollectionUpgradeSignal.Event += HandleRewardCollectionUpgradeEvent;
            rewardCollectionSignal.Event += HandleRewardCollectionEvent;
            jobStartedEventSignal.Event += HandleJobStartedEvent;
            jobCompletedEventSignal.Event += HandleJobCompletedEvent;
            jobCompletedTaskEventSignal.Event += HandleJobCompletedTaskEvent;
            jobStoppedEventSignal.Event += HandleJobStoppedEvent;
            timeGameStartedEventSignal.Event += HandleTimeGameStartedEvent;
            timeGameCompletedEventSignal.Event += HandleTimeGameCompletedEvent;
            timeGameShortenedEventSignal.Event += HandleTimeGameShortenedEvent;
            timeGameStoppedEventSignal.Event += HandleTimeGameStoppedEvent;
            communityGameStartedEventSignal.Event += HandleCommunityGameStartedEvent;
            communityGameCompletedEventSignal.Event += HandleCommunityGameCompletedEvent;
            communityGameShortenedEventSignal.Event += HandleCommunityGameShortenedEvent;
            dailyRewardEventSignal.Event += HandleDailyRewardEvent;
            storyCreatedEventSignal.Event += HandleStoryCreatedEvent;
            trophyEventSignal.Event += HandleTrophyAddedEvent;
            achievementEventSignal.Event += HandleAchievementAddedEvent;
        }

        /// <summary>
        /// Looked up on every access rather than cached, so after HandleMeResponse swaps in a new
        /// State all later reads and handler writes use the new object.
        /// </summary>
        private State _playerState { get { return _player.PlayerState; } }

        /// <summary>
        /// Runs the profile and display-name requests in parallel and returns a promise for both.
        /// Each request fires PlayerUpdated on its own success, so listeners can see two updates
        /// for one sync.
        /// </summary>
        public IPromise SyncPlayerState()
        {
            // The Me response replaces the entire State, dropping any changes that events had
            // applied to the old object.
            var getProfile = _backendService.Me()
                                            .Then(me => HandleMeResponse(me));
            getProfile.Done(() => { _playerUpdatedTrigger.Fire(); }, e => Debug.LogFormat("Error gettig me state: {0}", e));
            // Independent of the profile request above; a failure here does not stop the profile
            // from being applied.
            var getDisplayName = _daltonService.GetDisplayName()
                                         .Then(displayName => HandleDaltonNameResponse(displayName));

            getDisplayName.Done(() => { _playerUpdatedTrigger.Fire(); }, e => Debug.LogFormat("Error gettig display name: {0}\n\n{1}", e, e.StackTrace));
            // The combined promise settles only after both the profile and the display name
            // requests finish, and rejects when either fails.
            var promise = RSG.Promise.All(getProfile,getDisplayName);
            // Catch only logs; the method returns the combined promise itself, not the Catch
            // result, so callers still see the rejection.
            promise.Catch(e => Debug.Log("Error syncing player state!"));
            return promise;
        }

        /// <summary>
        /// Unlocked means either not flagged Locked or listed in the unlocks; for example a locked
        /// item with Id 7 counts once a ContentItemUnlock or SwordUnlock event for id 7 has added 7
        /// there.
        /// </summary>
        public bool IsItemUnlocked(GalnoRex.Content.IContentItem item)
        {
            return !item.Locked || _playerState.GetUnlocks().Contains(item.Id);
        }

        public bool IsTrophyUnlocked(uint trophyId)
        {
            return _playerState.trophies.Contains(trophyId);
        }

        public bool IsAchievementUnlocked(uint achievementId)
        {
            return _playerState.achievements.Contains(achievementId);
        }

        /// <summary>
        /// Gathers every combination string recorded under this story id and matches with ==, which
        /// is an exact, case-sensitive string comparison.
        /// </summary>
        public bool IsVideoCombinationRewarded(uint videoId, string combination)
        {
            return _playerState.storyCombinations.Where(sc => sc.id == videoId)
                                                 .SelectMany(sc => sc.combinations)
                                                 .Any(c => c == combination);
        }

        /// <summary>
        /// A null dailyReward means not eligible. Otherwise either field being zero qualifies: id 5
        /// with duration 0 is eligible, id 5 with duration 3600 is not.
        /// </summary>
        public bool IsEligibleForDailyReward()
        {
            return _playerState.dailyReward != null && (_playerState.dailyReward.duration == 0 || _playerState.dailyReward.id == 0);
        }

        /// <summary>
        /// Assumes dailyReward is non-null, as it is once IsEligibleForDailyReward returned true or
        /// a daily reward event has arrived; the next two getters carry the same precondition.
        /// </summary>
        public int GetDailyRewardStep()
        {
            return _playerState.dailyReward.step;
        }

        public uint GetDailyRewardId()
        {
            return _playerState.dailyReward.id;
        }

        /// <summary>
        /// HandleDailyRewardEvent sets id, duration and step but not count, so this keeps the value
        /// from the last full sync.
        /// </summary>
        public int GetDailyRewardCount()
        {
            return _playerState.dailyReward.count;
        }

        public int GetCredits()
        {
            return _playerState.credits;
        }

        /// <summary>
        /// Converts the sword's xp into a level through XpUtils; a sword the player does not own is
        /// looked up as xp 1.
        /// </summary>
        public float GetLevelOfSword(uint id)
        {
            return XpUtils.SwordLevelFromXp(GetXpOfSword(id));
        }

        /// <summary>
        /// Returns 1, not 0, for a sword id the player does not own.
        /// </summary>
        public int GetXpOfSword(uint id)
        {
            var sword = _playerState.swords.FirstOrDefault(sword2 => sword2.id == id);
            return sword == null ? 1 : sword.xp;
        }

        public string GetDisplayName()
        {
            return _player.Name;
        }

        public bool HasDisplayName()
        {
            return !string.IsNullOrEmpty(_player.Name);
        }

        /// <summary>
        /// Sends the candidate names to the service and resolves with the displayName the service
        /// returned; only after success is that name stored and PlayerUpdated fired, and the caller
        /// receives the same string.
        /// </summary>
        public IPromise<string> SetDisplayName(List<string> names)
        {
           var promise = _daltonService.SetDisplayName(names).Then(r => r.displayName);
            promise.Done(name =>
                {
                    _player.Name = name;
                    _playerUpdatedTrigger.Fire();
                });
            return promise;
        }

        /// <summary>
        /// Passes the summed sword levels from GetLevel, not any xp total.
        /// </summary>
        public PlayerRank.Info GetRankInfo()
        {
            return _playerRank.GetRankInfoFromXP(GetLevel());
        }

        /// <summary>
        /// Each sword's level is truncated to an int before summing, so levels 2.7 and 1.4 give 2 +
        /// 1 = 3.
        /// </summary>
        public int GetLevel()
        {
            return _playerState.swords.Sum((s) => (int) XpUtils.SwordLevelFromXp(s.xp));
        }

        /// <summary>
        /// Deferred LINQ query over the live list: it is evaluated on each enumeration and skips
        /// collections whose amount is zero or less.
        /// </summary>
        public IEnumerable<RewardCollection> GetPendingChests()
        {
            return _playerState.rewardCollections.Where(c => c.amount > 0);
        }

        /// <summary>
        /// Only levels 2 and 3 hold spray paints; any other level returns 0 without a lookup, and a
        /// level with no upgrade entry also gives 0.
        /// </summary>
        public int GetSprayPaints(int level)
        {
            if (level <= 1 || level > 3)
            {
                return 0;
            }

            Upgrade upgrade = _playerState.upgrades.FirstOrDefault(u => u.level == level);

            return upgrade != null ? upgrade.amount : 0;
        }

        public int GetSilverSprayPaints()
        {
            return GetSprayPaints(2);
        }

        public int GetGoldSprayPaints()
        {
            return GetSprayPaints(3);
        }

        /// <summary>
        /// Both null checks give an empty sequence; otherwise the state's own list is returned, so
        /// later events show through it.
        /// </summary>
        public IEnumerable<ActiveJob> GetActiveJobs()
        {
            if (_playerState.jobs == null)
            {
                return Enumerable.Empty<ActiveJob>();
            }

            if (_playerState.jobs.active == null)
            {
                return Enumerable.Empty<ActiveJob>();
            }

            return _playerState.jobs.active;
        }

        /// <summary>
        /// Drops the job from the local state at once, without asking the server.
        /// </summary>
        public void CancelJobImmediate(uint jobId)
        {
            // Unlike GetActiveJobs this assumes jobs and its active list exist. Every entry with
            // the id is removed, and the content trigger fires even if none matched; PlayerUpdated
            // is not fired.
            _playerState.jobs.active.RemoveAll(j => j.id == jobId);
            _contentUpdatedTrigger.Fire(jobId);
        }

        public IEnumerable<uint> GetCompletedJobs()
        {
            // No null guard here, unlike GetActiveJobs.
            return _playerState.jobs.completed;
        }

        public bool IsJobActive(uint jobId)
        {
            return _playerState.jobs.active.Any(j => j.id == jobId);
        }

        public CommunityGame GetCommunityGameOfId(uint id)
        {
            // Returns null when the player has no community game with this id.
            return _playerState.communityGames.FirstOrDefault(game => game.id == id);
        }

        public IEnumerable<CommunityGame> GetAllCommunityGames()
        {
            return _playerState.communityGames;
        }

        /// <summary>
        /// Same null handling as GetActiveJobs: missing containers give an empty sequence.
        /// </summary>
        public IEnumerable<ActiveTimeGame> GetActiveTimeGames()
        {
            if (_playerState.timeGames == null)
            {
                return Enumerable.Empty<ActiveTimeGame>();
            }

            if (_playerState.timeGames.active == null)
            {
                return Enumerable.Empty<ActiveTimeGame>();
            }

            return _playerState.timeGames.active;
        }

        /// <summary>
        /// Drops the time game from the local state at once, without asking the server.
        /// </summary>
        public void CancelTimeGameImmediate(uint timeGameId)
        {
            // Assumes timeGames and its active list exist; removes every match and fires the
            // content trigger regardless.
            _playerState.timeGames.active.RemoveAll(g => g.id == timeGameId);
            _contentUpdatedTrigger.Fire(timeGameId);
        }

        public IEnumerable<uint> GetCompletedTimeGames()
        {
            return _playerState.timeGames.completed;
        }

        public override string ToString()
        {
            // Needs jobs and its completed list to be non-null. Index 4 appears twice, so the
            // completed job list is printed after the level as well as at the end.
            return string.Format(
                "<Player level {0}({4}), credits {1}, unlocks {2}, swords {3}, jobs {4}>",
                _playerState.level,
                _playerState.credits,
                _playerState.GetUnlocks().ToNiceString(),
                _playerState.swords.Count,
                _playerState.jobs.completed.ToNiceString()
            );
        }

        private IPromise HandleMeResponse(MeResponseVO me)
        {
            // Swaps in the server's state object wholesale; the resolved promise lets this run
            // inside the Then chain of SyncPlayerState.
            _player.PlayerState = me.state;
            return RSG.Promise.Resolved();
        }

        private IPromise HandleDaltonNameResponse(DisplayNameResponseVO displayName)
        {
            // Stores the name exactly as returned; HasDisplayName treats null or empty as having
            // none.
            _player.Name = displayName.displayName;
            return RSG.Promise.Resolved();
        }

        /// <summary>
        /// Shared by content and sword unlocks: records the id, then fires both triggers so item
        /// views and profile views refresh.
        /// </summary>
        private void UnlockContentItem(uint id)
        {
            _playerState.GetUnlocks().Add(id);
            _contentUpdatedTrigger.Fire(id);
            _playerUpdatedTrigger.Fire();
        }

        private void HandleContentItemUnlockEvent(ContentItemUnlockData unlockData)
        {
            UnlockContentItem(unlockData.contentItemId);
        }

        private void HandleCreditsEvent(CreditsData credits)
        {
            // Adds the event amount to the running total, for example 100 credits plus an event
            // amount of 25 gives 125.
            _playerState.credits += credits.amount;
            _playerUpdatedTrigger.Fire();
        }

        /// <summary>
        /// An owned sword gains the event amount as xp; an unknown sword is created with that
        /// amount as its xp. Either way its id is then unlocked as a content item, which also fires
        /// both triggers.
        /// </summary>
        private void HandleSwordUnlockEvent(SwordUnlockData swordData)
        {
            Sword sword = _playerState.swords.FirstOrDefault(s => s.id == swordData.swordId);

            if (sword != null)
            {
                sword.xp += swordData.amount;
            }
            else
            {
                _playerState.swords.Add(new Sword() {id = swordData.swordId, xp = swordData.amount});
            }
            UnlockContentItem(swordData.swordId);
        }

        /// <summary>
        /// A collection seen for the first time is created with the event's level; later events
        /// only add to amount and never change the level. No trigger is fired here.
        /// </summary>
        private void HandleRewardCollectionEvent(RewardCollectionData rewardData)
        {
            RewardCollection rewardCollection =
                _playerState.rewardCollections.FirstOrDefault(c => c.id == rewardData.rewardCollectionId);

            if (rewardCollection == null)
            {
                rewardCollection = new RewardCollection() {id = rewardData.rewardCollectionId, level = rewardData.level};
                _playerState.rewardCollections.Add(rewardCollection);
            }

            // For example amount 0 plus an event amount of 2 gives 2, and the collection then
            // appears in GetPendingChests.
            rewardCollection.amount += rewardData.amount;
        }

        /// <summary>
        /// Upgrades are keyed by level, which is what GetSprayPaints looks up; amounts accumulate
        /// and no trigger is fired.
        /// </summary>
        private void HandleRewardCollectionUpgradeEvent(RewardCollectionUpgradeData upgradeData)
        {
            Upgrade upgrade =
                _playerState.upgrades.FirstOrDefault(u => u.level == upgradeData.level);

            if (upgrade != null)
            {
                upgrade.amount += upgradeData.amount;
            }
            else
            {
                _playerState.upgrades.Add(new Upgrade() { amount = upgradeData.amount, level = upgradeData.level });
            }
        }

        /// <summary>
        /// A new job starts at task 0; the content trigger fires before the job-started trigger.
        /// </summary>
        private void HandleJobStartedEvent(JobStartedData jobData)
        {
            //Create new ActiveJob
            _playerState.jobs.active.Add(new ActiveJob()
            {
                id = jobData.jobId,
                nr = 0 //Indices in server are starting at 0
            });
            _contentUpdatedTrigger.Fire(jobData.jobId);
            _playerJobStartedTrigger.Fire(jobData.jobId);
        }

        /// <summary>
        /// The job moves to the completed list only if it was active, but both triggers fire even
        /// when it was not.
        /// </summary>
        private void HandleJobCompletedEvent(JobCompletedData jobData)
        {
            //Find and remove ActiveJob
            ActiveJob activeJob =
                _playerState.jobs.active.FirstOrDefault(g => g.id == jobData.jobId);

            if (activeJob != null)
            {
                _playerState.jobs.active.Remove(activeJob);
                _playerState.jobs.completed.Add(jobData.jobId);
            }
            _contentUpdatedTrigger.Fire(jobData.jobId);
            _playerJobCompletedTrigger.Fire(jobData.jobId);
        }

        /// <summary>
        /// Overwrites the task number with the server's value instead of incrementing it.
        /// </summary>
        private void HandleJobCompletedTaskEvent(JobCompletedTaskData taskData)
        {
            ActiveJob activeJob =
                _playerState.jobs.active.FirstOrDefault(g => g.id == taskData.jobId);

            if (activeJob != null)
            {
                activeJob.nr = taskData.task;
            }
            _contentUpdatedTrigger.Fire(taskData.jobId);
        }

        /// <summary>
        /// A stopped job is removed without being recorded as completed.
        /// </summary>
        private void HandleJobStoppedEvent(JobStoppedData jobData)
        {
            ActiveJob activeJob =
                _playerState.jobs.active.FirstOrDefault(g => g.id == jobData.jobId);

            if (activeJob != null)
            {
                _playerState.jobs.active.Remove(activeJob);
            }

            _contentUpdatedTrigger.Fire(jobData.jobId);
        }

        /// <summary>
        /// Stores the duration from the event; the start is also reported through the adventure job
        /// trigger.
        /// </summary>
        private void HandleTimeGameStartedEvent(TimeGameStartedData gameData)
        {
            //Create new ActiveTimeGame
            _playerState.timeGames.active.Add(new ActiveTimeGame()
            {
                id = gameData.timeGameId,
                duration = gameData.duration
            });
            _contentUpdatedTrigger.Fire(gameData.timeGameId);
            _adventureJobStartedTrigger.Fire(gameData.timeGameId);
        }

        /// <summary>
        /// As with jobs, the id reaches the completed list only if the game was active, while both
        /// triggers fire in any case.
        /// </summary>
        private void HandleTimeGameCompletedEvent(TimeGameCompletedData gameData)
        {
            //Find and remove active ActiveTimeGame
            ActiveTimeGame activeTimeGame =
                _playerState.timeGames.active.FirstOrDefault(g => g.id == gameData.timeGameId);

            if (activeTimeGame != null)
            {
                _playerState.timeGames.active.Remove(activeTimeGame);
                _playerState.timeGames.completed.Add(activeTimeGame.id);
            }

            _contentUpdatedTrigger.Fire(gameData.timeGameId);
            _adventureJobCompletedTrigger.Fire(gameData.timeGameId);
        }

        /// <summary>
        /// Replaces the stored duration with the new value from the event rather than subtracting
        /// from it.
        /// </summary>
        private void HandleTimeGameShortenedEvent(TimeGameShortenedData shortenData)
        {
            //Find ActiveTimeGame
            ActiveTimeGame activeTimeGame =
                _playerState.timeGames.active.FirstOrDefault(g => g.id == shortenData.timeGameId);

            if (activeTimeGame != null)
            {
                activeTimeGame.duration = shortenData.duration;
            }

            _contentUpdatedTrigger.Fire(shortenData.timeGameId);
        }

        /// <summary>
        /// Removes the game without recording it as completed.
        /// </summary>
        private void HandleTimeGameStoppedEvent(TimeGameStoppedData gameData)
        {
            //Find and remove active ActiveTimeGame
            ActiveTimeGame activeTimeGame =
                _playerState.timeGames.active.FirstOrDefault(g => g.id == gameData.timeGameId);

            if (activeTimeGame != null)
            {
                _playerState.timeGames.active.Remove(activeTimeGame);
            }

            _contentUpdatedTrigger.Fire(gameData.timeGameId);
        }

        /// <summary>
        /// A repeat start updates the existing entry in place, for example plays 3 becomes 4, and
        /// resets timesShortened; a first start creates the entry with plays 1. Both paths restart
        /// the cooldown with the new duration.
        /// </summary>
        private void HandleCommunityGameStartedEvent(CommunityGameStartedData gameData)
        {
            if (_playerState.communityGames.Exists(g => g.id == gameData.communityGameId))
            {
                //Update an existing CommunityGame
                CommunityGame game =
                    _playerState.communityGames.First(g => g.id == gameData.communityGameId);

                if (game != null)
                {
                    game.duration = gameData.duration;
                    game.plays++;
                    game.timesShortened = 0;
                    game.score = gameData.score;
                    _cooldownController.SetCooldown(gameData.communityGameId, gameData.duration);
                }
                else
                {
                    Debug.LogWarning("HandleCommunityGameStartedEvent::Something went wrong");
                }
            }
            else
            {
                //Create new CommunityGame
                _playerState.communityGames.Add(new CommunityGame()
                {
                    id = gameData.communityGameId,
                    duration = gameData.duration,
                    plays = 1, //It's the first play of the game
                    score = gameData.score,
                    timesShortened = 0
                });
                _cooldownController.SetCooldown(gameData.communityGameId, gameData.duration);
            }
            // Fires for both the update and the create path.
            _contentUpdatedTrigger.Fire(gameData.communityGameId);
        }

        /// <summary>
        /// Completion removes the community game entirely, and the trigger fires only when the game
        /// was found, unlike jobs and time games.
        /// </summary>
        private void HandleCommunityGameCompletedEvent(CommunityGameCompletedData gameData)
        {
            //Find and remove active CommunityGame
            CommunityGame game =
                _playerState.communityGames.FirstOrDefault(g => g.id == gameData.communityGameId);

            if (game != null)
            {
                _playerState.communityGames.Remove(game);
                _contentUpdatedTrigger.Fire(gameData.communityGameId);
            }
        }

        /// <summary>
        /// Updates both the stored duration and the cooldown, and fires only when the game exists.
        /// </summary>
        private void HandleCommunityGameShortenedEvent(CommunityGameShortenedData shortenData)
        {
            //Find CommunityGame
            CommunityGame game =
                _playerState.communityGames.FirstOrDefault(g => g.id == shortenData.communityGameId);

            if (game != null)
            {
                game.duration = shortenData.duration;

                _cooldownController.SetCooldown(shortenData.communityGameId, shortenData.duration);
                _contentUpdatedTrigger.Fire(shortenData.communityGameId);
            }
        }

        /// <summary>
        /// Creates the daily reward on first use. The new id and duration then decide
        /// IsEligibleForDailyReward, for example an event with duration 0 makes the player eligible
        /// again.
        /// </summary>
        private void HandleDailyRewardEvent(DailyRewardData dailyRewardData)
        {
            DailyReward daily = _playerState.dailyReward;
            if (daily == null)
            {
                daily = new DailyReward();
                _playerState.dailyReward = daily;
            }

            daily.id = dailyRewardData.dailyRewardId;
            daily.duration = dailyRewardData.duration;
            daily.step = dailyRewardData.nextStep;
            _playerUpdatedTrigger.Fire();
        }

        /// <summary>
        /// Keeps one entry per story id and adds each combination string only once; PlayerUpdated
        /// fires only when a new combination was actually added.
        /// </summary>
        private void HandleStoryCreatedEvent(StoryCombinationData storyCombinationData)
        {
            StoryCombination combination =
                _playerState.storyCombinations.FirstOrDefault(c => c.id == storyCombinationData.storyId);

            if (combination == null)
            {
                combination = new StoryCombination();
                combination.id = storyCombinationData.storyId;
                _playerState.storyCombinations.Add(combination);
            }

            if (!combination.combinations.Any(c => c == storyCombinationData.combination))
            {
                combination.combinations.Add(storyCombinationData.combination);
                _playerUpdatedTrigger.Fire();
            }
        }

        /// <summary>
        /// Duplicates are only logged; neither this nor the achievement handler fires any trigger.
        /// </summary>
        private void HandleTrophyAddedEvent(TrophyData trophyData)
        {
            if (_playerState.trophies.Contains(trophyData.trophy_id))
            {
                Debug.LogWarning("Trophy already added to completed TrophyList");
            }
            else
            {
                _playerState.trophies.Add(trophyData.trophy_id);
            }
        }

        /// <summary>
        /// Same duplicate handling as trophies, using the achievements list that
        /// IsAchievementUnlocked reads.
        /// </summary>
        private void HandleAchievementAddedEvent(AchievementData trophyData)
        {
            if (_playerState.achievements.Contains(trophyData.achievement_id))
            {
                Debug.LogWarning("Achievement already added to completed AchievementList");
            }
            else
            {
                _playerState.achievements.Add(trophyData.achievement_id);
            }
        }
    }
}
