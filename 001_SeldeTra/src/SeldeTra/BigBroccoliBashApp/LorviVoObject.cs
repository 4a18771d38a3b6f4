/*
 * A spawnable object tagged with one of four kinds. On removal it returns itself, or its assigned
 * parent, to the object pool, and it can leave a one-off effect behind.
 */
using CalvaVan.Utils;
using UnityEngine;

namespace SeldeTra.BigBroccoliBashApp
{
    public class LorviVoObject : MonoBehaviour
    {
        public enum ObjectType
        {
            Fluff,
            Explosive,
            LootBag,
            PowerUp
        }

        public ObjectType Type => _type;

        [SerializeField]
        private ObjectType _type;

        [SerializeField]
        private GameObject _destroyFX;

        [SerializeField]
        private Vector3 _destroyFXOffset;

        /// <summary>
        /// When this is set, removal despawns this parent instead of the object itself, so the
        /// whole hierarchy goes back to the pool together.
        /// </summary>
        [SerializeField]
        private GameObject _parent;

        public GameObject Parent => _parent;

        public void Remove(bool spawnDestroyFX = false)
        {
            // The effect is skipped when none is assigned, even if spawnDestroyFX is true.
            if (spawnDestroyFX && _destroyFX != null)
            {
                // The effect is instantiated rather than pooled. The offset is added in world
                // space and is not rotated with the object.
                Instantiate(_destroyFX, transform.position + _destroyFXOffset, transform.rotation);
            }
            
            ObjectPool.Despawn(_parent == null ? gameObject : _parent);
        }
    }
}
