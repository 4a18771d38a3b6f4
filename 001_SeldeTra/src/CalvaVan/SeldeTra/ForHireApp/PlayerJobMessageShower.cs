/*
 * Shows job notifications in the top bar in response to two job signals. When a job starts, the
 * notification appears at once. When a task completes, the task is looked up through the player
 * job repository and its dialogues play through the character message controller first; the
 * notification follows once they finish. Handlers are subscribed during injection, dropped in
 * OnDisable and renewed in OnEnable.
 */
using System.Linq;
using static GalnoRex.EventsResponseVO.Event;
using GalnoRex.Signals;
using Common.Content;
using Common.Repositories;
using HomeOverlay;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    public class PlayerJobMessageShower : MonoBehaviour
    {
        [SerializeField]
        private TopBarView _topBarView;

        private JobCompletedTaskEventSignal _completedTaskSignal;
        private PlayerJobRepository _playerJobRepository;
        private JobStartedEventSignal _jobStartedSignal;
        private CharacterMessageController _characterMessageController;

        /// <summary>
        /// Called by Zenject before OnEnable can do any work; it stores the dependencies and makes
        /// the first subscription to both signals.
        /// </summary>
        [Inject]
        void Construct(
            JobCompletedTaskEventSignal completedTaskSignal,
            JobStartedEventSignal jobStartedSignal,
            PlayerJobRepository playerJobRepository,
            CharacterMessageController characterMessageController)
        {
            _playerJobRepository = playerJobRepository;
            _completedTaskSignal = completedTaskSignal;
            _jobStartedSignal = jobStartedSignal;
            _characterMessageController = characterMessageController;

            _completedTaskSignal.Event += HandleTaskComplete;
            _jobStartedSignal.Event += HandleJobStarted;
        }

        void OnEnable()
        {
            // Skips when the object is enabled before injection has supplied the signals, because
            // there is nothing to subscribe to yet.
            if (_completedTaskSignal == null || _jobStartedSignal == null)
            {
                return;
            }

            // Removing first keeps a single subscription when injection already subscribed.
            _completedTaskSignal.Event -= HandleTaskComplete;
            _jobStartedSignal.Event -= HandleJobStarted;
            _completedTaskSignal.Event += HandleTaskComplete;
            _jobStartedSignal.Event += HandleJobStarted;
        }

        /// <summary>
        /// Unsubscribes on disable; OnEnable subscribes again when the object is re-enabled.
        /// </summary>
        void OnDisable()
        {
            _completedTaskSignal.Event -= HandleTaskComplete;
            _jobStartedSignal.Event -= HandleJobStarted;
        }

        /// <summary>
        /// The started job's data is not used; any job start shows the same notification.
        /// </summary>
        private void HandleJobStarted(JobStartedData job)
        {
            ShowInventory();
        }

        private void HandleTaskComplete(JobCompletedTaskData taskData)
        {
            // The job is resolved by the id carried in the signal, so its task list must match the
            // completed task's job.
            PlayerJob job = _playerJobRepository.GetPlayerJobById(taskData.jobId);

            // The signal's task number is one-based. A value of 3 selects Tasks[2], and 0 or
            // anything above TotalTasks returns without showing anything.
            int taskIndex = taskData.task - 1;
            if (taskIndex < 0 || taskIndex >= job.TotalTasks)
            {
                return;
            }

            GalnoRex.Content.JobVO.Task task = job.Tasks[taskIndex];

            if (task.dialogues.Count > 0)
            {
                // The notification waits until the promise returned for the dialogue sequence
                // resolves, so it does not cover the dialogues.
                _characterMessageController.ShowDialogues(
                    task.dialogues.Select(d => new Dialogue(d))
                ).Done(ShowInventory);
            }
            else
            {
                ShowInventory();
            }
        }

        private void ShowInventory()
        {
            // Both flags are combined into one notification request.
            _topBarView.ShowNotification(InventoryState.JobInfo | InventoryState.JobHint);
        }
    }
}
