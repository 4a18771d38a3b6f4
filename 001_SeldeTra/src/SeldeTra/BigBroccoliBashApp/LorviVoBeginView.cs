/*
 * Drives the minigame's pre-game menu. It shows either a start option or a wait state with
 * countdowns and buttons that shorten the wait with credits or an ad, and fills the top bar from
 * the controller. Restart opens the menu, resets the pages through Disable and refreshes buttons
 * through UpdateState. OnPlay tweens the camera in and then runs HandleCountdown, which waits for
 * the slot machine and a tap, zooms back out, sets the controller playable and deactivates this
 * view. ShowReward and ShowWaitForGame are the other end pages, and each first hides the rest
 * through Disable.
 */
using System.Collections;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using static GalnoRex.MeResponseVO;
using Localization;
using Miteza.Analytics;

namespace SeldeTra.BigBroccoliBashApp {
	using DG.Tweening;
	using TMPro;
	using Common;
	using Common.User;
	using UnityEngine.UI;
	using Zenject;
	using static Miteza.Analytics.AppPageSignal;

	public class LorviVoBeginView : MonoBehaviour {
		[SerializeField] private LorviVoMinigameController _controller;

		[Header("Camera & UI")]
		[SerializeField] private Camera _camera;
		[SerializeField] private BroccoCameraController _cameraController;
		/// <summary>
		/// Duration shared by the intro camera move and the zoom in OnPlay.
		/// </summary>
		[SerializeField] private float _moveDuration;
		/// <summary>
		/// Orthographic sizes: _cameraZoom is the close-up during the intro, and _cameraDefaultZoom
		/// is the normal view restored on enable and after the tap.
		/// </summary>
		[SerializeField] private float _cameraZoom = 3.2f;
		[SerializeField] private float _cameraDefaultZoom = 5f;
		[SerializeField] private GameObject _overlayCanvas;
		[SerializeField] private ParticleSystem _speedParticles;
		[SerializeField] private LorviVoSlotMachine _slotMachine;
		/// <summary>
		/// Vector3.zero marks "not captured yet". OnEnable records the camera's first position and
		/// restores it on later enables, undoing the moves made by OnPlay and HandleCountdown.
		/// </summary>
		private Vector3 _cameraStartPosition = Vector3.zero;

		[Header("Default State")]
		[SerializeField] private GameObject _defaultContinue;
		[SerializeField] private Button[] _startButtons;
		[SerializeField] private GameObject _rewardsBanner;

		[Header("Wait State")]
		[SerializeField] private GameObject _delayedContinue;
		[SerializeField] private Button[] _payButtons;
		[SerializeField] private Button[] _adButtons;
		[SerializeField] private List<CountDown> _countdowns;
		[SerializeField] private CountDown _secondsCountdown;
		[SerializeField] private GameObject _daysCountdown;
		[SerializeField] private GameObject _soonText;

		[Header("Pages")]
		[SerializeField] private GameObject _rewardPage;
		[SerializeField] private GameObject _noGamePage;

		[Header("Top Bar")]
		[SerializeField] private RectTransform _topBar;
		[SerializeField] private TextMeshProUGUI _distanceText;
		[SerializeField] private TextMeshProUGUI _playsText;
		[SerializeField] private TextMeshProUGUI _durationText;
		[SerializeField] private TextMeshProUGUI _nextGameDigitText;
		[SerializeField] private TextMeshProUGUI _nextGameLabelText;

		[Inject] AdController _adController;
		[Inject] Player _player;
		[Inject] Trigger _appPageTrigger;
		[Inject] Localizer _localizer;

		private void OnEnable () {
			_overlayCanvas.SetActive (false);
			_speedParticles.Stop (true);
			_speedParticles.Clear (true);
			_cameraController.enabled = true;
			_camera.orthographicSize = _cameraDefaultZoom;
			// The bar starts at y -112; Restart then bounces it to -122, and HandleCountdown moves
			// it to 0 once play begins.
			_topBar.anchoredPosition = new Vector2 (0.0f, -112.0f);

			if (_cameraStartPosition == Vector3.zero) {
				_cameraStartPosition = _camera.transform.position;
			} else {
				_camera.transform.position = _cameraStartPosition;
			}
		}

		/// <summary>
		/// Hides both pages and both continue groups, so only one of them is visible after the
		/// caller activates it. It leaves the top bar and this object untouched.
		/// </summary>
		public void Disable () {
			_rewardPage.SetActive (false);
			_noGamePage.SetActive (false);
			_defaultContinue.SetActive (false);
			_delayedContinue.SetActive (false);
		}

		/// <summary>
		/// Pushes the controller's remaining duration into every countdown with no finish callback.
		/// It re-checks pay affordability and re-enables the ad buttons that OnAdPlay disabled.
		/// </summary>
		public void UpdateState () {
			int duration = _controller.GetDuration ();
			_countdowns.ForEach (c => c.SetCountdown (duration, null));
			UpdatePayButton ();

			foreach (Button button in _adButtons) {
				button.interactable = true;
			}
		}

		public void Restart () {
			_cameraController.enabled = true;
			_controller.Sounds.Play (LorviVoSounds.Music.Menu);
			_controller.ShowOverlay (true);
			_topBar.gameObject.SetActive (true);
			_topBar.DOAnchorPosY (-122.0f, 0.3f).SetEase (Ease.OutBounce);
			Disable ();
			gameObject.SetActive (true);
			_rewardsBanner.SetActive (true);
			_distanceText.text = _controller.GetTotalScore ().ToString ();
			_playsText.text = _controller.GetTotalPlays ().ToString ();
			_durationText.text = _controller.GetTimeLeft ();
			int interval = _controller.GetDuration ();
			// Exactly one continue group is active: no wait (0 or less) gives the plain start, and
			// any positive wait gives the delayed group with the pay and ad options.
			_defaultContinue.SetActive (interval <= 0);
			_delayedContinue.SetActive (interval > 0);
			UpdateState ();
		}

		void UpdatePayButton () {
			// The cost doubles with each shorten already used: 0 gives 200, 1 gives 400 and 2
			// gives 800. The player needs at least that many credits for the buttons to be
			// interactable.
			float cost = 200f * Mathf.Pow (2, _controller.GetShortenAmount ());
			bool canPay = _player.PlayerState.credits >= cost;

			for (int i = 0; i < _payButtons.Length; i++) {
				_payButtons[i].interactable = canPay;
				// Passing true also finds labels on inactive children.
				var label = _payButtons[i].GetComponentInChildren<TextMeshProUGUI> (true);
				label.text = _localizer["forhire_button_job_shorten_with_credits"].WithParam ("cost", cost);
			}
		}

		private void SetTopbar (string score, string plays, string endsin) {
			_distanceText.text = score;
			_playsText.text = plays;
			_durationText.text = endsin;
		}

		/// <summary>
		/// The camera controller is turned off so it does not fight the tweens. The move to y 0 and
		/// the zoom start together because the zoom is inserted at time 0, and HandleCountdown
		/// starts only when both finish.
		/// </summary>
		public void OnPlay () {
			_cameraController.enabled = false;
			_speedParticles.Play ();
			_controller.Sounds.Play (LorviVoSounds.Music.Ingame);
			_controller.Sounds.Play (LorviVoSounds.SFX.IntroZoom);

			var s = DOTween.Sequence ();
			s.Append (_camera.transform.DOMoveY (0.0f, _moveDuration).SetEase (Ease.InOutSine));
			s.Insert (0.0f, DOTween.To (() => _camera.orthographicSize,
					x => _camera.orthographicSize = x, _cameraZoom, _moveDuration)
				.SetEase (Ease.InOutSine));
			s.OnComplete (() => {
				StartCoroutine (HandleCountdown ());
			});
		}

		/// <summary>
		/// The ad buttons stay non-interactable until the next UpdateState call. The wait is
		/// shortened only when the ad reports success.
		/// </summary>
		public void OnAdPlay () {
			foreach (Button button in _adButtons) {
				button.interactable = false;
			}

			_adController.ShowVideoAd (AdController.AdType.Default).Done (succes => {
				if (succes) {
					_controller.ShortenWithAd ();
				}
			});
		}

		/// <summary>
		/// Blocks repeated taps. UpdatePayButton later sets interactable again from the player's
		/// credits.
		/// </summary>
		public void OnPayPlay () {
			foreach (Button button in _payButtons) {
				button.interactable = false;
			}
			_controller.ShortenWithCredits ();
		}

		public void OnClaimReward () {
			_controller.ClaimReward ();
			_rewardPage.SetActive (false);
		}

		/// <summary>
		/// The order is an analytics page event, the slot machine scroll, a wait for input, a
		/// zoom-out with a camera move, hiding the slot machine, and then, once the zoom ends,
		/// handing over to gameplay.
		/// </summary>
		IEnumerator HandleCountdown () {
			_appPageTrigger.Fire ("ctn:calvavan:game:power up:broccoli bash",
				AnalyticsSection.games, AnalyticsSubSection.none);
			yield return StartCoroutine (_slotMachine.ScrollToTargetRoutine());

			// touchCount is above 0 while any finger is down. Mouse input counts only on the frame
			// the button is pressed.
			yield return new WaitUntil (() => Input.touchCount > 0 || Input.GetMouseButtonDown (0));

			var tween = DOTween.To (() => _camera.orthographicSize,
					x => _camera.orthographicSize = x, _cameraDefaultZoom, 0.5f)
				.SetEase (Ease.InOutSine);
			// This 0.3 s move is not awaited; only the 0.5 s zoom is.
			_camera.transform.DOMoveY (0.8f, 0.3f).SetEase (Ease.OutSine);

			_slotMachine.Hide ();
			yield return tween.WaitForCompletion ();

			_controller.IsPlayable = true;
			_overlayCanvas.SetActive (true);
			gameObject.SetActive (false);
			_controller.ShowOverlay (false);
			_topBar.DOAnchorPosY (0.0f, 0.3f).SetEase (Ease.InBack);
		}

		/// <summary>
		/// A null game clears all three top bar fields. A game fills score and plays but leaves the
		/// end-time text empty.
		/// </summary>
		public void ShowReward (State.CommunityGame game) {
			Disable ();

			if (game != null) {
				SetTopbar (game.score.ToString (), game.plays.ToString (), string.Empty);
			} else {
				SetTopbar (string.Empty, string.Empty, string.Empty);
			}
			_rewardPage.SetActive (true);
		}

		public void ShowWaitForGame () {
			Disable ();
			SetTopbar (string.Empty, string.Empty, string.Empty);
			_distanceText.text = string.Empty;
			_playsText.text = string.Empty;
			_durationText.text = string.Empty;
			_noGamePage.SetActive (true);

			// The bar slides up to y 100 over 3 s and is then deactivated; Restart reactivates it.
			_topBar.DOAnchorPosY (100.0f, 3.0f).OnComplete (() => {
				_topBar.gameObject.SetActive (false);
			});

			int secondsLeft = _controller.GetSecondsTillNextGame ();

			// -1 means no next game is known, so only the "soon" text shows.
			if (secondsLeft == -1) {
				_soonText.SetActive (true);
				_secondsCountdown.gameObject.SetActive (false);
				_daysCountdown.SetActive (false);
			} else if (secondsLeft > 86400) {
				int days = Mathf.FloorToInt (secondsLeft / 86400.0f);
				_nextGameDigitText.text = days.ToString ();
				_nextGameLabelText.text = (days == 1) ?
					_localizer["broccolibash_label_day_left"] :
					_localizer["broccolibash_label_days_left"];
				_secondsCountdown.gameObject.SetActive (false);
				_daysCountdown.SetActive (true);
			} else {
				_secondsCountdown.gameObject.SetActive (true);
				// RestartGame is handed to the countdown as its finish callback.
				_secondsCountdown.SetCountdown (secondsLeft, _controller.RestartGame);
				_daysCountdown.SetActive (false);
			}
		}
	}
}
