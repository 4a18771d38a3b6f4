using System.Linq;
using Common.Repositories;
using Common.Signals;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    /// <summary>
    /// The story page's job list: one row per valid story job, built through PlayerJobItemView.Factory.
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

            // Jobs the validator marked invalid are left out; active first, completed last, as the adventure list.
            var playerJobs = _playerJobRepository.GetAllPlayerJobs()
                .Where(j => j.IsValid)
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
