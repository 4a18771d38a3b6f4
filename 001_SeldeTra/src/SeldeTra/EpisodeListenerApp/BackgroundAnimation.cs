/*
 * Scrolls a RawImage's texture by moving its uvRect offset with Time.time at the configured
 * speeds, keeping the size at 1 by 1. For example, a speed of 0.1 after 10 seconds gives an offset
 * of 1, one full texture width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SeldeTra.EpisodeListenerApp
{
    public class BackgroundAnimation : MonoBehaviour
    {
        [SerializeField] private RawImage _background;
        [SerializeField] private float _horizontalSpeed;
        [SerializeField] private float _verticalSpeed;
        
        private void Update()
        {
            var x = Time.time * _horizontalSpeed;
            var y = Time.time * _verticalSpeed;
            _background.uvRect = new Rect(x, y, 1, 1);
        }
    }
}
