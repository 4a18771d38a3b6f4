/*
 * Draws one adventure job card in one of three states, chosen from the player's active game list
 * and the job's local finish time. On Start it reads the job and the prebuilt reward views from
 * the sibling AdventureJobItemController, wraps each reward view in a reward prefab, and loads the
 * title and background. It then sets the state and its own visibility. UpdateState picks the
 * state, tweens the layout height and toggles panels and buttons. For an active job it sets the
 * timer to call UpdateState again when time runs out, which moves the card to completed. Content
 * updates for other jobs only re-check whether this card is shown.
 */
using System.Collections;
using Common;
using DG.Tweening;
using Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Common.Content;
using Common.Download;
using Common.User;
using GalnoRex;
using CalvaVan.UI;

namespace SeldeTra.ForHireApp
{
    public class AdventureJobItemView : MonoBehaviour
    {
        /// <summary>
        /// Decides which panel, button group, tap prompt and layout height are shown.
        /// </summary>
        public enum AdventureState
        {
            Idle,
            Active,
            Completed
        }

        /// <summary>
        /// Length in seconds of the preferred-height tween.
        /// </summary>
        private readonly float _extendDuration = .2f;

        /// <summary>
        /// Preferred card heights per state, applied by UpdateState through a tween.
        /// </summary>
        private readonly float _inactiveLayoutHeight = 680;
        private readonly float _activeLayoutHeight = 615;
        private readonly float _completedLayoutHeight = 575;

        [HeaderAttribute("Content")]
        [SerializeField] private TMPro.TMP_Text _jobTitle;
        [SerializeField] private RawImage _backgroundImage;
        [SerializeField] private TimerView _timer;
        [SerializeField] private RectTransform _container;
        [SerializeField] private PageTweenSettings _containerTweenOut;
        /// <summary>
        /// Sibling controller that supplies the job, reward views, swords and shorten price.
        /// </summary>
        [SerializeField] private AdventureJobItemController _adventureJobItemController;
        [SerializeField] private GameObject _tapPrompt;

        [HeaderAttribute("Panels")]
        [SerializeField] private GameObject _idle;
        [SerializeField] private GameObject _active;
        [SerializeField] private GameObject _completed;
        [SerializeField] private GameObject _titlePanel;

        [HeaderAttribute("Reward info")]
        [SerializeField] private RectTransform _rewardPanel;
        [Inject] private JobRewardPrefab.Factory _rewardFactory;

        [SerializeField]
        [HeaderAttribute("Layout")]
        private LayoutElement _layoutElement;

        [HeaderAttribute("Buttons")]
        [SerializeField] private GameObject[] _idleButtons;
        [SerializeField] private GameObject[] _activeButtons;
        [SerializeField] private Button _shortenWithCreditsButton;
        [SerializeField] private Button _shortenWithAdButton;
        [SerializeField] private TMPro.TMP_Text _shortenWithCreditsText;

        [HeaderAttribute("Animation")]
        [SerializeField] private RawImage[] _sword1Holders;
        [SerializeField] private RawImage[] _sword2Holders;

        [SerializeField]
        [HeaderAttribute("Sound")]
        private SoundGroup _showRewardSound;

        [Inject]
        private SoundManager _soundManager;

        private AdventureJob _adventureJob;

        [Inject]
        private AdventureJobController _adventureJobController;
        private AdventureState _adventureState;

        [Inject] private ContentUpdatedSignal _contentUpdatedSignal;

        [Inject] private ImageDownloadSpinner _downloadSpinner;

        [Inject] private Localizer _localizer;

        /// <summary>
        /// Exposed so the controller can disable the ad button while an ad plays.
        /// </summary>
        public Button AdButton
        {
            get { return _shortenWithAdButton; }
        }

        private void Start()
        {
            _contentUpdatedSignal.Event += UpdateContent;

            _adventureJob = _adventureJobItemController.AdventureJob;

            // Clears existing children, then parents each reward view under a new reward prefab;
            // the views come from the controller's calls during injection.
            _rewardPanel.DestroyAllChildren();
            foreach (GameObject rewardContentView in _adventureJobItemController.RewardContentView)
            {
                JobRewardPrefab rewardPrefab = _rewardFactory.Create();
                rewardPrefab.transform.SetParent(_rewardPanel, false);
                rewardContentView.transform.SetParent(rewardPrefab.transform, false);
            }

            _jobTitle.text = _adventureJob.Name;
            _downloadSpinner.DownloadTo(_adventureJob.BackgroundImage, _backgroundImage);

            UpdateState();
            CheckActive();
        }

        private void OnDestroy()
        {
            _contentUpdatedSignal.Event -= UpdateContent;
        }

        public void UpdateVisuals()
        {
            UpdateState();
        }

        public void CollectRewards(GameObject chest)
        {
            chest.SetActive(false);
            _adventureJobController.CompleteJob(_adventureJob).Done();

            // The card is destroyed right after the completion request is sent, without waiting
            // for it to resolve.
            Destroy(gameObject);
        }

        private void UpdateContent(uint id)
        {
            // A change to another job can start or end that job, so only visibility is re-checked;
            // a change to this job re-runs the full state update.
            if (_adventureJob.Id != id)
            {
                CheckActive();
                return;
            }

            UpdateState();
        }

        private void CheckActive()
        {
            // The card is shown when no job is active or when this is the active one, so while a
            // job runs only its card is visible.
            gameObject.SetActive(!_adventureJobController.IsAnyJobActive() || _adventureJobController.IsJobActive(_adventureJob));
        }

        private void UpdateState()
        {
            // Does nothing until injection has run.
            if (_adventureJobController == null)
            {
                return;
            }

            // Starts at the idle height; the active and completed branches override it.
            float height = _inactiveLayoutHeight;

            MeResponseVO.State.TimeGames.ActiveTimeGame job = _adventureJobController.GetJobState(_adventureJob);

            // No active game means idle; otherwise the job is active while its local finish time,
            // set by UpdateJobTimes, is still ahead of Time.time, and completed once it is not.
            if (job == null)
            {
                _adventureState = AdventureState.Idle;
                _timer.SetTimeState(_adventureJob.Duration, false);
            }
            else if (_adventureJob.TimeFinished > Time.time)
            {
                height = _activeLayoutHeight;
                _adventureState = AdventureState.Active;
                _shortenWithCreditsButton.interactable = _adventureJobItemController.CanShortenWithCredits();
                _shortenWithCreditsText.text = _localizer["forhire_button_job_shorten_with_credits"].WithParam("cost", _adventureJobItemController.PriceToShorten());

                // Sword images load in a coroutine that waits for the end of the frame before
                // reading ActiveSwords.
                StartCoroutine(SetSwordsRoutine());

                // The timer calls UpdateState when it runs out, which moves the card into the
                // completed branch.
                _timer.SetTimeState(_adventureJob.TimeRemaining, true, UpdateState);
            }
            else
            {
                height = _completedLayoutHeight;
                _adventureState = AdventureState.Completed;
                _timer.SetTimeState(0);

                _adventureJobItemController.HideOverlays();
                // Each time UpdateState runs in this state, it hides any open overlay and plays
                // the reward sound.
                _soundManager.PlaySfx(_showRewardSound.GetClip(), 1);
            }

            _tapPrompt.SetActive(_adventureState == AdventureState.Completed);
            // Only the height is tweened; the width keeps its current preferred value.
            _layoutElement.DOPreferredSize(new Vector2(_layoutElement.preferredWidth, height), _extendDuration);

            SetBackground(_adventureState);
            SetButtons(_adventureState);
        }

        private void SetBackground(AdventureState state)
        {
            _idle.SetActive(state == AdventureState.Idle);
            _active.SetActive(state == AdventureState.Active);
            _completed.SetActive(state == AdventureState.Completed);
            // Reward slots show in every state except completed.
            _rewardPanel.gameObject.SetActive(state != AdventureState.Completed);
        }

        private void SetButtons(AdventureState state)
        {
            foreach (GameObject button in _idleButtons)
            {
                button.SetActive(state == AdventureState.Idle);
            }

            foreach (GameObject button in _activeButtons)
            {
                button.SetActive(state == AdventureState.Active);
            }

            // The title panel is hidden only while the job is active.
            _titlePanel.SetActive(state != AdventureState.Active);
        }

        private IEnumerator SetSwordsRoutine()
        {
            yield return new WaitForEndOfFrame();

            Sword[] swords = _adventureJobItemController.ActiveSwords();
            // Both swords are needed; with fewer, or no active state, the holders are left as they
            // are.
            if (swords == null || swords.Length < 2)
            {
                yield break;
            }

            foreach (RawImage swordImage in _sword1Holders)
            {                
                 // Every holder in a group shows the same sword: the first group gets the first
                 // sword, the second group the second.
                 _downloadSpinner.DownloadTo(swords[0].ImageUrl, swordImage);
            }

            foreach (RawImage swordImage in _sword2Holders)
            {                
                _downloadSpinner.DownloadTo(swords[1].ImageUrl, swordImage);
            }
        }
    }
}
