/*
 * Gives each branch a sprite from _sprites, picked by PickElement whenever it is enabled, and
 * mirrors it when it sits left of x = 0.
 */
using UnityEngine;

public class LorviVoBranch : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _sprites;

    SpriteRenderer _spriteRenderer;

    private void OnEnable()
    {
        if (_spriteRenderer == null)
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        _spriteRenderer.sprite = _sprites.PickElement();
        _spriteRenderer.flipX = transform.position.x < 0;
    }

    
}
