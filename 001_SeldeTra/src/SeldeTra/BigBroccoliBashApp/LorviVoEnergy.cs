/*
 * Holds the energy meter that doubles as the game timer. While playable it drains one unit per
 * second, bombs subtract a cost reduced by shield power, and each recharge bolt adds one. A main
 * slider shows current energy, and a flash slider shows a pending gain (Precharge) or loss (Bomb)
 * and then fades. Reaching zero sets GameOver and shows the overlay, unless a combo recharge is
 * still in flight. Restart sets the maximum from the tier's Duration and fills the bar, so it must
 * run before play.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

namespace SeldeTra.BigBroccoliBashApp {
	public class LorviVoEnergy : MonoBehaviour {
		[SerializeField] private LorviVoMinigameController _controller;
		private float _energy;

		[Header ("Energy Settings")]
		[SerializeField] private int _energyMax = 100;
		[SerializeField] private int _energyCostPerBomb = 20;
		[SerializeField] private Color _poweredColor = Color.white;

		[Header ("Main Energy Bar")]
		[SerializeField] private Slider _energyBarSlider;
		[SerializeField] private Image _energyBarImage;
		[SerializeField] private RectTransform _energyBarRect;
		[SerializeField] private RectTransform _energyBarHandleRect;
		[SerializeField] private Color _defaultBarColor;
		[SerializeField] private ParticleSystem _rechargeParticles;

		public Vector3 BarPosition { get { return _energyBarHandleRect.position; } }

		[Header ("Secondary Flash Bar")]
		[SerializeField] private Slider _flashBarSlider;
		[SerializeField] private Image _flashBarImage;
		[SerializeField] private Color _energyRechargeColor = Color.green;
		[SerializeField] private Color _energyPenalizeColor = Color.red;
		private Color _energyRechargeColorA;
		private Color _energyPenalizeColorA;

		/// <summary>
		/// Treated as a percentage: any positive value tints the bar, and 100 or more stops both
		/// drain and bomb damage.
		/// </summary>
		private float _shieldPower;
		public enum Action { Swing, Bomb, Recharge }

		public float ShieldPower { 
			get { return _shieldPower; }
			set {
				_shieldPower = value;
				_energyBarImage.color = (value > 0) ? _poweredColor : _defaultBarColor;
			}
		}

		void Update () {
			HandleEnergy ();
		}

		public void Restart () {
			// Because drain is one unit per second, a full bar lasts Duration seconds without
			// recharges.
			_energyMax = _controller.ObjectManager.LorviVoTier.Duration;
			_energy = _energyMax;
			_energyBarSlider.value = 1.0f;
			_flashBarImage.enabled = false;
			ShieldPower = 0.0f;
			// Transparent copies of the two flash colors, used as fade targets.
			_energyRechargeColorA = new Color (_energyRechargeColor.r, _energyRechargeColor.g, _energyRechargeColor.b, 0.0f); 
			_energyPenalizeColorA = new Color (_energyPenalizeColor.r, _energyPenalizeColor.g, _energyPenalizeColor.b, 0.0f);
		}

		public void Precharge (int amount) {
			// Killing the tagged tweens stops an older flash from fighting the new one.
			DOTween.Kill ("BarFlash");
			DOTween.Kill ("BarColor");

			// The fill is clamped to max: energy 40 plus 10 with max 100 gives 0.5, and 95 plus 10
			// gives 1.
			var fill = Mathf.Clamp (_energy + amount, 0, _energyMax) / _energyMax;
			_flashBarSlider.value = fill;
			_flashBarImage.enabled = true;
			_flashBarImage.color = _energyRechargeColor;
			_flashBarImage.DOColor (_energyRechargeColorA, 0.5f).SetDelay (0.5f).SetId ("BarColor");
		}

		public void UpdateEnergy (Action mode) {
			StartCoroutine (UpdateEnergyDelayed (mode));
		}

		/// <summary>
		/// No drain after game over, before play, during the tutorial, or with a full shield.
		/// </summary>
		private void HandleEnergy () {
			if (_controller.GameOver.IsGameOver) {
				return;
			}

			if (!_controller.IsPlayable) {
				return;
			}

			if (_controller.HasTutorial) {
				return;
			}

			if (ShieldPower >= 100) {
				return;
			}

			_energy -= Time.deltaTime;
			_energy = Mathf.Clamp (_energy, 0, _energyMax);
			_energyBarSlider.value = Mathf.Clamp01 (_energy / _energyMax);

			// A bar at zero ends the game only if no combo recharge is still flying, so arriving
			// bolts can refill it.
			if (_energy <= 0 && !_controller.Combo.Recharging) {
				_controller.GameOver.IsGameOver = true;
				_controller.ShowOverlay (true);
			}
		}

		private IEnumerator UpdateEnergyDelayed (Action mode) {
			switch (mode) {
				case Action.Bomb:
					if (ShieldPower >= 100) {
						break;
					}
					// Shield scales the whole hit: at shield 50, percentage is 0.5, cost is 20 ×
					// 0.5 = 10, the flash takes 0.25 s and shake strength is 5.
					float percentage = 1.0f - ShieldPower / 100f;
					float cost = _energyCostPerBomb * percentage;
					float duration = 0.5f * percentage;
					_energy -= cost;

					// Rewinding the bar's tweens returns it to its start position before a new
					// shake begins.
					DOTween.Rewind (_energyBarRect, true);
					DOTween.Kill ("BarFlash");
					DOTween.Kill ("BarColor");

					_energyBarRect.DOShakePosition (1.0f, 10.0f * percentage, 50, 90, false);

					// The flash starts at the old fill and, after 0.5 s, slides down to the new
					// fill, showing the lost part.
					_flashBarSlider.value = _energyBarSlider.value;
					_flashBarImage.enabled = true;
					_flashBarImage.color = _energyPenalizeColor;
					DOTween.To (() => _flashBarSlider.value, x => _flashBarSlider.value = x, Mathf.Clamp01 (_energy / _energyMax), duration)
						.SetDelay (0.5f)
						.SetId ("BarFlash")
						.OnComplete (HideFlash);
					_flashBarImage.DOColor (_energyPenalizeColorA, duration).SetDelay (0.5f).SetId ("BarColor");
					_controller.ProhyasAnimator.SetTrigger ("GetHit");
					_controller.VambreAnimator.SetTrigger ("GetHit");
					break;

				case Action.Recharge:
					if (!_rechargeParticles.isPlaying) {
						_rechargeParticles.Play ();
					}
					// One unit per arriving bolt.
					_energy += 1;
					break;
			}

			_energy = Mathf.Clamp (_energy, 0, _energyMax);
			_energyBarSlider.value = Mathf.Clamp01 (_energy / _energyMax);

			// The zero check runs 0.1 s later and again skips game over while a recharge is in
			// flight.
			yield return new WaitForSeconds (0.1f);

			if (_energy <= 0 && !_controller.Combo.Recharging) {
				_controller.GameOver.IsGameOver = true;
				_controller.ShowOverlay (true);
			}
		}

		void HideFlash () {
			_flashBarImage.enabled = false;
		}
	}
}
