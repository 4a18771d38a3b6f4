/*
 * Animates the shop backdrop. While enabled, a coroutine fires the character's Wobble trigger at
 * random intervals of 2 to 20 seconds. Each click spawns a wobble, and the playground moves back
 * once the wobbles pile up.
 */
using CalvaVan.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ShopCanvasController : MonoBehaviour, IPointerClickHandler
{
    private const float minWobbleTrigger = 2f;
    private const float maxWobbleTrigger = 20f;
    private const int maxWobbleAmount = 70;

    [SerializeField]
    WobbleSpawner _wobbleSpawner;
    [SerializeField]
    Transform _playground;
    [SerializeField]
    GameObject _playgroundFloor;
    [SerializeField]
    Animator _ralphioAnimator;

    Vector3 _defaultRoomPosition;

    void Start()
    {
        // Caches the starting position, which every click later uses as the reference point.
        _defaultRoomPosition = _playground.transform.localPosition;
    }

    void OnEnable()
    {
        _ralphioAnimator.SetTrigger("IntroTrigger");
        StartCoroutine(randomAnimation());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator randomAnimation()
    {
        while (enabled)
        {
            var randomTime = UnityEngine.Random.Range(minWobbleTrigger, maxWobbleTrigger);
            yield return new WaitForSeconds(randomTime);
            _ralphioAnimator.SetTrigger("Wobble");
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _wobbleSpawner.Spawn();

        // Above 70 wobbles, the playground moves 40 units along -forward from its starting
        // position. At exactly 70 it stays put, but the floor is already hidden because it shows
        // only below 70.
        _playground.transform.localPosition = _wobbleSpawner.WobbleCount > maxWobbleAmount ? _defaultRoomPosition - Vector3.forward * 40 : _defaultRoomPosition;
        _playgroundFloor.SetActive(_wobbleSpawner.WobbleCount < maxWobbleAmount);
    }
}
