/*
 * Builds and maintains the column of tree items the player slices. It keeps spawning pooled
 * prefabs above the last one until the top item reaches a fixed height, and removes them again
 * when they are cut, cleared, defused or exploded. Restart despawns everything, resets the heights
 * and fills the column. CutObjects and ClearObjects take swipe geometry, act on the items hit and
 * refill through Spawn. PickItem chooses each item by weighted random, GetNextX and GetNextY place
 * it, and _treeObjects tracks it; every removal path updates that list.
 */
using DG.Tweening;
using CalvaVan.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Common.User;

namespace SeldeTra.BigBroccoliBashApp
{
	public class LorviVoObjectManager : MonoBehaviour
	{
		/// <summary>
		/// Spawn keeps adding items until the most recent one sits at or above this world y.
		/// </summary>
		const float _spawnHeight = 16;
		/// <summary>
		/// Chance per spawned item of adding an extra branch on the opposite side; CutObjects also
		/// uses this value as the power-up shrink time in seconds.
		/// </summary>
		const float _extraBranchChance = 0.4f;
		/// <summary>
		/// Consecutive bombs allowed before PickItem forces the bomb weight to zero for one pick.
		/// </summary>
		const float _maxBombRowCount = 2;

		[SerializeField] private LorviVoMinigameController _controller = null;
		[HeaderAttribute("Tree Items")]
		[SerializeField] private LorviVoItem _branchItem = null;
		[SerializeField] private LorviVoItem _bombItem = null;
		[SerializeField] private LorviVoItem _lootbagItem = null;
		[SerializeField] private LorviVoTiers _tiers = null;

		[HeaderAttribute("Tree variables")]
		[SerializeField] private Vector2 _verticalOffset = new Vector2(-0.2f, 0.2f);
		/// <summary>
		/// Maps the current score to the base vertical gap between consecutive items.
		/// </summary>
		[SerializeField] private AnimationCurve _verticalDistance = null;
		[SerializeField] private Transform _parent = null;

		private Vector3 _previousPosition = Vector3.zero;
		private List<GameObject> _treeObjects;
		private LorviVoItem[] _spawnItems;
		private Transform _previousObject;
		/// <summary>
		/// Score at which each non-power-up item last spawned. PickItem looks up every non-power-up
		/// entry here, so Restart must fill it before any pick.
		/// </summary>
		private Dictionary<LorviVoItem, float> _lastItemHeight = new Dictionary<LorviVoItem, float>();

		/// <summary>
		/// Per-item weights from the latest PickItem call, parallel to _spawnItems.
		/// </summary>
		private float[] _currentWeight;
		private float _spawnWidth;
		/// <summary>
		/// Used as the y of the first item when there is no previous item; each cut lowers it by
		/// twice the cut size.
		/// </summary>
		private float _treeCutHeight;
		private float _lastPowerUpHeight;
		/// <summary>
		/// Sum of all vertical gaps since Restart; item weights and minimum distances are looked up
		/// against it.
		/// </summary>
		private float _currentTotalHeight;

		/// <summary>
		/// Index of the bomb in _spawnItems, equal to the power-up count.
		/// </summary>
		private int _bombIndex = -1;
		/// <summary>
		/// Bombs picked in a row; any other pick resets it to zero.
		/// </summary>
		private float _currentBombRowCount;

		/// <summary>
		/// Set by the power-up controller; at 100 or more, explosives hit by a cut do not explode.
		/// </summary>
		public float ShieldPower { get; set; }

		public LorviVoItem[] PowerUps { get; private set; }

		public LorviVoTier LorviVoTier { get; private set; }

		[Inject]
		void Construct(PlayerController playerController)
		{
			this.LorviVoTier = _tiers.GetTier(Mathf.FloorToInt(playerController.GetLevel()));
		}

		void Awake()
		{
			var temp = new List<LorviVoItem>();

			for (int i = 0; i < this.LorviVoTier.PowerUps.Count; i++)
			{
				if (this.LorviVoTier.PowerUps[i] != null)
				{
					temp.Add(this.LorviVoTier.PowerUps[i]);
				}
			}

			this.PowerUps = temp.ToArray();
		}

		public void Restart()
		{
			_previousObject = null;
			_spawnWidth = _controller.Trunk.TreeWidth - 0.3f;
			_treeCutHeight = 0;
			_currentTotalHeight = 0;
			// Starting at -40 lets power-ups pass PickItem's minimum-distance test from the start,
			// unless their minimum distance exceeds 40 plus the height already built.
			_lastPowerUpHeight = -40;
			_currentBombRowCount = 0;

			if (_treeObjects == null)
			{
				_treeObjects = new List<GameObject>();
			}
			else
			{
				for (int i = 0; i < _treeObjects.Count; i++)
				{
					ObjectPool.Despawn(_treeObjects[i]);
				}

				_treeObjects.Clear();
			}

			// Built once, since PowerUps does not change after Awake. Power-ups come first, then
			// bomb, loot bag and branch; with two power-ups the bomb is at index 2 and the branch
			// at 4, and being last makes the branch PickItem's fallback.
			if (_spawnItems == null)
			{
				int powerups = this.PowerUps.Length;

				_bombIndex = powerups;
				_spawnItems = new LorviVoItem[powerups + 3];

				for (int i = 0; i < powerups; i++)
				{
					_spawnItems[i] = this.PowerUps[i];
				}

				_spawnItems[powerups] = _bombItem;
				_spawnItems[powerups + 1] = _lootbagItem;
				_spawnItems[powerups + 2] = _branchItem;
				_currentWeight = new float[_spawnItems.Length];
			}

			_lastItemHeight.Clear();

			// Every non-power-up item starts with a last height of 0; power-ups share
			// _lastPowerUpHeight instead.
			for (int i = 0; i < _spawnItems.Length; i++)
			{
				if (_spawnItems[i].IsPowerUp == true)
					continue;

				_lastItemHeight.Add(_spawnItems[i], 0);
			}

			Spawn();
		}

		public void Spawn()
		{
			// Seeds the column after Restart so the loop has a previous position to test.
			if (_previousObject == null)
			{
				SpawnObject();
			}

			while (_previousObject.position.y < _spawnHeight)
			{
				SpawnObject();
			}
		}

		/// <summary>
		/// Drops, rather than explodes, every tracked explosive below y 7. Bombs are collected
		/// first because Drop removes from _treeObjects, and removing inside the index loop would
		/// skip entries.
		/// </summary>
		public void DefuseBombs()
		{
			var bombs = new List<LorviVoObject>();

			for (int i = 0; i < _treeObjects.Count; i++)
			{
				// Skips entries whose GameObject has been destroyed.
				if (!_treeObjects[i])
					continue;

				var objects = _treeObjects[i].GetComponentsInChildren<LorviVoObject>();

				if (objects.Length == 0)
					continue;

				for (int j = 0; j < objects.Length; j++)
				{
					if (objects[j].Type != LorviVoObject.ObjectType.Explosive)
						continue;

					if (objects[j].transform.position.y < 7)
					{
						bombs.Add(objects[j]);
					}
				}
			}

			for (int i = 0; i < bombs.Count; i++)
			{
				Drop(bombs[i]);
			}
		}

		/// <summary>
		/// Places one item above the previous one, records its spawn score for the spacing rules,
		/// and sometimes adds a branch beside it.
		/// </summary>
		void SpawnObject()
		{
			Vector3 pos = new Vector3(GetNextX(), GetNextY(), -1);
			_previousPosition = pos;

			var item = PickItem();
			GameObject obj = ObjectPool.Spawn(item.Prefab, pos, Quaternion.AngleAxis(0, Vector3.forward));
			// A pooled object can still carry tweens keyed by its transform from an earlier Drop
			// or power-up shrink; killing them stops those tweens from moving or despawning the
			// reused object.
			DOTween.Kill(obj.transform);

			if (item.IsPowerUp)
			{
				var powerUp = obj.GetComponentInChildren<LorviVoPowerUp>();
				item.UpdatePowerUp(powerUp);

				_lastPowerUpHeight = _controller.Score.CurrentScore;
			}
			else
			{
				_lastItemHeight[item] = _controller.Score.CurrentScore;
			}

			_previousObject = obj.transform;
			obj.transform.SetParent(_parent, true);
			_treeObjects.Add(obj);

			// The extra branch goes to the other side. A main item at x -1.5 gets a branch at a
			// positive x between a quarter of the spawn width and the full width, within 0.2 of
			// the same height.
			if (UnityEngine.Random.value <= _extraBranchChance)
			{
				float width = UnityEngine.Random.Range(_spawnWidth / 4f, _spawnWidth);
				width = pos.x < 0 ? width : width * -1;
				float height = pos.y + UnityEngine.Random.Range(-0.2f, 0.2f);
				GameObject branch = ObjectPool.Spawn(_branchItem.Prefab, new Vector3(width, height, -1), Quaternion.AngleAxis(0, Vector3.forward));
				DOTween.Kill(branch.transform);
				branch.transform.SetParent(_parent, true);
				_treeObjects.Add(branch);
			}
		}

		/// <summary>
		/// Weighted random choice over _spawnItems. Example with weights power-up 2, bomb 0, loot
		/// bag 3, branch 5: total is 10. A roll of 4 falls in 2–5, the loot bag's range. A roll of
		/// 7 passes every walked range, and the branch, never walked itself, is returned. Strict
		/// bounds mean zero-weight items are never chosen.
		/// </summary>
		LorviVoItem PickItem()
		{
			float total = 0f;
			float value = 0;

			for (int i = 0; i < _spawnItems.Length; i++)
			{
				// The bomb's weight is zeroed and its row count cleared, and nothing is added to
				// the total for it.
				if (i == _bombIndex && _currentBombRowCount >= _maxBombRowCount)
				{
					_currentBombRowCount = 0;
					_currentWeight[i] = 0;
				}
				else
				{
					float weight = _spawnItems[i].GetWeight(_currentTotalHeight);
					float lastHeight = _spawnItems[i].IsPowerUp ? _lastPowerUpHeight : _lastItemHeight[_spawnItems[i]];
					float minDistance = _spawnItems[i].GetMinDistance(_currentTotalHeight);

					// An item is excluded while fewer than its minimum distance has passed since
					// it last spawned.
					if (lastHeight + minDistance > _currentTotalHeight)
					{
						_currentWeight[i] = 0;
					}
					else
					{
						_currentWeight[i] = weight;
					}

					total += _currentWeight[i];
				}
			}

			var random = UnityEngine.Random.Range(0f, total);

			for (int i = 0; i < _currentWeight.Length - 1; i++)
			{
				float itemWeight = _currentWeight[i];

				if (random > value && random < value + itemWeight)
				{
					// Picking the bomb increments the row count; any other pick sets it to zero.
					_currentBombRowCount += i == _bombIndex ? 1 : -_currentBombRowCount;

					return _spawnItems[i];
				}

				value += itemWeight;
			}

			return _spawnItems[_spawnItems.Length - 1];
		}

		/// <summary>
		/// Random x within the spawn width. In a quarter of calls the sign is forced opposite to
		/// the previous item: previous x -1 and a roll of -2 gives 2.
		/// </summary>
		float GetNextX()
		{
			float value = UnityEngine.Random.Range(-_spawnWidth, _spawnWidth);

			if (UnityEngine.Random.value < 0.25f)
			{
				if (_previousPosition.x < 0)
				{
					value = Mathf.Abs(value);
				}
				else
				{
					value = -Mathf.Abs(value);
				}
			}

			return value;
		}

		/// <summary>
		/// Advances both height counters by the same gap, so it must be called once per spawned
		/// item.
		/// </summary>
		float GetNextY()
		{
			var value = _verticalDistance.Evaluate(_controller.Score.CurrentScore) + Vector2Extensions.RandomRange(_verticalOffset);
			_treeCutHeight += value;
			_currentTotalHeight += value;

			if (_previousObject)
			{
				return _previousObject.position.y + value;
			}
			else
			{
				return _treeCutHeight;
			}
		}

		public IEnumerator CutObjects(Vector2 start, Vector2 end, float cutSize)
		{
			List<LorviVoObject> explosivesHit = new List<LorviVoObject>();

			// Sweeps a circle whose radius is a quarter of the cut size along the swipe from start
			// to end.
			RaycastHit2D[] hits = Physics2D.CircleCastAll(start, cutSize / 4f, (end - start).normalized, Vector2.Distance(start, end));

			GameObject g;

			for (int i = 0; i < hits.Length; i++)
			{
				g = hits[i].collider.gameObject;
				var obj = g.GetComponent<LorviVoObject>();

				if (obj != null)
				{
					var parent = g;
					if (obj.Parent)
						parent = obj.Parent;

					// Only items still tracked, through their parent when set, react; items
					// already dropped or removed are ignored.
					if (_treeObjects.Contains(parent))
					{
						switch (obj.Type)
						{
							case LorviVoObject.ObjectType.Fluff:
								Drop(obj);
								break;
							case LorviVoObject.ObjectType.Explosive:
								if (!explosivesHit.Contains(obj))
									explosivesHit.Add(obj);
								break;
							case LorviVoObject.ObjectType.LootBag:
								Loot(g);
								break;
							case LorviVoObject.ObjectType.PowerUp:
								_controller.PowerUpController.ApplyPowerUp(g.GetComponent<LorviVoPowerUp>());

								if (_treeObjects.Contains(g))
									_treeObjects.Remove(g);

								g.transform.SetParent(null);
								// Shrinks over 0.4 seconds, then restores the scale so the pooled
								// object is full size when reused.
								g.transform.DOScale(Vector3.zero, _extraBranchChance).SetId(g.transform)
									.OnComplete(() =>
									{
										g.transform.localScale = Vector3.one;
										ObjectPool.Despawn(g);
									});
								break;
						}
					}
				}
				else
				{
					// Colliders without a LorviVoObject are dropped directly.
					Drop(g);
				}
			}

			// With a shield of 100 or more, hit explosives are left in place and the combo still
			// grows.
			if (explosivesHit.Count > 0 && ShieldPower < 100f)
			{
				_controller.Combo.Break();

				for (int i = 0; i < explosivesHit.Count; i++)
				{
					explosivesHit[i].GetComponent<Animator>().SetTrigger("Hit");
				}

				// Gives the Hit animation time to play before the bombs are removed.
				yield return new WaitForSeconds(0.3f);

				for (int i = 0; i < explosivesHit.Count; i++)
				{
					Explode(explosivesHit[i]);
				}

				_controller.Sounds.Play(LorviVoSounds.SFX.Explosion);
				_controller.SlowMo.SlowMotion(0.15f);
			}
			else
			{
				_controller.Combo.Add();
			}

			float size = cutSize * 2;
			// Lowers the base height by twice the cut size before refilling the column.
			_treeCutHeight -= size;

			Spawn();

			yield return true;
		}

		/// <summary>
		/// Drops every tracked object on or below the swipe line, which is extended 2 units at each
		/// end and raised by half the cut size. Each object's y is compared with the point where
		/// that line meets a vertical line through the object.
		/// </summary>
		public IEnumerator ClearObjects(Vector3 start, Vector3 end, float cutSize)
		{
			Vector3 dir = (end - start).normalized;
			start -= dir * 2;
			end += dir * 2;

			float cutModifier = 0.5f;
			start = start + (Vector3.up * (cutSize * cutModifier));
			end = end + (Vector3.up * (cutSize * cutModifier));

			// Iterates a copy because Drop removes entries from _treeObjects.
			foreach (GameObject o in _treeObjects.ToArray())
			{
				if (o != null)
				{
					Vector2 intersection = LineUtils.LineIntersectionPoint(start, end, o.transform.position, o.transform.position + new Vector3(0, -10, 0));

					if (o.transform.position.y <= intersection.y)
					{
						Drop(o);
					}
				}
			}

			yield return true;
		}

		void Explode(LorviVoObject treeObject)
		{
			_controller.Energy.UpdateEnergy(LorviVoEnergy.Action.Bomb);

			GameObject g = treeObject.Parent != null ? treeObject.Parent : treeObject.gameObject;
			// Stops any running shake first so repeated explosions do not stack offsets.
			DOTween.Kill("Shake");
			_controller.Camera.transform.DOShakePosition(0.2f, 0.7f, 40, 90, false).SetId("Shake");

			if (g != null)
			{
				if (_treeObjects.Contains(g))
					_treeObjects.Remove(g);

				treeObject.Remove(true);
			}
		}

		void Drop(LorviVoObject item)
		{
			Drop(item.Parent != null ? item.Parent : item.gameObject);
		}

		void Drop(GameObject item)
		{
			Drop(item, new Vector3(UnityEngine.Random.Range(3f, 4f), -7, 0));
		}

		/// <summary>
		/// Throws an item off toward its own side. It jumps 3–4 units outward and 7 down over one
		/// second, spins half a turn, fades after 0.3 seconds, and returns to the pool when the
		/// rotation ends.
		/// </summary>
		void Drop(GameObject item, Vector3 offset)
		{
			if (_treeObjects.Contains(item))
				_treeObjects.Remove(item);

			// Items left of the parent's origin fly left; all others fly right.
			int dir = item.transform.localPosition.x < 0 ? -1 : 1;
			item.transform.parent = null;
			offset.x *= dir;

			Vector2 endVal = (Vector2)(item.transform.position + offset);
			item.transform
				.DOJump(endVal, UnityEngine.Random.Range(3, 6), 1, 1);

			// The rotation runs slightly longer than the one-second jump, so the despawn follows
			// the landing; its id lets SpawnObject kill it if the object is reused.
			item.transform.DORotate(new Vector3(0, 0, 180 * dir), 1.01f, RotateMode.FastBeyond360).SetId(item.transform)
				.OnComplete(() =>
				{
					ObjectPool.Despawn(item);
				});

			var graphics = item.GetComponentsInChildren<SpriteRenderer>();
			DOTween.To(() => 1f, (alpha) =>
			{
				Color c = Color.white;
				c.a = alpha;
				for (int i = 0; i < graphics.Length; i++)
				{
					graphics[i].color = c;
				}
			}, 0f, 0.3f).SetDelay(0.3f)
			.OnComplete(() =>
			{
				// Restores opaque white so the pooled sprites are visible when reused.
				var colour = Color.white;
				for (int i = 0; i < graphics.Length; i++)
				{
					graphics[i].color = colour;
				}
			});
		}

		/// <summary>
		/// Loot bags are despawned at once, without the drop animation.
		/// </summary>
		void Loot(GameObject lootBag)
		{
			if (_treeObjects.Contains(lootBag))
				_treeObjects.Remove(lootBag);

			ObjectPool.Despawn(lootBag);
		}
	}
}
