/*
 * Counts consecutive hits that land within a timeout window. Each Add extends the window, floats a
 * pooled number at the swipe end, and on every _comboRequiredForEnergyRecharge-th hit starts a
 * recharge. A recharge flies energy objects to the energy bar, and each one adds one unit through
 * LorviVoEnergy.UpdateEnergy when it arrives. Update breaks the combo once the window lapses.
 * Restart sets Multiplier to 1; before that Multiplier is 0, and any recharge amount would be 0.
 */
using System.Collections;
using DG.Tweening;
using CalvaVan.Utils;
using TMPro;
using UnityEngine;

namespace SeldeTra.BigBroccoliBashApp {
	public class LorviVoCombo : MonoBehaviour {
		[SerializeField] LorviVoMinigameController _controller;

		[Space (15.0f)]
		[SerializeField] GameObject _energyPrefab;

		private int _currentCombo;
		private float _comboTime;
		private float _rechargeTime;

		[Space (15.0f)]
		[SerializeField] private float _comboTimeOut = 1.0f;
		[SerializeField] private int _comboRequiredForEnergyRecharge = 10;
		[SerializeField] private int _energyRecharged = 10;

		public int Multiplier { get; set; }
		/// <summary>
		/// Progress toward a recharge counts the next hit and is capped at 1. With 10 required,
		/// combo 4 gives 0.5, and combo 12 gives 1 because the value does not wrap.
		/// </summary>
		public float Count { get { return Mathf.Min ((_currentCombo + 1f) / _comboRequiredForEnergyRecharge, 1f); } }

		/// <summary>
		/// True until the estimated end time set in Recharge, so LorviVoEnergy holds off game over
		/// while bolts are in flight.
		/// </summary>
		public bool Recharging { get { return _rechargeTime > Time.time; } }

		public void Restart () {
			_comboTime = 0;
			_currentCombo = 0;
			_rechargeTime = 0;
			Multiplier = 1;
		}

		private void Update () {
			// _comboTime is a deadline, not a duration. Once Time.time passes it, a running combo
			// resets.
			if (_currentCombo > 0 && _comboTime < Time.time) {
				Break ();
			}
		}

		public void Add () {
			_currentCombo++;

			// extends combo time if in middle of combo
			_comboTime = Time.time + _comboTimeOut;

			// spawn new number object
			var objectName = "ComboNumber";
			GameObject numberObject = ObjectPool.Spawn (objectName, default (Vector3), default (Quaternion));
			numberObject.transform.position = _controller.Swipe.FingerEndPosition;
			var text = numberObject.GetComponentInChildren<TextMeshPro> ();
			text.color = Color.white;
			// The shown number cycles from 1 to N: with 10 required, combo 10 shows 10, 11 shows 1
			// and 20 shows 10.
			int comboNumberToShow = _currentCombo % _comboRequiredForEnergyRecharge;
			text.text = ((comboNumberToShow == 0) ? _comboRequiredForEnergyRecharge : comboNumberToShow).ToString ();

			numberObject.transform.DOMoveY (_controller.Swipe.FingerEndPosition.y + 1f, 0.5f);
			// The number rises for 0.5 s while its fade starts after 0.2 s and lasts 0.31 s. The
			// object then goes back to the pool.
			DOTween
				.ToAlpha (() => text.color, c => text.color = c, 0, 0.31f)
				.SetDelay (0.2f)
				.OnComplete (() => ObjectPool.Despawn (numberObject));

			// reward energy
			if (_currentCombo % _comboRequiredForEnergyRecharge == 0) {
				DoRecharge (_controller.Swipe.FingerEndPosition, _energyRecharged * Multiplier);
			}
		}

		public void Break () {
			_currentCombo = 0;
		}

		public void DoRecharge (Vector3 origin, int amount) {
			StartCoroutine (Recharge (origin, amount));
		}

		private IEnumerator Recharge (Vector3 origin, int amount) {
			float spawnInterval = 0.01f;
			float tweenDuration = 0.5f;
			float tweenDelay = 0.25f;
			float startOffset = 0.3f;

			// Precharge shows the future fill on the flash bar at once, before any bolt has added
			// energy.
			_controller.Energy.Precharge (amount);
			// Estimates when the last bolt lands: 0.25 + 0.5 + 0.01 × amount, so 10 bolts gives
			// about 0.85 s from now.
			_rechargeTime = Time.time + tweenDelay + tweenDuration + spawnInterval * amount;

			for (int i = 0; i < amount; i++) {
				Vector3 startPos = origin + new Vector3 (Random.Range (-startOffset, startOffset), Random.Range (-startOffset, startOffset), 0.0f);
				Vector3 endPos = _controller.Energy.BarPosition;
				// The path bends through a point halfway to the bar, pushed by a random offset of
				// up to 3 sideways and 1 vertically.
				Vector3 midPos = startPos + ((endPos - startPos) / 2) + new Vector3 (Random.Range (-3.0f, 3.0f), Random.Range (-1.0f, 1.0f), 0.0f);

				GameObject tmp = Instantiate (_energyPrefab, startPos, Quaternion.identity);
				Vector3[] path = { midPos, endPos };
				tmp.transform.localScale = Vector3.zero;

				tmp.transform
					.DOScale (Vector3.one, 0.3f)
					.SetEase (Ease.OutBounce);
				tmp.transform.DOPath (path, tweenDuration, PathType.Linear, PathMode.Full3D, 10)
					.SetDelay (tweenDelay);

				// Each bolt is destroyed when its delay plus path time ends, and only then adds
				// its one unit of energy.
				StartCoroutine (EnergyBolt (tmp, tweenDuration + tweenDelay));
				yield return new WaitForSeconds (spawnInterval);
			}
		}

		private IEnumerator EnergyBolt (GameObject g, float delay) {
			yield return new WaitForSeconds (delay);
			Destroy (g);
			_controller.Energy.UpdateEnergy (LorviVoEnergy.Action.Recharge);
		}
	}
}
