/*
 * Sends the game's requests to the server and turns each JSON answer into a promise. Every public
 * call builds a RestRequest and passes it to Send, which adds the bearer token and executes it.
 * HandleResponse then runs on the main thread: it parses the ResponseVO, fires the answer's events
 * through the handlers the constructor registered in _eventHandlers, and resolves the promise; on
 * failure it fires an error signal and rejects. The configuration promise is kept in _config and
 * shared by every caller, and requests sent while AuthToken is empty go without an Authorization
 * header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalnoRex.Backbone;
using GalnoRex.Content;
using GalnoRex.Signals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RSG;
using UnityEngine;
using Zenject;
using static GalnoRex.EventsResponseVO.Event;

namespace GalnoRex
{
    /// <summary>
    /// The game server's client. Every answer is a ResponseVO: its events go to the GalnoRex event
    /// signals before the call's promise resolves, on the main thread.
    /// </summary>
    public class BackendService
    {
        #region Members

        // Dates stay strings until read into their typed field, so content keeps its offsets.
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        /// <summary>
        /// Built from settings.BackendUrl, so every BackendPaths value is a path relative to that
        /// base.
        /// </summary>
        private readonly IRestClient _client;
        private readonly DiContainer _container;
        /// <summary>
        /// Fired by HandleResponse when the request gets no usable answer or the body is
        /// unreadable.
        /// </summary>
        private readonly NetworkErrorSignal.Trigger _networkErrorTrigger;
        /// <summary>
        /// Fired by HandleResponse only when a failed answer parsed and carries an error object.
        /// </summary>
        private readonly BackendErrorSignal.Trigger _backendErrorTrigger;
        /// <summary>
        /// Maps a server event name to a closure that parses the event's JSON data and fires its
        /// signal. The constructor fills it through On, and HandleEvents only reads it.
        /// </summary>
        private readonly Dictionary<string, Action<string>> _eventHandlers = new Dictionary<string, Action<string>>();
        /// <summary>
        /// Null until the first GetBackendConfig call. After that it holds the pending or settled
        /// promise, so callers that overlap share one request.
        /// </summary>
        private IPromise<BackendConfig> _config;

        #endregion

        #region Build

        /// <summary>
        /// Each On call stores only a closure. The trigger is resolved from the container each time
        /// an event arrives, not here.
        /// </summary>
        [Inject]
        public BackendService(BackendSettings settings, DiContainer container,
            NetworkErrorSignal.Trigger networkErrorTrigger, BackendErrorSignal.Trigger backendErrorTrigger)
        {
            // Its own client: the CloudFrontService points the injected one at another host.
            _client = new RestClient(settings.BackendUrl);
            _container = container;
            _networkErrorTrigger = networkErrorTrigger;
            _backendErrorTrigger = backendErrorTrigger;

            // Event names are the signal names without "EventSignal"/"Signal", in camel case.
            On<CreditsData, CreditsEventSignal.Trigger>("credits");
            On<SwordUnlockData, SwordUnlockEventSignal.Trigger>("swordUnlock");
            On<ContentItemUnlockData, ContentItemUnlockEventSignal.Trigger>("contentItemUnlock");
            On<RewardCollectionData, RewardCollectionSignal.Trigger>("rewardCollection");
            On<RewardCollectionUpgradeData, RewardCollectionUpgradeSignal.Trigger>("rewardCollectionUpgrade");
            On<DailyRewardData, DailyRewardEventSignal.Trigger>("dailyReward");
            On<BigDailyRewardData, BigDailyRewardEventSignal.Trigger>("bigDailyReward");
            On<JobStartedData, JobStartedEventSignal.Trigger>("jobStarted");
            On<JobCompletedData, JobCompletedEventSignal.Trigger>("jobCompleted");
            On<JobStoppedData, JobStoppedEventSignal.Trigger>("jobStopped");
            On<JobCompletedTaskData, JobCompletedTaskEventSignal.Trigger>("jobCompletedTask");
            On<TimeGameStartedData, TimeGameStartedEventSignal.Trigger>("timeGameStarted");
            On<TimeGameShortenedData, TimeGameShortenedEventSignal.Trigger>("timeGameShortened");
            On<TimeGameCompletedData, TimeGameCompletedEventSignal.Trigger>("timeGameCompleted");
            On<TimeGameStoppedData, TimeGameStoppedEventSignal.Trigger>("timeGameStopped");
            On<CommunityGameStartedData, CommunityGameStartedEventSignal.Trigger>("communityGameStarted");
            On<CommunityGameShortenedData, CommunityGameShortenedEventSignal.Trigger>("communityGameShortened");
            On<CommunityGameCompletedData, CommunityGameCompletedEventSignal.Trigger>("communityGameCompleted");
            On<StoryCombinationData, StoryCreatedEventSignal.Trigger>("storyCreated");
            On<TrophyData, TrophyEventSignal.Trigger>("trophy");
            On<AchievementData, AchievementEventSignal.Trigger>("achievement");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set by the login; every request carries it as a bearer token.
        /// </summary>
        public string AuthToken { get; set; }

        #endregion

        #region Setup

        /// <summary>
        /// Resolves once the server has answered with its configuration.
        /// </summary>
        public IPromise Initialize()
        {
            // The config is discarded here, but a failed fetch still rejects Initialize. The
            // cached promise is what later GetBackendConfig calls return.
            return GetBackendConfig().Then(config => Debug.Log("[BackendService] initialized, server app version " + config.AppVersion));
        }

        /// <summary>
        /// Fetched on the first call and kept; a failed fetch is dropped so the next call asks again.
        /// </summary>
        public IPromise<BackendConfig> GetBackendConfig()
        {
            if (_config == null)
            {
                // The promise is stored before its Catch is attached, so a second call made while
                // the fetch is pending gets the same request.
                var config = Get<BackendConfig>(BackendPaths.Config);
                _config = config;
                // The identity check clears _config only if it still holds this call's promise.
                // Catch returns a new promise that is not used, so callers still receive the
                // original rejection.
                config.Catch(ex => { if (_config == config) _config = null; });
            }
            return _config;
        }

        /// <summary>
        /// All items of one content type in one language; an empty code asks for the fallback language.
        /// </summary>
        public IPromise<JToken> GetContent(ContentType type, string languageCode)
        {
            var request = new RestRequest(BackendPaths.Content, Method.GET);
            // Fills the {type} placeholder of BackendPaths.Content with the enum name, for example
            // ContentType.sword becomes "sword".
            request.AddUrlSegment("type", type.ToString());
            request.AddQueryParameter("language", languageCode);
            // Only data is returned, but HandleResponse has already fired any events in the
            // answer.
            return Send<JToken>(request).Then(answer => answer.data);
        }

        public IPromise<CountryConfig> GetCountryConfig(string countryCode)
        {
            var request = new RestRequest(BackendPaths.CountryConfig, Method.GET);
            request.AddQueryParameter("country", countryCode);
            return Send<CountryConfig>(request).Then(answer => answer.data);
        }

        public IPromise<MeResponseVO> Me()
        {
            return Get<MeResponseVO>(BackendPaths.Me);
        }

        #endregion

        #region Jobs

        /// <summary>
        /// The anonymous object's member names become the JSON keys, so JobStart(7) sends
        /// {"jobId":7}.
        /// </summary>
        public IPromise<EventsResponseVO> JobStart(uint jobId) => Post(BackendPaths.JobStart, new { jobId });

        public IPromise<EventsResponseVO> JobStop(uint jobId) => Post(BackendPaths.JobStop, new { jobId });

        public IPromise<EventsResponseVO> JobComplete(uint jobId) => Post(BackendPaths.JobComplete, new { jobId });

        public IPromise<EventsResponseVO> JobCompleteTask(uint jobId, int task) => Post(BackendPaths.JobCompleteTask, new { jobId, task });

        /// <summary>
        /// Select is lazy, and its result is first enumerated when Post serializes the body. Swords
        /// with ids 3 and 5 give {"timeGameId":…,"swordIds":[3,5]}.
        /// </summary>
        public IPromise<EventsResponseVO> TimeGameStart(uint timeGameId, IEnumerable<IContentItem> swords) =>
            Post(BackendPaths.TimeGameStart, new { timeGameId, swordIds = swords.Select(sword => sword.Id) });

        public IPromise<EventsResponseVO> TimeGameStop(uint timeGameId) => Post(BackendPaths.TimeGameStop, new { timeGameId });

        public IPromise<EventsResponseVO> TimeGameComplete(uint timeGameId) => Post(BackendPaths.TimeGameComplete, new { timeGameId });

        public IPromise<EventsResponseVO> TimeGameShortenWithAd(uint timeGameId) => Post(BackendPaths.TimeGameShortenWithAd, new { timeGameId });

        public IPromise<EventsResponseVO> TimeGameShortenWithCredits(uint timeGameId) => Post(BackendPaths.TimeGameShortenWithCredits, new { timeGameId });

        public IPromise<EventsResponseVO> CommunityGameStart(uint communityGameId, int score) => Post(BackendPaths.CommunityGameStart, new { communityGameId, score });

        public IPromise<EventsResponseVO> CommunityGameComplete(uint communityGameId) => Post(BackendPaths.CommunityGameComplete, new { communityGameId });

        public IPromise<EventsResponseVO> CommunityGameShortenWithAd(uint communityGameId) => Post(BackendPaths.CommunityGameShortenWithAd, new { communityGameId });

        public IPromise<EventsResponseVO> CommunityGameShortenWithCredits(uint communityGameId) => Post(BackendPaths.CommunityGameShortenWithCredits, new { communityGameId });

        #endregion

        #region Shop and rewards

        /// <summary>
        /// amount defaults to 1, so BuySword(4) sends {"swordId":4,"amount":1}.
        /// </summary>
        public IPromise<EventsResponseVO> BuySword(uint swordId, int amount = 1) => Post(BackendPaths.BuySword, new { swordId, amount });

        public IPromise<EventsResponseVO> BuyRewardCollection(uint rewardCollectionId, int level) => Post(BackendPaths.BuyRewardCollection, new { rewardCollectionId, level });

        public IPromise<EventsResponseVO> BuyRewardCollectionUpgrade(uint rewardCollectionUpgradeId) => Post(BackendPaths.BuyRewardCollectionUpgrade, new { rewardCollectionUpgradeId });

        public IPromise<EventsResponseVO> GetSwordFromAd(uint swordId) => Post(BackendPaths.SwordFromAd, new { swordId });

        public IPromise<EventsResponseVO> GetCreditsFromAd(int amount) => Post(BackendPaths.CreditsFromAd, new { amount });

        /// <summary>
        /// Post serializes without settings, so a null upgradedLevel is still sent, as
        /// "upgradedLevel":null.
        /// </summary>
        public IPromise<EventsResponseVO> RewardCollectionOpen(uint rewardCollectionId, int level, int? upgradedLevel) =>
            Post(BackendPaths.RewardCollectionOpen, new { rewardCollectionId, level, upgradedLevel });

        public IPromise<EventsResponseVO> GetRewardCollectionUpgradeFromAd(int level) => Post(BackendPaths.RewardCollectionUpgradeFromAd, new { level });

        public IPromise<EventsResponseVO> DailyRewardGet(uint dailyRewardId, int slotNumber) => Post(BackendPaths.DailyRewardGet, new { dailyRewardId, slotNumber });

        #endregion

        #region Unlocks and visits

        public IPromise<EventsResponseVO> UnlockTrophy(uint trophyId) => Post(BackendPaths.TrophyUnlock, new { trophyId });

        public IPromise<EventsResponseVO> UnlockAchievement(uint achievementId) => Post(BackendPaths.AchievementUnlock, new { achievementId });

        public IPromise<EventsResponseVO> StoryCreate(uint storyId, uint[] swordIds) => Post(BackendPaths.StoryCreate, new { storyId, swordIds });

        public IPromise<EventsResponseVO> CharacterVideoWatch(uint characterVideoId) => Post(BackendPaths.CharacterVideoWatch, new { characterVideoId });

        public IPromise<EventsResponseVO> CharacterMeet(uint characterId) => Post(BackendPaths.CharacterMeet, new { characterId });

        public IPromise<EventsResponseVO> MapLocationVisit(uint mapLocationId) => Post(BackendPaths.MapLocationVisit, new { mapLocationId });

        public IPromise<EventsResponseVO> EpisodeIdentify(uint episodeId) => Post(BackendPaths.EpisodeIdentify, new { episodeId });

        #endregion

        #region Requests

        private IPromise<EventsResponseVO> Post(string path, object body)
        {
            var request = new RestRequest(path, Method.POST);
            // The body goes out as one raw JSON string with the application/json content type.
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            // Send is given object as the data type, so no payload is parsed for these calls.
            // Their events have already been fired before this conversion runs.
            return Send<object>(request).Then(answer => (EventsResponseVO)answer);
        }

        private IPromise<T> Get<T>(string path)
        {
            // GET helper for typed payloads; it strips the envelope and keeps data.
            return Send<T>(new RestRequest(path, Method.GET)).Then(answer => answer.data);
        }

        /// <summary>
        /// Rejects on no answer or an HTTP error: a server error fires BackendErrorSignal, anything
        /// else NetworkErrorSignal.
        /// </summary>
        private IPromise<ResponseVO<T>> Send<T>(IRestRequest request)
        {
            var promise = new Promise<ResponseVO<T>>();
            // An empty or null token adds no header, so these requests reach the server
            // unauthenticated.
            if (!string.IsNullOrEmpty(AuthToken))
            {
                request.AddHeader("Authorization", "Bearer " + AuthToken);
            }

            // RestSharp answers on a pool thread; the promise settles on the main thread.
            _client.ExecuteAsync(request, response => UnityToolbag.Dispatcher.InvokeAsync(() => HandleResponse(response, promise)));
            // Returned unsettled; it settles only when the dispatched HandleResponse runs.
            return promise;
        }

        private void HandleResponse<T>(IRestResponse response, Promise<ResponseVO<T>> promise)
        {
            ResponseVO<T> answer = null;
            try
            {
                // A null body becomes an empty string. For that string JsonConvert returns null,
                // which sends the answer down the failure path below.
                answer = JsonConvert.DeserializeObject<ResponseVO<T>>(response.Content ?? string.Empty, JsonSettings);
            }
            catch (JsonException ex)
            {
                // A parse error is logged and not rethrown. answer stays null, so even a 2xx
                // answer with an unreadable body rejects and fires NetworkErrorSignal.
                Debug.LogWarningFormat("Unreadable answer from {0}: {1}", response.ResponseUri, ex.Message);
            }

            // Success needs both a successful status and a parsed body. Events fire before
            // Resolve, so signal listeners update first and then the caller's Then runs. An error
            // object inside a successful answer is ignored here.
            if (response.IsSuccessful && answer != null)
            {
                HandleEvents(answer.events);
                promise.Resolve(answer);
                return;
            }

            // Fallback text for the rejection: the transport error if RestSharp has one, otherwise
            // the HTTP status description.
            var message = response.ErrorMessage ?? response.StatusDescription;
            // The server's own error message replaces the fallback. The raw body and the response
            // go with the signal.
            if (answer != null && answer.error != null)
            {
                message = answer.error.message;
                _backendErrorTrigger.Fire(answer.error, response.Content, response);
            }
            else
            {
                // The detail is the exception text when the transport failed, otherwise the raw
                // body.
                _networkErrorTrigger.Fire(message, response.ErrorException != null ? response.ErrorException.ToString() : response.Content, response);
            }
            // For example "POST <resource> failed (500): <message>". When no answer arrived, the
            // status code prints as 0.
            promise.Reject(new Exception(string.Format("{0} {1} failed ({2}): {3}",
                response.Request.Method, response.Request.Resource, (int)response.StatusCode, message)));
        }

        #endregion

        #region Events

        private void On<TData, TTrigger>(string eventName) where TTrigger : Zenject.Signal<TData>.TriggerBase
        {
            // data is the event's JSON as a string, and it is deserialized into TData at fire
            // time. A malformed payload throws, and HandleEvents catches it.
            _eventHandlers[eventName] = data => _container.Resolve<TTrigger>().Fire(JsonConvert.DeserializeObject<TData>(data));
        }

        /// <summary>
        /// Fires each event's signal in the order the server sent them. Unknown names and failing
        /// listeners are logged, so the answer still resolves.
        /// </summary>
        private void HandleEvents(List<EventsResponseVO.Event> events)
        {
            // A missing events list counts as empty, so the answer still resolves with nothing
            // fired.
            foreach (var e in events ?? new List<EventsResponseVO.Event>())
            {
                Action<string> handler;
                // A null name is looked up as the empty string, which no handler is registered
                // under, so it is logged as unknown and skipped.
                if (!_eventHandlers.TryGetValue(e.name ?? string.Empty, out handler))
                {
                    Debug.LogWarningFormat("Unknown backend event {0}", e.name);
                    continue;
                }
                try
                {
                    // Missing data is replaced with "{}", so the signal fires with a TData holding
                    // default values rather than null.
                    handler(e.data ?? "{}");
                }
                catch (Exception ex)
                {
                    // Parse errors and listener exceptions are logged here and the loop goes on,
                    // so one bad event does not stop the events after it or the resolve.
                    Debug.LogException(ex);
                }
            }
        }

        #endregion
    }
}
