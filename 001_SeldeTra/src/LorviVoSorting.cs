/*
 * Gives each sprite a sorting order one lower than the last one enabled, so later sprites draw
 * behind earlier ones. Restart makes the next order -1.
 */
using UnityEngine;

public class LorviVoSorting : MonoBehaviour {
  private static int _sortingOrder;

  public static int SortingOrder {
    get {
      _sortingOrder--;
      return _sortingOrder;
    }
  }

  public static void Restart() {
    _sortingOrder = 0;
  }

  private SpriteRenderer _spriteRenderer;

  public void OnEnable() {
    if (_spriteRenderer == null) {
      _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    _spriteRenderer.sortingOrder = SortingOrder;
  }
}
