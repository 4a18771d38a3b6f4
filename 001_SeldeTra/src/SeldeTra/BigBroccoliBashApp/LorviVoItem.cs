/*
 * A ScriptableObject asset describing one item that can be spawned on the tree. Two curves,
 * sampled at a height, give the item's relative spawn weight and its minimum distance from the
 * previous item. For power-ups, it also holds a sprite plus an effect value and duration that are
 * copied onto a LorviVoPowerUp. The power-up fields are serialized but hidden from the default
 * inspector.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace SeldeTra.BigBroccoliBashApp
{
    [CreateAssetMenu(menuName = "Broccoli Bash/Item")]
    public class LorviVoItem : ScriptableObject
    {
        [SerializeField]
        [Tooltip("Item that will be spawned on the tree")]
        private GameObject _prefab;
        
        [Tooltip("The change of spawning this item compared with other items")]
        [Header("Spawning")] [SerializeField]
        private AnimationCurve _spawnWeightOverDistance;

        /// <summary>
        /// FormerlySerializedAs keeps curve data that was saved under the old field name.
        /// </summary>
        [SerializeField]
        [Tooltip("The minimum distance between the previous item before we actual make a change to spawn")]
        [FormerlySerializedAs("_scatterDistance")]
        private AnimationCurve _minDistance;

        [SerializeField]
        [HideInInspector]
        private float _powerupValue;

        [SerializeField] [HideInInspector]
        private float _powerupDuration;

        [SerializeField]
        [HideInInspector]
        private bool _isPowerUp;

        [HideInInspector] [SerializeField]
        private Sprite _powerUpSprite;

        public bool IsPowerUp => _isPowerUp;
        public Sprite PowerUpSprite => _powerUpSprite;
        public GameObject Prefab => _prefab;

        /// <summary>
        /// The result is only meaningful relative to the weights of other items sampled at the same
        /// height.
        /// </summary>
        public float GetWeight(float height)
        {
            return _spawnWeightOverDistance.Evaluate(height);
        }

        public float GetMinDistance(float height)
        {
            return _minDistance.Evaluate(height);
        }


        /// <summary>
        /// This overwrites both effect fields on the given power-up. It does not read _isPowerUp.
        /// </summary>
        public void UpdatePowerUp(LorviVoPowerUp powerUp)
        {
            powerUp.EffectValue = _powerupValue;
            powerUp.EffectDuration = _powerupDuration;
        }
    }
}
