/*
 * Applies collected power-ups. Each pickup flashes the screen and plays a sound, then either acts
 * at once (energy recharge, bomb defuse) or runs a timed effect. Timed effects are keyed by
 * power-up type in _currentPowerUps. Each is backed by a PowerUp whose promise resolves through
 * the injected promise timer once its end time passes. Resolving runs the end action and removes
 * the key, and Restart cancels every running effect.
 */
using DG.Tweening;
using CalvaVan.Utils;
using RSG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.BigBroccoliBashApp
{
	public class LorviVoPowerUpController : MonoBehaviour
	{
		/// <summary>
		/// Countdown whose promise resolves once Time.time reaches an end time that can be moved
		/// while it runs.
		/// </summary>
		public class PowerUp
		{
			readonly IPromiseTimer _promiseTimer;

			IPromise _deployPromise;
			float _endTime;

			public PowerUp(IPromiseTimer promiseTimer)
			{
				_promiseTimer = promiseTimer;
			}

			public IPromise Deploy(float duration)
			{
				_endTime = Time.time + duration;

				// The timer polls this predicate, so any change to _endTime takes effect at the
				// next check.
				_deployPromise = _promiseTimer.WaitUntil(data =>
				{
					return Time.time >= _endTime;
				});

				return _deployPromise;
			}

			public void AddDuration(float time)
			{
				// Before Deploy there is no countdown to extend, so the call does nothing.
				if (_deployPromise != null)
				{
					_endTime += time;
				}
			}

			public void ResetDuration(float duration)
			{
				if (_deployPromise != null)
				{
					_endTime = Time.time + duration;
				}
			}

			public void Cancel()
			{
				// Time.time is never below -1, so the next poll resolves the promise and runs its
				// end action.
				_endTime = -1;
			}
		}

		[SerializeField] private LorviVoMinigameController _controller = null;

		[SerializeField] private Image _shieldVignette = null;
		[SerializeField] private ParticleSystem _poweredEnergyBar = null;
		[SerializeField] private GameObject _poweredCombo = null;
		[SerializeField] private Image _flashImage = null;
		[SerializeField] private Image _timedBackground = null;
		[SerializeField] private Image _timedForground = null;

		IPromiseTimer _promiseTimer;

		Dictionary<int, PowerUp> _currentPowerUps = new Dictionary<int, PowerUp>();

		[Inject]
		public void Construct(RSG.IPromiseTimer promiseTimer)
		{
			_promiseTimer = promiseTimer;
		}

		void Awake()
		{
			_shieldVignette.enabled = false;			
		}

		public void Restart()
		{
			// Cancelled effects finish through their promises later; their Done handlers remove
			// keys already cleared here, which Dictionary.Remove tolerates by returning false.
			foreach(KeyValuePair<int, PowerUp> powerUp in _currentPowerUps)
			{
				powerUp.Value.Cancel();
			}
			_currentPowerUps.Clear();
			_timedBackground.gameObject.SetActive(false);
		}

		public void ApplyPowerUp(LorviVoPowerUp powerUp)
		{
			Sequence flash = DOTween.Sequence();
			flash.Append(_flashImage.DOFade(1, 0.05f)).Append(_flashImage.DOFade(0, 0.05f));

			switch (powerUp.Type)
			{
				case LorviVoPowerUp.PowerUpType.Energy:
					_controller.Sounds.Play(LorviVoSounds.SFX.PowerUpEnergy);
					_controller.Combo.DoRecharge(powerUp.transform.position, (int)powerUp.EffectValue);
					break;
				case LorviVoPowerUp.PowerUpType.Shield:
					_controller.Sounds.Play(LorviVoSounds.SFX.PowerUpShield);
					float shieldValue = powerUp.EffectValue;
					TimedPowerUp(powerUp, () => BeginShield(shieldValue), EndShield);					
					break;
				case LorviVoPowerUp.PowerUpType.CutSize:
					_controller.Sounds.Play(LorviVoSounds.SFX.PowerUpCutSize);
					// Captured before the effect starts, so the end action restores the size in
					// use at pickup.
					float defaultCutSize = _controller.Swipe.CutSize;
					TimedPowerUp(powerUp, () =>
					{
						_controller.Swipe.CutSize = powerUp.EffectValue;
					}, () =>
					{
						_controller.Swipe.CutSize = defaultCutSize;
					});
					break;
				case LorviVoPowerUp.PowerUpType.Combo:
					_controller.Sounds.Play(LorviVoSounds.SFX.PowerUpCombo);
					int multiplier = (int)powerUp.EffectValue;
					TimedPowerUp(powerUp, () => BeginComboPower(multiplier), EndComboPower);
					break;
				case LorviVoPowerUp.PowerUpType.Defuse:
					_controller.Sounds.Play(LorviVoSounds.SFX.PowerUpDefuse);
					ObjectPool.Spawn("EMP", powerUp.transform.position, default(Quaternion));
					_controller.ObjectManager.DefuseBombs();
					break;

				default:
					// Any type without a case is rejected.
					throw new System.ArgumentOutOfRangeException();

			}
		}

		private void BeginComboPower(int multiplier)
		{
			_controller.Combo.Multiplier = multiplier;
			if (_poweredCombo != null)
			{
				_poweredCombo.SetActive(true);
			}
			_shieldVignette.enabled = true;
		}

		private void EndComboPower()
		{
			_controller.Combo.Multiplier = 1;
			if (_poweredCombo != null)
			{
				_poweredCombo.SetActive(false);
			}
			_shieldVignette.enabled = false;
		}

		private void BeginShield(float shieldPower)
		{
			// The energy and the object manager both get the value; the object manager ignores
			// explosions at 100 or more.
			_controller.Energy.ShieldPower = shieldPower;
			_controller.ObjectManager.ShieldPower = shieldPower;
			_shieldVignette.enabled = true;
			_poweredEnergyBar.Play();
		}

		private void EndShield()
		{
			_controller.Energy.ShieldPower = 0;
			_controller.ObjectManager.ShieldPower = 0;
			_shieldVignette.enabled = false;
			_poweredEnergyBar.Stop();
		}

		private void TimedPowerUp(LorviVoPowerUp powerUp, System.Action start, System.Action end)
		{
			// A repeat pickup of a running type only restarts its countdown from the new duration;
			// the start action and the visual timer are not run again.
			if (_currentPowerUps.ContainsKey((int)powerUp.Type))
			{
				_currentPowerUps[(int)powerUp.Type].ResetDuration(powerUp.EffectDuration);
			}
			else
			{
				StartCoroutine(VisualTimer(powerUp));
				PowerUp pow = new PowerUp(_promiseTimer);
				_currentPowerUps.Add((int)powerUp.Type, pow);
				start.Invoke();
				// Then runs the end action when the countdown finishes, and Done removes the type
				// so the next pickup starts fresh.
				pow.Deploy(powerUp.EffectDuration).
					Then(end).
					Done(() =>
					{
						_currentPowerUps.Remove((int)powerUp.Type);
					});
			}
		}

		/// <summary>
		/// Shows the power-up's sprite as a fill indicator that drains from 1 to 0 over the effect
		/// duration; halfway through a 10-second effect the fill is 0.5.
		/// </summary>
		private IEnumerator VisualTimer(LorviVoPowerUp powerUp)
		{
			_timedBackground.gameObject.SetActive(true);
			SpriteRenderer spriteRenderer = powerUp.GetComponentInChildren<SpriteRenderer>();

			_timedBackground.sprite = spriteRenderer.sprite;
			_timedForground.sprite = spriteRenderer.sprite;
			_timedForground.fillAmount = 1;

			float totalTime = powerUp.EffectDuration;
			float time = powerUp.EffectDuration;
			while ( time > 0)
			{
				time -= Time.deltaTime;
				_timedForground.fillAmount = time / totalTime;
				yield return null;
			}

			_timedBackground.gameObject.SetActive(false);
		}
	}
}
