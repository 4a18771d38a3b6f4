/*
 * Entry animation for a launchpad icon. After a random delay of up to 0.1 s, over 0.4 s it moves
 * from local position (0, 0, -300) to its placed position with an overshooting ease while fading
 * in from transparent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SeldeTra.LaunchpadApp
{
    public class IconAppear : MonoBehaviour
    {
        [SerializeField]
        private Image _iconImage;

        private void Start()
        {
            Tweener startDown = transform.DOLocalMove(Vector3.back * 300, 0.4f).SetEase(Ease.OutBack).From();
            Tweener fadeIn = _iconImage.DOFade(0, 0.4f).From();
            var sequence = DOTween.Sequence().Join(startDown).Join(fadeIn).SetDelay(Random.Range(0, 0.1f)).SetId(this);
            sequence.Play();
        }
    }
}
