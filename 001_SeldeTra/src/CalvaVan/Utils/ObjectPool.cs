using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalvaVan.Utils {
	/// <summary>
	/// Keeps one stack of inactive clones per prefab, keyed by the prefab's instance id. Clones
	/// carry the prefab's name, which is how despawning finds their pool.
	/// </summary>
	public class ObjectPool : MonoBehaviour {

		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so the static calls go to the most recently
		/// awakened pool. The static Despawn and ObjectToPool calls do nothing while it is null.
		/// </summary>
		private static ObjectPool _instance;

		[HideInInspector][SerializeField] public List<Pool> Pools = new List<Pool>();

		/// <summary>
		/// Prefab names must be unique, because Dictionary.Add throws on a second prefab with the
		/// same name.
		/// </summary>
		private readonly Dictionary<string, int> _stringToInstanceId = new Dictionary<string, int>();
		private readonly Dictionary<int, Stack<GameObject>> _instanceIdToPool = new Dictionary<int, Stack<GameObject>>();
		private readonly Dictionary<int, bool> _isInstanceIdParticle = new Dictionary<int, bool>();
		private readonly Dictionary<int, bool> _isInstanceIdRecyclingParticle = new Dictionary<int, bool>();
		private readonly Dictionary<int, GameObject> _instanceIdToPrefab = new Dictionary<int, GameObject>();
		/// <summary>
		/// Caches one WaitForSeconds per duration, so repeated delayed despawns do not allocate a
		/// new one each time.
		/// </summary>
		private readonly Dictionary<float, WaitForSeconds> _waitForSeconds = new Dictionary<float, WaitForSeconds>();

		private void Awake() {
			_instance = this;
			CreatePools();
		}

		private void OnDestroy() {
			_instance = null;
			// Also stops the coroutines of pending delayed despawns, so none of them runs against
			// cleared pools.
			DestroyPools();
		}

		/// <summary>
		/// Retrieves a GameObject from the pool. If no GameObject is available and therefor a new GameObject is instantiated,
		/// it will have the name of the prefab.
		/// </summary>
		/// <param name="objectName">The name given in the Inspector to that particular GameObject inside the pool.</param>
		/// <param name="position">The desired position of the GameObject. Assigned before the GameObject is activated.</param>
		/// <param name="rotation">The desired rotation of the GameObject. Assigned before the GameObject is activated.</param>
		/// <returns>Returns the spawned GameObject, or null if the object is not pooled.</returns>
		public static GameObject Spawn(string objectName, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion()) {
			return _instance.SpawnObject(objectName, position, rotation);
		}

		/// <summary>
		/// Retrieves a GameObject from the pool. If no GameObject is available and therefor a new GameObject is instantiated,
		/// it will have the name of the prefab.
		/// </summary>
		/// <param name="prefab">The prefab GameObject to be pooled.</param>
		/// <param name="position">The desired position of the GameObject. Assigned before the GameObject is activated.</param>
		/// <param name="rotation">The desired rotation of the GameObject. Assigned before the GameObject is activated.</param>
		/// <returns>Returns the spawned GameObject, or null if the object is not pooled.</returns>
		public static GameObject Spawn(GameObject prefab, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion()) {
			// Looks the pool up by the prefab asset's instance id, so the prefab must already be
			// registered.
			return _instance.SpawnObject(prefab.GetInstanceID(), position, rotation);
		}

		/// <summary>
		/// Deactivates the GameObject and pushes it into the pool.
		/// </summary>
		/// <param name="obj">The GameObject to despawn.</param>
		public static void Despawn(GameObject obj) {
			if (_instance) {
				_instance.DespawnObject(obj);
			}
		}

		/// <summary>
		/// Waits for the given duration, then deactivates the GameObject and pushes it into the pool.
		/// </summary>
		/// <param name="obj">The GameObject to despawn.</param>
		/// <param name="duration">The duration to wait with despawning.</param>
		public static void Despawn(GameObject obj, float duration) {
			if (_instance) {
				_instance.DespawnObject(obj, duration);
			}
		}

		/// <summary>
		/// Pools the GameObject. Will most likely never be used, because the ObjectPool is not a singleton anymore.
		/// Also: it's better to have the prefabs baked onto the components than inside code.
		/// </summary>
		/// <param name="prefab">The prefab GameObject to be pooled.</param>
		/// <param name="preloadAmount">The amount of instances to instantiate when the game is started up.</param>
		public static void ObjectToPool(GameObject prefab, int preloadAmount) {
			if (_instance) {
				_instance.AddObjectToPool(prefab, preloadAmount, false, false);
			}
		}

		/// <summary>
		/// Pools the GameObject. Will most likely never be used, because the ObjectPool is not a singleton anymore.
		/// Also: it's better to have the prefabs baked onto the components than inside code.
		/// </summary>
		/// <param name="prefab">The prefab GameObject to be pooled.</param>
		/// <param name="preloadAmount">The amount of instances to instantiate when the game is started up.</param>
		/// <param name="autoPlayParticle">Does this particle need to be played when spawning this object?</param>
		public static void ObjectToPool(GameObject prefab, int preloadAmount, bool autoPlayParticle) {
			if (_instance) {
				_instance.AddObjectToPool(prefab, preloadAmount, autoPlayParticle, false);
			}
		}

		/// <summary>
		/// Pools the GameObject. Will most likely never be used, because the ObjectPool is not a singleton anymore.
		/// Also: it's better to have the prefabs baked onto the components than inside code.
		/// </summary>
		/// <param name="prefab">The prefab GameObject to be pooled.</param>
		/// <param name="preloadAmount">The amount of instances to instantiate when the game is started up.</param>
		/// <param name="autoPlayParticle">Does this particle need to be played when spawning this object?</param>
		/// <param name="autoRecycleParticle">Does this particle object need to be automatically despawned when it has weared off?</param>
		public static void ObjectToPool(GameObject prefab, int preloadAmount, bool autoPlayParticle, bool autoRecycleParticle) {
			if (_instance) {
				_instance.AddObjectToPool(prefab, preloadAmount, autoPlayParticle, autoRecycleParticle);
			}
		}

		private void AddObjectToPool(GameObject prefab, int preloadAmount, bool autoPlayParticle, bool autoRecycleParticle) {
			if (!prefab) {
				return;
			}

			int objectInstanceId = prefab.GetInstanceID();

			// Registering the same prefab twice is ignored; the first call's preload and particle
			// flags stay.
			if (_instanceIdToPool.ContainsKey(objectInstanceId)) {
				Debug.Log($"Creating a pool for {prefab.name} is not needed, it already existed");
				return;
			}

			_instanceIdToPool.Add(objectInstanceId, new Stack<GameObject>());
			_stringToInstanceId.Add(prefab.name, objectInstanceId);
			_instanceIdToPrefab.Add(objectInstanceId, prefab);

			// Only is going to auto play the particle effect if it has a particle inside and if the developer wants it
			bool hasParticle = autoPlayParticle && prefab.GetComponentInChildren<ParticleSystem>() != null;

			_isInstanceIdParticle.Add(objectInstanceId, hasParticle);
			_isInstanceIdRecyclingParticle.Add(objectInstanceId, autoRecycleParticle);

			for (int i = 0; i < preloadAmount; i++) {
				GameObject clone = Instantiate(prefab);
				// Instantiate appends "(Clone)" to the name, so the name is reset to the prefab's
				// name for DespawnObject's name lookup.
				clone.name = prefab.name;
				clone.SetActive(false);
				clone.transform.SetParent(transform, true);
				_instanceIdToPool[objectInstanceId].Push(clone);
			}
		}

		private GameObject SpawnObject(string objectName, Vector3 position, Quaternion rotation) {
			if (_stringToInstanceId.ContainsKey(objectName)) {
				return SpawnObject(_stringToInstanceId[objectName], position, rotation);
			}

			Debug.LogError($"{objectName} does not exist inside the objectpool");
			return null;
		}

		private GameObject SpawnObject(int objectInstanceId, Vector3 position, Quaternion rotation) {
			if (_instanceIdToPool.ContainsKey(objectInstanceId)) {

				Stack<GameObject> stack = _instanceIdToPool[objectInstanceId];
				GameObject spawnedObject;

				// With an empty stack the pool grows by one. GetObjectFromPool searches the
				// inspector Pools list, then the prefabs registered in code.
				if (stack.Count > 0) {
					spawnedObject = stack.Pop();
				} else {
					GameObject prefab = GetObjectFromPool(objectInstanceId);
					spawnedObject = Instantiate(prefab);
					spawnedObject.name = prefab.name;
				}

				// A pooled clone that was destroyed elsewhere compares false here, and Spawn then
				// returns null.
				if (!spawnedObject) {
					return null;
				}

				// Transform is set while the object is still inactive, so OnEnable already sees
				// the final pose.
				spawnedObject.transform.position = position;
				spawnedObject.transform.rotation = rotation;
				// Unparents from the pool and keeps the world position just assigned.
				spawnedObject.transform.SetParent(null, true);

				// Activated after the transform setup and before the particle setup, so Play
				// runs on an active object.
				spawnedObject.SetActive(true);

				if (_isInstanceIdParticle[objectInstanceId]) {
					ParticleSystem pSystem = spawnedObject.GetComponentInChildren<ParticleSystem>();
					if (pSystem != null) {

						// Quickly forwards the particle system so it does not emit on the first frame.
						pSystem.Stop(true);
						pSystem.Clear(true);
						pSystem.Simulate(0f, true);
						pSystem.Play(true);

						// Recycling is not going to take the particle count as an argument. It would mean no particle variation
						// for particles with emission bursts or high spawn rates.
						if (_isInstanceIdRecyclingParticle[objectInstanceId]) {
							// This reduces to startLifetime + startDelay; for example, a lifetime
							// of 2 and a delay of 0.5 despawn after 2.5 seconds.
							float pSystemDuration = pSystem.duration + (pSystem.startLifetime - pSystem.duration) + pSystem.startDelay;
							StartCoroutine(DespawnObjectInTime(spawnedObject, pSystemDuration));
						}
					}
				}

				return spawnedObject;
			}

			Debug.LogError($"{objectInstanceId} is not a valid value for an instanceId");
			return null;
		}

		private void DespawnObject(GameObject obj, float duration) {
			StartCoroutine(DespawnObjectInTime(obj, duration));
		}

		private void DespawnObject(GameObject obj) {
			if (_stringToInstanceId.ContainsKey(obj.name)) {

				Stack<GameObject> stack = _instanceIdToPool[_stringToInstanceId[obj.name]];
				// Ignores a second despawn of the same object, so a clone is never in the stack
				// twice. Contains scans the whole stack.
				if (stack.Contains(obj)) {
					return;
				}

				obj.SetActive(false);
				// Parking under the pool keeps inactive clones out of the scene root and keeps
				// their world transform.
				obj.transform.SetParent(transform, true);

				stack.Push(obj);
				return;
			}

			Debug.LogError($"{obj.name} does not exist as an ObjectPool member");
			// Objects whose name matches no pool are destroyed rather than pooled.
			Destroy(obj);
		}

		private void CreatePools() {
			for (int i = 0; i < Pools.Count; i++) {
				CreatePool(Pools[i]);
			}
		}

		private void CreatePool(Pool pool) {
			AddObjectToPool(pool.Prefab, pool.PreloadAmount, pool.IsParticleSystem, pool.IsRecyclingParticles);
		}

		private GameObject GetObjectFromPool(int instanceId) {
			for (int i = 0; i < Pools.Count; i++) {
				if (Pools[i].Prefab.GetInstanceID() == instanceId) {
					return Pools[i].Prefab;
				}
			}

			GameObject registeredPrefab;
			_instanceIdToPrefab.TryGetValue(instanceId, out registeredPrefab);
			return registeredPrefab;
		}

		private void DestroyPools() {
			_instanceIdToPool.Clear();
			_instanceIdToPrefab.Clear();
			_stringToInstanceId.Clear();
			_isInstanceIdParticle.Clear();
			_isInstanceIdRecyclingParticle.Clear();
			_waitForSeconds.Clear();
			StopAllCoroutines();
		}

		private WaitForSeconds Wait(float duration) {
			// Keys are exact floats, so 0.5 and 0.50001 get separate cached entries.
			if (!_waitForSeconds.ContainsKey(duration)) {
				_waitForSeconds.Add(duration, new WaitForSeconds(duration));
			}

			return _waitForSeconds[duration];
		}

		private IEnumerator DespawnObjectInTime(GameObject obj, float duration) {
			yield return Wait(duration);

			// The object may have been destroyed during the wait; then there is nothing to
			// despawn.
			if (obj) {
				DespawnObject(obj);
			}
		}
	}
}
