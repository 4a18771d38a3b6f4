/*
 * Spawns wobble objects: Start calls Spawn _startSpawns times. Spawn clones an element chosen by
 * PickElement at this object's position, offset along x within plus or minus _xSpread, activates
 * it and parents it under _targetParent. WobbleCount is that parent's child count.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WobbleSpawner : MonoBehaviour
{
  [SerializeField]
  private Transform _targetParent;
  [SerializeField]
  private GameObject[] _wobbles;
  [SerializeField]
  private float _xSpread;
  [SerializeField]
  private int _startSpawns = 1;

  public int WobbleCount
  {
    get { return _targetParent.childCount; }
  }

  void Start()
  {
    for(var i = 0; i < _startSpawns; i++)
    {
      Spawn();
    }
  }

  public void Spawn()
  {
    GameObject newWobble =
      Instantiate(
        _wobbles.PickElement(), 
        transform.position + new Vector3(Random.Range(-_xSpread, _xSpread), 0f, 0f), 
        Quaternion.identity);

    newWobble.SetActive(true);

    // auto move new wobble into the correct scene
    if(_targetParent != null)
    {
      // worldPositionStays true keeps the spawn position computed above.
      newWobble.transform.SetParent(_targetParent, true);
    }
    else
    {
      // Without a target parent, the clone is moved into this object's scene instead.
      SceneManager.MoveGameObjectToScene(newWobble, gameObject.scene);
    }
  }
}
