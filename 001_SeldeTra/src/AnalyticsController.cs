/*
 * Turns app signals into Adobe Mobile SDK (ADBMobile) tracking calls. The constructor stores every
 * injected signal and repository and then subscribes one handler to each signal; Dispose removes
 * those subscriptions. Most handlers build a fresh context dictionary with GetSectionDictionary,
 * which copies the shared default keys and adds section, rank, auth and hierarchy keys, then add
 * their own keys. They pass it to TrackState for page views or to TrackAction for interactions and
 * events. TrackState records the state in _currentPage, which later video events report as their
 * page. Keys are added with Dictionary.Add, which throws if the same key is added twice to one
 * dictionary.
 */
using System;
using System.Collections.Generic;
using com.adobe.mobile;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.TrophiesApp;
using UnityEngine;
using Zenject;
using GalnoRex.Signals;
using GalnoRex.EventsResponseVO.Event;
/// <summary>
/// Dispose detaches the handlers; until it is called, every subscribed signal still calls into this
/// instance.
/// </summary>
public sealed class AnalyticsController : IDisposable
{

	/// <summary>
	/// Joined with Application.version to form the sdkversion context value, e.g. "4.10.0:1.3" for
	/// app version 1.3.
	/// </summary>
	private const string ADOBE_SDK_VERSION = "4.10.0";
	/// <summary>
	/// Base keys sent with every tracked call; it is written only in the constructor, and each
	/// handler copies it with new Dictionary(_defaultDictionary) before adding keys, so per-event
	/// keys never build up here.
	/// </summary>
	private Dictionary<string, object> _defaultDictionary;

	/// <summary>
	/// Source of the sword level and the player rank read while building context data.
	/// </summary>
	readonly PlayerController _playerController;
	readonly AppDidInitializeSignal _appDidInitializeSignal;	
	readonly AppPageSignal _appPageSignal;
	readonly SwordDetailsViewedSignal _swordDetailsViewedSignal;
	readonly CharacterDetailsViewedSignal _characterDetailsViewedSignal;
	readonly InteractionSignal _interactionSignal;

	/// <summary>
	/// Resolves job names by id for the player job events in GetJobDictionary.
	/// </summary>
	readonly PlayerJobRepository _playerJobRepository;
	readonly JobStartedEventSignal _jobStartedEventSignal;
	readonly JobStoppedEventSignal _jobStoppedEventSignal;
	readonly JobCompletedTaskEventSignal _jobCompletedTaskEventSignal;
	readonly JobCompletedEventSignal _jobCompletedEventSignal;

	/// <summary>
	/// Resolves job names by id for the adventure job (time game) events in GetTimeGameDictionary.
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

	readonly BuySwordSignal _buySwordSignal;
	readonly BuyChestSignal _buyChestSignal;
	readonly DailyRewardSelectedSignal _dailyRewardSelectedSignal;

	readonly EpisodeVideoViewedSignal _episodeVideoViewedSignal;
	readonly EpisodeVideoStartedSignal _episodeVideoStartedSignal;
	readonly EpisodeVideoStoppedSignal _episodeVideoStoppedSignal;

	readonly VlogVideoViewedSignal _vlogVideoViewedSignal;
	readonly VlogVideoStartedSignal _vlogVideoStartedSignal;
	readonly VlogVideoStoppedSignal _vlogVideoStoppedSignal;

	readonly SwordFilteredSearchSignal _swordFilteredSearchSignal;

	/// <summary>
	/// Last state passed to TrackState; GetVideoDictionairy reports it as the video's page, so it
	/// is null until a page view has been tracked.
	/// </summary>
	string _currentPage;

	/// <summary>
	/// Handlers are subscribed only after every field is assigned, because each handler reads these
	/// fields as soon as its signal fires.
	/// </summary>
	[Inject]
	public AnalyticsController(
		PlayerController playerController,
		AppDidInitializeSignal appDidInitializeSignal,
		AppPageSignal appPageSignal,
		SwordDetailsViewedSignal swordDetailsViewedSignal,
		CharacterDetailsViewedSignal characterDetailsViewedSignal,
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

		BuySwordSignal buySwordSignal,
		BuyChestSignal buyChestSignal,
		DailyRewardSelectedSignal dailyRewardSelectedSignal,

		EpisodeVideoViewedSignal episodeVideoViewedSignal,
		EpisodeVideoStartedSignal episodeVideoStartedSignal,
		EpisodeVideoStoppedSignal episodeVideoStoppedSignal,

		VlogVideoViewedSignal vlogVideoViewedSignal,
		VlogVideoStartedSignal vlogVideoStartedSignal,
		VlogVideoStoppedSignal vlogVideoStoppedSignal,

		SwordFilteredSearchSignal swordFilteredSearchSignal)
	{
		// device_id comes from Unity's SystemInfo.deviceUniqueIdentifier, and sdkversion joins the
		// SDK constant with the app version.
		_defaultDictionary = new Dictionary<string, object>
		{
			{"app_name", "app:calvavan"},
			{"sdkversion", ADOBE_SDK_VERSION + ":" + Application.version},
			{"device_id", SystemInfo.deviceUniqueIdentifier},
			{"business_unit", "briretec"},
			{"broadcast_franchise", "mighty magiswords"}
		};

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
		SubscribeEvents();
	}

	/// <summary>
	/// Each += here has a matching -= in UnsubscribeEvents; a handler added here without its
	/// removal stays attached after Dispose.
	/// </summary>
	void SubscribeEvents()
	{
		// Init removes itself after its first run, so attribution setup happens once even if this
		// signal fires again.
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

	void UnsubscribeEvents()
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

    /// <summary>
    /// Only the signal subscriptions are released; nothing else is cleaned up here.
    /// </summary>
    public void Dispose()
    {
        UnsubscribeEvents();
    }

	/// <summary>
	/// The search text is appended unchanged to the interaction value, e.g. input "fire" gives
	/// "magiswords:click:search:fire", while the tracked action name stays fixed.
	/// </summary>
	void HandleFilteredSearch(string input)
	{
		var pageDict = GetSectionDictionary(AnalyticsSection.swords);
		pageDict.Add("interaction","magiswords:click:search:" + input);
		TrackAction("magiswords:click:search",pageDict);
	}

	void HandleVlogStarted(VlogVideo vlog)
	{
		// Vlog start: video_type "vlog" with the vlog content path, plus event_video_start to mark
		// the start.
		var pageDict = GetVideoDictionairy(AnalyticsContentType.video_start,"vlog",vlog.Title,"video:vod:non tve:vlog:vlog:content");
		pageDict.Add("event_video_start","1");
		TrackAction("magiswords:video",pageDict);
	}

	void HandleVlogStopped(VlogVideo vlog)
	{
		var pageDict = GetVideoDictionairy(AnalyticsContentType.video_start,"vlog",vlog.Title,"video:vod:non tve:vlog:vlog:content");
		// The key is "event_video_complete", and the same key appears in every stop and viewed
		// handler.
		pageDict.Add("event_video_complete","1");
		TrackAction("magiswords:video",pageDict);
	}

	void HandleVlogViewed(VlogVideo vlog)
	{
		var pageDict = GetVideoDictionairy(AnalyticsContentType.video_start,"vlog",vlog.Title,"video:vod:non tve:vlog:vlog:content");
		pageDict.Add("event_video_complete","1");
		TrackAction("magiswords:video",pageDict);
	}

	void HandleEpisodeVideoStarted(EpisodeVideo video)
	{
		// Episode videos use the same builder as vlogs, with video_type "minisode" and their own
		// content path.
		var pageDict = GetVideoDictionairy(AnalyticsContentType.video_start,"minisode",video.Title,"video:vod:non tve:minisode:minisode:content");
		pageDict.Add("event_video_start","1");
		TrackAction("magiswords:video",pageDict);
	}

	void HandleEpisodeVideoStopped(EpisodeVideo video)
	{
		var pageDict = GetVideoDictionairy(AnalyticsContentType.video_start,"minisode",video.Title,"video:vod:non tve:minisode:minisode:content");
		pageDict.Add("event_video_complete","1");
		TrackAction("magiswords:video",pageDict);
	}

	void HandleEpisodeVideoViewed(EpisodeVideo video)
	{
		var pageDict = GetVideoDictionairy(AnalyticsContentType.video_start,"minisode", video.Title, "video:vod:non tve:minisode:minisode:content");
		pageDict.Add("event_video_complete","1");
		TrackAction("magiswords:video",pageDict);
	}

	/// <summary>
	/// Builds video context on the videos section: content_type is the enum label, e.g. video_start
	/// gives "adbp:video start", content_type_level_2 is the given path, and page is _currentPage.
	/// Because page is already added here, the result must go to TrackAction, not TrackState, which
	/// would add page a second time and throw.
	/// </summary>
	Dictionary<string, object> GetVideoDictionairy(AnalyticsContentType contentType, string videoType, string title, string contentTypeTwo)
	{
		var pageDict = GetSectionDictionary(AnalyticsSection.videos);

		pageDict.Add("content_type", contentType.ToLabel());
		pageDict.Add("content_type_level_2", contentTypeTwo);
		pageDict.Add("video_type", videoType);
		pageDict.Add("page", _currentPage);
		pageDict.Add("video_title", title);

		return pageDict;
	}

	/// <summary>
	/// The page value is a fixed string rather than _currentPage, and the reward appears only in
	/// reward_name, not in the action name.
	/// </summary>
	void HandleDailyReward(string reward)
	{
		var pageDict = GetSectionDictionary(AnalyticsSection.reward);
		pageDict.Add("reward_name",reward);
		pageDict.Add("page","briretec:calvavan:reward");
		TrackAction("magiswords:event:daily reward",pageDict);
	}
		
	void HandleBuyChest (RewardCollection rewardCollection)
	{
		// The chest name is the only key added on top of the shop context.
		var pageDict = GetShopDictionairy();
		pageDict.Add("chest_name", rewardCollection.Name);
		TrackAction("magiswords:click:buy chest",pageDict);
	}

	void HandleBuySword (Sword sword)
	{
		var pageDict = GetShopDictionairy();
		pageDict.Add("sword_name", sword.Name);
		// A newly bought sword is reported at level "1" instead of being read from the player
		// controller.
		pageDict.Add("sword_level","1");
		TrackAction("magiswords:click:buy sword",pageDict);
	}

	/// <summary>
	/// Shop context: shop section, content_type "adbp:none" and a fixed shop page; callers add the
	/// item keys.
	/// </summary>
	Dictionary<string, object> GetShopDictionairy ()
	{
		var pageDict = GetSectionDictionary(AnalyticsSection.shop);
		pageDict.Add("content_type", AnalyticsContentType.none.ToLabel());
		pageDict.Add("page", "briretec:calvavan:shop");
		return pageDict;
	}
		
	void HandleSwordLevelUp (Sword sword)
	{
		// Built directly from the defaults rather than from GetSectionDictionary, so this event
		// carries no section, subsection, user_rank, auth_requirement or "hierachy" key. The level
		// is formatted with two decimals, so level 3 is sent as "3.00".
		var eventDictionary = new Dictionary<string,object>(_defaultDictionary){
			{"sword_name", sword.Name},
			{"sword_level", _playerController.GetLevelOfSword(sword.Id).ToString("F2")}
		};

		TrackAction("magiswords:event:levelup sword", eventDictionary);
	}

	void HandleSwordUpgraded (Sword sword)
	{
		// Same keys as the level-up event, plus event_sword_collected; it also bypasses
		// GetSectionDictionary.
		var eventDictionary = new Dictionary<string,object>(_defaultDictionary){
			{"sword_name", sword.Name},
			{"sword_level", _playerController.GetLevelOfSword(sword.Id).ToString("F2")},
			{"event_sword_collected","1"}
		};

		TrackAction("magiswords:event:upgraded sword", eventDictionary);
	}

	void HandleGameStarted (CommunityGameStartedData data)
	{
		
	}

	void HandleGameShortened (CommunityGameShortenedData data)
	{
		// cc_game is a fixed game name, and the action path repeats that name.
		var pageDict = GetGameDictionairy(AnalyticsContentType.none);
		pageDict.Add("cc_game", "broccoli bash");
		TrackAction("magiswords:click:game shortened:broccoli bash",pageDict);
	}

	void HandleGameCompleted (CommunityGameCompletedData data)
	{
		var pageDict = GetGameDictionairy(AnalyticsContentType.none);
		pageDict.Add("cc_game", "broccoli bash");
		TrackAction("magiswords:event:game completed:broccoli bash",pageDict);
	}

	/// <summary>
	/// Games context: games section, the label of the given content type, and a fixed game page.
	/// </summary>
	Dictionary<string, object> GetGameDictionairy (AnalyticsContentType type)
	{
		var pageDict = GetSectionDictionary(AnalyticsSection.games);
		pageDict.Add("content_type",type.ToLabel());
		pageDict.Add("page","briretec:calvavan:game");
		return pageDict;
	}
		
	void HandleTrophyCompleteSignal (Trophy trophy)
	{
		// Trophy completion is tracked on the trophies section with content_type "adbp:none" and
		// the trophy's name.
		var pageDict = GetSectionDictionary(AnalyticsSection.trophies);
		pageDict.Add("content_type",AnalyticsContentType.none.ToLabel());
		pageDict.Add("trophy",trophy.Name);
		TrackAction("magiswords:event:completed trophy", pageDict);
	}

	/// <summary>
	/// The four adventure job handlers share GetTimeGameDictionary and differ only in the action
	/// name.
	/// </summary>
	void HandleTimeGameCompleted (TimeGameCompletedData data)
	{
		TrackAction("magiswords:click:completed adventure job",GetTimeGameDictionary(data.timeGameId));
	}

	void HandleTimeGameShortened (TimeGameShortenedData data)
	{
		TrackAction("magiswords:click:shortened adventure job",GetTimeGameDictionary(data.timeGameId));
	}

	void HandleTimeGameStopped (TimeGameStoppedData data)
	{
		TrackAction("magiswords:click:stopped adventure job",GetTimeGameDictionary(data.timeGameId));
	}

	void HandleTimeGameStarted (TimeGameStartedData data)
	{
		TrackAction("magiswords:click:start adventure job",GetTimeGameDictionary(data.timeGameId));
	}
	/// <summary>
	/// Names the job through the adventure job repository, while player jobs go through
	/// GetJobDictionary, and always adds the adventure jobs page.
	/// </summary>
	Dictionary<string,object> GetTimeGameDictionary(uint jobId)
	{
		var pageDict = GetSectionDictionary(AnalyticsSection.jobs, AnalyticsSubSection.active_job);
		pageDict.Add("content_type", AnalyticsContentType.none.ToLabel());
		pageDict.Add("job",_adventureJobRepository.GetAdventureJobById(jobId).Name);
		pageDict.Add("page","briretec:calvavan:adventure jobs");
		return pageDict;
	}

	/// <summary>
	/// Passes trackPage false, so the completed job event carries no page key, unlike the start and
	/// stop events.
	/// </summary>
	void HandleJobCompleted (JobCompletedData data)
	{
		TrackAction("magiswords:event:completed job", GetJobDictionary(data.jobId,false));
	}

	void HandleJobCompletedTask (JobCompletedTaskData data)
	{
		
	}

	void HandleJobStopped (JobStoppedData data)
	{
		TrackAction("magiswords:click:stop job", GetJobDictionary(data.jobId));
	}

	void HandleJobStarted (JobStartedData data)
	{
		TrackAction("magiswords:click:start job",GetJobDictionary(data.jobId));
	}

	/// <summary>
	/// Same shape as GetTimeGameDictionary, but the job name comes from the player job repository,
	/// and the "my jobs" page is added only when trackPage is true (the default).
	/// </summary>
	Dictionary<string, object> GetJobDictionary (uint jobId, bool trackPage = true)
	{
		var pageDict = GetSectionDictionary(AnalyticsSection.jobs, AnalyticsSubSection.active_job);
		pageDict.Add("content_type", AnalyticsContentType.none.ToLabel());
		pageDict.Add("job", _playerJobRepository.GetPlayerJobById(jobId).Name);

		if (trackPage) {
			pageDict.Add("page","briretec:calvavan:my jobs");
		}
		return pageDict;
	}

	/// <summary>
	/// Generic interaction path: the caller chooses the section and extra keys, and the action
	/// string serves both as the interaction value and as the tracked action name. If Merge brings
	/// in an "interaction" key from extraInfo, the following Add throws on the duplicate.
	/// </summary>
	void HandleInteractionSignal(string action, AnalyticsSection section, Dictionary<string, object> extraInfo)
	{
		var pageDict = GetSectionDictionary(section);
		pageDict.Merge(extraInfo);
		pageDict.Add("interaction", action);
		TrackAction(action, pageDict);
	}

	/// <summary>
	/// Sword detail is tracked as a page view under swords, with the sword's name as an extra key.
	/// </summary>
	void HandleSwordDetailsViewedSignal(Sword sword)
	{
		var extraInfo = new Dictionary<string,object>()
		{
            { "sword_name", sword.Name }
        };

		HandleDetailPageSignal("briretec:calvavan:sword detail", AnalyticsSection.swords, AnalyticsSubSection.none, extraInfo);
	}

	/// <summary>
	/// Character detail is tracked as a page view under the contacts section, with the character's
	/// name as an extra key.
	/// </summary>
	void HandleCharacterDetailsViewedSignal(Character character)
	{
		var extraInfo = new Dictionary<string,object>()
		{
            { "character_name", character.Name }
        };

		HandleDetailPageSignal("briretec:calvavan:contact detail", AnalyticsSection.contacts, AnalyticsSubSection.none, extraInfo);
	}

	/// <summary>
	/// Page view for a plain screen; state becomes both the tracked state name and the new
	/// _currentPage.
	/// </summary>
	void HandleAppPageSignal(string state, AnalyticsSection section, AnalyticsSubSection subsection)
	{
		TrackState(state, GetSectionDictionary(section, subsection));
	}

	/// <summary>
	/// Shared by the sword and character detail handlers: section context merged with the extra
	/// keys, sent as a page view.
	/// </summary>
	void HandleDetailPageSignal(string state, AnalyticsSection section, AnalyticsSubSection subsection, Dictionary<string,object> extraInfo)
	{
		var dict = GetSectionDictionary(section, subsection);
		dict.Merge(extraInfo);
		TrackState(state, dict);
	}

	/// <summary>
	/// Registers a Kochava attribution callback that only logs the data, then unsubscribes from the
	/// init signal.
	/// </summary>
	void Init()
	{
		Kochava.AttributionCallback callback = new Kochava.AttributionCallback (AttributionCallback);
		Kochava.SetAttributionCallback(callback);

		_appDidInitializeSignal.Event -= Init;
	}

	#region Tracking
	/// <summary>
	/// Starts from a copy of the defaults, so each call returns an independent dictionary. The
	/// section value is the raw enum name, so underscores stay, while subsection uses ToLabel with
	/// spaces. Every section except account gets user_rank and "requires authentication"; account
	/// gets "does not require authentication" and no rank.
	/// </summary>
	Dictionary<string, object> GetSectionDictionary(AnalyticsSection section, AnalyticsSubSection subsection = AnalyticsSubSection.none)
	{
		var stateDictionary =  new Dictionary<string, object>(_defaultDictionary);

		if(AnalyticsSection.none != section)
		{
			stateDictionary.Add("section", section.ToString());
		}

		if(AnalyticsSubSection.none != subsection)
		{
			stateDictionary.Add("subsection", subsection.ToLabel());
		}

		if(AnalyticsSection.account != section)
		{
			// The rank is floored to an int before it is sent, e.g. 4.7 is sent as "4".
			var roundedUpRank = Mathf.FloorToInt(_playerController.GetRankInfo().Rank);
			stateDictionary.Add("user_rank",roundedUpRank.ToString());
		}

		if(section != AnalyticsSection.account)
		{
			stateDictionary.Add("auth_requirement", "requires authentication");
		}
		else
		{
			stateDictionary.Add("auth_requirement", "does not require authentication");
		}

		// The hierarchy is always written in full, so with no section or subsection it ends in
		// "|none|none". For example, jobs with active_job gives "...|calvavan|jobs|active job".
		stateDictionary.Add("hierachy", string.Format("ayakm|tallavex|tallavex|calvavan|{0}|{1}",section.ToString(), subsection.ToLabel()));
		return stateDictionary;
	}

	/// <summary>
	/// Stores the state in _currentPage before adding event_pageview, page and orientation, so the
	/// caller's dictionary must not already hold any of those keys. In the editor the dictionary is
	/// still built and _currentPage still updated, but nothing is sent to ADBMobile.
	/// </summary>
	void TrackState(string state, Dictionary<string, object> contextDataVariable)
	{
		_currentPage = state;
		contextDataVariable.Add("event_pageview", "1");
		contextDataVariable.Add("page", _currentPage);
		contextDataVariable.Add("orientation",  Screen.orientation.ToString());
		if(!Application.isEditor)
		{
			ADBMobile.TrackState(state,contextDataVariable);
		}
	}

	/// <summary>
	/// Adds orientation and event_interaction to the caller's dictionary, which must not already
	/// hold either key. The SDK call is skipped in the editor, and unlike TrackState this leaves
	/// _currentPage unchanged.
	/// </summary>
	void TrackAction(string action, Dictionary<string, object> contextDataVariable)
	{
		contextDataVariable.Add("orientation",  Screen.orientation.ToString());
		contextDataVariable.Add("event_interaction", "1");
		if(!Application.isEditor)
		{
			ADBMobile.TrackAction(action, contextDataVariable);
		}
	}

	/// <summary>
	/// Static target for the Kochava attribution callback; it only writes the data to the Unity
	/// log.
	/// </summary>
	static void AttributionCallback(string data)
	{
		Debug.Log("Attribution Data " + data);
	}
	#endregion
}
