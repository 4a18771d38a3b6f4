/*
 * Holds the player's energy, which drains by one per second of play. A main bar shows the level,
 * and a flash bar previews gains and animates losses. Bomb hits cost energy reduced by
 * ShieldPower, and recharge bolts from LorviVoCombo add one point each. When energy reaches zero
 * with no recharge in flight, the game is flagged over and the overlay is shown. Restart sets the
 * max and the faded colours that the other methods rely on.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LorviVoEnergy : MonoBehaviour
{
    [SerializeField]
    LorviVoMinigameController _controller;
    float _energy;

    [Header("Main Energy Bar")]
    [SerializeField]
    Slider _energyBarSlider;
    [SerializeField]
    Image _energyBarImage;
    [SerializeField]
    RectTransform _energyBarRect;
    [SerializeField]
    RectTransform _energyBarHandleRect;
    [SerializeField]
    Color _defaultBarColor;
    [SerializeField]
    ParticleSystem _rechargeParticles;

    [Header("Secondary Flash Bar")]
    [SerializeField]
    Slider _flashBarSlider;
    [SerializeField]
    Image _flashBarImage;
    /// <summary>
    /// Copies of the recharge and penalize colours with zero alpha, built in Restart, which the
    /// flash bar fades to.
    /// </summary>
    Color _energyRechargeColorA;
    Color _energyPenalizeColorA;

    float _shieldPower;

    public Vector3 BarPosition { get { return _energyBarHandleRect.position; } }

    public enum Action { Swing, Bomb, Recharge }

    [Header("Energy Settings")]
    [SerializeField]
    int _energyMax = 100;
    [SerializeField]
    int _energyCostPerBomb = 20;
    [SerializeField]
    Color _poweredColor = Color.white;
    [SerializeField]
    Color _energyRechargeColor = Color.green;
    [SerializeField]
    Color _energyPenalizeColor = Color.red;

    public float ShieldPower
    {
        get { return _shieldPower; }
        set
        {
            _shieldPower = value;
            // Any positive shield power switches the bar to the powered colour.
            _energyBarImage.color = (value > 0 ? _poweredColor : _defaultBarColor);
        }
    }

    private void Update()
    {
        HandleEnergy();
    }

    public void Restart()
    {
        // Max energy comes from the tier's Duration, and energy drains by Time.deltaTime, so a
        // full bar lasts that many seconds.
        _energyMax = _controller.ObjectManager.LorviVoTier.Duration;
        _energy = _energyMax;
        _energyBarSlider.value = 1f;
        _flashBarImage.enabled = false;
        ShieldPower = 0f;
        _energyRechargeColorA = new Color(_energyRechargeColor.r, _energyRechargeColor.g, _energyRechargeColor.b, 0f);
        _energyPenalizeColorA = new Color(_energyPenalizeColor.r, _energyPenalizeColor.g, _energyPenalizeColor.b, 0f);
    }

    public void Precharge(int amount)
    {
        // Killing the tweens by id stops an earlier flash from overwriting this one.
        DG.Tweening.DOTween.Kill("BarFlash");
        DG.Tweening.DOTween.Kill("BarColor");
        // The flash bar jumps to the level expected once all bolts land, then fades out.
        var endValue = Mathf.Clamp(_energy + amount, 0, _energyMax) / _energyMax;
        _flashBarSlider.value = endValue;
        _flashBarImage.enabled = true;
        _flashBarImage.color = _energyRechargeColor;
        _flashBarImage.DOColor(_energyRechargeColorA, 0.5f).SetDelay(0.5f).SetId("BarColor");
    }

    public void UpdateEnergy(Action mode)
    {
        StartCoroutine(UpdateEnergyDelayed(mode));
    }

    void HandleEnergy()
    {
        if (_controller.GameOver.IsGameOver) return;
        if (!_controller.IsPlayable) return;
        if (_controller.HasTutorial) return;

        // At shield power 100 or more, energy does not drain.
        if (ShieldPower >= 100) return;

        _energy -= Time.deltaTime;
        _energy = Mathf.Clamp(_energy, 0, _energyMax);
        _energyBarSlider.value = Mathf.Clamp01(_energy / _energyMax);
        
        // Game over waits while bolts are still flying, so incoming energy can still save the
        // player.
        if (_energy <= 0
            && !_controller.Combo.Recharging)
        {
            _controller.GameOver.IsGameOver = true;
            _controller.ShowOverlay(true);
        }
    }

    IEnumerator UpdateEnergyDelayed(Action mode)
    {
        switch (mode)
        {
            case Action.Bomb:
                {
                    if (ShieldPower >= 100f) break;
                    // Shield scales both the cost and the animation: shield 50 with cost 20 takes
                    // 10 energy over 0.25 seconds.
                    var percentage = 1 - (ShieldPower / 100);
                    var cost = (float)_energyCostPerBomb * percentage;
                    var duration = 0.5f * percentage;
                    _energy -= cost;
                    DG.Tweening.DOTween.Rewind(_energyBarRect);
                    DG.Tweening.DOTween.Kill("BarFlash");
                    DG.Tweening.DOTween.Kill("BarColor");
                    _energyBarRect.DOShakePosition(1f, 10f * percentage);
                    // The flash bar starts at the old level, because the main slider is updated
                    // only after the switch. It then shrinks to the new level to show what was
                    // lost.
                    _flashBarSlider.value = _energyBarSlider.value;
                    _flashBarImage.enabled = true;
                    _flashBarImage.color = _energyPenalizeColor;
                    DG.Tweening.DOTween.To(() => _flashBarSlider.value, x => _flashBarSlider.value = x, Mathf.Clamp01(_energy / _energyMax), (float)duration)
                        .SetDelay(0.5f)
                        .OnComplete(HideFlash).SetId("BarFlash");
                    _flashBarImage.DOColor(_energyPenalizeColorA, duration).SetDelay(0.5f).SetId("BarColor");
                    _controller.ProhyasAnimator.SetTrigger("GetHit");
                    _controller.VambreAnimator.SetTrigger("GetHit");
                    break;
                }

            case Action.Recharge:
                {
                    if (!_rechargeParticles.isPlaying) _rechargeParticles.Play();
                    _energy += 1;
                    break;
                }
        }
        _energy = Mathf.Clamp(_energy, 0, _energyMax);
        _energyBarSlider.value = Mathf.Clamp01(_energy / _energyMax);
        
        // A short pause before the same game-over check as HandleEnergy.
        yield return new WaitForSeconds(0.1f);

        if (_energy <= 0 
            && !_controller.Combo.Recharging)
        {
            _controller.GameOver.IsGameOver = true;
            _controller.ShowOverlay(true);
        }
    }

    void HideFlash()
    {
        _flashBarImage.enabled = false;
    }
}
