/*
 * Reports game activity to analytics through ADBMobile by listening to many game signals. The
 * constructor builds shared default context data and subscribes one handler per signal, and
 * Dispose detaches them all. Each handler builds its own dictionary, mostly via
 * GetSectionDictionary, and adds event-specific keys. It then hands the dictionary to TrackState,
 * TrackAction or TrackEvent, which add orientation and flags and send it unless running in the
 * Unity editor. Page views record the current page in _currentPage, which later video events read,
 * so the order of signals affects what is sent.
 */
using System;
using System.Collections.Generic;

using Zenject;
using UnityEngine;

using Common.Signals;
using Common.Content;
using Common.Repositories;
using Common.User;

using CalvaVan.Utils;


using static GalnoRex.EventsResponseVO.Event;
using GalnoRex.Signals;
using com.adobe.mobile;

namespace Miteza.Analytics
{
	/// <summary>
	/// Zenject builds this through the [Inject] constructor. Dispose is its only public method, so
	/// all its work runs inside signal handlers.
	/// </summary>
	public sealed class AnalyticsController : IDisposable
	{
		/// <summary>
		/// Base context data copied into every outgoing dictionary. It is filled once in the
		/// constructor and only read afterwards, because each handler builds its own copy with new
		/// Dictionary&lt;string, object&gt;(_defaultDictionary).
		/// </summary>
		readonly Dictionary<string, object> _defaultDictionary;

		readonly PlayerController _playerController;
		readonly AppDidInitializeSignal _appDidInitializeSignal;
		readonly AppPageSignal _appPageSignal;
		readonly SeldeTra.SwordDetailsViewedSignal _swordDetailsViewedSignal;
		readonly SeldeTra.CharacterDetailsViewedSignal _characterDetailsViewedSignal;
		readonly InteractionSignal _interactionSignal;
		/// <summary>
		/// GetJobDictionary uses this to turn a job id into a name, and reads .Name on the result
		/// directly, so the id must resolve to a job.
		/// </summary>
		readonly PlayerJobRepository _playerJobRepository;
		readonly JobStartedEventSignal _jobStartedEventSignal;
		readonly JobStoppedEventSignal _jobStoppedEventSignal;
		readonly JobCompletedTaskEventSignal _jobCompletedTaskEventSignal;
		readonly JobCompletedEventSignal _jobCompletedEventSignal;
		/// <summary>
		/// GetTimeGameDictionary uses this the same way to turn a timeGameId into an adventure job
		/// name.
		/// </summary>
		readonly AdventureJobRepository _adventureJobRepository;
		readonly TimeGameStartedEventSignal _timeGameStartedEventSignal;
		readonly TimeGameStoppedEventSignal _timeGameStoppedEventSignal;
		readonly TimeGameShortenedEventSignal _timeGameShortenedEventSignal;
		readonly TimeGameCompletedEventSignal _timeGameCompletedEventSignal;
		readonly TrophyCompleteSignal _trophyCompleteSignal;
		readonly CommunityGameCompletedEventSignal _communityGameCompletedEventSignal;
		readonly CommunityGameShortenedEventSignal _communityGameShortenedEventSignal;
		readonly CommunityGameStartedEventSignal _communityGameStartedEventSignal;
		readonly SwordUpgradedSignal _swordUpgradedSignal;
		readonly SwordLevelledUpSignal _swordLeveledUpSignal;
		readonly SeldeTra.BuySwordSignal _buySwordSignal;
		readonly SeldeTra.BuyChestSignal _buyChestSignal;
		readonly SeldeTra.DailyRewardSelectedSignal _dailyRewardSelectedSignal;
		readonly SeldeTra.EpisodeVideoViewedSignal _episodeVideoViewedSignal;
		readonly SeldeTra.EpisodeVideoStartedSignal _episodeVideoStartedSignal;
		readonly SeldeTra.EpisodeVideoStoppedSignal _episodeVideoStoppedSignal;
		readonly SeldeTra.VlogVideoViewedSignal _vlogVideoViewedSignal;
		readonly SeldeTra.VlogVideoStartedSignal _vlogVideoStartedSignal;
		readonly SeldeTra.VlogVideoStoppedSignal _vlogVideoStoppedSignal;
		/// <summary>
		/// Joined with a colon to Application.version to form the sdkversion default value.
		/// </summary>
		const string ADOBE_SDK_VERSION = "4.10.0";
		/// <summary>
		/// Last state passed to TrackState. GetVideoDictionairy sends it as the page of a video, so
		/// it is null until the first page view and otherwise holds the most recent one.
		/// </summary>
		string _currentPage;
		SwordFilteredSearchSignal _swordFilteredSearchSignal;

		/// <summary>
		/// Every field is assigned and the defaults are built before SubscribeEvents runs, so no
		/// handler can see an unset field.
		/// </summary>
		[Inject]
		public AnalyticsController(
			PlayerController playerController,
			AppDidInitializeSignal appDidInitializeSignal,
			AppPageSignal appPageSignal,
			SeldeTra.SwordDetailsViewedSignal swordDetailsViewedSignal,
			SeldeTra.CharacterDetailsViewedSignal characterDetailsViewedSignal,
			InteractionSignal interactionSignal,
			PlayerJobRepository playerJobRepository,
			JobStartedEventSignal jobStartedEventSignal,
			JobStoppedEventSignal jobStoppedEventSignal,
			JobCompletedTaskEventSignal jobCompletedTaskEventSignal,
			JobCompletedEventSignal jobCompletedEventSignal,
			AdventureJobRepository adventureJobRepository,
			TimeGameStartedEventSignal timeGameStartedEventSignal,
			TimeGameStoppedEventSignal timeGameStoppedEventSignal,
			TimeGameShortenedEventSignal timeGameShortenedEventSignal,
			TimeGameCompletedEventSignal timeGameCompletedEventSignal,
			TrophyCompleteSignal trophyCompleteSignal,
			CommunityGameCompletedEventSignal communityGameCompletedEventSignal,
			CommunityGameShortenedEventSignal communityGameShortenedEventSignal,
			CommunityGameStartedEventSignal communityGameStartedEventSignal,
			SwordUpgradedSignal swordUpgradedSignal,
			SwordLevelledUpSignal swordLeveledUpSignal,
			SeldeTra.BuySwordSignal buySwordSignal,
			SeldeTra.BuyChestSignal buyChestSignal,
			SeldeTra.DailyRewardSelectedSignal dailyRewardSelectedSignal,
			SeldeTra.EpisodeVideoViewedSignal episodeVideoViewedSignal,
			SeldeTra.EpisodeVideoStartedSignal episodeVideoStartedSignal,
			SeldeTra.EpisodeVideoStoppedSignal episodeVideoStoppedSignal,
			SeldeTra.VlogVideoViewedSignal vlogVideoViewedSignal,
			SeldeTra.VlogVideoStartedSignal vlogVideoStartedSignal,
			SeldeTra.VlogVideoStoppedSignal vlogVideoStoppedSignal,
			SwordFilteredSearchSignal swordFilteredSearchSignal
		)
		{
			_playerController = playerController;
			_appDidInitializeSignal = appDidInitializeSignal;
			_appPageSignal = appPageSignal;
			_swordDetailsViewedSignal = swordDetailsViewedSignal;
			_characterDetailsViewedSignal = characterDetailsViewedSignal;
			_interactionSignal = interactionSignal;
			_playerJobRepository = playerJobRepository;
			_jobStartedEventSignal = jobStartedEventSignal;
			_jobStoppedEventSignal = jobStoppedEventSignal;
			_jobCompletedTaskEventSignal = jobCompletedTaskEventSignal;
			_jobCompletedEventSignal = jobCompletedEventSignal;
			_adventureJobRepository = adventureJobRepository;
			_timeGameStartedEventSignal = timeGameStartedEventSignal;
			_timeGameStoppedEventSignal = timeGameStoppedEventSignal;
			_timeGameShortenedEventSignal = timeGameShortenedEventSignal;
			_timeGameCompletedEventSignal = timeGameCompletedEventSignal;
			_trophyCompleteSignal = trophyCompleteSignal;
			_communityGameCompletedEventSignal = communityGameCompletedEventSignal;
			_communityGameShortenedEventSignal = communityGameShortenedEventSignal;
			_communityGameStartedEventSignal = communityGameStartedEventSignal;
			_swordUpgradedSignal = swordUpgradedSignal;
			_swordLeveledUpSignal = swordLeveledUpSignal;
			_buySwordSignal = buySwordSignal;
			_buyChestSignal = buyChestSignal;
			_dailyRewardSelectedSignal = dailyRewardSelectedSignal;
			_episodeVideoViewedSignal = episodeVideoViewedSignal;
			_episodeVideoStartedSignal = episodeVideoStartedSignal;
			_episodeVideoStoppedSignal = episodeVideoStoppedSignal;
			_vlogVideoViewedSignal = vlogVideoViewedSignal;
			_vlogVideoStartedSignal = vlogVideoStartedSignal;
			_vlogVideoStoppedSignal = vlogVideoStoppedSignal;
			_swordFilteredSearchSignal = swordFilteredSearchSignal;

			// The device id is read once here, so every event from this instance carries the same
			// value.
			_defaultDictionary = new Dictionary<string, object>
			{
				{ "app_name","app:calvavan" },
				{ "sdkversion", ADOBE_SDK_VERSION + ":" + Application.version },
				{ "device_id", GetDeviceUniqueIdentifier() },
				{ "business_unit", "ctn" },
				{ "broadcast_franchise", "mighty magiswords" },
			};

			// Subscribing is the last step, because any signal fired from here on runs a handler
			// at once.
			SubscribeEvents();
		}

		/// <summary>
		/// Each += here has a matching -= in UnsubscribeEvents. A new signal must be added to both,
		/// or Dispose will leave its handler attached.
		/// </summary>
		private void SubscribeEvents()
		{
			// Init detaches itself after its first run, so it is the only handler removed before
			// Dispose.
			_appDidInitializeSignal.Event += Init;
			_appPageSignal.Event += HandleAppPageSignal;
			_swordDetailsViewedSignal.Event += HandleSwordDetailsViewedSignal;
			_characterDetailsViewedSignal.Event += HandleCharacterDetailsViewedSignal;
			_interactionSignal.Event += HandleInteractionSignal;

			_jobStartedEventSignal.Event += HandleJobStarted;
			_jobStoppedEventSignal.Event += HandleJobStopped;
			_jobCompletedTaskEventSignal.Event += HandleJobCompletedTask;
			_jobCompletedEventSignal.Event += HandleJobCompleted;
			_timeGameStartedEventSignal.Event += HandleTimeGameStarted;
			_timeGameStoppedEventSignal.Event += HandleTimeGameStopped;
			_timeGameShortenedEventSignal.Event += HandleTimeGameShortened;
			_timeGameCompletedEventSignal.Event += HandleTimeGameCompleted;
			_trophyCompleteSignal.Event += HandleTrophyCompleteSignal;
			_communityGameCompletedEventSignal.Event += HandleGameCompleted;
			_communityGameShortenedEventSignal.Event += HandleGameShortened;
			_communityGameStartedEventSignal.Event += HandleGameStarted;
			_swordUpgradedSignal.Event += HandleSwordUpgraded;
			_swordLeveledUpSignal.Event += HandleSwordLevelUp;
			_buySwordSignal.Event += HandleBuySword;
			_buyChestSignal.Event += HandleBuyChest;
			_dailyRewardSelectedSignal.Event += HandleDailyReward;
			_episodeVideoViewedSignal.Event += HandleEpisodeVideoViewed;
			_episodeVideoStartedSignal.Event += HandleEpisodeVideoStarted;
			_episodeVideoStoppedSignal.Event += HandleEpisodeVideoStopped;
			_vlogVideoViewedSignal.Event += HandleVlogViewed;
			_vlogVideoStartedSignal.Event += HandleVlogStarted;
			_vlogVideoStoppedSignal.Event += HandleVlogStopped;
			_swordFilteredSearchSignal.Event += HandleFilteredSearch;
		}

		private void UnsubscribeEvents()
		{
			_appDidInitializeSignal.Event -= Init;
			_appPageSignal.Event -= HandleAppPageSignal;
			_swordDetailsViewedSignal.Event -= HandleSwordDetailsViewedSignal;
			_characterDetailsViewedSignal.Event -= HandleCharacterDetailsViewedSignal;
			_interactionSignal.Event -= HandleInteractionSignal;

			_jobStartedEventSignal.Event -= HandleJobStarted;
			_jobStoppedEventSignal.Event -= HandleJobStopped;
			_jobCompletedTaskEventSignal.Event -= HandleJobCompletedTask;
			_jobCompletedEventSignal.Event -= HandleJobCompleted;
			_timeGameStartedEventSignal.Event -= HandleTimeGameStarted;
			_timeGameStoppedEventSignal.Event -= HandleTimeGameStopped;
			_timeGameShortenedEventSignal.Event -= HandleTimeGameShortened;
			_timeGameCompletedEventSignal.Event -= HandleTimeGameCompleted;
			_trophyCompleteSignal.Event -= HandleTrophyCompleteSignal;
			_communityGameCompletedEventSignal.Event -= HandleGameCompleted;
			_communityGameShortenedEventSignal.Event -= HandleGameShortened;
			_communityGameStartedEventSignal.Event -= HandleGameStarted;
			_swordUpgradedSignal.Event -= HandleSwordUpgraded;
			_swordLeveledUpSignal.Event -= HandleSwordLevelUp;
			_buySwordSignal.Event -= HandleBuySword;
			_buyChestSignal.Event -= HandleBuyChest;
			_dailyRewardSelectedSignal.Event -= HandleDailyReward;
			_episodeVideoViewedSignal.Event -= HandleEpisodeVideoViewed;
			_episodeVideoStartedSignal.Event -= HandleEpisodeVideoStarted;
			_episodeVideoStoppedSignal.Event -= HandleEpisodeVideoStopped;
			_vlogVideoViewedSignal.Event -= HandleVlogViewed;
			_vlogVideoStartedSignal.Event -= HandleVlogStarted;
			_vlogVideoStoppedSignal.Event -= HandleVlogStopped;
			_swordFilteredSearchSignal.Event -= HandleFilteredSearch;
		}

		#region Dispose and Helpers

		/// <summary>
		/// Detaching every handler stops the signals from calling into this instance after disposal
		/// and from keeping it reachable through their delegates.
		/// </summary>
		public void Dispose()
		{
			UnsubscribeEvents();
		}

		/// <summary>
		/// Called only from the constructor, when the defaults are built.
		/// </summary>
		string GetDeviceUniqueIdentifier()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	
		#endregion

		#region Sword Filtered Search

		/// <summary>
		/// The raw input is appended to the interaction value while the action name stays fixed, so
		/// a search for fire sends magiswords:click:search:fire.
		/// </summary>
		void HandleFilteredSearch(string input)
		{
			var dic = GetSectionDictionary(AnalyticsSection.swords, AnalyticsSubSection.none);
			dic.Add("interaction", "magiswords:click:search:" + input);
			TrackAction("magiswords:click:search", dic);
		}

		#endregion

		#region Vlog Video

		/// <summary>
		/// The vlog and episode handlers differ only in video type, level-2 content type, start or
		/// end content type, and the start or complete flag. All of them use TrackEvent, so no
		/// event_interaction flag is sent.
		/// </summary>
		void HandleVlogStarted(VlogVideo vlog)
		{
			var dictionary = GetVideoDictionairy(AnalyticsContentType.video_start, "vlog", vlog.Title, "video:vod:non tve:vlog:vlog:content");
			dictionary.Add("event_video_start", "1");
			TrackEvent("magiswords:video", dictionary);
		}

		void HandleVlogStopped(VlogVideo vlog)
		{
			var dictionary = GetVideoDictionairy(AnalyticsContentType.video_end, "vlog", vlog.Title, "video:vod:non tve:vlog:vlog:content");
			dictionary.Add("event_video_complete", "1");
			TrackEvent("magiswords:video", dictionary);
		}

		/// <summary>
		/// Builds exactly the same data and action name as HandleVlogStopped.
		/// </summary>
		void HandleVlogViewed(VlogVideo vlog)
		{
			var dictionary = GetVideoDictionairy(AnalyticsContentType.video_end, "vlog", vlog.Title, "video:vod:non tve:vlog:vlog:content");
			dictionary.Add("event_video_complete", "1");
			TrackEvent("magiswords:video", dictionary);
		}

		#endregion

		#region Episodes

		/// <summary>
		/// Episode videos are reported with the minisode video type and level-2 content type.
		/// </summary>
		void HandleEpisodeVideoStarted(EpisodeVideo video)
		{
			var dictionary = GetVideoDictionairy(AnalyticsContentType.video_start, "minisode", video.Title, "video:vod:non tve:minisode:minisode:content");
			dictionary.Add("event_video_start", "1");
			TrackEvent("magiswords:video", dictionary);
		}

		void HandleEpisodeVideoStopped(EpisodeVideo video)
		{
			var dictionary = GetVideoDictionairy(AnalyticsContentType.video_end, "minisode", video.Title, "video:vod:non tve:minisode:minisode:content");
			dictionary.Add("event_video_complete", "1");
			TrackEvent("magiswords:video", dictionary);
		}

		void HandleEpisodeVideoViewed(EpisodeVideo video)
		{
			var dictionary = GetVideoDictionairy(AnalyticsContentType.video_end, "minisode", video.Title, "video:vod:non tve:minisode:minisode:content");
			dictionary.Add("event_video_complete", "1");
			TrackEvent("magiswords:video", dictionary);
		}

		/// <summary>
		/// Adds the video keys on top of the videos section data. The page is _currentPage, so a
		/// video is credited to whichever state was tracked last. Callers must not add page again,
		/// because Dictionary.Add throws on a duplicate key.
		/// </summary>
		Dictionary<string, object> GetVideoDictionairy(AnalyticsContentType contentType, string videoType, string title, string contentTypeTwo)
		{
			var dictionary = GetSectionDictionary(AnalyticsSection.videos);
			// ToLabel gives adbp: plus the enum name with underscores turned into spaces, so
			// video_start becomes adbp:video start.
			dictionary.Add("content_type", contentType.ToLabel());
			dictionary.Add("content_type_level_2", contentTypeTwo);
			dictionary.Add("video_type", videoType);
			dictionary.Add("page", _currentPage);
			dictionary.Add("video_title", title);
			return dictionary;
		}

		#endregion

		#region Daily Rewards

		void HandleDailyReward(string reward)
		{
			var dictionary = GetSectionDictionary(AnalyticsSection.reward);
			dictionary.Add("reward_name", reward);
			// Unlike the video handlers, this uses a fixed page instead of _currentPage.
			dictionary.Add("page", "ctn:calvavan:reward");
			TrackAction("magiswords:event:daily reward", dictionary);
		}

		#endregion

		#region Shop

		void HandleBuyChest(RewardCollection rewardCollection)
		{
			// GetShopDictionairy already holds content_type and page, so shop handlers may only
			// add other keys.
			var dictionary = GetShopDictionairy();
			dictionary.Add("chest_name", rewardCollection.Name);
			TrackAction("magiswords:click:buy chest", dictionary);
		}

		void HandleBuySword(Sword sword)
		{
			var dictionary = GetShopDictionairy();
			dictionary.Add("sword_name", sword.Name);
			// A bought sword is always reported at level 1, without asking _playerController.
			dictionary.Add("sword_level", "1");
			TrackAction("magiswords:click:buy sword", dictionary);
		}

		Dictionary<string, object> GetShopDictionairy()
		{
			var dictionary = GetSectionDictionary(AnalyticsSection.shop);
			dictionary.Add("content_type", AnalyticsContentType.none.ToLabel());
			dictionary.Add("page", "ctn:calvavan:shop");
			return dictionary;
		}

		#endregion

		#region Swords

		/// <summary>
		/// Unlike most handlers, this skips GetSectionDictionary, so its data holds only the
		/// defaults plus these keys: no section, user_rank, auth_requirement or hierachy.
		/// </summary>
		void HandleSwordLevelUp(Sword sword)
		{
			// A null sword or player controller drops the event instead of throwing.
			if (sword == null || _playerController == null)
				return;

			// F2 formats the level with two decimals in the current culture, so level 3 is sent as
			// 3.00.
			var dictionary = new Dictionary<string, object>(_defaultDictionary)
			{
				{ "sword_name", sword.Name },
				{ "sword_level", _playerController.GetLevelOfSword(sword.Id).ToString("F2") }
			};
		
			TrackAction("magiswords:event:levelup sword", dictionary);
		}

		void HandleSwordUpgraded(Sword sword)
		{
			if (sword == null || _playerController == null)
				return;

			// Sends the same data as a level-up plus event_sword_collected, under a different
			// action name.
			var dictionary = new Dictionary<string, object>(_defaultDictionary)
			{
				{ "sword_name", sword.Name },
				{ "sword_level", _playerController.GetLevelOfSword(sword.Id).ToString("F2") },
				{ "event_sword_collected", "1" }
			};
		
			TrackAction("magiswords:event:upgraded sword", dictionary);
		}

		#endregion

		#region Community Games

		void HandleGameStarted(CommunityGameStartedData data)
		{
		}

		void HandleGameShortened(CommunityGameShortenedData data)
		{
			// The game name is fixed and the data argument is not read, so every shortened or
			// completed community game is reported under the same name.
			var dictionary = GetGameDictionairy(AnalyticsContentType.none);
			dictionary.Add("cc_game", "broccoli bash");
			TrackAction("magiswords:click:game shortened:broccoli bash", dictionary);
		}

		void HandleGameCompleted(CommunityGameCompletedData data)
		{
			var dictionary = GetGameDictionairy(AnalyticsContentType.none);
			dictionary.Add("cc_game", "broccoli bash");
			TrackAction("magiswords:event:game completed:broccoli bash", dictionary);
		}

		/// <summary>
		/// Shared by the community game handlers. Passing none gives content_type adbp:none.
		/// </summary>
		Dictionary<string, object> GetGameDictionairy(AnalyticsContentType type)
		{
			var dictionary = GetSectionDictionary(AnalyticsSection.games);
			dictionary.Add("content_type", type.ToLabel());
			dictionary.Add("page", "ctn:calvavan:game");
			return dictionary;
		}

		#endregion

		#region Trophy

		void HandleTrophyCompleteSignal(Trophy trophy)
		{
			// No page key is added here, and TrackAction adds none, so trophy events carry no
			// page.
			var dictionary = GetSectionDictionary(AnalyticsSection.trophies);
			dictionary.Add("content_type", AnalyticsContentType.none.ToLabel());
			dictionary.Add("trophy", trophy.Name);
			TrackAction("magiswords:event:completed trophy", dictionary);
		}

		#endregion

		#region Time Games

		/// <summary>
		/// All four time-game handlers send the same dictionary and differ only in the action name.
		/// </summary>
		void HandleTimeGameCompleted(TimeGameCompletedData data)
		{
			TrackAction("magiswords:click:completed adventure job", GetTimeGameDictionary(data.timeGameId));
		}

		void HandleTimeGameShortened(TimeGameShortenedData data)
		{
			TrackAction("magiswords:click:shortened adventure job", GetTimeGameDictionary(data.timeGameId));
		}

		void HandleTimeGameStopped(TimeGameStoppedData data)
		{
			TrackAction("magiswords:click:stopped adventure job", GetTimeGameDictionary(data.timeGameId));
		}

		void HandleTimeGameStarted(TimeGameStartedData data)
		{
			TrackAction("magiswords:click:start adventure job", GetTimeGameDictionary(data.timeGameId));
		}

		Dictionary<string, object> GetTimeGameDictionary(uint jobId)
		{
			var dictionary = GetSectionDictionary(AnalyticsSection.jobs, AnalyticsSubSection.active_job);
			dictionary.Add("content_type", AnalyticsContentType.none.ToLabel());
			// The jobId parameter receives the timeGameId from the signal data and is resolved in
			// the adventure job repository, not the player job one.
			dictionary.Add("job", _adventureJobRepository.GetAdventureJobById(jobId).Name);
			dictionary.Add("page", "ctn:calvavan:adventure jobs");
			return dictionary;
		}

		#endregion

		#region Jobs 

		void HandleJobCompleted(JobCompletedData data)
		{
			// Passing false leaves out the page key, and TrackEvent leaves out event_interaction.
			// A completed job therefore has neither key, while start and stop send both.
			TrackEvent("magiswords:event:completed job", GetJobDictionary(data.jobId, false));
		}

		void HandleJobCompletedTask(JobCompletedTaskData data)
		{
		}

		void HandleJobStopped(JobStoppedData data)
		{
			TrackAction("magiswords:click:stop job", GetJobDictionary(data.jobId));
		}

		void HandleJobStarted(JobStartedData data)
		{
			TrackAction("magiswords:click:start job", GetJobDictionary(data.jobId));
		}

		/// <summary>
		/// trackPage defaults to true, so HandleJobCompleted is the only caller that omits the my
		/// jobs page.
		/// </summary>
		Dictionary<string, object> GetJobDictionary(uint jobId, bool trackPage = true)
		{
			var dictionary = GetSectionDictionary(AnalyticsSection.jobs, AnalyticsSubSection.active_job);
			dictionary.Add("content_type", AnalyticsContentType.none.ToLabel());
			dictionary.Add("job", _playerJobRepository.GetPlayerJobById(jobId).Name);
			if (trackPage)
				dictionary.Add("page", "ctn:calvavan:my jobs");
			return dictionary;
		}
	
		#endregion

		#region Interactions

		void HandleInteractionSignal(string action, AnalyticsSection section, Dictionary<string, object> extraInfo)
		{
			// The action string is used both as the tracked action name and as the interaction
			// value.
			var dictionary = GetSectionDictionary(section);
			// "interaction" is added before the extra info is merged, so the caller's data cannot
			// replace it. Caller data must not use the orientation or event_interaction keys that
			// TrackAction adds.
			dictionary.Add("interaction", action);
			dictionary.Merge(extraInfo);
			TrackAction(action, dictionary);
		}

		#endregion

		#region Detail Pages

		/// <summary>
		/// Detail pages are sent as states, so they count as page views and also replace
		/// _currentPage.
		/// </summary>
		void HandleSwordDetailsViewedSignal(Sword sword)
		{
			var dictionary = new Dictionary<string, object>
			{
				{ "sword_name", sword.Name }
			};
			HandleDetailPageSignal("ctn:calvavan:sword detail", AnalyticsSection.swords, AnalyticsSubSection.none, dictionary);
		}

		void HandleCharacterDetailsViewedSignal(Character character)
		{
			var dictionary = new Dictionary<string, object>
			{
				{ "character_name", character.Name }
			};
			HandleDetailPageSignal("ctn:calvavan:contact detail", AnalyticsSection.contacts, AnalyticsSubSection.none, dictionary);
		}

		#endregion

		#region Pages

		void HandleAppPageSignal(string state, AnalyticsSection section, AnalyticsSubSection subsection)
		{
			// The state string becomes both the page key and _currentPage. The section data is the
			// only other context sent.
			TrackState(state, GetSectionDictionary(section, subsection));
		}

		void HandleDetailPageSignal(string state, AnalyticsSection section, AnalyticsSubSection subsection, Dictionary<string, object> extraInfo)
		{
			var dictionary = GetSectionDictionary(section, subsection);
			// TrackState later adds event_pageview, page and orientation with Add. If Merge copies
			// any of those keys in from extraInfo, that Add throws.
			dictionary.Merge(extraInfo);
			TrackState(state, dictionary);
		}

		/// <summary>
		/// Runs when the app-initialized signal fires. It registers AttributionCallback, then
		/// detaches itself so a later fire does not register the callback again.
		/// </summary>
		void Init()
		{
            Kochava.AttributionCallback callback = AttributionCallback;
            Kochava.SetAttributionCallback(callback);
			_appDidInitializeSignal.Event -= Init;
		}

		/// <summary>
		/// Builds the base for most events: a copy of the defaults, section and subsection when not
		/// none, user_rank, auth_requirement and hierachy. For the account section the rank is
		/// skipped and auth_requirement says no authentication is needed. Every other section,
		/// including none, asks _playerController for the rank.
		/// </summary>
		Dictionary<string, object> GetSectionDictionary(AnalyticsSection section, AnalyticsSubSection subsection = AnalyticsSubSection.none)
		{
			var dictionary = new Dictionary<string, object>(_defaultDictionary);

			// The section key uses the raw enum name, but subsection uses ToLabel. Underscores
			// therefore stay in section values but become spaces in subsection values.
			if (section != AnalyticsSection.none)
				dictionary.Add("section", section.ToString());

			if (subsection != AnalyticsSubSection.none)
				dictionary.Add("subsection", subsection.ToLabel());

			if (section != AnalyticsSection.account)
			{
				// The rank is floored, so 4.9 is sent as 4. This call needs a non-null
				// _playerController for every section except account.
				int rank = Mathf.FloorToInt(_playerController.GetRankInfo().Rank);
				dictionary.Add("user_rank", rank.ToString());
			}

			dictionary.Add("auth_requirement", section != AnalyticsSection.account ? "requires authentication" : "does not require authentication");
			// The subsection label is always written, even when it is none. Jobs with active_job
			// gives "ayakm|sample channel|sample channel|calvavan|jobs|active job", and a
			// section with no subsection ends in "|none".
			dictionary.Add("hierachy", string.Format("ayakm|sample channel|sample channel|calvavan|{0}|{1}", section.ToString(), subsection.ToLabel()));

			return dictionary;
		}

		#endregion

		#region Actions

		void TrackState(string state, Dictionary<string, object> contextDataVariable)
		{
			// _currentPage is set before the editor check, so it changes even when nothing is
			// sent. The incoming dictionary must not already hold event_pageview, page or
			// orientation.
			_currentPage = state;
			contextDataVariable.Add("event_pageview", "1");
			contextDataVariable.Add("page", _currentPage);
			contextDataVariable.Add("orientation", GetScreenOrientation());
			// In the editor nothing reaches ADBMobile, but all dictionaries are still built, so
			// duplicate-key errors still appear there.
			if (!Application.isEditor)
			{
				ADBMobile.TrackState(state, contextDataVariable);
			}
		}

		void TrackAction(string action, Dictionary<string, object> contextDataVariable)
		{
			// Callers must not have set orientation or event_interaction already, because Add
			// throws on a duplicate.
			contextDataVariable.Add("orientation", GetScreenOrientation());
			contextDataVariable.Add("event_interaction", "1");
			if (!Application.isEditor)
			{
				ADBMobile.TrackAction(action, contextDataVariable);
			}
		}

		void TrackEvent(string action, Dictionary<string, object> contextDataVariable)
		{
			// Uses the same send call as TrackAction. The only difference in the sent data is the
			// missing event_interaction flag.
			contextDataVariable.Add("orientation", GetScreenOrientation());
			if (!Application.isEditor)
			{
				ADBMobile.TrackAction(action, contextDataVariable);
			}
		}

		private string GetScreenOrientation()
		{
			// Landscape, LandscapeLeft and LandscapeRight give Landscape. Any other value,
			// including PortraitUpsideDown and AutoRotation, gives Portrait.
			return (Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
				? "Landscape"
				: "Portrait";
		}

		/// <summary>
		/// Static, so the registered callback keeps no reference to this instance. It only writes
		/// the attribution data to the Unity log.
		/// </summary>
		private static void AttributionCallback(String data)
		{
			Debug.Log("kochava Attribution Data " + data);
		}

		#endregion
	}

	/// <summary>
	/// Label helpers for the analytics enums. Both build on ToString, so renaming an enum member
	/// changes the label that is sent.
	/// </summary>
	public static class AnalyticsExtensions
	{
		/// <summary>
		/// Underscores become spaces, so active_job gives active job and none gives none.
		/// </summary>
		public static string ToLabel(this AnalyticsSubSection value)
		{
			var str = value.ToString();
			return str.Replace("_", " ");
		}

		/// <summary>
		/// Same conversion as the subsection label with an adbp: prefix, so none gives adbp:none.
		/// </summary>
		public static string ToLabel(this AnalyticsContentType value)
		{
			var str = value.ToString();
			return string.Format("adbp:{0}", str.Replace("_", " "));
		}
	}
    /// <summary>
    /// Carries an action string, a section and extra context keys. HandleInteractionSignal turns
    /// these into a TrackAction call.
    /// </summary>
    public class InteractionSignal : Signal<string, AnalyticsSection, Dictionary<string, object>> { public class Trigger : TriggerBase { } }
    /// <summary>
    /// Carries the page state, section and subsection that HandleAppPageSignal sends as a page
    /// view.
    /// </summary>
    public class AppPageSignal : Signal<string, AnalyticsSection, AnalyticsSubSection> { public class Trigger : TriggerBase { } }
    /// <summary>
    /// Carries the raw search text that HandleFilteredSearch appends to the interaction value.
    /// </summary>
    public class SwordFilteredSearchSignal : Signal<string> { public class Trigger : TriggerBase { } }
}
