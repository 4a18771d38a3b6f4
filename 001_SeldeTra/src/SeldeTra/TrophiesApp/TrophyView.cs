/*
 * A clickable trophy tile that downloads the trophy image and draws a progress bar. A trophy can
 * be supplied at creation through Factory or set later with SetTrophy. A click opens the trophy in
 * the main view.
 */
using System;

using Common.Content;
using Common.Download;

using Zenject;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SeldeTra.TrophiesApp
{
    public class TrophyView : MonoBehaviour, IPointerClickHandler
    {
        public class Factory : Factory<Trophy, TrophyView> { }

        [SerializeField] private RawImage _trophyImage;
        [SerializeField] private Image _progress;
        [SerializeField] private Sprite _progressSprite;
        [SerializeField] private Sprite _completedSprite;
        private TrophiesMainView _mainView;

        private Trophy _trophy;
        private ImageDownloadSpinner _imageDownloader;

        [Inject]
        public void Construct([InjectOptional] Trophy trophy, ImageDownloadSpinner imageDownloader, TrophiesMainView mainView)
        {
            _mainView = mainView;
            _imageDownloader = imageDownloader;
            if (trophy != null)
            {
                SetTrophy(trophy);
            }
        }
        
        private void Start()
        {
            // Tilts the first child by a random whole number of degrees from -8 to 7, since the
            // integer Range excludes its maximum; the view needs at least one child.
            transform.GetChild(0).Rotate(Vector3.forward, UnityEngine.Random.Range(-8, 8));
        }

        public void SetTrophy(Trophy trophy)
        {
            _trophy = trophy;
            // Bar width is progress clamped to [0.25, 1]: 0.1 still shows a quarter bar, and 0.6
            // shows 0.6.
            _progress.rectTransform.anchorMax = new Vector2(Mathf.Clamp(trophy.Progress, 0.25f, 1), 1);
            // The completed sprite appears only once the bar reaches full width, meaning progress
            // of 1 or more.
            _progress.sprite = _progress.rectTransform.anchorMax.x < 1 ? _progressSprite : _completedSprite;

            _imageDownloader.DownloadTo(trophy.ImageUrl, _trophyImage);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _mainView.ShowTrophy(_trophy);
        }
    }
}
