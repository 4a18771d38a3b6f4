/*
 * A ScriptableObject asset that describes one item spawnable on the tree. Its spawn weight and its
 * minimum spacing are curves, and GetWeight and GetMinDistance read each one at the height they
 * are passed. It also holds hidden power-up settings, which UpdatePowerUp copies into a
 * LorviVoPowerUp, and it exposes the power-up flag and sprite through read-only properties.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu]
public class LorviVoItem : ScriptableObject
{
    [SerializeField]
    [Tooltip("Item that will be spawned on the tree")]
    private GameObject _prefab;

    [Header("Spawning")]
    [SerializeField]
    [Tooltip("The change of spawning this item compared with other items")]
    private AnimationCurve _spawnWeightOverDistance;

    /// <summary>
    /// FormerlySerializedAs keeps curve data that was saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("_scatterDistance")]
    [SerializeField]
    [Tooltip("The minimum distance between the previous item before we actual make a change to spawn")]
    private AnimationCurve _minDistance;

    /// <summary>
    /// Power-up fields are hidden from the default inspector and only copied into a
    /// LorviVoPowerUp through UpdatePowerUp.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private float _powerupValue;

    [SerializeField]
    [HideInInspector]
    private float _powerupDuration;

    [SerializeField]
    [HideInInspector]
    private bool _isPowerUp;

    [SerializeField]
    [HideInInspector]
    private Sprite _powerUpSprite;

    public bool IsPowerUp
    {
        get
        {
            return _isPowerUp;
        }
    }

    public Sprite PowerUpSprite
    {
        get
        {
            return _powerUpSprite;
        }
    }

    public GameObject Prefab
    {
        get
        {
            return _prefab;
        }
    }

    public float GetWeight(float height)
    {
        // The curve's x axis is the height passed in, so the same item can grow more or less
        // likely higher up the tree.
        return _spawnWeightOverDistance.Evaluate(height);
    }

    public float GetMinDistance(float height)
    {
        return _minDistance.Evaluate(height);
    }

    public void UpdatePowerUp(LorviVoPowerUp powerUp)
    {
        // Only the value and the duration are copied; the sprite and the power-up flag are read
        // through their properties instead.
        powerUp.EffectValue = _powerupValue;
        powerUp.EffectDuration = _powerupDuration;
    }
}
