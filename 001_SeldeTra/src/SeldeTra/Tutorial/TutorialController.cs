/*
 * Subscribes to the login and logout signals in Initialize. Each login builds a fresh set of
 * tutorial sequences from the injected factories and starts them; logout or Dispose stops and
 * drops them. The two properties answer from the tutorial job that the job repository names and
 * from the player's active and completed job lists. The intro sequence is the only one handed this
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Repositories;
using Common.User;
using GalnoRex.Signals;
using SeldeTra.Tutorial.Sequences;
using Zenject;

namespace SeldeTra.Tutorial
{
	/// <summary>
	/// Tells how far the player is in the tutorial job (the job flagged available_in_tutorial).
	/// Runs the tutorial sequences between login and logout.
	/// </summary>
	public sealed class TutorialController : IInitializable, IDisposable
	{
		/// <summary>
		/// The tutorial job's status is read through these two on every property access; nothing is
		/// cached.
		/// </summary>
		private readonly PlayerJobRepository _playerJobRepository;
		private readonly PlayerController _playerController;
		/// <summary>
		/// The signal fields are used only by Initialize and Dispose, so Dispose unsubscribes from
		/// the same instances Initialize subscribed to.
		/// </summary>
		private readonly LoggedInSignal _loggedInSignal;
		private readonly LoggedOutSignal _loggedOutSignal;

		/// <summary>
		/// One factory per sequence type; each login calls every one of them once.
		/// </summary>
		private readonly IntroTutorialSequence.Factory _introTutorialSequenceFactory;
		private readonly HomescreenTutorialSequence.Factory _homescreenTutorialSequenceFactory;
		private readonly JobsTutorialSequence.Factory _jobsTutorialSequenceFactory;
		private readonly SwordCollectionTutorialSequence.Factory _swordCollectionTutorialSequenceFactory;
		private readonly SwordCollectionDetailViewedTutorialSequence.Factory _swordCollectionDetailViewedTutorialSequenceFactory;
		private readonly SwordLevelUpTutorialSequence.Factory _swordLevelUpTutorialSequenceFactory;
		private readonly MapsTutorialSequence.Factory _mapsTutorialSequenceFactory;
		private readonly MapsTutorialDetailViewedSequence.Factory _mapsTutorialDetailViewedSequenceFactory;
		private readonly ContactsTutorialSequence.Factory _contactsTutorialSequenceFactory;
		private readonly ShopTutorialSequence.Factory _shopTutorialSequenceFactory;
		private readonly DailyRewardTutorialSequence.Factory _dailyRewardTutorialSequenceFactory;
		private readonly TrophiesTutorialSequence.Factory _trophiesTutorialSequenceFactory;
		private readonly TopBarTutorialSequence.Factory _topBarTutorialSequenceFactory;
		private readonly VlogsTutorialSequence.Factory _vlogsTutorialSequenceFactory;
		private readonly EpisodeTutorialSequence.Factory _episodeTutorialSequenceFactory;
		private readonly EpisodeListenerTutorialSequence.Factory _episodeListenerTutorialSequenceFactory;
		private readonly EpisodeListenerDetectFailTutorialSequence.Factory _episodeListenerDetectFailTutorialSequenceFactory;
		private readonly CommunityGameTutorialSequence.Factory _communityGameTutorialSequenceFactory;

		/// <summary>
		/// The sequences of the current login; empty before the first login and after logout or
		/// Dispose.
		/// </summary>
		private readonly List<BaseTutorialSequence> _sequences = new List<BaseTutorialSequence>();

		[Inject]
		public TutorialController(PlayerJobRepository playerJobRepository, PlayerController playerController,
			LoggedInSignal loggedInSignal, LoggedOutSignal loggedOutSignal,
			IntroTutorialSequence.Factory introTutorialSequenceFactory,
			HomescreenTutorialSequence.Factory homescreenTutorialSequenceFactory,
			JobsTutorialSequence.Factory jobsTutorialSequenceFactory,
			SwordCollectionTutorialSequence.Factory swordCollectionTutorialSequenceFactory,
			SwordCollectionDetailViewedTutorialSequence.Factory swordCollectionDetailViewedTutorialSequenceFactory,
			SwordLevelUpTutorialSequence.Factory swordLevelUpTutorialSequenceFactory,
			MapsTutorialSequence.Factory mapsTutorialSequenceFactory,
			MapsTutorialDetailViewedSequence.Factory mapsTutorialDetailViewedSequenceFactory,
			ContactsTutorialSequence.Factory contactsTutorialSequenceFactory,
			ShopTutorialSequence.Factory shopTutorialSequenceFactory,
			DailyRewardTutorialSequence.Factory dailyRewardTutorialSequenceFactory,
			TrophiesTutorialSequence.Factory trophiesTutorialSequenceFactory,
			TopBarTutorialSequence.Factory topBarTutorialSequenceFactory,
			VlogsTutorialSequence.Factory vlogsTutorialSequenceFactory,
			EpisodeTutorialSequence.Factory episodeTutorialSequenceFactory,
			EpisodeListenerTutorialSequence.Factory episodeListenerTutorialSequenceFactory,
			EpisodeListenerDetectFailTutorialSequence.Factory episodeListenerDetectFailTutorialSequenceFactory,
			CommunityGameTutorialSequence.Factory communityGameTutorialSequenceFactory)
		{
			_playerJobRepository = playerJobRepository;
			_playerController = playerController;
			_loggedInSignal = loggedInSignal;
			_loggedOutSignal = loggedOutSignal;

			_introTutorialSequenceFactory = introTutorialSequenceFactory;
			_homescreenTutorialSequenceFactory = homescreenTutorialSequenceFactory;
			_jobsTutorialSequenceFactory = jobsTutorialSequenceFactory;
			_swordCollectionTutorialSequenceFactory = swordCollectionTutorialSequenceFactory;
			_swordCollectionDetailViewedTutorialSequenceFactory = swordCollectionDetailViewedTutorialSequenceFactory;
			_swordLevelUpTutorialSequenceFactory = swordLevelUpTutorialSequenceFactory;
			_mapsTutorialSequenceFactory = mapsTutorialSequenceFactory;
			_mapsTutorialDetailViewedSequenceFactory = mapsTutorialDetailViewedSequenceFactory;
			_contactsTutorialSequenceFactory = contactsTutorialSequenceFactory;
			_shopTutorialSequenceFactory = shopTutorialSequenceFactory;
			_dailyRewardTutorialSequenceFactory = dailyRewardTutorialSequenceFactory;
			_trophiesTutorialSequenceFactory = trophiesTutorialSequenceFactory;
			_topBarTutorialSequenceFactory = topBarTutorialSequenceFactory;
			_vlogsTutorialSequenceFactory = vlogsTutorialSequenceFactory;
			_episodeTutorialSequenceFactory = episodeTutorialSequenceFactory;
			_episodeListenerTutorialSequenceFactory = episodeListenerTutorialSequenceFactory;
			_episodeListenerDetectFailTutorialSequenceFactory = episodeListenerDetectFailTutorialSequenceFactory;
			_communityGameTutorialSequenceFactory = communityGameTutorialSequenceFactory;
		}

		public void Initialize()
		{
			// StartSequences and StopSequences run on the signals' events, so nothing starts
			// before the first login.
			_loggedInSignal.Event += StartSequences;
			_loggedOutSignal.Event += StopSequences;
		}

		public void Dispose()
		{
			_loggedInSignal.Event -= StartSequences;
			_loggedOutSignal.Event -= StopSequences;
			// Unsubscribing first means no later login can restart sequences; then the running
			// ones are stopped. When the list is empty this does nothing.
			StopSequences();
		}

		/// <summary>
		/// True when the tutorial job is completed, or when the content has no tutorial job.
		/// </summary>
		public bool HasCompletedTutorialJob
		{
			get
			{
				var job = _playerJobRepository.TutorialJob;
				// This is evaluated again on every read, so the answer changes as soon as the
				// player controller lists the job's id as completed.
				return job == null || _playerController.GetCompletedJobs().Contains(job.Id);
			}
		}

		/// <summary>
		/// The task number the player is on in the tutorial job; 0 when it is not active.
		/// </summary>
		public int CurrentJobStep
		{
			get
			{
				var job = _playerJobRepository.TutorialJob;
				// The player's active entries are matched by id, and if several share the tutorial
				// job's id, the first decides. Example: an active entry whose id equals the job's
				// id and whose nr is 3 makes this 3; with no such entry, or no tutorial job, it is
				// 0.
				var active = job == null ? null : _playerController.GetActiveJobs().FirstOrDefault(j => j.id == job.Id);
				return active == null ? 0 : active.nr;
			}
		}

		/// <summary>
		/// Each login gets new sequences; each resumes from the progress kept in the profile, and a
		/// finished one resolves at once.
		/// </summary>
		private void StartSequences()
		{
			// Stopping first keeps a second login without a logout from leaving the previous
			// login's sequences running beside the new ones.
			StopSequences();

			// The order of these calls is the order in which the sequences are started below.
			_sequences.Add(_introTutorialSequenceFactory.Create(this));
			_sequences.Add(_homescreenTutorialSequenceFactory.Create());
			_sequences.Add(_jobsTutorialSequenceFactory.Create());
			_sequences.Add(_swordCollectionTutorialSequenceFactory.Create());
			_sequences.Add(_swordCollectionDetailViewedTutorialSequenceFactory.Create());
			_sequences.Add(_swordLevelUpTutorialSequenceFactory.Create());
			_sequences.Add(_mapsTutorialSequenceFactory.Create());
			_sequences.Add(_mapsTutorialDetailViewedSequenceFactory.Create());
			_sequences.Add(_contactsTutorialSequenceFactory.Create());
			_sequences.Add(_shopTutorialSequenceFactory.Create());
			_sequences.Add(_dailyRewardTutorialSequenceFactory.Create());
			_sequences.Add(_trophiesTutorialSequenceFactory.Create());
			_sequences.Add(_topBarTutorialSequenceFactory.Create());
			_sequences.Add(_vlogsTutorialSequenceFactory.Create());
			_sequences.Add(_episodeTutorialSequenceFactory.Create());
			_sequences.Add(_episodeListenerTutorialSequenceFactory.Create());
			_sequences.Add(_episodeListenerDetectFailTutorialSequenceFactory.Create());
			_sequences.Add(_communityGameTutorialSequenceFactory.Create());

			foreach (var sequence in _sequences)
			{
				// If a Start throws, the sequences after it are left unstarted but stay in the
				// list, so they are still passed to Stop on logout.
				sequence.Start();
			}
		}

		private void StopSequences()
		{
			foreach (var sequence in _sequences)
			{
				// Every sequence in the list is stopped before the list is cleared, so none is
				// dropped without being told to stop.
				sequence.Stop();
			}

			// Clearing afterwards makes a second StopSequences call, such as Dispose after a
			// logout, do nothing.
			_sequences.Clear();
		}
	}
}
