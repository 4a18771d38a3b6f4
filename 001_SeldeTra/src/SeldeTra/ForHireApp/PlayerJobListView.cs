using System.Linq;
using Common.Repositories;
using Common.Signals;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    /// <summary>
    /// The story page's job list: one row per story job, built through PlayerJobItemView.Factory.
    /// </summary>
    public class PlayerJobListView : MonoBehaviour
    {
        [SerializeField] private Transform _playerJobsParent;

        private PlayerJobRepository _playerJobRepository;
        private PlayerJobItemView.Factory _playerJobFactory;
        private PlayerJobController _playerJobController;
        private PlayerJobsUpdatedSignal _playerJobsUpdatedSignal;

        [Inject]
        // ReSharper disable once UnusedMember.Local
        private void Construct(PlayerJobRepository playerJobRepository, PlayerJobController playerJobController,
            PlayerJobItemView.Factory playerJobFactory, PlayerJobsUpdatedSignal playerJobsUpdatedSignal)
        {
            _playerJobRepository = playerJobRepository;
            _playerJobController = playerJobController;
            _playerJobFactory = playerJobFactory;
            _playerJobsUpdatedSignal = playerJobsUpdatedSignal;
        }

        private void Start()
        {
            UpdateJobList();
        }

        private void OnEnable()
        {
            _playerJobsUpdatedSignal.Event += UpdateJobList;
        }

        private void OnDisable()
        {
            _playerJobsUpdatedSignal.Event -= UpdateJobList;
        }

        private void UpdateJobList()
        {
            _playerJobsParent.DestroyAllChildren();

            // Active jobs first, completed jobs last, the rest by SortIndex, then by last collection
            // time and SortFudge, as the adventure list orders its jobs.
            var playerJobs = _playerJobRepository.GetAllPlayerJobs()
                .OrderByDescending(j => _playerJobController.IsJobActive(j))
                .ThenBy(j => _playerJobController.IsJobCompleted(j) ? int.MaxValue : j.SortIndex)
                .ThenBy(j => j.SessionCompleteTime)
                .ThenBy(j => j.SortFudge);

            foreach (PlayerJob playerJob in playerJobs)
            {
                PlayerJobItemView playerJobView = _playerJobFactory.Create(playerJob);
                playerJobView.transform.SetParent(_playerJobsParent, false);
            }
        }
    }
}
