/*
 * A component on a spawned tree object that exposes its type and optional parent, and returns the
 * object to ObjectPool when removed, optionally spawning a destroy effect first.
 */
using UnityEngine;

public class LorviVoObject : MonoBehaviour
{
    [SerializeField]
    private ObjectType _type;

    [SerializeField]
    private GameObject _destroyFX;

    [SerializeField]
    private Vector3 _destroyFXOffset;

    [SerializeField]
    private GameObject _parent;


    public ObjectType Type
    {
        get
        {
            return _type;
        }
    }

    public GameObject Parent
    {
        get
        {
            return _parent;
        }
    }

    public void Remove(bool spawnDestroyFX = false)
    {
        if (spawnDestroyFX && _destroyFX != null)
        {
            // The effect is instantiated rather than pooled, at the object's position plus the
            // offset, with the object's rotation.
            Instantiate(_destroyFX, transform.position + _destroyFXOffset, transform.rotation);
        }

        // When a parent is set, the whole parent goes back to the pool instead of only this
        // object.
        ObjectPool.Despawn(_parent == null ? gameObject : _parent);
    }

    public enum ObjectType
    {
        Fluff = 0,
        Explosive = 1,
        LootBag = 2,
        PowerUp = 3,
    }
}
