/*
 * Each time the branch is enabled, it caches its SpriteRenderer, picks a sprite from _sprites with
 * PickElement, and mirrors it when it sits left of x 0.
 */
using UnityEngine;

namespace SeldeTra.BigBroccoliBashApp {
	public class LorviVoBranch : MonoBehaviour {
		[SerializeField] private Sprite[] _sprites;
		private SpriteRenderer _spriteRenderer;

		void OnEnable () {
			if (_spriteRenderer == null) {
				_spriteRenderer = GetComponent<SpriteRenderer> ();
			}
			_spriteRenderer.sprite = _sprites.PickElement ();
			_spriteRenderer.flipX = transform.position.x < 0;
		}
	}
}
