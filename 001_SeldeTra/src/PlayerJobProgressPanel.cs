/*
 * Draws a job's progress: the step number, the current task's hint, and a row of bars and dots
 * built anew on each call. currentTask is zero-based, and a value equal to the task count means
 * every task is done and only the reward remains. It also fills the scene and action objective
 * views from the controller's active job, showing the action objective only while a task remains.
 */
using DG.Tweening;
using SeldeTra.ForHireApp;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using CalvaVan;

public class PlayerJobProgressPanel : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _stepText;

    [SerializeField]
    private TMP_Text _stepDescriptionText;

    [SerializeField]
    private RectTransform _progressPanel;

    [SerializeField]
    private RectTransform _stepPanel;

    [Header("Objectives")]
    [SerializeField]
    private StepObjectiveView _sceneObjective;

    [SerializeField]
    private StepActionView _actionObjective;

    [Header("Progress Prefabs")]
    [SerializeField]
    private RectTransform _progressStartPrefab;

    [SerializeField]
    private Slider _progressBarPrefab;

    [SerializeField]
    private ProgressDot _progressDotPrefab;

    [SerializeField]
    private ProgressDot _progressRewardPrefab;

    private PlayerJobController _playerJobController;

    [Inject]
    private void Construct(PlayerJobController playerJobController)
    {
        _playerJobController = playerJobController;
    }

    /// <summary>
    /// Called by PlayerJobItemView with the job's task progress, or with 0 for a job that is not
    /// active.
    /// </summary>
    public void SetProgress(PlayerJob job, int currentTask)
    {
        int totalTasks = job.TotalTasks;

        if (_stepText != null)
        {
            // The shown step is clamped to the task range. With 3 tasks, currentTask 3 after
            // finishing still reads "Step 3".
            _stepText.text = string.Format("Step {0}", Mathf.Clamp(currentTask + 1, 1, totalTasks).ToString("0"));
        }

        if (_stepDescriptionText != null)
        {
            // Past the last task there is no hint, so the reward prompt is shown instead.
            if (currentTask < job.Tasks.Count)
            {
                _stepDescriptionText.text = job.Tasks[currentTask].hint;
            }
            else
            {
                _stepDescriptionText.text = "Collect your reward";
            }
        }
        
        SetObjectives(currentTask < job.Tasks.Count);

        // The row is rebuilt on each call, so old dots and their tweens are destroyed first.
        _progressPanel.DestroyAllChildren();

        RectTransform startLabel = Instantiate(_progressStartPrefab);
        startLabel.transform.SetParent(_progressPanel.transform, false);
        
        // Each task adds a bar and then its dot, in that sibling order, and each dot receives the
        // bar that precedes it.
        for (int i = 0; i < totalTasks; i++)
        {
            Slider progressBar = Instantiate(_progressBarPrefab);
            ProgressDot progressDot = Instantiate(_progressDotPrefab);

            progressDot.Init(i, currentTask, progressBar);

            progressBar.transform.SetParent(_progressPanel.transform, false);
            progressDot.transform.SetParent(_progressPanel.transform, false);
        }

        Slider lastProgressBar = Instantiate(_progressBarPrefab);
        lastProgressBar.transform.SetParent(_progressPanel.transform, false);

        // The reward dot uses index totalTasks. With 3 tasks it becomes the current dot at
        // currentTask 3, so its bar animates.
        ProgressDot ProgressReward = Instantiate(_progressRewardPrefab);
        ProgressReward.transform.SetParent(_progressPanel.transform, false);
        ProgressReward.Init(totalTasks, currentTask, lastProgressBar);
    }

    public void SetObjectives()
    {
        Debug.Log("Call from ui?");
        SetObjectives(true);
    }

    private void SetObjectives(bool showActiveTask)
    {
        // Without an active job the objective views are left as they were.
        if (!_playerJobController.IsAnyJobActive())
        {
            return;
        }

        _sceneObjective.Init(_playerJobController.GetActiveSeldeTraSettings().Icon, "Go To");

        _actionObjective.gameObject.SetActive(showActiveTask);

        if (showActiveTask)
        {
            _actionObjective.SetTask(_playerJobController.GetActiveTask());
        }
    }
}
