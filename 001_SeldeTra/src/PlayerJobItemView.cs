/*
 * Card for one player job in the for-hire list. The card shows the job's inactive, active,
 * completed or reward-claimed page by collapsing and re-expanding its content mask. Injection
 * fills in the quest giver image and the reward views. Start, every content update for this job,
 * and every start or stop finishing call UpdateState, which reads the job's state from the
 * controller and chooses the page. Each card is created by its Factory with the PlayerJob it
 * shows.
 */
using GalnoRex.Content;
using DG.Tweening;
using CalvaVan;
using Common.Content;
using Common.Repositories;
using Common.User;
using SeldeTra.ForHireApp;
using SeldeTra.DailyRewardApp;
using Common.Download;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PlayerJobItemView : MonoBehaviour
{
    [SerializeField]
    private Ease _closeEasing;

    [SerializeField]
    private Ease _extendEasing;

    [SerializeField]
    private RectTransform _inactiveRect;

    [SerializeField]
    private RectTransform _activeRect;

    [SerializeField]
    private RectTransform _completedRect;

    [SerializeField]
    private RectTransform _collectedRect;

    [SerializeField]
    private GameObject _reward;

    [SerializeField]
    private GameObject _activeBanner;

    [SerializeField]
    private GameObject _completedBanner;

    [SerializeField]
    private GameObject _stopButton;

    [SerializeField]
    private LayoutElement _contentMaskLayoutElement;

    [Header("General info")]
    [SerializeField]
    private TMP_Text _jobTitle;

    [SerializeField]
    private TMP_Text _jobDescription;

    [SerializeField]
    private TMP_Text _jobCompletion;

    [SerializeField]
    private RawImage _characterImage;

    [SerializeField]
    private Button _startButton;

    [Header("Progress info")]
    [SerializeField]
    private PlayerJobProgressPanel _progressPanel;

    [Header("Reward info")]
    [SerializeField]
    private RectTransform _rewardPanel;

    [SerializeField]
    private GameObject _rewardContainerPrefab;

    [Header("Sound")]
    [SerializeField]
    private SoundGroup _showRewardSound;

    [SerializeField]
    private SoundGroup _extendPanelSounds;

    [SerializeField]
    private SoundGroup _closePanelSounds;

    private SoundManager _soundManager;
    private ForHireMainView _mainView;
    private PlayerJob _playerJob;
    private PlayerJobController _playerJobController;
    private ContentUpdatedSignal _contentUpdatedSignal;

    [SerializeField]
    private float _closeDuration = 0.6f;

    [SerializeField]
    private float _extendDuration = 0.2f;

    [Inject]
    public void Construct(
        PlayerJob playerJob,
        ForHireMainView mainView,
        PlayerJobController playerJobController,
        CharacterRepository characterRepository,
        ImageDownloadSpinner imageDownloader,
        ContentUpdatedSignal contentUpdatedSignal,
        DailyRewardRewardFactory rewardFactory,
        SoundManager soundManager)
    {
        _mainView = mainView;
        _playerJob = playerJob;
        _playerJobController = playerJobController;
        _contentUpdatedSignal = contentUpdatedSignal;
        _soundManager = soundManager;
        
        // Without a known quest giver, the image is hidden instead of downloaded.
        Character characterContact = characterRepository.GetCharacterById(playerJob.QuestGiver);
        if (characterContact != null)
        {
            imageDownloader.DownloadTo(characterContact.ContactImage, _characterImage);
        }
        else
        {
            _characterImage.enabled = false;
        }

        // Each reward is wrapped in its own instance of the container prefab before the factory's
        // view is placed inside it.
        _rewardPanel.DestroyAllChildren();

        foreach (RewardVO rewardVO in playerJob.Rewards)
        {
            GameObject container = Instantiate(_rewardContainerPrefab, Vector3.zero, Quaternion.identity);
            container.transform.SetParent(_rewardPanel, false);

            GameObject rewardView = rewardFactory.GetContentView(rewardVO);
            rewardView.transform.SetParent(container.transform, false);
        }
        
        // The handler stays subscribed for the card's lifetime and is removed in OnDestroy.
        _contentUpdatedSignal.Event += UpdateContent;
    }

    void OnDestroy()
    {
        _contentUpdatedSignal.Event -= UpdateContent;
    }
    
    void Start()
    {
        UpdateState();
    }

    /// <summary>
    /// Only one job can run. If another job is active, the player confirms in an overlay, every
    /// active job is stopped, and then this job starts. With no job active, it starts at once.
    /// </summary>
    public void SelectJob()
    {
        if (_playerJobController.IsAnyJobActive())
        {
            PlayerJob activeJob = _playerJobController.GetActiveJob();
            _mainView.ShowStopJobOverlay(activeJob.Name, () =>
            {
                _playerJobController
                    .StopAllActiveJobs()
                    .Done(StartJob);
            });
        }
        else
        {
            StartJob();
        }
    }

    public void ShowStopJobOverlay()
    {
        _mainView.ShowStopJobOverlay(_playerJob.Name, StopJob);
    }

    public void StopJob()
    {
        _playerJobController
            .StopJob(_playerJob).Done(UpdateState);
    }

    public void StartJob()
    {
        // The button stays disabled until the start promise resolves, which blocks double starts.
        // Then the state is refreshed.
        _startButton.enabled = false;

        _playerJobController
            .StartJob(_playerJob).Then(() => { _startButton.enabled = true; }).Done(UpdateState);
    }

    public void CollectRewards()
    {
        // The reward and the claimed page change at once, without waiting for the completion call
        // to finish.
        _reward.SetActive(false);

        _playerJobController.CompleteJob(_playerJob)
            .Done();

        SwitchJobPage(JobPage.RewardClaimed);
    }

    /// <summary>
    /// Shows exactly one of the four state rects and sizes the content mask to that rect's height.
    /// The stop button appears only on the active page of a job that is not a tutorial job.
    /// </summary>
    private void ShowJobPage(JobPage page, bool skipTransition = false)
    {
        _inactiveRect.gameObject.SetActive(page == JobPage.Inactive);
        _activeBanner.SetActive(page == JobPage.Active);
        _activeRect.gameObject.SetActive(page == JobPage.Active);
        _stopButton.SetActive(page == JobPage.Active && !_playerJob.IsTutorialJob);
        _completedBanner.SetActive(page == JobPage.Completed || page == JobPage.RewardClaimed);
        _completedRect.gameObject.SetActive(page == JobPage.Completed);
        _collectedRect.gameObject.SetActive(page == JobPage.RewardClaimed);

        float targetHeight = 0;
        switch (page)
        {
            case JobPage.Inactive:
                targetHeight = _inactiveRect.rect.height;
                break;
            case JobPage.Active:
                targetHeight = _activeRect.rect.height;
                break;
            case JobPage.Completed:
                targetHeight = _completedRect.rect.height;
                break;
            case JobPage.RewardClaimed:
                targetHeight = _collectedRect.rect.height;
                break;
        }
        
        if (skipTransition)
        {
            _contentMaskLayoutElement.preferredHeight = targetHeight;    
        }
        else
        {
            // Killing without completing cancels any running size tween, including a pending
            // collapse whose callback would otherwise show an older page.
            _contentMaskLayoutElement.DOKill(false);
            _contentMaskLayoutElement
                .DOPreferredSize(
                    new Vector2(_contentMaskLayoutElement.preferredWidth, targetHeight), 
                    _extendDuration
                )
                .SetEase(_extendEasing);
        }
    }
    
    /// <summary>
    /// Every content update goes through this handler; ids for other jobs are ignored.
    /// </summary>
    private void UpdateContent(uint id)
    {
        if (_playerJob.Id != id)
        {
            return;
        }
        
        UpdateState();
    }

    private void UpdateState()
    {
        _jobTitle.text = _playerJob.Name;
        _jobDescription.text = _playerJob.Description;

        bool active = _playerJobController.IsJobActive(_playerJob);
        if (active)
        {
            // The state's nr counts progress through the tasks. With TotalTasks 3, nr 1 shows the
            // active page at step 2, and nr 3 or more counts as completed and plays the reward
            // sound.
            GalnoRex.MeResponseVO.State.Jobs.ActiveJob jobState = _playerJobController.GetJobState(_playerJob);
            bool completed = jobState.nr >= _playerJob.TotalTasks;
            if (!completed)
            {
                _progressPanel.SetProgress(_playerJob, jobState.nr);
                SwitchJobPage(JobPage.Active);
            }
            else
            {
                SwitchJobPage(JobPage.Completed);

                _soundManager.PlaySfx(_showRewardSound.GetClip());
            }

            // An active job's card moves to the top of the list, and its parent slides to local Y
            // 0 over half a second.
            transform.SetSiblingIndex(0);
            transform.parent.DOLocalMoveY(0, 0.5f);
        }
        else
        {
            // A job that is not active shows no progress. If it was completed before, it shows the
            // claimed page; otherwise it shows the inactive page.
            _progressPanel.SetProgress(_playerJob, 0);
            
            SwitchJobPage(_playerJobController.IsJobCompleted(_playerJob) ? JobPage.RewardClaimed : JobPage.Inactive);
        }
    }


    /// <summary>
    /// First hides the banners and stop button and swaps description for completion text. Completed
    /// and claimed pages appear at once. Inactive and active pages first collapse the mask to zero
    /// height over the close duration, and ShowJobPage then expands it.
    /// </summary>
    private void SwitchJobPage(JobPage page)
    {
        _activeBanner.SetActive(false);
        _completedBanner.SetActive(false);
        _stopButton.SetActive(false);
        _jobDescription.gameObject.SetActive(page != JobPage.Completed && page != JobPage.RewardClaimed);
        _jobCompletion.gameObject.SetActive(page == JobPage.Completed || page == JobPage.RewardClaimed);

        if (page == JobPage.Completed || page == JobPage.RewardClaimed)
        {
            ShowJobPage(page, true);
        }
        else
        {
            _contentMaskLayoutElement.DOKill(false);
            _contentMaskLayoutElement
                .DOPreferredSize(
                    new Vector2(_contentMaskLayoutElement.preferredWidth, 0),
                    _closeDuration
                )
                .SetId(_contentMaskLayoutElement)
                .SetEase(_closeEasing)
                .OnComplete(
                    () =>
                    {
                        ShowJobPage(page);                        
                    }
                );
        }
    }

    #region private enums

    private enum JobPage
    {
        Inactive = 0,
        Active = 1,
        Completed = 2,
        RewardClaimed = 3
    }

    #endregion

    /// <summary>
    /// Zenject factory that creates a card for the given PlayerJob, which is then injected into
    /// Construct.
    /// </summary>
    public class Factory : Factory<PlayerJob, PlayerJobItemView>
    {
    }
}
