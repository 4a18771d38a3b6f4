/*
 * Renders one adventure job item and derives its state from the controller. There is no job state
 * when the job is Idle; a finish time still ahead of Time.time means Active; a finish time that
 * has passed means Completed. Each state gets its own panels, buttons, layout height, timer value
 * and sound. Start reads the job and reward views from the sibling item controller, parents each
 * reward under a fresh container, sets the title and background image, then applies state and
 * visibility. Content updates for its own job recompute the state; updates for other jobs only
 * re-check visibility. The item hides itself while a different job is active.
 */
using System.Collections;
using DG.Tweening;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.UI;
using CalvaVan.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.ForHireApp
{
    public class AdventureJobItemView : MonoBehaviour
    {
        /// <summary>
        /// Completed means a job state exists and the finish time has passed; it is not the same as
        /// the job being collected.
        /// </summary>
        public enum AdventureState
        {
            Idle,
            Active,
            Completed
        }

        [Header("Content")]
        [SerializeField]
        private TMP_Text _jobTitle;
        [SerializeField]
        private RawImage _backgroundImage;
        [SerializeField]
        private Timer _timer;
        [SerializeField]
        private RectTransform _container;
        [SerializeField]
        private PageTweenSettings _containerTweenOut;
        [SerializeField]
        private AdventureJobItemController _adventureJobItemController;
        [SerializeField]
        private GameObject _tapPrompt;

        [Header("Panels")]
        [SerializeField]
        private GameObject _idle;
        [SerializeField]
        private GameObject _active;
        [SerializeField]
        private GameObject _completed;
        [SerializeField]
        private GameObject _titlePanel;

        [Header("Reward info")]
        [SerializeField]
        private RectTransform _rewardPanel;
        [SerializeField]
        private GameObject _rewardContainerPrefab;

        [Header("Layout")]
        [SerializeField]
        private LayoutElement _layoutElement;

        [Header("Buttons")]
        [SerializeField]
        private GameObject[] _idleButtons;
        [SerializeField]
        private GameObject[] _activeButtons;
        [SerializeField]
        private Button _shortenWithCreditsButton;
        [SerializeField]
        private TMP_Text _shortenWithCreditsText;

        [Header("Animation")]
        [SerializeField]
        private RawImage[] _sword1Holders;
        [SerializeField]
        private RawImage[] _sword2Holders;

        [Header("Sound")]
        [SerializeField]
        private SoundGroup _showRewardSound;
        private SoundManager _soundManager;

        private AdventureJob _adventureJob;
        private AdventureJobController _adventureJobController;
        private AdventureState _adventureState;
        private ContentUpdatedSignal _contentUpdatedSignal;
        private ImageDownloadSpinner _downloadSpinner;

        /// <summary>
        /// Seconds the preferred-height tween takes when the state changes.
        /// </summary>
        private readonly float _extendDuration = 0.2f;
        /// <summary>
        /// Preferred layout heights per state, passed to DOPreferredSize in UpdateState.
        /// </summary>
        private readonly float _inactiveLayoutHeight = 680f;
        private readonly float _activeLayoutHeight = 615f;
        private readonly float _completedLayoutHeight = 575f;


        [Inject]
        public void Construct(AdventureJobController adventureJobController,
            SwordSelectionView swordSelectionView,
            ContentUpdatedSignal contentUpdatedSignal,
            ImageDownloadSpinner downloadSpinner,
            SoundManager soundManager)
        {
            _adventureJobController = adventureJobController;
            _downloadSpinner = downloadSpinner;            
            _contentUpdatedSignal = contentUpdatedSignal;
            _soundManager = soundManager;
        }

        private void Start()
        {
            _contentUpdatedSignal.Event += UpdateContent;

            // Read in Start, after the controller's injection has already set AdventureJob.
            _adventureJob = _adventureJobItemController.AdventureJob;

            // Setup rewards
            _rewardPanel.DestroyAllChildren();

            // Each reward view is moved under its own container instance; false keeps its local
            // transform values.
            foreach (GameObject contentView in _adventureJobItemController.RewardContentView)
            {
                GameObject rewardParent = Instantiate(_rewardContainerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                rewardParent.transform.SetParent(_rewardPanel, false);
                contentView.transform.SetParent(rewardParent.transform, false);
            }

            _jobTitle.text = _adventureJob.Name;
            // The background image is fetched asynchronously into the RawImage through the
            // download spinner.
            _downloadSpinner.DownloadTo(_adventureJob.BackgroundImage, _backgroundImage);

            // State is applied before visibility, so the item is fully set up even if CheckActive
            // then hides it.
            UpdateState();
            CheckActive();
        }

        private void OnDestroy()
        {
            _contentUpdatedSignal.Event -= UpdateContent;
        }

        public void UpdateVisuals()
        {
            // Public entry used by the item controller after a shorten has changed the job state.
            UpdateState();
        }

        public void CollectRewards(GameObject chest)
        {
            chest.SetActive(false);
            
            // Completion is started without waiting for its result, and the item is destroyed at
            // once.
            _adventureJobController.CompleteJob(_adventureJob).Done();
            Destroy(gameObject);             
        }

        private void UpdateContent(uint id)
        {
            // Another job's update may have started or stopped it, which changes whether this item
            // should be visible.
            if (_adventureJob.Id != id)
            {
                CheckActive();
                return;
            }
            
            UpdateState();
        }

        private void CheckActive()
        {
            // The item is shown when no job is active, or when this job is the active one.
            // Example: if job 2 runs, the items for jobs 1 and 3 are hidden.
            gameObject.SetActive(!_adventureJobController.IsAnyJobActive() || _adventureJobController.IsJobActive(_adventureJob));
        }

        private void UpdateState()
        {
            // Guards calls made before injection has set the controller.
            if (_adventureJobController == null)
            {
                return;
            }

            float height = _inactiveLayoutHeight;
            
            var jobState = _adventureJobController.GetJobState(_adventureJob);
            // No state means the job is idle, and the timer shows the job's full duration.
            if (jobState == null)
            {
                _adventureState = AdventureState.Idle;
                _timer.SetTimeState(_adventureJob.Duration);
            }
            else
            {
                // TimeFinished is compared against Unity's Time.time, so both must be on the same
                // clock.
                if (_adventureJob.TimeFinished > Time.time)
                {
                    height = _activeLayoutHeight;                    
                    _adventureState = AdventureState.Active;
                    
                    // The button is enabled only when credits cover the current price, which
                    // doubles after each shorten.
                    _shortenWithCreditsButton.interactable = _adventureJobItemController.CanShortenWithCredits();
                    _shortenWithCreditsText.text = $"{_adventureJobItemController.PriceToShorten()} to shorten";

                    // A sword-loading coroutine is started on every Active refresh.
                    StartCoroutine(SetSwordsRoutine());

                    _timer.SetTimeState(_adventureJob.TimeRemaining, true, UpdateState);
                }
                else
                {
                    height = _completedLayoutHeight;
                    _adventureState = AdventureState.Completed;
                    _timer.SetTimeState(0f);
                    // Closes any open overlay, since stop or shorten no longer applies to a
                    // finished job.
                    _adventureJobItemController.HideOverlays();

                    // The reward sound plays on every UpdateState that lands in Completed, not
                    // only the first.
                    _soundManager.PlaySfx(_showRewardSound.GetClip());
                }
            }

            // The tap prompt is shown only in the Completed state.
            _tapPrompt.SetActive(_adventureState == AdventureState.Completed);

            // Only the preferred height is tweened; the current preferred width is kept.
            _layoutElement.DOPreferredSize(new Vector2(_layoutElement.preferredWidth, height), _extendDuration);
            
            SetBackground(_adventureState);
            SetButtons(_adventureState);
        }

        private void SetBackground(AdventureState state)
        {
            _idle.SetActive(state == AdventureState.Idle);
            _active.SetActive(state == AdventureState.Active);
            _completed.SetActive(state == AdventureState.Completed);
            
            // The reward panel is hidden once the job is completed.
            _rewardPanel.gameObject.SetActive(state != AdventureState.Completed);
        }

        private void SetButtons(AdventureState state)
        {
            foreach (var button in _idleButtons)
                button.SetActive(state == AdventureState.Idle);

            foreach (var button in _activeButtons)
                button.SetActive(state == AdventureState.Active);
            
            // The title panel is hidden only while the job is Active.
            _titlePanel.SetActive(state != AdventureState.Active);
        }
                    
        private IEnumerator SetSwordsRoutine()
        {
            // Waits until the end of the frame before reading the active swords.
            yield return new WaitForEndOfFrame();

            Sword[] swords = _adventureJobItemController.ActiveSwords();

            // Needs at least two swords: the first fills the _sword1Holders images and the second
            // fills the _sword2Holders images.
            if(swords == null || swords.Length < 2)
                yield break;
                                    
            foreach (var swordImage in _sword1Holders)
                _downloadSpinner.DownloadTo(swords[0].ImageUrl, swordImage);
            
            foreach (var swordImage in _sword2Holders)
                _downloadSpinner.DownloadTo(swords[1].ImageUrl, swordImage);
        }
    }
}
