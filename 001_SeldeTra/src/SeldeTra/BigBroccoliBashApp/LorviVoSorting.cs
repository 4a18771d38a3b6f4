/*
 * Gives each sprite a sorting order one lower than the last one enabled, using a static counter
 * shared by all instances, so later sprites draw behind earlier ones.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using UnityEngine;

    public class LorviVoSorting : MonoBehaviour
    {
        /// <summary>
        /// Reading the property decrements first, so after Restart the next sprite gets -1.
        /// </summary>
        public static int SortingOrder { get { _sortingOrder--; return _sortingOrder; } }
        private static int _sortingOrder = 0;

        private SpriteRenderer _spriteRenderer;

        public static void Restart()
        {
            _sortingOrder = 0;
        }

        public void OnEnable()
        {
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            _spriteRenderer.sortingOrder = SortingOrder;
        }
    }
}
