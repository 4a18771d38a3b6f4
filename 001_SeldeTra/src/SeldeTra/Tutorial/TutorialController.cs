using System.Linq;
using Common.Repositories;
using Common.User;
using Zenject;

namespace SeldeTra.Tutorial
{
	/// <summary>
	/// Tells how far the player is in the tutorial job (the job flagged available_in_tutorial).
	/// </summary>
	public sealed class TutorialController
	{
		private readonly PlayerJobRepository _playerJobRepository;
		private readonly PlayerController _playerController;

		[Inject]
		public TutorialController(PlayerJobRepository playerJobRepository, PlayerController playerController)
		{
			_playerJobRepository = playerJobRepository;
			_playerController = playerController;
		}

		/// <summary>
		/// True when the tutorial job is completed, or when the content has no tutorial job.
		/// </summary>
		public bool HasCompletedTutorialJob
		{
			get
			{
				var job = _playerJobRepository.TutorialJob;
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
				var active = job == null ? null : _playerController.GetActiveJobs().FirstOrDefault(j => j.id == job.Id);
				return active == null ? 0 : active.nr;
			}
		}
	}
}
