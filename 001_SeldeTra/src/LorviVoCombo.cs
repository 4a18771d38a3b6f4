/*
 * Counts consecutive hits that land within _comboTimeOut seconds of each other and pops a fading
 * number at the finger for each. Every _comboRequiredForEnergyRecharge-th hit sends energy bolts
 * to the energy bar, and each bolt adds one energy when it arrives. Recharging stays true until
 * the last bolt should have landed, and LorviVoEnergy checks it before ending the game.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class LorviVoCombo : MonoBehaviour
{
    [SerializeField]
    LorviVoMinigameController _controller;

    [Space(15)]
    [SerializeField]
    GameObject _energyPrefab;

    int _currentCombo;
    float _comboTime;
    float _rechargeTime;

    [Space(15)]
    [SerializeField]
    float _comboTimeOut = 1f;
    [SerializeField]
    int _comboRequiredForEnergyRecharge = 10;
    [SerializeField]
    int _energyRecharged = 10;

    public int Multiplier { get; set; }

    /// <summary>
    /// Progress toward the next recharge, counting the hit about to land: combo 4 with 10 required
    /// gives 0.5, capped at 1.
    /// </summary>
    public float Count { get { return Mathf.Min((float)(_currentCombo + 1) / (float)_comboRequiredForEnergyRecharge, 1f); } }

    public bool Recharging { get { return _rechargeTime > Time.time; } }

    public void Restart()
    {
        _comboTime = 0;
        _currentCombo = 0;
        _rechargeTime = 0;
        Multiplier = 1;
    }

    /// <summary>
    /// The combo resets once its deadline passes with no new hit.
    /// </summary>
    private void Update()
    {
        if (_currentCombo > 0 && (_comboTime < Time.time))
        {
            Break();
        }
    }

    public void Add()
    {
        _currentCombo++;
        _comboTime = Time.time + _comboTimeOut;

        var num = ObjectPool.Spawn("ComboNumber", Vector3.zero, default(Quaternion));
        num.transform.position = _controller.Swipe.FingerEndPosition;
        var text = num.GetComponentInChildren<TextMeshPro>();
        text.color = Color.white;
        var remain = _currentCombo % _comboRequiredForEnergyRecharge;
        // Shows the hit's position within the current cycle, so hits 10 and 20 show "10" and hit
        // 11 shows "1".
        text.text = (remain == 0 ? _comboRequiredForEnergyRecharge : remain).ToString();
        num.transform.DOMoveY(_controller.Swipe.FingerEndPosition.y + 1f, 0.5f);
        DOTween.ToAlpha(() => text.color, c => text.color = c, 0f, 0.31f).SetDelay(0.2f).OnComplete(() => ObjectPool.Despawn(num));

        if (_currentCombo % _comboRequiredForEnergyRecharge == 0)
        {
            // The reward scales with Multiplier: 10 energy at multiplier 2 sends 20 bolts.
            DoRecharge(_controller.Swipe.FingerEndPosition, _energyRecharged * Multiplier);
        }
    }

    public void Break()
    {
        _currentCombo = 0;
    }

    public void DoRecharge(Vector3 origin, int amount)
    {
        StartCoroutine(Recharge(origin, amount));
    }

    System.Collections.IEnumerator Recharge(Vector3 origin, int amount)
    {
        var count = 0;
        float spawnInterval = 0.01f;
        float tweenDuration = 0.5f;
        float tweenDelay = 0.25f;
        float startOffset = 0.3f;

        _controller.Energy.Precharge(amount);

        // Covers the delay, flight time and staggered spawns of all bolts: 10 bolts give 0.25 +
        // 0.5 + 0.1 = 0.85 seconds.
        _rechargeTime = Time.time + tweenDelay + tweenDuration + ((float)amount * spawnInterval);

        for (int i = 0; i < amount; i++)
        {
            var startPos = origin + new Vector3(Random.Range(-startOffset, startOffset), Random.Range(-startOffset, startOffset), 0);
            var endPos = _controller.Energy.BarPosition;
            // A random midpoint bends each bolt's path, so the bolts fan out instead of flying in
            // one line.
            var midPos = startPos + ((endPos - startPos) / 2) + new Vector3(Random.Range(-3f, 3f), Random.Range(-1f, 1f), 0);

            var tmp = (GameObject)Instantiate(_energyPrefab, startPos, Quaternion.identity);
            Vector3[] path = new Vector3[] { midPos, endPos };
            tmp.transform.localScale = Vector3.zero;
            tmp.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce);
            tmp.transform.DOPath(path, tweenDuration, PathType.Linear, PathMode.Full3D, 10).SetDelay(tweenDelay);

            // Each bolt grants its one energy point when its delay and flight should be over.
            StartCoroutine(EnergyBolt(tmp, tweenDuration + tweenDelay));
            yield return new WaitForSeconds(spawnInterval);
        }
    }

    System.Collections.IEnumerator EnergyBolt(GameObject g, float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(g);
        _controller.Energy.UpdateEnergy(LorviVoEnergy.Action.Recharge);
    }

    
}
