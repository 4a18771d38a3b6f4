/*
 * Drives the shop backdrop. On enable it fires the intro trigger and starts a loop that fires the
 * Wobble trigger at random intervals; disabling stops the loop. Each click spawns another wobble
 * through the spawner, and as the count grows past maxWobbleAmount the playground is pushed back
 * 40 units along z and the floor is hidden.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SeldeTra.ShopApp
{
  public class ShopCanvasController : MonoBehaviour, IPointerClickHandler
  {
    private const float minWobbleTrigger = 2f;
    private const float maxWobbleTrigger = 20f;
    private const int maxWobbleAmount = 70;

    [SerializeField]
    private WobbleSpawner _wobbleSpawner;
    [SerializeField]
    private Transform _playground;
    [SerializeField]
    private GameObject _playgroundFloor;
    [SerializeField]
    private Animator _ralphioAnimator;

    private Vector3 _defaultRoomPosition;

    void Start()
    {
      // Start runs after the first OnEnable; clicks move the playground relative to this stored
      // position.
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
      // OnEnable starts a fresh loop each time and OnDisable stops it, so only one runs at a time.
      while(enabled)
      {
        // Float Random.Range includes both ends, so each wait is between 2 and 20 seconds.
        var randomTime = Random.Range(minWobbleTrigger, maxWobbleTrigger);
        yield return new WaitForSeconds(randomTime);
        _ralphioAnimator.SetTrigger("Wobble");
      }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      _wobbleSpawner.Spawn();
      _playground.transform.localPosition = _wobbleSpawner.WobbleCount > maxWobbleAmount ? _defaultRoomPosition -  Vector3.forward*40f : _defaultRoomPosition;
      _playgroundFloor.SetActive(_wobbleSpawner.WobbleCount < maxWobbleAmount);
    }
  }
}
